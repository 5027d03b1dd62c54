/*
 * Wraps one Windows Forms tray icon behind INotifyIcon, forwarding each property and the balloon
 * call to it unchanged.
 */
using System.Drawing;
using Updater.App.Main;
using Updater.Common;
using Updater.Common.Logging;

namespace Updater.App.Adapter
{
    public class NotifyIconAdapter : INotifyIcon
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so all settings made through this
        /// adapter apply to the same tray icon.
        /// </summary>
        private readonly System.Windows.Forms.NotifyIcon _instance;

        public NotifyIconAdapter()
        {
            _instance = new System.Windows.Forms.NotifyIcon();
        }

        public System.Windows.Forms.ToolTipIcon BalloonTipIcon
        {
            get
            {
                return _instance.BalloonTipIcon;
            }
            set
            {
                _instance.BalloonTipIcon = value;
            }
        }

        public string BalloonTipText
        {
            get
            {
                return _instance.BalloonTipText;
            }
            set
            {
                _instance.BalloonTipText = value;
            }
        }

        public string BalloonTipTitle
        {
            get
            {
                return _instance.BalloonTipTitle;
            }
            set
            {
                _instance.BalloonTipTitle = value;
            }
        }

        public System.Drawing.Icon Icon
        {
            get
            {
                return _instance.Icon;
            }
            set
            {
                _instance.Icon = value;
            }
        }

        /// <summary>
        /// Setting this to true is what places the icon in the notification area; until then
        /// nothing is shown.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _instance.Visible;
            }
            set
            {
                _instance.Visible = value;
            }
        }

        /// <summary>
        /// Set BalloonTipText first: the underlying call throws ArgumentException when that text is
        /// empty, and ArgumentOutOfRangeException for a negative timeout.
        /// </summary>
        public void ShowBalloonTip(int timeout)
        {
            _instance.ShowBalloonTip(timeout);
        }
    }
}
