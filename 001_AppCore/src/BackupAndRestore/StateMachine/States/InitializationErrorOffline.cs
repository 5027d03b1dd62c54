using Core.Services;

namespace App.Core.BackupAndRestore.StateMachine.States;

/// <summary>
/// Initialization failed for a lost connection; it is retried once the connection is back.
/// </summary>
public class InitializationErrorOffline(IInternetConnectionTester internetConnectionTester)
    : OfflineState(internetConnectionTester, BackupAndRestoreStates.FeatureInitializing);
