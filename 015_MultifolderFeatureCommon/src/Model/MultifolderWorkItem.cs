/*
 * Defines IMultifolder, the read-only view of a multifolder with an absolute remote path, and
 * MultifolderWorkItem, its settable implementation that Multifolder.ToWorkItem fills in.
 */
using Common.Infrastructure;
using System;

namespace MultifolderFeature.Common.Model
{
    [NoIocRegistrationRequired]
    public interface IMultifolder
    {
        string LocalMemberLuid { get; }
        string LocalPath { get; }
        string RemotePath { get; }
        DateTime AddedDate { get; }
    }

    public class MultifolderWorkItem : IMultifolder
    {
        public string? LocalMemberLuid { get; set; }
        public string? LocalPath { get; set; }
        public string? RemotePath { get; set; }
        public DateTime AddedDate { get; set; }
    }
}
