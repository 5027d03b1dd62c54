/*
 * Writes and removes the registry entries that offer the app in Windows AutoPlay. The Register
 * methods write the HKLM ProgId and handler keys, and the Associate methods list the handlers
 * under AutoPlay events. RegisterControlPanelAssociations makes them the user's HKCU choice
 * through the section registrator. The Remove methods delete the HKLM class subtree and clear the
 * HKCU choices. Handler and ProgId names all derive from AppName, so registering, checking,
 * updating and removing must see the same AppName.
 */
using Common.Adapter;
using Common.Services.RegistryService;

namespace Common.CameraUpload
{
    /// <summary>
    /// Writes the AutoPlay handlers of the Windows Explorer into the registry: a ProgId whose
    /// import verb starts the app with /autoplay and the device path, a handler that names it, and the events
    /// that offer the handler. The non-WPD handler serves volumes (memory cards, USB sticks), the
    /// WPD one phones and cameras.
    /// </summary>
    public class AutoPlayRegistrator : IAutoPlayRegistrator
    {
        /// <summary>
        /// Relative to the HKLM root, so the ProgIds written below it apply machine-wide.
        /// </summary>
        private const string ClassesPath = @"SOFTWARE\Classes";
        /// <summary>
        /// Used under HKLM for handlers and events, and under HKCU for the user's choices.
        /// </summary>
        internal const string AutoPlayHandlersPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers";
        private const string Verb = "import";
        /// <summary>
        /// Volume events. AutoPlaySectionRegistrator.Events appends WpdEvent to these, so changing
        /// this list also changes which user-choice sections are written and cleared.
        /// </summary>
        internal static readonly string[] NonWpdEvents = { "ShowPicturesOnArrival", "PlayVideoFilesOnArrival", "MixedContentOnArrival" };
        internal const string WpdEvent = "MediaArrival";

        private readonly IRegistryService _registryService;
        private readonly IAutoPlaySectionRegistrator _sectionRegistrator;

        public AutoPlayRegistrator(IRegistryService registryService, IAutoPlaySectionRegistrator sectionRegistrator)
        {
            _registryService = registryService;
            _sectionRegistrator = sectionRegistrator;
        }

        /// <summary>
        /// For an AppName of Foo, this gives FooAutoPlayHandler and FooWpdAutoPlayHandler, with
        /// ProgIds Foo.AutoPlay and Foo.WpdAutoPlay. All of them start with AppName, which is what
        /// the prefix match in RemoveHkcuEntries relies on.
        /// </summary>
        internal static string NonWpdHandler(AutoPlayConfiguration c) => c.AppName + "AutoPlayHandler";
        internal static string WpdHandler(AutoPlayConfiguration c) => c.AppName + "WpdAutoPlayHandler";
        private static string NonWpdProgId(AutoPlayConfiguration c) => c.AppName + ".AutoPlay";
        private static string WpdProgId(AutoPlayConfiguration c) => c.AppName + ".WpdAutoPlay";

        public void AddHklmEntries(string classesHandlerName, string appFilePath)
        {
            using var command = Create(_registryService.GetHklmRegKey(), $@"{ClassesPath}\{classesHandlerName}\shell\{Verb}\command");
            // The shell puts the device path in place of %1. Both paths are quoted so that spaces
            // survive.
            command.SetValue(string.Empty, $"\"{appFilePath}\" /autoplay \"%1\"");
        }

        public void RegisterWpdHandler(AutoPlayConfiguration configuration) =>
            RegisterHandler(configuration, WpdHandler(configuration), WpdProgId(configuration));

        public void RegisterNonWpdHandler(AutoPlayConfiguration configuration) =>
            RegisterHandler(configuration, NonWpdHandler(configuration), NonWpdProgId(configuration));

        /// <summary>
        /// Binds the WPD handler to MediaArrival through a triggered handler key whose
        /// BaseHandlers value names the handler.
        /// </summary>
        public void AssociateWpdHandler(AutoPlayConfiguration configuration)
        {
            var handler = WpdHandler(configuration);
            // The handler is written twice: here under TriggeredEvents, with BaseHandlers naming
            // itself, and below under EventHandlers\MediaArrival.
            using var triggered = Create(_registryService.GetHklmRegKey(), $@"{AutoPlayHandlersPath}\TriggeredEvents\{WpdEvent}\{handler}");
            triggered.SetValue("BaseHandlers", handler);
            using var eventKey = Create(_registryService.GetHklmRegKey(), $@"{AutoPlayHandlersPath}\EventHandlers\{WpdEvent}");
            // Under EventHandlers the value name lists the handler, so the data stays empty.
            eventKey.SetValue(handler, string.Empty);
        }

        public void AssociateNonWpdHandler(AutoPlayConfiguration configuration)
        {
            foreach (var autoPlayEvent in NonWpdEvents)
            {
                using var eventKey = Create(_registryService.GetHklmRegKey(), $@"{AutoPlayHandlersPath}\EventHandlers\{autoPlayEvent}");
                // Each of the three volume events gets the same empty-valued entry named after the
                // handler.
                eventKey.SetValue(NonWpdHandler(configuration), string.Empty);
            }
        }

        public void RegisterControlPanelAssociations(AutoPlayConfiguration configuration)
        {
            // Opens or creates the HKCU key, since the section registrator opens or creates its
            // sections below it.
            using var autoPlayHandlers = Create(_registryService.GetHkcuRegKey(), AutoPlayHandlersPath);
            _sectionRegistrator.OverrideControlPanelAssociations(autoPlayHandlers, configuration);
        }

        public bool AutoPlayHandlersAreRegistered(AutoPlayConfiguration configuration)
        {
            // This is null when no handler key was ever written, and the check then returns false.
            using var handlers = _registryService.GetHklmRegKey().OpenSubKey($@"{AutoPlayHandlersPath}\Handlers");
            // Both handlers must exist, so a half-finished registration counts as unregistered.
            return handlers != null
                   && _registryService.IsSubKeyExists(handlers, NonWpdHandler(configuration))
                   && _registryService.IsSubKeyExists(handlers, WpdHandler(configuration));
        }

        /// <summary>
        /// Only handlers that exist get the new text.
        /// </summary>
        public void TryUpdateAutoHandlerText(AutoPlayConfiguration configuration)
        {
            foreach (var handler in new[] { NonWpdHandler(configuration), WpdHandler(configuration) })
            {
                // Opened writable. A missing key gives null and is skipped, so this never creates
                // a handler.
                using var key = _registryService.GetHklmRegKey().OpenSubKey($@"{AutoPlayHandlersPath}\Handlers\{handler}", true);
                key?.SetValue("Action", configuration.HandlerText);
            }
        }

        public void RemoveHklmEntries(string wpdHandlerClassesKeyName)
        {
            using var classes = _registryService.GetHklmRegKey().OpenSubKey(ClassesPath, true);
            if (classes != null)
            {
                // Deletes only the named Classes subtree; the HKLM AutoPlayHandlers entries stay.
                _registryService.DeleteSubKeyTree(classes, wpdHandlerClassesKeyName);
            }
        }

        /// <summary>
        /// appName acts as a case-insensitive prefix. Any value in the user's sections whose name,
        /// or whose default handler, starts with it is deleted.
        /// </summary>
        public void RemoveHkcuEntries(string appName)
        {
            // Opening rather than creating leaves a user who has no AutoPlay choices untouched.
            using var autoPlayHandlers = _registryService.GetHkcuRegKey().OpenSubKey(AutoPlayHandlersPath, true);
            if (autoPlayHandlers == null)
            {
                return;
            }

            // Two sections times four events gives eight subkeys to clear.
            foreach (var section in AutoPlaySectionRegistrator.Sections)
            {
                foreach (var autoPlayEvent in AutoPlaySectionRegistrator.Events)
                {
                    _sectionRegistrator.ClearControlPanelAssociations(autoPlayHandlers, $@"{section}\{autoPlayEvent}", appName);
                }
            }
        }

        /// <summary>
        /// The ProgId carries no DefaultIcon, so Explorer shows the plain drive icon for the
        /// device.
        /// </summary>
        private void RegisterHandler(AutoPlayConfiguration configuration, string handler, string progId)
        {
            // Writes the import command first, which creates the ProgId key that the next open
            // looks for.
            AddHklmEntries(progId, configuration.AppFilePath);
            using (var progIdKey = _registryService.GetHklmRegKey().OpenSubKey($@"{ClassesPath}\{progId}", true))
            {
                // Passing false means a fresh ProgId without the value raises no error.
                progIdKey?.DeleteValue("DefaultIcon", false);
            }

            using var handlerKey = Create(_registryService.GetHklmRegKey(), $@"{AutoPlayHandlersPath}\Handlers\{handler}");
            handlerKey.SetValue("Action", configuration.HandlerText);
            handlerKey.SetValue("Provider", configuration.AppName);
            // Icon index 0 of the app's executable.
            handlerKey.SetValue("DefaultIcon", $"{configuration.AppFilePath},0");
            // InvokeProgID and InvokeVerb tie the handler to the ProgId's import command written
            // above.
            handlerKey.SetValue("InvokeProgID", progId);
            handlerKey.SetValue("InvokeVerb", Verb);
        }

        /// <summary>
        /// Open-or-create, so writes succeed on a first registration and on repeated ones.
        /// </summary>
        private IRegistryKey Create(IRegistryKey root, string path) => _registryService.OpenOrCreateSubRegKey(root, path);
    }
}
