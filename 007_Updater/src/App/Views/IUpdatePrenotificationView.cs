using Updater.App.Forms.Interfaces;

namespace Updater.App.Views
{
    /// <summary>
    /// The prenotification window; the presenter runs it as the application's main form.
    /// </summary>
    public interface IUpdatePrenotificationView : IForm
    {
    }
}
