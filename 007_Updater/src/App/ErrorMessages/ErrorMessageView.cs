/*
 * Builds the error dialog in code and lets a presenter fill its title, text, icon and button texts
 * through properties; both button clicks hand the presenter this same view.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Updater.App.ErrorMessages
{
    /// <summary>
    /// Error dialog with an image, a text, an OK and a FAQ button; the clicks go to the presenter.
    /// </summary>
    public class ErrorMessageView : Form, IErrorMessageView
    {
        private readonly PictureBox _image = new PictureBox { Dock = DockStyle.Left, Width = 48, SizeMode = PictureBoxSizeMode.CenterImage };
        private readonly Label _text = new Label { Dock = DockStyle.Fill, Padding = new Padding(8) };
        private readonly Button _ok = new Button { AutoSize = true };
        private readonly Button _faq = new Button { AutoSize = true };

        public ErrorMessageView(IErrorMessagePresenter presenter)
        {
            _ok.Click += (s, e) => presenter.OnOKButtonClicked(this);
            _faq.Click += (s, e) => presenter.OnFAQButtonClicked(this);
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            bar.Controls.AddRange(new Control[] { _ok, _faq });
            // The Fill text is added before the docked image and bar, so WinForms docks it last
            // into the space they leave; reversing the order lets the text cover them.
            Controls.Add(_text);
            Controls.Add(_image);
            Controls.Add(bar);
            Width = 480;
            Height = 200;
            StartPosition = FormStartPosition.CenterScreen;
            // Enter presses OK and so reaches the presenter too.
            AcceptButton = _ok;
        }

        public string ErrorMessageText { get => _text.Text; set => _text.Text = value; }
        public string ErrorMessageTitle { get => Text; set => Text = value; }
        /// <summary>
        /// Write-only; null clears the picture.
        /// </summary>
        public Icon ErrorMessageImage { set => _image.Image = value?.ToBitmap(); }
        /// <summary>
        /// Only stored; the view never opens it itself.
        /// </summary>
        public string FAQUrl { get; set; }
        public string FAQButtonText { get => _faq.Text; set => _faq.Text = value; }
        public string OKButtonText { get => _ok.Text; set => _ok.Text = value; }
    }
}
