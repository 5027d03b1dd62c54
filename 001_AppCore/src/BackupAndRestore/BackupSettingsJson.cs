/*
 * Keeps backup settings as two copies: a committed one that every getter reads and a working copy
 * that the setters and path methods write. Each setter compares the new value with the committed
 * one and queues the property name only when it differs. Save validates the working copy's name,
 * makes it the committed copy, writes it to the JSON file and then raises PropertyChanged for each
 * queued name. Load must finish before any other member is used, or GuardNotInitialized throws.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using App.Core.Services;
using Common.Adapter;

namespace App.Core.BackupAndRestore;

public class BackupSettingsJson : IBackupSettingsJson, INotifyPropertyChanged
{
    /// <summary>
    /// Static, so it serialises Load across every instance, not just this one; no other member
    /// takes it.
    /// </summary>
    private static readonly SemaphoreSlim SettingsLoadSemaphoreSlim = new SemaphoreSlim(initialCount: 1, maxCount: 1);

    private readonly IFile _fileAdapter;
    private readonly IBackupSettingsValidator _backupSettingsValidator;
    private readonly IJsonSerializationService _serializationService;
    private readonly IBackupSettingsJsonPathProvider _backupSettingsJsonPathProvider;

    /// <summary>
    /// Committed settings, null until Load runs; getters and change checks read only this copy.
    /// </summary>
    private BackupSettings? _settings;
    /// <summary>
    /// Pending edits, pushed into _settings only when Save passes validation.
    /// </summary>
    private BackupSettings? _workingCopy;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Names waiting to be raised on the next Save; EnqueueChange keeps them unique, so each fires
    /// once per Save.
    /// </summary>
    private readonly Queue<string> _changedProperties = new Queue<string>();

    public BackupSettingsJson(
        IJsonSerializationService serializationService,
        IFile fileAdapter,
        IBackupSettingsValidator backupSettingsValidator,
        IBackupSettingsJsonPathProvider backupSettingsJsonPathProvider)
    {
        _serializationService = serializationService;
        _fileAdapter = fileAdapter;
        _backupSettingsValidator = backupSettingsValidator;
        _backupSettingsJsonPathProvider = backupSettingsJsonPathProvider;
    }

    public bool RemoveDeletedFilesInBackup
    {
        get
        {
            GuardNotInitialized();
            return _settings!.RemoveDeletedFilesInBackup;
        }

        set
        {
            GuardNotInitialized();
            // The check is against the committed value, so setting a value back to its saved state
            // still writes the working copy and undoes the pending edit.
            if (value == _settings!.RemoveDeletedFilesInBackup)
            {
                // no change
                _workingCopy!.RemoveDeletedFilesInBackup = value;
                return;
            }

            // With no argument, CallerMemberName supplies "RemoveDeletedFilesInBackup" as the
            // queued name.
            EnqueueChange();
            _workingCopy!.RemoveDeletedFilesInBackup = value;
        }
    }

    public ScheduleFrequency ScheduleFrequency
    {
        get
        {
            GuardNotInitialized();
            return _settings!.ScheduleDefinition.Frequency;
        }

        set
        {
            GuardNotInitialized();
            if (value == _settings!.ScheduleDefinition.Frequency)
            {
                // no change
                _workingCopy!.ScheduleDefinition.Frequency = value;
                return;
            }

            EnqueueChange();
            _workingCopy!.ScheduleDefinition.Frequency = value;
        }
    }

    public int ScheduledHourOfDay
    {
        get
        {
            GuardNotInitialized();
            return _settings!.ScheduleDefinition.HourOfDay;
        }

        set
        {
            GuardNotInitialized();
            if (value == _settings!.ScheduleDefinition.HourOfDay)
            {
                // no change
                _workingCopy!.ScheduleDefinition.HourOfDay = value;
                return;
            }

            EnqueueChange();
            _workingCopy!.ScheduleDefinition.HourOfDay = value;
        }
    }

    public DayOfWeek? ScheduledDayOfWeek
    {
        get
        {
            GuardNotInitialized();
            return _settings!.ScheduleDefinition.DayOfWeek;
        }

        set
        {
            GuardNotInitialized();
            if (value == _settings!.ScheduleDefinition.DayOfWeek)
            {
                // no change
                _workingCopy!.ScheduleDefinition.DayOfWeek = value;
                return;
            }

            EnqueueChange();
            _workingCopy!.ScheduleDefinition.DayOfWeek = value;
        }
    }

    public string Name
    {
        get
        {
            GuardNotInitialized();
            return _settings!.Name;
        }

        set
        {
            GuardNotInitialized();
            if (value == _settings!.Name)
            {
                // no change
                _workingCopy!.Name = value;
                return;
            }

            EnqueueChange();
            _workingCopy!.Name = value;
        }
    }

    public ReadOnlyCollection<string> BackupRootpaths
    {
        get
        {
            GuardNotInitialized();
            // Wraps the committed list, so paths passed to SetRootPaths do not show here until
            // Save.
            return new ReadOnlyCollection<string>(_settings!.BackupRootPaths);
        }
    }

    public ReadOnlyCollection<string> BackupFilepaths
    {
        get
        {
            GuardNotInitialized();
            return new ReadOnlyCollection<string>(_settings!.BackupFilePaths);
        }
    }

    private void EnqueueChangeForBackupRootPaths(List<string> expectedPaths)
    {
        EnqueueChange(propertyName: nameof(BackupRootpaths));
        // The XOR is true only when the list goes from empty to non-empty or back; for example,
        // committed roots [] and new ["C:\\Data"] give true ^ false, so HasConfiguredBackup is
        // queued too.
        if (expectedPaths.Any() ^ _settings!.BackupRootPaths.Any())
        {
            EnqueueChange(propertyName: nameof(HasConfiguredBackup));
        }
    }

    private void EnqueueChangeForBackupFilePaths(List<string> expectedPaths)
    {
        EnqueueChange(propertyName: nameof(BackupFilepaths));
        if (expectedPaths.Any() ^ _settings!.BackupFilePaths.Any())
        {
            EnqueueChange(propertyName: nameof(HasConfiguredBackup));
        }
    }

    public bool HasConfiguredBackup
    {
        // Goes through the committed-list properties, so it throws before Load and ignores unsaved
        // path edits.
        get { return BackupRootpaths.Any() || BackupFilepaths.Any(); }
    }

    public async Task Load()
    {
        // Acquired outside the try so the finally releases only a slot that was actually taken.
        await SettingsLoadSemaphoreSlim.WaitAsync();
        try
        {
            if (_fileAdapter.Exists(_backupSettingsJsonPathProvider.FilePath))
            {
                _settings = await _serializationService.ReadFromJsonFile<BackupSettings>(_backupSettingsJsonPathProvider.FilePath);
            }
            else
            {
                // A missing file yields default settings without writing anything to disk.
                _settings = new BackupSettings();
            }

            // Reloading replaces the working copy, dropping unsaved edits, but leaves already
            // queued names in place.
            _workingCopy = _settings.Copy();
        }
        finally
        {
            SettingsLoadSemaphoreSlim.Release();
        }
    }

    public async Task Save()
    {
        GuardNotInitialized();

        // Only the name is validated; schedule values and paths go through as set.
        var validationResult = _backupSettingsValidator.Validate(_workingCopy!.Name);
        if (validationResult != BackupSettingsError.None)
        {
            // Throwing here leaves the committed settings, the file and the queue as they were.
            throw new BackupSettingsException(validationResult);
        }

        // A copy, so later setters on the working copy cannot alter the committed values.
        _settings = _workingCopy!.Copy();
        await _serializationService.WriteToJsonFile(_backupSettingsJsonPathProvider.FilePath, _settings);

        // Events fire only after the write completes, so handlers reading the getters see the
        // saved values.
        NotifyChanges();
    }

    private void NotifyChanges()
    {
        // Drains the queue, so a second Save with no new edits raises nothing.
        while (_changedProperties.Any())
        {
            var propertyName = _changedProperties.Dequeue();
            OnPropertyChanged(propertyName);
        }
    }

    private void GuardNotInitialized()
    {
        if (_settings == null)
        {
            throw new NotInitializedException();
        }
    }

    private void EnqueueChange([CallerMemberName] string? propertyName = null)
    {
        // Linear scan over the queue; the queue stays small, at most one entry per property.
        if (_changedProperties.Contains(propertyName!))
        {
            return;
        }

        _changedProperties.Enqueue(propertyName!);
    }

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void SetRootPaths(List<string> expectedPaths)
    {
        GuardNotInitialized();
        // SequenceEqual is order-sensitive: ["a","b"] against ["b","a"] counts as a change.
        if (expectedPaths.SequenceEqual(_settings!.BackupRootPaths))
        {
            // no change
            _workingCopy!.BackupRootPaths = expectedPaths;
            return;
        }

        EnqueueChangeForBackupRootPaths(expectedPaths);
        // Stores the caller's list itself, so later changes the caller makes to that list also
        // change the working copy.
        _workingCopy!.BackupRootPaths = expectedPaths;
    }

    public void SetBackupFilePaths(List<string> expectedPaths)
    {
        GuardNotInitialized();
        if (expectedPaths.SequenceEqual(_settings!.BackupFilePaths))
        {
            // no change
            _workingCopy!.BackupFilePaths = expectedPaths;
            return;
        }

        // Queues BackupFilepaths, and HasConfiguredBackup when the file list's emptiness flips, in
        // the same way as for root paths.
        EnqueueChangeForBackupFilePaths(expectedPaths);
        _workingCopy!.BackupFilePaths = expectedPaths;
    }
}
