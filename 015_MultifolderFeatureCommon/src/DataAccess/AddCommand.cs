/*
 * Inserts one multifolder record built from the luid, local path and remote name set on the
 * command, stamped with the current time from the date-time factory. The factory sets Path, Luid
 * and ApiName before Execute is called.
 */
using Common.Adapter;
using Common.UserManagement;
using MultifolderFeature.Common.DB;
using MultifolderFeature.Common.Model;
using System.IO;

namespace MultifolderFeature.Common.DataAccess
{
    public class AddCommand : IAddCommand
    {
        private readonly IMultifolderRepository _multifolderRepository;
        private readonly IDateTimeFactory _dateTimeFactory;

        public string Path { get ; set ; }
        public string ApiName { private get; set; }
        public string Luid { get; set; }

        public AddCommand(IMultifolderRepository multifolderRepository, IDateTimeFactory dateTime)
        {
            _dateTimeFactory = dateTime; 
            _multifolderRepository = multifolderRepository;
        }

        public void Execute()
        {
            // ApiName is stored unchanged as RemoteName; reads later prefix it with the user's
            // home to form RemotePath.
            var multifolder = new Multifolder()
            {
                LocalMemberLuid = this.Luid,
                LocalPath = this.Path,
                AddedDate = _dateTimeFactory.Now.Instance,
                RemoteName = ApiName,
            };
            _multifolderRepository.Add(multifolder);
        }
    }
}
