/*
 * Builds an AutoMapper IMapper from the maps that Core.CoreAutoMapperConfig.CreateMaps registers.
 */
using AutoMapper;

namespace Sync;

public static class AutoMapperConfig
{
    public static IMapper Initialize()
    {
        return new MapperConfiguration(Core.CoreAutoMapperConfig.CreateMaps)
            .CreateMapper();
    }
}
