namespace Updater.App.ErrorMessages
{
    /// <summary>
    /// Error Message View Interface
    /// Defines the representation of a upd./exe error message window
    /// </summary>
    public interface IErrorMessageView : System.IDisposable
    {
        /// <summary>
        /// Gets or sets the upd./exe error message's icon
        /// </summary>
        System.Drawing.Icon Icon { get; set; }
        
        /// <summary>
        /// Gets or sets the upd./exe error message's text
        /// </summary>
        string ErrorMessageText { get; set; }
        
        /// <summary>
        /// Gets or sets the upd./exe error message's title
        /// </summary>
        string ErrorMessageTitle { get; set; }
        
        /// <summary>
        /// Sets the upd./exe error message's image
        /// </summary>
        System.Drawing.Icon ErrorMessageImage { set; }
        
        /// <summary>
        /// Gets or sets the URL to "update external error FAQ" website.
        /// </summary>
        string FAQUrl { get; set; }
        
        /// <summary>
        /// Gets or sets the FAQ button text of the upd./exe error message.
        /// </summary>
        string FAQButtonText { get; set; }

        /// <summary>
        /// Gets or sets the OK button text of the upd./exe error message.
        /// </summary>
        string OKButtonText { get; set; }
        
        /// <summary>
        /// Closes the upd./exe error message window.
        /// </summary>
        void Close();

        /// <summary>
        /// Shows the upd./exe error message window as dialog.
        /// </summary>
        /// <returns>Modal dialog result</returns>
        System.Windows.Forms.DialogResult ShowDialog();
    }
}
