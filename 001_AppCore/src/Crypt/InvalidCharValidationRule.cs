/*
 * Container-name rule that fails when the proposed name holds any character the injected path
 * adapter lists as invalid in file names, and reports the failure as PathInvalid.
 */
using System.Linq;
using System.Threading.Tasks;
using Common.Adapter;
namespace App.Core.Crypt;
public class InvalidCharValidationRule : IContainerNameValidationRule
{
    private readonly string _cryptFolderName;
    private readonly IPath _path;
    public InvalidCharValidationRule(string cryptFolderName, IPath path)
    {
        _cryptFolderName = cryptFolderName;
        _path = path;
    }
    public async Task<bool> IsValid()
    {
        return !ContainsInvalidChar(_cryptFolderName);
    }
    public string GetErrorType()
    {
        return "PathInvalid";
    }
    private bool ContainsInvalidChar(string cryptFolderName)
    {
        // Each listed character is tested as a substring, so one match anywhere fails the name,
        // e.g. "a/b" if '/' is listed.
        return _path.GetInvalidFileNameChars().Any(invalidChar =>
            cryptFolderName.Contains(invalidChar.ToString()));
    }
}
