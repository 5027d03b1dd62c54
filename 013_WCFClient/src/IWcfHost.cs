/*
 * Declares the service contract for shell integration calls keyed by file or folder path:
 * yes-or-no checks for sync overlay icons in plain and crypt variants, share and mail actions, and
 * request-reply calls for copy, containers, multifolders, settings and menus.
 */
using System.ServiceModel;

namespace WCFClient
{
	/// <summary>
	/// WCF extension interface
	/// </summary>
	[ServiceContract]
	public interface IWcfHost
	{

		#region Sync icons
		[OperationContract]
		bool CanShowToSyncIcon(string path);

		[OperationContract]
		bool CanShowToSyncIconForCrypt(string path);

		[OperationContract]
		bool CanShowInSyncIcon(string path);

		[OperationContract]
		bool CanShowInSyncIconForCrypt(string path);

		[OperationContract]
		bool CanShowFailedIcon(string path);

		[OperationContract]
		bool CanShowFailedIconForCrypt(string path);
		#endregion

		#region Share
		/// <summary>
		/// One-way operations return to the caller without waiting, so no result or fault comes
		/// back; every operation in this region is one-way.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void OpenEditShare(string path);

		[OperationContract(IsOneWay = true)]
		void OpenCreateShare(string path);

		[OperationContract(IsOneWay = true)]
		void RemoveShare(string path);

		[OperationContract(IsOneWay = true)]
		void SendShareLinkViaEmail(string path);

		[OperationContract(IsOneWay = true)]
		void CopyShareLinkToClipboard(string path);

		[OperationContract(IsOneWay = true)]
		void OpenShareInWebBrowser(string path);

		#endregion

		#region Copy Item
		[OperationContract(IsOneWay = true)]
		void OpenSendMailDialog(string path);

		[OperationContract]
		string GetCopyDestination(string path);
		#endregion

		#region Crypt
		/// <summary>
		/// Void but not one-way, so the caller waits for the host to finish and can receive its
		/// faults.
		/// </summary>
		[OperationContract]
		void CreateCryptContainer(string folderPath);
		#endregion

		#region Multifolder
		[OperationContract]
		void AddMultifolder(string folderPath);

		[OperationContract]
		void RemoveMultifolder(string selectedPath);
		#endregion

		#region Settings
		[OperationContract]
		void OpenSettings();

		#endregion

		#region Menu
		[OperationContract]
		bool[] CanShowMenu(string[] selectedPaths, string folderPath);
		#endregion
	}
}
