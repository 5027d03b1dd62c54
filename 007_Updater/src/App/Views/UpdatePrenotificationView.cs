/*
 * Builds the prenotification window in code from the presenter's page HTML and starting checkbox
 * state, plus three resource texts.
 */
using System;
using System.Windows.Forms;
using Updater.App.Presenters;
using Updater.App.Services;

namespace Updater.App.Views
{
    /// <summary>
    /// Shows the prenotification page with install and cancel buttons and the silent-updates
    /// option; every user action goes to the presenter.
    /// </summary>
    public class UpdatePrenotificationView : Form, IUpdatePrenotificationView
    {
        public UpdatePrenotificationView(IUpdatePrenotificationPresenter presenter, ICustomResourceManager resources)
        {
            // A null page from the presenter is shown as empty text.
            var web = new WebBrowser { Dock = DockStyle.Fill, DocumentText = presenter.WebContainerHtml() ?? string.Empty };
            // Checked is set here, before the handler below is attached, so the starting value
            // does not report a change to the presenter.
            var silent = new CheckBox { Text = resources.GetValue("silent_updates_checkbox_text"), Checked = presenter.InitialSilentUpdatesCheckedValue(), AutoSize = true };
            silent.CheckedChanged += (s, e) => presenter.SilentUpdatesChanged(silent.Checked);
            var accept = new Button { Text = resources.GetValue("accept_button_text"), AutoSize = true };
            accept.Click += (s, e) => presenter.UserAccepts();
            var reject = new Button { Text = resources.GetValue("reject_button_text"), AutoSize = true };
            reject.Click += (s, e) => presenter.UserRejects();
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            // Right-to-left flow puts reject at the far right, then accept, then the checkbox.
            bar.Controls.AddRange(new Control[] { reject, accept, silent });
            Controls.Add(web);
            Controls.Add(bar);
            Width = 640;
            Height = 480;
            StartPosition = FormStartPosition.CenterScreen;
            // Enter clicks accept and Esc clicks reject, so keys reach the presenter the same way
            // as mouse clicks.
            AcceptButton = accept;
            CancelButton = reject;
        }
    }
}
