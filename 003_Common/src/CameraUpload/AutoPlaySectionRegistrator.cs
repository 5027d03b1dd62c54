using System;
using System.Linq;
using Common.Adapter;

namespace Common.CameraUpload
{
    /// <summary>
    /// The user's AutoPlay choices per event live in two sections of the per-user AutoPlay key:
    /// the chosen handler and the default selection. Overriding puts this app's handler into both.
    /// </summary>
    public class AutoPlaySectionRegistrator : IAutoPlaySectionRegistrator
    {
        internal static readonly string[] Sections = { "UserChosenExecuteHandlers", "EventHandlersDefaultSelection" };
        internal static readonly string[] Events = AutoPlayRegistrator.NonWpdEvents.Append(AutoPlayRegistrator.WpdEvent).ToArray();

        public void OverrideControlPanelAssociations(IRegistryKey rootKey, AutoPlayConfiguration conf)
        {
            foreach (var section in Sections)
            {
                foreach (var autoPlayEvent in Events)
                {
                    var handler = autoPlayEvent == AutoPlayRegistrator.WpdEvent
                        ? AutoPlayRegistrator.WpdHandler(conf)
                        : AutoPlayRegistrator.NonWpdHandler(conf);
                    var sectionName = $@"{section}\{autoPlayEvent}";
                    ClearControlPanelAssociations(rootKey, sectionName, conf.AppName);
                    using var key = rootKey.OpenSubKey(sectionName, true) ?? rootKey.CreateSubKey(sectionName);
                    key.SetValue(string.Empty, handler);
                }
            }
        }

        /// <summary>
        /// Deletes the section's values whose name starts with the prefix, and its default value
        /// when that names a handler with the prefix.
        /// </summary>
        public void ClearControlPanelAssociations(IRegistryKey autoPlayHandlersKey, string sectionName, string handlerPrefix)
        {
            using var section = autoPlayHandlersKey.OpenSubKey(sectionName, true);
            if (section == null)
            {
                return;
            }

            foreach (var name in section.GetValueNames())
            {
                var isOwn = name.Length == 0
                    ? (section.GetValue(name) as string ?? string.Empty).StartsWith(handlerPrefix, StringComparison.OrdinalIgnoreCase)
                    : name.StartsWith(handlerPrefix, StringComparison.OrdinalIgnoreCase);
                if (isOwn)
                {
                    section.DeleteValue(name, false);
                }
            }
        }
    }
}
