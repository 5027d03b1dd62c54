/*
 * Returns every CameraUploadProcessState value as an array, ordered by underlying value as
 * Enum.GetValues returns them.
 */
using System;
using System.Linq;

namespace App.Core.CameraUpload
{
    public static class CameraUploadProcessStateLister
    {
        public static CameraUploadProcessState[] Get()
            => Enum.GetValues(typeof(CameraUploadProcessState)).Cast<CameraUploadProcessState>().ToArray();
    }
}
