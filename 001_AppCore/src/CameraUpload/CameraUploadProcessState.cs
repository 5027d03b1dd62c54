namespace App.Core.CameraUpload
{
    public enum CameraUploadProcessState
    {
        // The camera upload standby state. This means, that the device is ready and expecting user input for processing.
        Ready,

        // The camera upload process successfully detected compatible devices, but they are not checked for importable files yet.
        DevicesFound,

        // The camera upload process scans a device for new importable files. 
        Scanning,

        // Files are transferred
        ImportInProgress,

        // All operations finished successfully. This can be set with/without new importable files.
        Finished,

        // The camera upload folder is not synced in the local desktop.
        CameraUploadFolderNotSynced,

        // The device is currently locked, so the importable files cannot be retrieved.
        DeviceLocked,

        // The device has no importable files at all.
        NoImportableContent,

        // There are no new importable files.
        NoNewImportableContent,

        // There is not enough space for the new files in the local machine.
        NotEnoughSpaceLocally,

        // The device was disconnected during the import process.
        DeviceDisconnectedDuringImport,

        // There was not enough space for the import during the process.
        NotEnoughSpaceDuringImport,

        // Any file exception during the import process
        ImportFatalError,

        // Any unknown exception during the process without a specific user message
        UnknownError,

        // Cancel was requested by the user
        CancelledByUser
    }
}
