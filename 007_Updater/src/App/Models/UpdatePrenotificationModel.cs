/*
 * Carries the update payload, the prenotification HTML, and the accept and silent-update choices
 * the presenter records.
 */
using Updater.Common.Models;

namespace Updater.App.Models
{
    public class UpdatePrenotificationModel
    {
        public UpdateConfigPayload UpdateConfigPayload { get; set; }
        public bool UserHasAccepted { get; set; }
        public bool SilentUpdatesEnabled { get; set; }
        public string UpdatePrenotificationHtml { get; set; }
    }
}
