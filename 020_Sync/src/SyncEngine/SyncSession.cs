/*
 * Holds the per-run state shared by the sync steps: whether pids are being rebuilt (false at
 * start) and the transfer totals.
 */
using Core.Sync;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public class SyncSession : ISyncSession
{
	public SyncSession()
	{
		PidRebuild = false;
		SyncTransferInfo = new SyncTransferInfo();
	}

	public bool PidRebuild { get; set; }
	public SyncTransferInfo SyncTransferInfo { get; }
}
