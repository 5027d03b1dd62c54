/*
 * Reports progress as an integer percent, along with the sender.
 */
namespace App.Core.Services;

public delegate void ProgressChanged(object sender, int percent);
