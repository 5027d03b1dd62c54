/*
 * Lists the drive letters C to Z that are used neither by a local drive nor by a mapped network
 * drive.
 */
using Common.Adapter;
using Common.WebDav;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.Services
{
	public class FreeDriveLetterFetcher : IFreeDriveLetterFetcher
	{
		private readonly IDriveInfoFactory _driveInfoFactory;
		private readonly IWNetWrapper _wNetWrapper;

		public FreeDriveLetterFetcher(IDriveInfoFactory driveInfoFactory, IWNetWrapper wNetWrapper)
		{
			_driveInfoFactory = driveInfoFactory;
			_wNetWrapper = wNetWrapper;
		}

		public List<char> GetFreeDriveLetters()
		{
			// The first character of a drive name such as "D:\" is its letter.
			var localDriveLetters = from d in _driveInfoFactory.GetDrives() select d.Name.First();
			var takenNetDriveLetters = _wNetWrapper.GetTakenNetDriveLetters();

			// A and B are never offered. Except keeps the order of this string and drops repeats,
			// so the result stays alphabetical.
			return "CDEFGHIJKLMNOPQRSTUVWXYZ"
				.Except(localDriveLetters)
				.Except(takenNetDriveLetters).ToList();
		}
	}
}
