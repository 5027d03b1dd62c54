/*
 * Contract for mapping a source path under a multifolder to its export location below a target.
 */
namespace MultifolderFeature.Crypt;

public interface ICryptExportPathQuery
{
    string GetPath(string source, string target);
}
