/*
 * Mirrors the tray notification icon members the updater uses: balloon tip text, title, icon,
 * visibility and showing the tip.
 */
namespace Updater.App.Adapter
{
    public interface INotifyIcon
    {
        System.Windows.Forms.ToolTipIcon BalloonTipIcon { get; set; }
        string BalloonTipText { get; set; }
        string BalloonTipTitle { get; set; }
        System.Drawing.Icon Icon { get; set; }
        bool Visible { get; set; }
        void ShowBalloonTip(int timeout);
    }
}
