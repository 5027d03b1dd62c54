/*
 * Implements each multifolder query as a thin wrapper over IMultifolderRepository: Execute makes
 * one repository call and reshapes its result. The existence queries test the lookup result
 * against null, the list queries project fields from GetAll, and the sync query turns every record
 * into root data for a sync run. Because GetAll returns an empty list when the table cannot be
 * read, the queries built on it then return empty results.
 */
using Common.Infrastructure;
using MultifolderFeature.Common.DB;
using MultifolderFeature.Common.Model;
using System.Collections.Generic;
using System.Linq;

namespace MultifolderFeature.Common.DataAccess
{
    public class GetAllMultifolderQuery : IGetAllMultifoldersQuery
    {
        private readonly IMultifolderRepository _multifolderRepository;

        public GetAllMultifolderQuery(IMultifolderRepository multifolderRepository)
        {
            _multifolderRepository = multifolderRepository;
        }

        public IEnumerable<IMultifolder> Execute()
        {
            // Enumerating the result more than once rebuilds the work items from rows already
            // read, without querying the database again.
            return _multifolderRepository.GetAll();
        }
    }

    public class GetMultifolderCountQuery : IGetMultifolderCountQuery
    {
        private readonly IMultifolderRepository _multifolderRepository;

        public GetMultifolderCountQuery(IMultifolderRepository multifolderRepository)
        {
            _multifolderRepository = multifolderRepository;
        }

        public int Execute()
        {
            return _multifolderRepository.GetCount();
        }
    }

    public class GetMultifolderNamesQuery : IGetMultifolderNamesQuery
    {
        private readonly IMultifolderRepository _multifolderRepository;

        public GetMultifolderNamesQuery(IMultifolderRepository multifolderRepository)
        {
            _multifolderRepository = multifolderRepository;
        }

        public IEnumerable<string> Execute()
        {
            // Names are the last path segments of LocalPath, so two multifolders in different
            // parent folders with the same folder name both yield that name.
            return _multifolderRepository.GetMultifolderNames();
        }
    }

    public class GetMultifolderRootLuidsQuery : IGetMultifolderRootLuidsQuery
    {
        private readonly IMultifolderRepository _multifolderRepository;

        public GetMultifolderRootLuidsQuery(IMultifolderRepository multifolderRepository)
        {
            _multifolderRepository = multifolderRepository;
        }

        public List<string> Execute()
        {
            // ToList forces the deferred projection from GetAll, so the caller gets a fixed list
            // of luids.
            return _multifolderRepository.GetAll().Select(m => m.LocalMemberLuid).ToList();
        }
    }

    public class GetMultifolderRootPathsQuery : IGetMultifolderRootPathsQuery
    {
        private readonly IMultifolderRepository _multifolderRepository;

        public GetMultifolderRootPathsQuery(IMultifolderRepository multifolderRepository)
        {
            _multifolderRepository = multifolderRepository;
        }
        public List<string> Execute()
        {
            // Same shape as the luid query, returning each record's LocalPath instead.
            return _multifolderRepository.GetAll().Select(m => m.LocalPath).ToList();
        }
    }

    public class ContainsApiPathQuery : IContainsApiPathQuery
    {
        private readonly IMultifolderRepository _multifolderRepository;

        public string Path { get; set; }

        public ContainsApiPathQuery(IMultifolderRepository multifolderRepository)
        {
            _multifolderRepository = multifolderRepository;
        }

        public bool Execute()
        {
            // Path must be an absolute remote path under the current user's home, because the
            // repository strips the home before matching RemoteName.
            return _multifolderRepository.GetByRemotePath(Path) != null;
        }
    }

    public class ContainsMultifolderQuery : IContainsMultifolderQuery
    {
        private readonly IMultifolderRepository _multifolderRepository;

        public string Luid { get; set; }

        public ContainsMultifolderQuery(IMultifolderRepository multifolderRepository)
        {
            _multifolderRepository = multifolderRepository;
        }
        public bool Execute()
        {
            // True when a row has this LocalMemberLuid, the table's primary key.
            return _multifolderRepository.GetByLuid(Luid) != null;
        }
    }

    public class IsMultifolderQuery : IIsMultifolderQuery
    {
        private readonly IMultifolderRepository _multifolderRepository;
        public string Path { get; set; }

        public IsMultifolderQuery(IMultifolderRepository multifolderRepository)
        {
            _multifolderRepository = multifolderRepository;
        }

        public bool Execute()
        {
            // Uses SQL equality on LocalPath, so a path whose text differs from the stored one,
            // for example by a trailing separator, returns false.
            return _multifolderRepository.GetByPath(Path) != null;
        }
    }

    public class SyncRunRootDataQuery : ISyncRunRootDataQuery
    {
        private readonly IMultifolderRepository _multifolderRepository;

        public SyncRunRootDataQuery(IMultifolderRepository multifolderRepository)
        {
            _multifolderRepository = multifolderRepository;
        }

        public IList<Core.Sync.SyncRunRootData> Execute()
        {
            var items = _multifolderRepository.GetAll();
            // Each stored record becomes one root entry flagged IsMultifolder. The entry pairs the
            // record's luid and local root with the absolute remote root built by ToWorkItem.
            return items.Select(m => new Core.Sync.SyncRunRootData()
            {
                Luid = m.LocalMemberLuid,
                IsMultifolder = true,
                LocalRootPath = m.LocalPath,
                ApiRootPath = m.RemotePath
            }).ToList();
        }
    }

    public class PathFromLuidQuery : IPathFromLuidQuery
    {
        private readonly IMultifolderRepository _multifolderRepository;

        public PathFromLuidQuery(IMultifolderRepository multifolderRepository)
        {
            _multifolderRepository = multifolderRepository;
        }

        public string Luid { private get; set; }

        /// <summary>
        /// Returns null when no record has this luid; MultifolderPathItemFactory.CreateByLuid
        /// passes that null on as the folder path.
        /// </summary>
        public string Execute() => _multifolderRepository.GetByLuid(Luid)?.LocalPath;
    }
}
