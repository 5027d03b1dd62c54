/*
 * Builds ISyncFolder objects for multifolders in one of two ways. From a luid, it resolves the
 * stored local path through the read-only data access factory; from a path, it uses that path
 * directly without consulting the database.
 */
using Common.Adapter;
using Core.Sync;
using MultifolderFeature.Common.DataAccess;

namespace MultifolderFeature.Common.Model
{
    public interface IMultifolderPathItemFactory
    {
        ISyncFolder CreateByLuid(string luid);
        ISyncFolder CreateByPath(string path);
    }

    public class MultifolderPathItemFactory : IMultifolderPathItemFactory
    {
        private readonly IMultifolderReadonlyDataAccessFactory _multifolderDataAccess;
        private readonly IDirectory _directory;

        public MultifolderPathItemFactory(IMultifolderReadonlyDataAccessFactory multifolderDataAccess, IDirectory directory)
        {
            this._multifolderDataAccess = multifolderDataAccess;
            this._directory = directory;
        }

        public ISyncFolder CreateByLuid(string luid)
        {
            // A luid with no stored record yields a null path, and the resulting item reports
            // IsInitialized as false.
            string path = _multifolderDataAccess.PathFromLuidQuery(luid).Execute();
            return new MultifolderPathItem(path, _directory)
            {

            };

        }



        public ISyncFolder CreateByPath(string path)
        {
            return new MultifolderPathItem(path, _directory);
        }
    }
}
