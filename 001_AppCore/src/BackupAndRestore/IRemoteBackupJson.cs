/*
 * Remote document describing one backup: its id, name, OS family, device name, schema version,
 * dates and file metadata. Getters are synchronous, while every setter and UpdateFileMetaData
 * return tasks that callers must await. Load and Unload handle the document as a whole, and Export
 * writes it to a path.
 */
using System;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore
{
	public interface IRemoteBackupJson
	{
		Task Load();

		void Unload();

		MediaMetaData GetFilesMetaData();

		DateTime GetFinishDate();

		string GetId();

		DateTime GetModificationDate();

		string GetOsFamily();

		string GetName();

		DateTime GetStartDate();

		Task UpdateFileMetaData();

		Task SetFinishDate(DateTime value);

		Task SetId(string value);

		Task SetOsFamily(string value);

		Task SetName(string value);

		Task SetStartDate(DateTime value);

		Task SetSchemaVersion(string version);

		string GetSchemaVersion();

		Task SetDeviceName(string dName);

		string GetDeviceName();

		void Export(string path);
	}
}
