/*
 * Puts a Windows Forms window behind an interface that extends ISynchronizeInvoke. Callers can
 * show, hide, close and activate it, and can marshal calls to its UI thread, without holding a
 * concrete Form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Updater.App.Forms.Interfaces
{
    /// <summary>
    /// Cross-platform form interface
    /// Differences between Win, macOs and Linux UI mainly demands abstract handling
    /// </summary>
    public interface IForm : ISynchronizeInvoke
    {
        /// <summary>
        /// Any call to these one-argument overloads raises an Obsolete compiler warning. The
        /// warning points callers to the ISynchronizeInvoke versions, which also take an argument
        /// array.
        /// </summary>
        [Obsolete("Don't invoke on IForm. Use ISynchronizeInvoke.Invoke instead.")]
        object Invoke(Delegate action);
        [Obsolete("Don't invoke on IForm. Use ISynchronizeInvoke.BeginInvoke instead.")]
        IAsyncResult BeginInvoke(Delegate action);

        /// <summary>
        /// Closing is cancellable: a handler that sets Cancel to true keeps the window open.
        /// FormClosed is raised only after the window has actually closed.
        /// </summary>
        event CancelEventHandler Closing;

        DialogResult ShowDialog();
        void Show();
        void Hide();
        void Dispose();
        void Close();
    
        bool IsDisposed { get; }
        bool Disposing { get; }
        bool Visible { get; set; }

        void Activate();
        event FormClosedEventHandler FormClosed;

        bool Enabled { get; set; }
        bool TopMost { get; set; }
    }
}
