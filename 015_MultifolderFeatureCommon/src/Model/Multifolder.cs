/*
 * Defines the SQLite table row for one multifolder and its conversion to an IMultifolder work
 * item, which turns the stored home-relative RemoteName into an absolute RemotePath.
 */
using System;
using SQLite;
using Common.Adapter;
using Core.Sync;
using MultifolderFeature.Common.DataAccess;
using Autofac;
using Common.IoC;
using Common.Infrastructure;

namespace MultifolderFeature.Common.Model
{
    public class Multifolder
    {
        /// <summary>
        /// Primary key, so each luid can appear in at most one row.
        /// </summary>
        [PrimaryKey, Unique]
        public string? LocalMemberLuid { get; set; }

        public string? LocalPath { get; set; }
        public string? RemoteName { get; set; }
        public DateTime AddedDate { get; set; }

        public IMultifolder ToWorkItem(string apiHome)
        {
            // With apiHome "H" and RemoteName "Docs", this gives "H/Docs";
            // MultifolderRepository.ToRemoteName reverses it.
            string remotePath = apiHome + "/" + this.RemoteName;
            return new MultifolderWorkItem() {  LocalMemberLuid = this.LocalMemberLuid, 
                                                LocalPath = this.LocalPath,
                                                RemotePath = remotePath,    
                                                AddedDate = this.AddedDate
                                            };
        }
    }
}
