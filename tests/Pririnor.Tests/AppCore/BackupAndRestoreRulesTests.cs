/*
 * Tests the backup and restore rules against the real classes, with each interface dependency
 * replaced by a Fake proxy that answers by member name and otherwise returns defaults. Each test
 * builds its objects directly and checks one rule: backup names, the folder blacklist, which items
 * a tree selection restores, where restored contacts, calendars and files land, when a weekly
 * backup is next due, how restore errors are grouped, and what a failed upload leaves behind.
 * Tests that touch the disk work under a temporary folder that Dispose deletes recursively.
 */
using App.Core.BackupAndRestore;
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.Contacts.Common;
using App.Core.BackupAndRestore.ErrorHandling;
using Common.Adapter;
using Common.Adapter.PathTooLongValidator;
using Common.Enumerations;
using Hub.Common.MessageData;
using Pririnor.Tests.Common;
using Xunit;

namespace Pririnor.Tests.AppCore;

/// <summary>The backup settings and folder rules, and the restore rules: which items a tree selection restores and where each lands.</summary>
public class BackupAndRestoreRulesTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own uniquely named folder.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("restore").FullName;

    public void Dispose() => Directory.Delete(_root, true);

    /// <summary>
    /// The accepted name has 20 characters, and adding an x makes it too long, so 20 is the highest
    /// length accepted. The slash is what makes a name unfit for a file name.
    /// </summary>
    [Theory]
    [InlineData(null, BackupSettingsError.BackupNameEmpty)]
    [InlineData("Laptop-2024 (Office)", BackupSettingsError.None)]
    [InlineData("Laptop-2024 (Office)x", BackupSettingsError.BackupNameTooLong)]
    [InlineData("Home/Work", BackupSettingsError.BackupNameInvalid)]
    public void BackupNamesMustBeShortAndFitForAFileName(string name, BackupSettingsError expected)
    {
        Assert.Equal(expected, new BackupSettingsValidator().Validate(name));
    }

    [Fact]
    public void TheTrashFolderIsLeftOutInAnyCase()
    {
        var blacklist = new BackupFolderBlacklist();
        // Only the exact name with the leading dot matches; a plain Trash folder is not in the
        // list.
        Assert.True(blacklist.Contains(".Trash"));
        Assert.False(blacklist.Contains("Trash"));
    }

    [Fact]
    public void ASelectionRestoresAFolderWithAllBelowItButAFilesNodeOnlyItsOwnFiles()
    {
        // Builds a path under the test's folder from its parts.
        string P(params string[] parts) => Path.Combine([_root, .. parts]);
        var items = new List<BackupItem>
        {
            new() { LocalPath = P("Docs"), FileSystemType = FileSystemType.Directory },
            new() { LocalPath = P("Docs", "a.txt"), FileSystemType = FileSystemType.File, SizeInBytes = 3 },
            new() { LocalPath = P("Docs", "Sub"), FileSystemType = FileSystemType.Directory },
            new() { LocalPath = P("Docs", "Sub", "b.txt"), FileSystemType = FileSystemType.File },
            new() { LocalPath = P("Docs2", "c.txt"), FileSystemType = FileSystemType.File },
            new() { LocalPath = P("Pics", "d.jpg"), FileSystemType = FileSystemType.File },
            new() { LocalPath = P("Pics", "Old", "e.jpg"), FileSystemType = FileSystemType.File },
        };
        // Docs is checked as a whole. Pics is mixed: its files node, which has the folder's own
        // path and IsFolder false, is checked, and the Old subfolder is unchecked.
        var tree = new List<BackupTreeNode>
        {
            new() { Path = P("Docs"), IsFolder = true, CheckState = BackupTreeCheckState.Checked },
            new() { Path = P("Pics"), IsFolder = true, CheckState = BackupTreeCheckState.Mixed, Children =
            [
                new() { Path = P("Pics"), IsFolder = false, CheckState = BackupTreeCheckState.Checked },
                new() { Path = P("Pics", "Old"), IsFolder = true, CheckState = BackupTreeCheckState.Unchecked },
            ] },
        };
        // The mapper returns the backup id, a colon and the local path, so every ApiPath starts
        // with "b1:" and the assertion strips that prefix.
        var pathMapper = Fake.Of<IPathMapper>(new Dictionary<string, object>
        {
            ["LocalAbsoluteToRemoteRelativeByBackupId"] = (Func<string, string, string>)((local, id) => $"{id}:{local}")
        });
        var creator = new RestoreItemListCreator(new SelectedPathsExtractor(), new RestoreItemFactory(pathMapper), new PathAdapter(new PathTooLongValidator()));

        var restore = creator.GetItemsToRestore(items, tree, new Backup { Id = "b1" });

        // Docs2/c.txt is excluded even though its path text starts with Docs, so the match
        // respects the separator. Pics/d.jpg is included through the files node, while
        // Pics/Old/e.jpg is not. The result keeps the order of the items list.
        Assert.Equal([P("Docs"), P("Docs", "a.txt"), P("Docs", "Sub"), P("Docs", "Sub", "b.txt"), P("Pics", "d.jpg")],
            restore.Select(r => r.ApiPath["b1:".Length..]));
        // restore[1] is a.txt, whose size of 3 bytes carries over from its item.
        Assert.Equal(3, restore[1].SizeInBytes);
        Assert.Equal(FileSystemType.Directory, restore[0].FileSystemType);
    }

    [Fact]
    public void RestoredFilesGetAFreeNameAndStayInsideTheRestoreFolder()
    {
        var remover = new InvalidCharRemover();
        var provider = new RestorePathProvider(new ContactFileNameHelper(remover), new ContactFilenameCounter(new FileAdapter(new PathTooLongValidator())), remover);
        Directory.CreateDirectory(Path.Combine(_root, "Contacts"));
        File.WriteAllText(Path.Combine(_root, "Contacts", "Ann Lee.vcf"), "");
        // With the plain name and its (1) copy both taken, the next free name is expected to be
        // (2).
        File.WriteAllText(Path.Combine(_root, "Contacts", "Ann Lee (1).vcf"), "");

        var contactPath = provider.GetContactRestorePath(new CommonContact { FirstName = "Ann", LastName = "Lee" }, _root);
        var calendarPath = provider.GetCalendarRestorePath(new CommonCalendar { Title = "Work" }, _root);

        Assert.Equal(Path.Combine(_root, "Contacts", "Ann Lee (2).vcf"), contactPath);
        Assert.Equal(Path.Combine(_root, "Calendars", "Work.ics"), calendarPath);
        Assert.Equal(Path.Combine(_root, "Docs", "a.txt"), provider.GetFileRestorePath(Path.Combine("Docs", "a.txt"), _root));
        // Both a path that climbs out with ".." and a sibling folder whose name only starts with
        // the root's name are refused.
        Assert.Throws<UnauthorizedAccessException>(() => provider.GetFileRestorePath(Path.Combine("..", "escape.txt"), _root));
        Assert.Throws<UnauthorizedAccessException>(() => provider.GetFileRestorePath(_root + "2", _root));
    }

    [Fact]
    public void AWeeklyBackupIsDueAtTheScheduledHourOfTheScheduledDay()
    {
        var now = new DateTime(2026, 12, 16, 8, 0, 0); // a Wednesday
        var clock = Fake.Of<IDateTimeFactory>(new Dictionary<string, object> { ["Now"] = new DateTimeAdapter(now), ["Today"] = new DateTimeAdapter(now.Date) });
        DateTime Next(DayOfWeek day, int hour) => new AutomaticBackupScheduler(Fake.Of<global::Common.Adapter.ITimer>(), Fake.Of<IBackupSettingsJson>(new Dictionary<string, object>
            { ["ScheduledDayOfWeek"] = (DayOfWeek?)day, ["ScheduledHourOfDay"] = hour }), clock).CalculateNextWeeklyBackupTime();

        // The scheduled hour 18 is still ahead of 08:00 on the same weekday, so the backup is due
        // today at 18:00. Hour 6 has already passed, so it moves a full week on. Friday is two
        // days ahead, so it lands two days later at 18:00.
        Assert.Equal(now.Date.AddHours(18), Next(DayOfWeek.Wednesday, 18));
        Assert.Equal(now.Date.AddDays(7).AddHours(6), Next(DayOfWeek.Wednesday, 6));
        Assert.Equal(now.Date.AddDays(2).AddHours(18), Next(DayOfWeek.Friday, 18));
    }

    [Fact]
    public void ARestoreErrorHidesTheErrorsBelowItsPathButNotThoseOfASiblingWithALongerName()
    {
        var errors = new ErrorController();
        errors.AddRestoreError(OperationExecutionError.FileIsLocked, Path.Combine(_root, "Docs"));
        errors.AddRestoreError(OperationExecutionError.FileIsLocked, Path.Combine(_root, "Docs", "a.txt"));
        errors.AddRestoreError(OperationExecutionError.FileIsLocked, Path.Combine(_root, "Docs2", "c.txt"));

        // The Docs error hides the error on Docs/a.txt, while the Docs2 error stays because Docs2
        // is not below Docs.
        Assert.Equal([Path.Combine(_root, "Docs"), Path.Combine(_root, "Docs2", "c.txt")], errors.GetRestoreErrors().Select(e => e.LocalPath));
    }

    [Fact]
    public async Task AFileWhoseUploadFailedIsRecordedAsAnErrorAndNotListedAsBackedUp()
    {
        var errors = new ErrorController();
        var listed = false;
        var creator = Fake.Of<IRemoteCreator>(new Dictionary<string, object>
            { ["CreateFile"] = (Func<BackupItem, CancellationToken, Task>)((_, _) => Task.FromException(new global::Common.Exceptions.UploadFileFailedException(new InvalidOperationException()))) });
        var files = Fake.Of<IRemoteFilesJson>(new Dictionary<string, object> { ["Add"] = (Func<BackupItem, Task>)(_ => { listed = true; return Task.CompletedTask; }) });
        var executor = new BackupItemExecutor(creator, null, files, Fake.Of<IRemoteBackupJson>(), errors, null, null, null);

        await executor.Execute(CancellationToken.None, new BackupItem { LocalPath = Path.Combine(_root, "a.txt"), FileSystemType = FileSystemType.File, Action = BackupAction.Create });

        Assert.False(listed);
        // Only one error is recorded, with the upload exception kind.
        Assert.Equal(OperationExecutionError.UploadFileException, Assert.Single(errors.GetBackupErrors()).OperationExecutionError);
    }
}
