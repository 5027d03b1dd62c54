/*
 * Checks the AutoMapper profile that turns server metadata and upload replies into the sync
 * records LocalMember, CloudMember and ApiMember, carrying the pid, parent pid, kind and times
 * across.
 */
using AutoMapper;
using Common.DB.Models;
using Core;
using Core.API;
using Xunit;

namespace Pririnor.Tests.Core;

public class AutoMapperConfigTests
{
    [Fact]
    public void Server_replies_become_sync_records_with_the_pid_kind_and_times_carried_over()
    {
        var mapper = new MapperConfiguration(CoreAutoMapperConfig.CreateMaps).CreateMapper();
        var metadata = new GetMetadataResponse { Id = "p1", Name = "docs", Type = "dir", ParentPid = "root", ModificationTime = 1700000000, Size = 7 };

        // Id stays 0 because the record has no database row yet. The type dir sets IsFolder and
        // the Directory attribute, ModificationTime is Unix seconds read as UTC, and FileGuid is
        // filled with a new GUID string.
        var local = mapper.Map<LocalMember>(metadata);
        Assert.Equivalent(new { Id = 0L, Pid = "p1", Name = "docs", IsFolder = true, Attributes = FileAttributes.Directory, Size = 7L,
            ModificationTime = new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc) }, local);
        Assert.True(Guid.TryParse(local.FileGuid, out _));
        Assert.Equal("root", mapper.Map<CloudMember>(metadata).ParentPid);

        var uploaded = mapper.Map<ApiMember>(new FileResponse { Id = "f1", ParentId = "p1", Type = "file", Name = "a.txt" });
        Assert.Equivalent(new { Pid = "f1", ParentPid = "p1", IsFolder = false, Name = "a.txt" }, uploaded);
    }
}
