/*
 * Container-name rule that applies the inherited reserved Windows file name check to the name
 * given at construction, and reports failures as ReservedName.
 */
using System.Threading.Tasks;
using Core.Services;
namespace App.Core.Crypt;
public class ReservedNameValidationRule : ReservedWindowsFileNameValidation, IContainerNameValidationRule
{
    private readonly string _name;
    public ReservedNameValidationRule(string name)
    {
        _name = name;
    }
    public async Task<bool> IsValid()
    {
        return ValidateName(_name);
    }
    public string GetErrorType()
    {
        return "ReservedName";
    }
}
