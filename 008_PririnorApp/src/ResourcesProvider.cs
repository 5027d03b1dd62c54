/*
 * Exposes this app's localized texts from AppResources, and its fixed links and icon URLs from
 * UrlResources, as properties on top of what BaseResourcesProvider supplies. Each getter reads its
 * resource at the moment it is accessed, so nothing is cached here.
 */
using App.Core.Services;
using Pririnor.App.Resources;


namespace Pririnor.App
{
  public class ResourcesProvider : BaseResourcesProvider, IResourcesProvider
  {    
    public string CameraUploadAutoPlayHandlerText { get { return AppResources.CameraUpload_AutoPlayHandler_Text; } }

    public string TriViewerRootName { get { return AppResources.Settings_TriViewer_RootName; } }

    /// <summary>
    /// Looks up any string in AppResources by name through its ResourceManager, using the current
    /// UI culture; an unknown key gives null rather than an exception.
    /// </summary>
    public string GetAppResourceByKey(string key)
    {
      return AppResources.ResourceManager.GetString(key);
    }

    public string OfficeCloudStorageServiceDisplayName { get { return AppResources.OfficeCloudStorageService_DisplayName; } }

    public string OfficeCloudStorageServiceLearnMoreUrl { get { return UrlResources.OfficeCloudStorageService_LearnMoreUrl; } }

    public string OfficeCloudStorageServiceManageUrl { get { return UrlResources.OfficeCloudStorageService_ManageUrl; } }

    public string OfficeCloudStorageServiceUrl16X16 { get { return UrlResources.OfficeCloudStorageService_Url16x16; } }

    public string OfficeCloudStorageServiceUrl20X20 { get { return UrlResources.OfficeCloudStorageService_Url20x20; } }

    public string OfficeCloudStorageServiceUrl24X24 { get { return UrlResources.OfficeCloudStorageService_Url24x24; } }

    public string OfficeCloudStorageServiceUrl32X32 { get { return UrlResources.OfficeCloudStorageService_Url32x32; } }

    public string OfficeCloudStorageServiceUrl40X40 { get { return UrlResources.OfficeCloudStorageService_Url40x40; } }

    public string OfficeCloudStorageServiceUrl48X48 { get { return UrlResources.OfficeCloudStorageService_Url48x48; } }

    public string IpcFailureText => AppResources.Ipc_Failure_Text;
    
    public string IpcFailureCaption => AppResources.Ipc_Failure_Caption;
  }
}
