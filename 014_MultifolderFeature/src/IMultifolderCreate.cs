/*
 * Contract for the add flow: preparing wizard data for a folder, then creating the multifolder
 * through either the add route or the merge route.
 */
using App.Core;
using Core.MultifolderInterfaces;

namespace MultifolderFeature;

public interface IMultifolderCreate
{
    Task<MultifolderAddWizardData> PrepareAdd(string folderPath);
    Task<MultifolderAddResult> ByAdd(string folderPath);
    Task<MultifolderAddResult> ByMerge(string folderPath);
}
