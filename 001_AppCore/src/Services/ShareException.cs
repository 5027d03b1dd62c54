/*
 * Turns a failed share request into a ShareError category, an optional MaxCount limit and a flag
 * telling the caller to close its form. The WebException constructor reads the response body as
 * JSON and takes its msg text. It then tests that text against known fragments in a fixed order,
 * then checks HTTP status codes, and finally falls back to Unknown. The first match returns
 * immediately, so order decides overlapping cases.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using Core.API;
using Core.Extensions;
using Hub.Common.MessageData;
using Newtonsoft.Json;

namespace App.Core.Services;

[Serializable]
public class ShareException : Exception {
    public ShareException(InsufficientStorageException _) {
        SetUnknown();
    }

    public ShareException(WebException we) {
        if (we.Response == null) {
            SetUnknown();
            return;
        }

        string str;
        using (var s = we.Response.GetResponseStream()) {
            if (s == null) {
                SetUnknown();
                return;
            }

            try {
                // If the body is not JSON, or msg is missing or not a string, str becomes empty,
                // so classification can still reach the status-code checks.
                dynamic obj = JsonConvert.DeserializeObject(new StreamReader(s).ReadToEnd());
                str = (string)obj?.msg ?? string.Empty;
            } catch (Exception) {
                str = string.Empty;
            }
        }

        // API.ShareLinkLimit
        if (str.Contains("Bad Request: ttl parameter exceeds max ttl of this tariff")) {
            ShareError = ShareError.ShareLinkLimit;
            return;
        }

        if (str.Contains("password is disabled")) {
            ShareError = ShareError.PasswordDisabled;
            return;
        }

        // API.MaxCount
        // Example: "Bad Request: Invalid parameter: maxcount: 2147483648, max count is 2147483647"
        if (str.Contains("Bad Request: Invalid parameter: maxcount:")) {
            // In the example message the last space-separated word is "2147483647", which is
            // parsed into MaxCount; a non-numeric last word makes int.Parse throw out of the
            // constructor.
            var words = str.Split(' ');
            var max = int.Parse(words[^1]);
            ShareError = ShareError.MaxCount;
            MaxCount = max;
            return;
        }

        // API.PasswordFormat
        if (str.Contains("Bad Request: Invalid password format") || str.Contains("did not pass the 'optional password' callback")) {
            ShareError = ShareError.PasswordFormat;
            return;
        }

        // API.NoSuchFileOrDirectory
        if (str.Contains("No such file or directory")) {
            ShareError = ShareError.NoSuchFileOrDirectory;
            ShouldCloseForm = true;
            return;
        }

        // API.NotFound0
        if (str.Contains("Not Found: Sharelink") || str.Contains("Not Found: share")) {
            ShareError = ShareError.NotFound0;
            ShouldCloseForm = true;
            return;
        }

        // API.ChangeDangling
        if (str.Contains("Cannot update a dangling")) {
            ShareError = ShareError.ChangeDangling;
            ShouldCloseForm = true;
            return;
        }

        // Both parameter checks need this shared fragment; if neither parameter name matches,
        // control falls through to the status checks.
        if (str.Contains("optional positive integer or empty value")) {
            if (str.Contains("The 'ttl' parameter")) {
                ShareError = ShareError.Ttl;
                return;
            }

            if (str.Contains("The 'maxcount' parameter")) {
                ShareError = ShareError.MaxCount0;
                return;
            }
        }

        // API.BadResourcePermissions
        if (we.HasStatusCode(HttpStatusCode.Forbidden)) {
            if (str.Contains("not readable")) {
                ShareError = ShareError.BadResourcePermissionsRead;
                return;
            }

            if (str.Contains("not writable")) {
                ShareError = ShareError.BadResourcePermissionsWrite;
                return;
            }
        }

        // API.SharePasswordConflict
        if (we.HasStatusCode(HttpStatusCode.Conflict)) {
            ShareError = ShareError.SharePasswordConflict;
            return;
        }

        if (we.HasStatusCode(HttpStatusCode.BadGateway)) {
            ShareError = ShareError.DomainLookupFailure;
            return;
        }

        SetUnknown();
    }

    protected ShareException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }

    /// <summary>
    /// Shared fallback, also used by the storage constructor, which asks the caller to close the
    /// form.
    /// </summary>
    private void SetUnknown() {
        ShareError = ShareError.Unknown;
        ShouldCloseForm = true;
    }

    public ShareError ShareError { get; set; }
    /// <summary>
    /// Set only in the maxcount-limit case and stays zero otherwise.
    /// </summary>
    public int MaxCount { get; set; }
    public bool ShouldCloseForm { get; set; }
}
