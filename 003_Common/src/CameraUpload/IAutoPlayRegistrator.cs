using Common.Adapter;

namespace Common.CameraUpload
{
    public interface IAutoPlayRegistrator
    {
        /// <summary>
        /// Writes machine-wide entries for the named handler and executable path.
        /// </summary>
        void AddHklmEntries(string classesHandlerName, string appFilePath);

        /// <summary>
        /// Registers the specified WPD event handler with the system.
        /// The WPD event handler is used to handle AutoPlay events for devices. 
        /// The MediaArrival WPD event is triggered when a device implementing
        /// the Picture Trasnfer Protocol (PTP) is connected to the system.
        /// The WPD event handler is registered by adding specific values
        /// and keys in the HKLM ProgId and HKCU file associations registry.
        /// The associations for the custom AutoPlay program are contained
        /// in the handler's configuration.
        /// In addition, the file associations needed by the manufacturer specific
        /// protocol defined by the handler should also be present in the
        /// ProgId file associations registry.
        /// In the ProgId, we are also removing the icon association that is used
        /// in the Folders view to visually identify the handler type.
        /// This allows the shell app (Explorer) to use the folder icon for any
        /// PTP device tagged as a Root of Trust device. This is done to avoid
        /// showing similar but different icons in the Folders viecw to the user.
        /// The folder icon will likely have a more exclusive appearance by not
        /// having any special tagged icon and more consistent appearance with other
        /// drive folder icons.
        /// </summary>
        void RegisterWpdHandler(AutoPlayConfiguration configuration);

        /// <summary>
        /// Registers the specified non-WPD event handler with the system.
        /// The non-WPD event handler is used to handle AutoPlay events for devices.
        /// Adding non-WPD AutoPlay handler registrators are required to support
        /// non-WPD volumes like removable storage devices.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/ee872119(v=vs.85).aspx
        /// The non-WPD event handler is registered by adding specific values
        /// in the HKLM ProgId and Handlers registry.
        /// The associations for the custom AutoPlay program are contained
        /// in the handler's configuration.
        /// In addition, in the ProgId, we are also removing the icon association
        /// that is used in the Folders view to visually identify the handler type.
        /// This allows the shell app (Explorer) to use the folder icon for any
        /// removable drive instead of a special Agent folder icon that is similar
        /// but different than other drive folder icons.
        /// </summary>
        void RegisterNonWpdHandler(AutoPlayConfiguration configuration);

        /// <summary>
        /// Associates (Binds) the WPD event handler to a Triggered ProgId Handler subkey for the
        /// MediaArrived event.  A Triggered ProgId Handler subkey serves to associate (bind)
        /// the WPD event handler ProgId value to AutoPlay events.  To do this we a new ProgId Handler
        /// subkey under HKLM\Software\Classes and set it's ProgID to the appropriate WPD event handler
        /// ProgId.  This subkey is bound to the MediaArrived AutoPlay event by adding the MediaArrival
        /// subkey under the TriggeredEvents AutoPlayHandlers subkey and add the BaseHandlers named value
        /// and set it to the full name of the AutoPlay handler subkey that was added under ProgID.
        /// 
        /// Note that Windows 7 does not support MediaArrived, so if the operating system is Windows 7
        /// or earlier, we need to create different subkeys with different event names.
        /// 
        /// https://docs.microsoft.com/en-us/windows/win32/shell/auto-trigger#wpd
        /// 
        /// AutoPlay UI
        /// https://docs.microsoft.com/en-us/windows/win32/shell/auto-ui
        /// AutoPlay UI - Triggered Interactive Handlers
        /// https://docs.microsoft.com/en-us/windows/win32/shell/auto-trigger#triggered-interactive-handlers-guid-strings
        ///
        /// </summary>
        void AssociateWpdHandler(AutoPlayConfiguration configuration);

        /// <summary>
        /// Associates (Binds) the non-WPD event handler to a Triggered Event Types subkey for the
        /// PlayMediaFilesOnArrivalContentTypeHandler event.  A Triggered ProgId Handler subkey serves to
        /// associate (bind) the non-WPD event handler KeyProvider subkey value to AutoPlay events.  To do
        /// this we a new ProgId Handler subkey under HKLM\Software\Classes and set it's ProgID to the appropriate
        /// ProgID value which is the same value used my the WPD event handlers.  Finally, we add the
        /// ContentHandler subkey under the TriggeredEvents AutoPlayHandlers\PlayMediaFilesOnArrivalContentTypeHandler
        /// subkey and add the Launch named value and set it to the full name of the custom
        /// non-WPD AutoPlay event handler.
        /// 
        /// Adding non-WPD AutoPlay handler associations are required to support non-WPD volumes like removable
        /// storage devices.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/ee872119(v=vs.85).aspx
        ///
        /// https://docs.microsoft.com/en-us/windows/win32/shell/auto-events-types
        /// https://docs.microsoft.com/en-us/windows/win32/shell/auto-trigger#triggered-ui-guid-strings
        ///
        /// The Shell.ContentHandler Class
        /// https://docs.microsoft.com/en-us/windows/win32/shell/auto-ui#contenthandlershellcontenthandler-class 
        /// </summary>
        void AssociateNonWpdHandler(AutoPlayConfiguration configuration);

        /// <summary>
        /// Registers AutoPlay event handlers for various overall system events.
        /// https://docs.microsoft.com/en-us/windows/win32/shell/auto-events-types
        ///
        /// Note that Windows 7 does not support MediaArrived, so not adding AutoRun for Windows 7.
        /// https://docs.microsoft.com/en-us/windows/win32/shell/auto-trigger#wpd
        /// </summary>
        void RegisterControlPanelAssociations(AutoPlayConfiguration configuration);

        /// <summary>
        /// Reports whether the handlers for this configuration are already present.
        /// </summary>
        bool AutoPlayHandlersAreRegistered(AutoPlayConfiguration configuration);

        /// <summary>
        /// Tries to update the handler display text.
        /// </summary>
        void TryUpdateAutoHandlerText(AutoPlayConfiguration configuration);

        /// <summary>
        /// Removes the machine-wide handler entries.
        /// </summary>
        void RemoveHklmEntries(string wpdHandlerClassesKeyName);

        /// <summary>
        /// Removes the per-user entries for the named app.
        /// </summary>
        void RemoveHkcuEntries(string appName);        
    }
}
