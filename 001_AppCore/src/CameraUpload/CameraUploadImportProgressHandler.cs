/*
 * Signature for import progress handlers, each given a transfer result.
 */
namespace App.Core.CameraUpload
{
    public delegate void CameraUploadImportProgressHandler(CameraUploadTransferResult result);
}
