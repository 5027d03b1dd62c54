/*
 * Deletes the multifolder record whose local path equals Path, and does nothing when no record
 * matches. The lookup comes first because it yields the IMultifolder that Remove needs to rebuild
 * the stored row.
 */
using MultifolderFeature.Common.DB;
using MultifolderFeature.Common.Model;


namespace MultifolderFeature.Common.DataAccess
{
    public class RemoveByPathCommand : IRemoveByPathCommand
    {
        private readonly IMultifolderRepository _multifolderRepository;

        public string Path { get; set; }

        public RemoveByPathCommand(IMultifolderRepository multifolderRepository)
        {
            _multifolderRepository = multifolderRepository; 
        }

        public void Execute()
        {
            IMultifolder? multifolder = _multifolderRepository.GetByPath(Path);
            if (multifolder != null)
            {
                _multifolderRepository.Remove(multifolder);
            }
        }
    }
}
