/*
 * Registers AutoMapper maps that turn server API responses (directory members, metadata, directory
 * info, file responses) into LocalMember, CloudMember and ApiMember records, convert between those
 * member types, and map users and subscriptions. CreateMaps only adds maps to the configuration
 * expression it is given, so it has to run while the mapper configuration is being built, before
 * any Map call. In the maps from API types, the server's Id goes to Pid, the destination Id is
 * ignored, and IsFolder is true only when Type equals "dir".
 */
using Common.DB.Models;
using Common.UserManagement;
using System;

namespace Core
{
    public static class CoreAutoMapperConfig
    {
        public static void CreateMaps(AutoMapper.IMapperConfigurationExpression cfg)
        {
            // The WebDAV flag is not a flat member of UserInfo, so it is read from the nested
            // Protocols object.
            cfg.CreateMap<API.UserInfo, Common.DB.Models.User>()
                .ForMember(dest => dest.IsWebDavFeatureEnabled, src => src.MapFrom(u => u.Protocols.Webdav));

            // The two statistics and marketing flags are mapped explicitly. The other members
            // match by name.
            cfg.CreateMap<Common.DB.Models.User, Common.UserManagement.InMemoryUser>()
                .ForMember(x => x.SendUserStatistics, y => y.MapFrom(z => z.SendUserStatistics))
                .ForMember(x => x.ShowMarketingMessages, y => y.MapFrom(z => z.ShowMarketingMessages));

            // The reverse map has no overrides, so it copies only members whose names match.
            cfg.CreateMap<Common.UserManagement.InMemoryUser, Common.DB.Models.User>();

            // This type converter applies to every long source member that maps onto a DateTime
            // destination member in the maps below.
            cfg.CreateMap<long, DateTime>().ConvertUsing(new UnixTimeConverter());

            // Id is ignored so the record's own key is not overwritten. The server id is kept in
            // Pid instead. FileGuid is a new GUID on every call, so mapping the same source twice
            // gives two different FileGuids. The "dir" test is an exact, case-sensitive string
            // match. Any other Type, "Dir" or null included, gives FileAttributes.Normal and
            // IsFolder false.
            cfg.CreateMap<API.DirMember, LocalMember>()
               .ForMember(x => x.Id, opt => opt.Ignore())
               .ForMember(x => x.Pid, y => y.MapFrom(z => z.Id))
               .ForMember(x => x.FileGuid, y => y.MapFrom(z => Guid.NewGuid().ToString()))
               .ForMember(x => x.Attributes, y => y.MapFrom(z => z.Type == "dir" ? System.IO.FileAttributes.Directory : System.IO.FileAttributes.Normal))
               .ForMember(x => x.IsFolder, y => y.MapFrom(z => z.Type == "dir"));

            // CloudMember gets no FileGuid or Attributes rule here, only the id and folder
            // handling.
            cfg.CreateMap<API.DirMember, CloudMember>()
                .ForMember(x => x.Id, opt => opt.Ignore())
                .ForMember(x => x.Pid, y => y.MapFrom(z => z.Id))
                .ForMember(x => x.IsFolder, y => y.MapFrom(z => z.Type == "dir"));

            // Same rules as the DirMember to LocalMember map, applied to metadata responses.
            cfg.CreateMap<API.GetMetadataResponse, LocalMember>()
                .ForMember(x => x.Id, opt => opt.Ignore())
                .ForMember(x => x.Pid, y => y.MapFrom(z => z.Id))
                .ForMember(x => x.FileGuid, y => y.MapFrom(z => Guid.NewGuid().ToString()))
                .ForMember(x => x.Attributes, y => y.MapFrom(z => z.Type == "dir" ? System.IO.FileAttributes.Directory : System.IO.FileAttributes.Normal))
                .ForMember(x => x.IsFolder, y => y.MapFrom(z => z.Type == "dir"));

            cfg.CreateMap<API.GetMetadataResponse, CloudMember>()
                .ForMember(x => x.Id, opt => opt.Ignore())
                .ForMember(x => x.Pid, y => y.MapFrom(z => z.Id))
                .ForMember(x => x.IsFolder, y => y.MapFrom(z => z.Type == "dir"));

            cfg.CreateMap<API.GetMetadataResponse, ApiMember>()
                .ForMember(x => x.Id, opt => opt.Ignore())
                .ForMember(x => x.Pid, y => y.MapFrom(z => z.Id))
                .ForMember(x => x.IsFolder, y => y.MapFrom(z => z.Type == "dir"));

            cfg.CreateMap<Models.SubscriptionInfo, Common.DB.Models.Subscription>();

            cfg.CreateMap<LocalMember, Models.FileSystemEntry>();

            cfg.CreateMap<Models.FileSystemEntry, LocalMember>();

            // PendingTransferState is set to Upload whatever the source holds, so every cloud
            // record built from a file system entry is marked for upload.
            cfg.CreateMap<Models.FileSystemEntry, CloudMember>()
                .ForMember(x => x.Id, opt => opt.Ignore())
                .ForMember(x => x.PendingTransferState, y => y.MapFrom(z => Common.Enumerations.PendingTransferState.Upload));

            cfg.CreateMap<API.GetDirInfoResponse, CloudMember>()
                .ForMember(x => x.Id, opt => opt.Ignore())
                .ForMember(x => x.Pid, y => y.MapFrom(z => z.Id))
                .ForMember(x => x.IsFolder, y => y.MapFrom(z => z.Type == "dir"));

            // Same local rules as the other API sources: a fresh FileGuid, and the attributes and
            // folder flag taken from Type.
            cfg.CreateMap<API.GetDirInfoResponse, LocalMember>()
               .ForMember(x => x.Id, opt => opt.Ignore())
               .ForMember(x => x.FileGuid, y => y.MapFrom(z => Guid.NewGuid().ToString()))
               .ForMember(x => x.Attributes, y => y.MapFrom(z => z.Type == "dir" ? System.IO.FileAttributes.Directory : System.IO.FileAttributes.Normal))
               .ForMember(x => x.Pid, y => y.MapFrom(z => z.Id))
               .ForMember(x => x.IsFolder, y => y.MapFrom(z => z.Type == "dir"));

            cfg.CreateMap<API.GetDirInfoResponse, ApiMember>()
                .ForMember(x => x.Id, opt => opt.Ignore())
                .ForMember(x => x.Pid, y => y.MapFrom(z => z.Id))
                .ForMember(x => x.IsFolder, y => y.MapFrom(z => z.Type == "dir"));

            // No Type exists on CloudMember, so the attributes come from IsFolder. Pid and the
            // other shared members copy by name.
            cfg.CreateMap<CloudMember, LocalMember>()
                .ForMember(x => x.Id, opt => opt.Ignore())
                .ForMember(x => x.FileGuid, y => y.MapFrom(z => Guid.NewGuid().ToString()))
                .ForMember(x => x.Attributes, y => y.MapFrom(z => z.IsFolder ? System.IO.FileAttributes.Directory : System.IO.FileAttributes.Normal));

            // Unlike the CloudMember to LocalMember map, Id is not ignored here, so an Id on the
            // ApiMember is copied into the LocalMember.
            cfg.CreateMap<ApiMember, LocalMember>()
                .ForMember(x => x.FileGuid, y => y.MapFrom(z => Guid.NewGuid().ToString()))
                .ForMember(x => x.Attributes, y => y.MapFrom(z => z.IsFolder ? System.IO.FileAttributes.Directory : System.IO.FileAttributes.Normal));

            cfg.CreateMap<ApiMember, CloudMember>()
                .ForMember(x => x.Id, opt => opt.Ignore());

            cfg.CreateMap<API.DirMember, ApiMember>()
                .ForMember(x => x.Id, opt => opt.Ignore())
                .ForMember(x => x.Pid, y => y.MapFrom(z => z.Id))
                .ForMember(x => x.IsFolder, y => y.MapFrom(z => z.Type == "dir"));

            // FileResponse carries the parent's server id as ParentId, and this map stores it in
            // ParentPid.
            cfg.CreateMap<API.FileResponse, ApiMember>()
                .ForMember(x => x.Id, opt => opt.Ignore())
                .ForMember(x => x.Pid, y => y.MapFrom(z => z.Id))
                .ForMember(x => x.ParentPid, y => y.MapFrom(z => z.ParentId))
                .ForMember(x => x.IsFolder, y => y.MapFrom(z => z.Type == "dir"));

            // ParentId on LocalMember is ignored, so the server's ParentId is not written into it.
            cfg.CreateMap<API.FileResponse, LocalMember>()
                .ForMember(x => x.Id, opt => opt.Ignore())
                .ForMember(x => x.Pid, y => y.MapFrom(z => z.Id))
                .ForMember(x => x.ParentId, opt => opt.Ignore())
                .ForMember(x => x.FileGuid, y => y.MapFrom(z => Guid.NewGuid().ToString()))
                .ForMember(x => x.Attributes, y => y.MapFrom(z => z.Type == "dir" ? System.IO.FileAttributes.Directory : System.IO.FileAttributes.Normal))
                .ForMember(x => x.IsFolder, y => y.MapFrom(z => z.Type == "dir"));

            // As in the ApiMember map, the server parent id goes to ParentPid while Id is left
            // unset.
            cfg.CreateMap<API.FileResponse, CloudMember>()
                .ForMember(x => x.Id, opt => opt.Ignore())
                .ForMember(x => x.Pid, y => y.MapFrom(z => z.Id))
                .ForMember(x => x.ParentPid, y => y.MapFrom(z => z.ParentId))
                .ForMember(x => x.IsFolder, y => y.MapFrom(z => z.Type == "dir"));

            // Id is ignored, so the local key is not carried into the ApiMember.
            cfg.CreateMap<LocalMember, ApiMember>()
                .ForMember(x => x.Id, opt => opt.Ignore());

            // These copy the read-only interface views into concrete, editable instances by
            // matching member names.
            cfg.CreateMap<IReadonlyLocalMember, LocalMember>();

            cfg.CreateMap<IReadonlyCloudMember, CloudMember>();
        }
    }
}
