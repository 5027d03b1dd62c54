/*
 * Tests the multifolder validator built from the app's full registrations, with fakes registered
 * after them for drives, the sync snapshot, LUIDs, the remote listing, the app paths and the
 * logger. The constructor lays out one folder per rule under a temporary root, sets the current
 * user and registers data/Docs as a multifolder in a real database. The logger fake keeps the rule
 * name from each Debug message, and Fails compares it together with the returned error. Each case
 * then checks either the shell menu check or MultifolderCreate.ByAdd, with and without onboarding.
 * The static IoCContainer is replaced per test and cleared in Dispose, which is why the class
 * joins the shared collection.
 */
using App.Core;
using App.Core.Utils.HardDriveManager;
using Autofac;
using Common.DB.Models;
using Common.Infrastructure;
using Common.IoC;
using Common.Logging;
using Common.Services;
using Common.Services.AppService;
using Common.Services.ShortcutService.ShortcutInformation;
using Common.UserManagement;
using Core.API;
using Core.DB;
using Core.Infrastructure;
using Core.IPC;
using Core.Logging;
using Core.MultifolderInterfaces;
using Core.OAuth;
using Core.Services;
using Crypt.Infrastructure;
using MultifolderFeature;
using MultifolderFeature.Common.DataAccess;
using MultifolderFeature.Infrastructure;
using MultifolderFeature.Validation;
using Pririnor.Tests.Common;
using SQLite.Infrastructure;
using Xunit;

namespace Pririnor.Tests.MultifolderFeature;

/// <summary>
/// The validator as the app's registrations build it, over real folders in a temporary directory
/// and a real multifolder.db; only Windows drive facts, the sync snapshot and the storage API are
/// stand-ins. The validator logs which rule failed, so each case names the rule it meets.
/// </summary>
[Collection("IoCContainer")]
public sealed class MultifolderValidationTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own temporary root, and Dispose deletes it.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Filled by the logger fake and cleared by Fails before each check.
    /// </summary>
    private readonly List<string> _failedRules = [];
    private readonly IMultifolderValidator _validator;

    public MultifolderValidationTests()
    {
        // Each folder is aimed at a case. "acc" holds the account's database, "sync" is the user's
        // sync folder and "data/Docs" becomes the existing multifolder. The rest are meant to meet
        // one rule each.
        foreach (var folder in new[] { "acc", "sync/inner", "data/Docs/sub", "data/Photos", "data/Vault", "data/usb", "data/Box",
                     "data/OneDrive/x", "data/D_HDTLRN_x", "data/.fenbenix", "data/camera uploads", "other/Docs" })
            Directory.CreateDirectory(Path.Combine(_root, folder));
        // The icon resource in this desktop.ini marks data/Box as another sync provider's folder,
        // and NoOtherSyncProviderRule rejects it below.
        File.WriteAllText(Path.Combine(_root, "data/Box/desktop.ini"), "[.ShellClassInfo]\nIconResource=C:\\Program Files\\Dropbox\\icon.ico");
        // A file, not a folder, so the readable-folder rule fails for it.
        File.WriteAllText(Path.Combine(_root, "data/note.txt"), "");

        var builder = new ContainerBuilder();
        CommonIoCConfig.AddCommonRegistrations(builder);
        CryptIoCConfig.AddCryptRegistrations(builder);
        SQLiteIoCConfig.AddSQLiteRegistrations(builder);
        CoreIoCConfig.AddCoreRegistrations(builder);
        MultifolderIoCConfig.AddRegistrations(builder);
        // These fakes are registered after the config calls. Autofac uses the last registration of
        // a service by default, so they take the place of the real ones.
        foreach (var fake in new object[] { Fake.Of<IApiConfiguration>(), Fake.Of<IShortcutDeletionInformationService>(), Fake.Of<ILoggerConfig>(),
                     Fake.Of<IWcfPipeRecoveryHandler>(), Fake.Of<IOAuthAccessTokenHandler>(), Fake.Of<IApiServiceEventManager>(), Fake.Of<ISessionState>() })
            builder.RegisterInstance(fake).AsImplementedInterfaces();
        // The repositories root is _root, so the "acc" account's multifolder.db lands in
        // _root/acc. "Camera Uploads" is matched against "camera uploads" below, which differs
        // only in case.
        builder.RegisterInstance(Fake.Of<IAppService>(new Dictionary<string, object>
            { ["LocalApplicationDataRepositoriesFolderPath"] = _root, ["CameraUploadFolderName"] = "Camera Uploads" }));
        // Keeps the text after the last '.' of each Debug message. The cases compare that text
        // with a rule name.
        builder.RegisterInstance(Fake.Of<ILogger>(new Dictionary<string, object>
            { ["Debug"] = (Action<string, Exception>)((m, _) => _failedRules.Add(m.Split('.').Last())) }));
        // Every path counts as a fixed drive, and paths ending in "usb" count as USB drives, which
        // ByAdd reports as FolderNotOnLocalDrive.
        builder.RegisterInstance(Fake.Of<IHardDriveManager>(new Dictionary<string, object>
            { ["IsFixedDrive"] = (Func<string, bool>)(_ => true), ["IsUsbHarddrive"] = (Func<string, bool>)(p => p.EndsWith("usb")) }));
        var aliasRoot = new LocalMember { Id = 5 };
        // Only the sync folder has a LUID, "R-5". The snapshot maps that LUID to the alias root
        // with Id 5.
        builder.RegisterInstance(Fake.Of<ILuidFactory>(new Dictionary<string, object>
            { ["SafeGetLuidByPath"] = (Func<string, string>)(p => p == Path.Combine(_root, "sync") ? "R-5" : null) }));
        // Any parent has one crypt child named "vault". This is what makes data/Vault end in
        // CryptConflict despite the different case.
        builder.RegisterInstance(Fake.Of<ILocalSnapshotRepository>(new Dictionary<string, object>
        {
            ["GetByLuid"] = (Func<string, LocalMember>)(luid => luid == "R-5" ? aliasRoot : null),
            ["GetByParentId"] = (Func<long?, List<LocalMember>>)(id => [new LocalMember { Name = "vault", IsCrypt = true, ParentId = id }])
        }));
        // The remote home lists "Photos" as a file, which makes data/Photos an ExistingFile in
        // ByAdd.
        var remoteHome = new GetDirInfoResponse { MemberCount = 1, Members = [new DirMember { Name = "Photos", Type = "file" }] };
        builder.RegisterInstance(Fake.Of<ISyncDirInfoProvider>(new Dictionary<string, object>
            { ["GetDirInfoByPath"] = (Func<string, bool, Task<GetDirInfoResponse>>)((_, _) => Task.FromResult(remoteHome)) }));
        // Sets the process-wide container that the resolves below and the data access use. Dispose
        // clears it again.
        IoCContainer.Container = builder.Build();

        IoCContainer.Resolve<IUserCache>().SetCurrentUser(new InMemoryUser { Account = "acc", Home = "/home/u", SyncFolderPath = Path.Combine(_root, "sync") });
        var data = IoCContainer.Resolve<IMultifolderDataAccessFactory>();
        // Creates the database and then registers data/Docs under LUID "L1", so the relation and
        // name rules have an existing multifolder to meet.
        data.InitializeDatabase().Execute();
        data.Add("L1", Path.Combine(_root, "data/Docs"), "Docs").Execute();
        _validator = IoCContainer.Resolve<IMultifolderValidator>();
    }

    /// <summary>
    /// Runs one check on a path under _root. It asserts the result is invalid with the given error
    /// (GenericFailure by default) and that exactly one rule logged a failure, then returns that
    /// rule.
    /// </summary>
    private string Fails(Func<string, MultifolderValidationResult> check, string folder, MultifolderValidationError error = MultifolderValidationError.GenericFailure)
    {
        _failedRules.Clear();
        var result = check(Path.Combine(_root, folder));
        Assert.False(result.IsValid, folder);
        Assert.Equal(error, result.Error);
        return Assert.Single(_failedRules);
    }

    [Fact]
    public void The_shell_menu_check_rejects_each_kind_of_unsuitable_folder_by_its_rule()
    {
        // data/Photos passes the shell menu check, even though ByAdd later turns it down as
        // ExistingFile.
        Assert.True(_validator.CanShowAddForShellExtension(Path.Combine(_root, "data/Photos")).IsValid);
        Assert.Empty(_failedRules);

        var check = _validator.CanShowAddForShellExtension;
        Assert.Equal("NotReadableFolderRule", Fails(check, "data/missing"));
        Assert.Equal("NotReadableFolderRule", Fails(check, "data/note.txt"));
        Assert.Equal("NotRelatedToAliasRootRule", Fails(check, "sync/inner"));
        // An empty folder means _root itself, which holds the sync folder.
        Assert.Equal("NotRelatedToAliasRootRule", Fails(check, ""));
        Assert.Equal("NotRelatedToMultifolderRule", Fails(check, "data/Docs/sub", MultifolderValidationError.FolderRelatedToMultifolder));
        // "data" is the parent of the data/Docs multifolder.
        Assert.Equal("NotRelatedToMultifolderRule", Fails(check, "data", MultifolderValidationError.FolderRelatedToMultifolder));
        // other/Docs shares only its name with the existing multifolder.
        Assert.Equal("NotExistingNameRule", Fails(check, "other/Docs", MultifolderValidationError.ExistingName));
        Assert.Equal("NoFenbeNixNameRule", Fails(check, "data/.fenbenix"));
        Assert.Equal("NoOtherSyncProviderRule", Fails(check, "data/OneDrive/x"));
        Assert.Equal("NoOtherSyncProviderRule", Fails(check, "data/Box"));
        Assert.Equal("NoFolderNameWithCryptPrefixRule", Fails(check, "data/D_HDTLRN_x"));
        // Matches the configured camera upload name despite the different case.
        Assert.Equal("NoBlacklistedNameRule", Fails(check, "data/camera uploads"));
    }

    [Fact]
    public async Task Adding_a_folder_runs_the_wizard_rules_and_only_a_valid_folder_reaches_the_server()
    {
        // Records the folder names that reach CreateApiMember. It must stay empty until
        // onboarding.
        var created = new List<string>();
        // The IsInitializing lambda reads this flag on every call, so flipping it later changes
        // the following ByAdd calls.
        var onboarding = false;
        var create = new MultifolderCreate(
            Fake.Of<IMultifolderRemotely>(new Dictionary<string, object>
            {
                ["CreateApiMember"] = (Func<string, Task<(MultifolderAddResult, ApiMember)>>)(p =>
                {
                    created.Add(Path.GetFileName(p));
                    return Task.FromResult((MultifolderAddResult.Success, new ApiMember { Name = Path.GetFileName(p) }));
                })
            }),
            Fake.Of<IMultifolderLocally>(),
            _validator,
            Fake.Of<ISessionInitializationFlowState>(new Dictionary<string, object> { ["IsInitializing"] = (Func<bool>)(() => onboarding) }));

        Assert.Equal(MultifolderAddResult.ExistingFile, await create.ByAdd(Path.Combine(_root, "data/Photos")));
        Assert.Equal(MultifolderAddResult.CryptConflict, await create.ByAdd(Path.Combine(_root, "data/Vault")));
        Assert.Equal(MultifolderAddResult.FolderNotOnLocalDrive, await create.ByAdd(Path.Combine(_root, "data/usb")));
        Assert.Equal(MultifolderAddResult.FolderRelatedToMultifolder, await create.ByAdd(Path.Combine(_root, "data/Docs/sub")));
        // The sync folder's subfolder gets no specific error, only Failure.
        Assert.Equal(MultifolderAddResult.Failure, await create.ByAdd(Path.Combine(_root, "sync/inner")));
        Assert.Empty(created);

        // Onboarding leaves out the crypt-name and remote-file checks.
        onboarding = true;
        Assert.Equal(MultifolderAddResult.Success, await create.ByAdd(Path.Combine(_root, "data/Photos")));
        // The local drive check still applies during onboarding.
        Assert.Equal(MultifolderAddResult.FolderNotOnLocalDrive, await create.ByAdd(Path.Combine(_root, "data/usb")));
        Assert.Equal(["Photos"], created);
    }

    public void Dispose()
    {
        // Closes the database connection before the folder that holds multifolder.db is deleted.
        IoCContainer.Resolve<IMultifolderDataAccessFactory>().DisposeConnection().Execute();
        IoCContainer.Container.Dispose();
        // Clearing the static container lets the next test install its own.
        IoCContainer.Container = null;
        Directory.Delete(_root, true);
    }
}
