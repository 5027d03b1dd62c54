using System.Collections.Generic;

namespace Updater.App.Services
{
    /// <summary>
    /// Represents the interface of a www links dictionary.
    /// </summary>
    public interface IWlpUrlResource
    {    
        /// <summary>
        /// Gets the dictionary of supported languages and the corresponding update error external FAQ url.
        /// </summary>
        /// <returns>The error message FAQ url dictionary.</returns>
        Dictionary<string, string> NotifyErrorMandatoryUpdateFaqRrl { get; }
    }
}
