using System.Collections.Generic;
using Common.Infrastructure;

namespace Common.Services.IconIdentifierService
{
    /// <summary>
    /// Adds or removes blanks in a list of key names to rename.
    /// </summary>
    [NoIocRegistrationRequired]
    public interface IIconIdentifierService
    {
        void AddBlanks(List<string> keysToRename);
        void RemoveBlanks(List<string> keysToRename);
    }
}
