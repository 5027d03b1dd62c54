/*
 * Builds a per-device import folder name from the device's sanitized name plus the first seven hex
 * characters of an MD5 hash. The hash is taken from the serial number, or from the id when the
 * serial is blank. The characters to strip from the name are computed once in the constructor:
 * colon and backslash, plus the platform's invalid path characters.
 */
using Common.Adapter;
using System;
using System.Linq;
using System.Text;

namespace App.Core.CameraUpload
{
    public class CameraUploadFolderNameResolver : ICameraUploadFolderNameResolver
    {
        private readonly IPath _path;        
        /// <summary>
        /// Holds colon and backslash first, followed by every character IPath reports as invalid in
        /// paths.
        /// </summary>
        private char[] _invalidDeviceNameChars;

        public CameraUploadFolderNameResolver(IPath path)
        {
            _path = path;
            BuildInvalidCharsArray();
        }

        private void BuildInvalidCharsArray()
        {
            char[] invalidPathChars = _path.GetInvalidPathChars();
            char[] invalidDeviceCharacters = { ':', '\\' };

            _invalidDeviceNameChars = new char[invalidDeviceCharacters.Length + invalidPathChars.Length];
            Array.Copy(invalidDeviceCharacters, _invalidDeviceNameChars, invalidDeviceCharacters.Length);
            Array.Copy(invalidPathChars, 0, _invalidDeviceNameChars, invalidDeviceCharacters.Length, invalidPathChars.Length);
        }

        public string GetCameraUploadImportFolderName(ImportableDevice device)
        {
            var deviceName = SanitizeDeviceName(device.Name);

            // Throws only when all three are blank; a name alone, an id alone or a serial alone is
            // enough.
            if (string.IsNullOrWhiteSpace(deviceName) && string.IsNullOrWhiteSpace(device.Id) && string.IsNullOrWhiteSpace(device.SerialNumber))
            {
                throw new ArgumentException("Cannot create folder name because serial number, id and sanitized name are empty");
            }

            // With a non-blank serial the id is ignored. When both are blank, GetHash returns
            // empty and Trim below removes the trailing space, leaving just the name.
            var fullFolderName = string.IsNullOrWhiteSpace(device.SerialNumber) ?
                $"{deviceName} {(GetHash(device.Id))}" :
                $"{deviceName} {(GetHash(device.SerialNumber))}";

            return fullFolderName.Trim();
        }

        private string SanitizeDeviceName(string deviceName)
        {
            if (string.IsNullOrWhiteSpace(deviceName))
            {
                return string.Empty;
            }

            // Splitting on the invalid characters and joining with no separator deletes them, so
            // "A:B\C" becomes "ABC". Spaces and other valid characters stay.
            var tokens = deviceName.Split(_invalidDeviceNameChars, StringSplitOptions.RemoveEmptyEntries);
            return string.Join("", tokens);
        }

        private string GetHash(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            var md5 = System.Security.Cryptography.MD5.Create();
            // ASCII encoding turns each non-ASCII character into '?', so such inputs are hashed as
            // if they contained question marks.
            var inputBytes = Encoding.ASCII.GetBytes(input);
            var hash = md5.ComputeHash(inputBytes);

            var sb = new StringBuilder();
            foreach (var b in hash)
            {
                sb.Append(b.ToString("X2"));
            }

            var hashString = sb.ToString();

            // An MD5 hash is 16 bytes, or 32 hex characters, so this always keeps the first 7
            // uppercase hex characters.
            return hashString.Length > 7 ? hashString.Substring(0, 7) : hashString;
        }
    }
}
