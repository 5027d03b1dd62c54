/*
 * Builds the application's AutoMapper mapper: shared core maps are registered first, then two
 * share-response maps that copy the response Id into ShareId and leave the local Id unmapped.
 */
using App.Core.Models;
using AutoMapper;
using Core.API;

namespace App.Core;

public static class AutoMapperConfig
{
    public static IMapper Initialize()
    {
        var mapperConfiguration = new MapperConfiguration(cfg =>
        {
            global::Core.CoreAutoMapperConfig.CreateMaps(cfg);
            
            cfg.CreateMap<GetSharelinkResponse, Share>()
                .ForMember(x => x.ShareId, y => y.MapFrom(z => z.Id))
                .ForMember(x => x.Id, opt => opt.Ignore());
            
            // Type is also skipped for this response, so the target keeps its existing or default
            // Type.
            cfg.CreateMap<GetShareResponse, Share>()
                .ForMember(x => x.Type, opt => opt.Ignore())
                .ForMember(x => x.ShareId, y => y.MapFrom(z => z.Id))
                .ForMember(x => x.Id, opt => opt.Ignore());
        });

        return mapperConfiguration.CreateMapper();
    }
}
