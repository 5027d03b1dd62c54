// Stands in for the WinForms message-box enums (System.Windows.Forms) that the desktop adapters
// answer with; net10.0 on Linux has no WinForms.
namespace Windows.Common;

public enum MessageBoxButtons { OK, OKCancel, AbortRetryIgnore, YesNoCancel, YesNo, RetryCancel }

public enum MessageBoxIcon { None, Error, Question, Warning, Information }

public enum MessageBoxDefaultButton { Button1, Button2, Button3 }

public enum DialogResult { None, OK, Cancel, Abort, Retry, Ignore, Yes, No }
