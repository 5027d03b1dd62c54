/*
 * Splits a fast changeset into three lists of mapped local members by each entry's database
 * action. The lists are wrapped in a SyncPreparationData.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using Common.DB.Models;
using Common.Enumerations;
using Core.Models;
using Sync.Persistence.DataTransferObjects;

namespace Sync.SyncEngine
{
    internal class SyncPreparationDataBuilder
    {
        private readonly IMapper _mapper;

        public SyncPreparationDataBuilder(IMapper mapper)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// Insert, Update and Delete each go to their own list; None and Error are dropped. Any
        /// other value throws.
        /// </summary>
        public SyncPreparationData Build(IEnumerable<FileSystemEntry> fastChangeset)
        {
            // Each entry is mapped into a new LocalMember one at a time, so a mapping failure
            // stops the whole build.
            var membersToChangeParent = new List<LocalMember>();
            var membersToCreate = new List<LocalMember>();
            var membersToDelete = new List<LocalMember>();
            foreach (var change in fastChangeset)
                switch (change.DbAction)
                {
                    case DbAction.Insert:
                        membersToCreate.Add(_mapper.Map<FileSystemEntry, LocalMember>(change));
                        break;
                    case DbAction.Update:
                        membersToChangeParent.Add(_mapper.Map<FileSystemEntry, LocalMember>(change));
                        break;
                    case DbAction.Delete:
                        membersToDelete.Add(_mapper.Map<FileSystemEntry, LocalMember>(change));
                        break;
                    case DbAction.None:
                        break;
                    case DbAction.Error:
                        break;
                    default:
                        // The exception names the parameter and carries the offending action in
                        // its message. Lists built up to that point are discarded.
                        throw new ArgumentOutOfRangeException(nameof(fastChangeset),
                            $"FastChangeSet contains invalid entry with DbAction = {change.DbAction}");
                }

            // The constructor takes delete, change-parent, create, which is not the order in which
            // the lists are declared.
            var syncPreparationData = new SyncPreparationData(membersToDelete, membersToChangeParent, membersToCreate);
            return syncPreparationData;
        }
    }
}
