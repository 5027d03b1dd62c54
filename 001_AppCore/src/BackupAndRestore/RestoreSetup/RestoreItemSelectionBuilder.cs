/*
 * Builds the flat list of restore items for a run from a setup config, in a fixed order: selected
 * files first, then images, videos, audios, calendars and contacts.
 */
using System.Collections.Generic;

namespace App.Core.BackupAndRestore.RestoreSetup;

    public class RestoreItemSelectionBuilder : IRestoreItemSelectionBuilder
    {
        public List<RestoreItem> BuildRestoreItemSelection(RestoreSetupConfig restoreSetupConfig)
        {
            var restoreSelection = new List<RestoreItem>();

            // Selected files are added whatever DoFilesRestore says, while each later category is
            // added only when its flag is set; AddRange throws if a list it is given is null.
            restoreSelection.AddRange(restoreSetupConfig.SelectedFiles);

            if (restoreSetupConfig.DoImageRestore)
            {
                restoreSelection.AddRange(restoreSetupConfig.Images);
            }

            if (restoreSetupConfig.DoVideosRestore)
            {
                restoreSelection.AddRange(restoreSetupConfig.Videos);
            }

            if (restoreSetupConfig.DoAudiosRestore)
            {
                restoreSelection.AddRange(restoreSetupConfig.Audios);
            }
            
            if (restoreSetupConfig.DoCalendarsRestore)
            {
                restoreSelection.AddRange(restoreSetupConfig.Calendars);
            }

            if (restoreSetupConfig.DoContactsRestore)
            {
                restoreSelection.AddRange(restoreSetupConfig.Contacts);
            }

            return restoreSelection;
        }
    }
