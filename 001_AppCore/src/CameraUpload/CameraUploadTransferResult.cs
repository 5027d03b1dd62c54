/*
 * Outcome of one ImportFiles call: the final status, plus the succeeded and total item counts.
 */
namespace App.Core.CameraUpload
{
    public class CameraUploadTransferResult
    {
        public CameraUploadTransferResultStatus Status { get; set; }
        public int SuccessfullyImportedItems { get; set; }
        public int TotalItemCount { get; set; }
    }
}
