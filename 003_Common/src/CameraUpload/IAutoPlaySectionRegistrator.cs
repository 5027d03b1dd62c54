using Common.Adapter;

namespace Common.CameraUpload
{
    /// <summary>
    /// Writes and clears the control panel AutoPlay sections.
    /// </summary>
    public interface IAutoPlaySectionRegistrator
    {
        /// <summary>        
        /// Override the Control Panel AutoPlay associations for the system.
        /// https://docs.microsoft.com/en-us/windows/win32/shell/auto-trigger#overriding-existing-system-event-handlers
        /// 
        /// Note that Windows 7 does not support MediaArrived, so not adding AutoRun for Windows 7.
        /// https://docs.microsoft.com/en-us/windows/win32/shell/auto-trigger#wpd
        /// </summary>
        void OverrideControlPanelAssociations(IRegistryKey rootKey, AutoPlayConfiguration conf);

        /// <summary>
        /// Clear out any pre existing associations for the configuration's content type.
        /// </summary>
        void ClearControlPanelAssociations (IRegistryKey autoPlayHandlersKey, string sectionName, string handlerPrefix);
    }
}
