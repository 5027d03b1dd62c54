/*
 * Shared helpers for the share-settings factories. One fills the fields common to file and folder
 * settings; the other returns an instance marked only with HasError.
 */
using App.Core.Models;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Shares
{
	public class ShareSettingsFactoryBase
	{
		protected static TShareSettingsData CreateBaseShareSettingsData<TShareSettingsData>(Share share) where TShareSettingsData : ShareSettingsData, new()
		{
			var validityInDays = new ValidityInDays();
			if (share.TTL.HasValue)
			{
				// Validity is set only when the share has a TTL; without one, ValidityInDays keeps
				// its freshly constructed state.
				validityInDays.SetFromTtl((long)share.TTL);
			}

			var fileShareSettingsData = new TShareSettingsData()
			{
				ShareId = share.ShareId,
				Password =
				{
					Pwd = share.Password,
					HasPwd = share.HasPassword
				},
				ValidityInDays = validityInDays,
			};
			return fileShareSettingsData;
		}

		protected static TShareSettingsData CreateShareSettingsDataWithError<TShareSettingsData>() where TShareSettingsData : ShareSettingsData, new()
		{
			return new TShareSettingsData() { HasError = true };
		}
	}
}
