/*
 * Remote list of backed-up items plus media metadata, loaded with cancellation support and saved
 * through Commit or CommitDefault. Items are read back as a read-only collection, so changes go
 * through Add and RemoveWithoutUpload.
 */
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
	public interface IRemoteFilesJson
	{
		Task Add(BackupItem backupItem);

		void RemoveWithoutUpload(BackupItem backupItem);

		ReadOnlyCollection<BackupItem> GetItems();

		Task Load(CancellationToken cancellationToken);

		MediaMetaData GetMediaMetaData();

		Task Commit();

		Task CommitDefault();

		void Export(string path);

		void InitializeFilesOffset();
	}
}
