// Stands in for the provider's storage server, which can't be had here: the API 2.1 that
// 004_Core/src/API, 008's OAuth calls and 020's upload and download services call, its OAuth
// sign-in (one user, see README), the web socket on which the sync hears remote changes, and the
// marketing message config the app reads. It answers the requests as those classes send them and
// does the work on a folder on disk (Storage).
// Start: dotnet run --project stubs/StorageServer -- --urls http://127.0.0.1:5080 --data DIR
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Primitives;
using StorageServer;

const string UserName = "alice", Password = "wonderland";
const string Home = "/users/" + UserName;

var builder = WebApplication.CreateBuilder(args);
var config = builder.Configuration;
var urls = config["urls"] ?? "http://127.0.0.1:5080";
// Any URL that is not a loopback address stops the server before it starts, so it can only be
// reached from this machine; the provider's server is reached over the network.
if (urls.Split(';').Any(u => !Uri.TryCreate(u, UriKind.Absolute, out var uri) || !uri.IsLoopback))
{
    throw new ArgumentException($"'{urls}': the stand-in listens on loopback addresses only.");
}

builder.WebHost.UseUrls(urls);
builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var tokenSeconds = long.Parse(config["token-lifetime"] ?? "3600");
var quota = long.Parse(config["quota"] ?? (10L << 30).ToString());
var redirectUri = config["redirect-uri"] ?? "http://localhost:12345/";
var store = new Storage(config["data"] ?? "storage-data");
if (!store.IsFolder(Home))
{
    // A new account holds a backup of alice's phone, as the phone app lays it out in the app folder
    // (backup.json, contacts.json, calendars.json, images.json and videos.json, the media under
    // their fingerprints): the mobile backup the app restores.
    var phone = Path.Combine(AppContext.BaseDirectory, "MobileBackup");
    var id = JsonDocument.Parse(File.ReadAllText(Path.Combine(phone, "backup.json"))).RootElement.GetProperty("id").GetString();
    foreach (var file in Directory.GetFiles(phone, "*", SearchOption.AllDirectories))
    {
        var target = Path.Combine(store.Disk($"{Home}/.app/{id}"), Path.GetRelativePath(phone, file));
        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        File.Copy(file, target);
    }
}

Directory.CreateDirectory(store.Disk(Home));

var app = builder.Build();
app.UseWebSockets();
app.Use(async (context, next) =>
{
    try
    {
        await next();
    }
    catch (Exception e) when (e is ApiError or IOException or UnauthorizedAccessException)
    {
        var status = e switch { ApiError a => a.Status, FileNotFoundException or DirectoryNotFoundException => 404, _ => 409 };
        app.Logger.LogInformation("{Method} {Path}: {Status} {Message}", context.Request.Method, context.Request.Path, status, e.Message);
        context.Response.StatusCode = status;
        await context.Response.WriteAsJsonAsync(new { code = status, msg = e.Message });
    }
});

// ---- sign-in: authorization code, token, revocation ----

string NewToken(string kind, long seconds, string scope = null, string parent = null)
{
    var token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(20));
    foreach (var (old, _) in store.State.Tokens.Where(t => t.Value.Expires <= Storage.Now).ToList()) store.State.Tokens.Remove(old);
    store.State.Tokens[token] = new Token { Kind = kind, Expires = Storage.Now + seconds, Scope = scope, Parent = parent };
    store.Save();
    return token;
}

Token Valid(string token, string kind) =>
    token != null && store.State.Tokens.TryGetValue(token, out var t) && t.Kind == kind && t.Expires > Storage.Now ? t : null;

const string LoginPage = """
    <!DOCTYPE html><html><body><form method="post">{0}
    <p>User <input name="username"></p><p>Password <input name="password" type="password"></p>
    <p><button type="submit">Sign in</button></p></form></body></html>
    """;
app.MapGet("/client/authorize", () => Results.Content(string.Format(LoginPage, ""), "text/html"));
app.MapPost("/client/authorize", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    if (form["username"] != UserName || form["password"] != Password)
    {
        return Results.Content(string.Format(LoginPage, "<p>Wrong user name or password.</p>"), "text/html", statusCode: 401);
    }

    string code;
    lock (store.Gate) code = NewToken("code", 600);
    var target = request.Query["redirect_uri"].FirstOrDefault() ?? redirectUri;
    return Results.Redirect(target + (!target.Contains('?') ? "?" : target.EndsWith('?') ? "" : "&") + "code=" + code);
});

app.MapPost("/oauth2/token", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    lock (store.Gate)
    {
        string refresh;
        switch (form["grant_type"].ToString())
        {
            case "authorization_code":
                if (Valid(form["code"], "code") == null) return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                store.State.Tokens.Remove(form["code"].ToString());
                refresh = NewToken("refresh", 30 * 24 * 3600);
                break;
            case "refresh_token":
                refresh = form["refresh_token"];
                if (Valid(refresh, "refresh") == null) return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                break;
            default:
                return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
        }

        var access = NewToken("access", tokenSeconds, form["scope"], refresh);
        return Results.Json(new { access_token = access, token_type = "Bearer", expires_in = tokenSeconds, refresh_token = refresh, alias = UserName });
    }
});

// Revoking a refresh token also ends the access tokens issued from it; an unknown token is no error.
app.MapPost("/oauth2/revoke", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    string token = form["token"], kind = form["type"];
    lock (store.Gate)
    {
        if (Valid(token, kind) == null) return Results.Ok();
        store.State.Tokens.Remove(token);
        foreach (var (key, _) in store.State.Tokens.Where(t => t.Value.Parent == token).ToList()) store.State.Tokens.Remove(key);
        store.Save();
    }

    return Results.Ok();
});

// The API sends "Bearer " + Base64(token), the web socket "Bearer " + token: both are taken.
bool Authorized(HttpContext context)
{
    var header = context.Request.Headers.Authorization.ToString();
    if (!header.StartsWith("Bearer ")) return false;
    var token = header[7..];
    string decoded = null;
    try { decoded = Encoding.UTF8.GetString(Convert.FromBase64String(token)); } catch (FormatException) { }
    lock (store.Gate) return Valid(token, "access") != null || Valid(decoded, "access") != null;
}

// ---- the API ----

app.MapMethods("/2.1/changelog/languages", ["GET", "HEAD"], () => Results.Json(new[] { "en" }));

var api = app.MapGroup("/2.1").AddEndpointFilter(async (context, next) =>
    Authorized(context.HttpContext) ? await next(context) : Results.Json(new { code = 401, msg = "Not authorized" }, statusCode: 401));

// Maps a verb and route to a handler that runs under the storage lock with the request's query
// and form fields (Req) and, for octet-stream bodies, its bytes.
void On(string verb, string route, Func<Req, IResult> handle) => api.MapMethods(route, [verb], async (HttpContext context) =>
{
    var request = context.Request;
    var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
    using var body = new MemoryStream();
    if (form == null) await request.Body.CopyToAsync(body);
    var req = new Req(request.Query, form, body.ToArray(), $"{request.Scheme}://{request.Host}");
    lock (store.Gate) return handle(req);
});

long Used() => store.Size("/");

void CheckQuota(long growth)
{
    if (growth > 0 && Used() + growth > quota) throw new ApiError(507, "Insufficient storage");
}

string Conflict(string folder, string name, string onExist)
{
    var path = Storage.Join(folder, name);
    if (!store.IsFile(path) && !store.IsFolder(path)) return path;
    switch (onExist)
    {
        case "overwrite" when store.IsFile(path):
            return path;
        case "autoname":
            for (var n = 2;; n++)
            {
                var free = Storage.Join(folder, $"{n}_{name}");
                if (!store.IsFile(free) && !store.IsFolder(free)) return free;
            }
        default:
            throw new ApiError(409, $"'{path}' exists");
    }
}

IResult Member(string path, bool encoded = false) => Results.Json(store.Describe(path, encoded, Home));

IResult Folder(string path, uint offset, bool foldersOnly)
{
    var info = store.Describe(store.FolderAt(path), false, Home);
    var members = store.Members(path).Where(m => !foldersOnly || store.IsFolder(m)).ToList();
    info["member_count"] = members.Count;
    info["members"] = members.Skip((int)offset).Take(5000).Select(m => store.Describe(m, false, Home)).ToList();
    return Results.Json(info);
}

// Every field here is a fixed value for the one built-in account, whereas the provider's server
// reports the signed-in account's own details.
On("GET", "/user/me", _ => Results.Json(new
{
    alias = UserName, account = UserName, descr = "", email = UserName + "@localhost", encrypted = false, home = Home,
    home_id = store.PidOf(Home), is_admin = false, is_owner = true,
    protocols = new { cifs = false, ftp = false, http = true, rsync = false, scp = false, webdav = false },
}));
On("GET", "/user/features", _ => Results.Json(new
{
    skin = "default", language = "en", share_ttl = (long?)null, sharelink_ttl = (long?)null, backup_restore = true, crypt = true,
    protocols = new[] { "http" }, nag = (string)null,
}));
On("GET", "/app", _ =>
{
    var folder = Home + "/.app";
    Directory.CreateDirectory(store.Disk(folder));
    return Results.Json(new { private_folder = folder });
});
// One zone: the client takes a single zone as the "root" zone (FenbeNixUserSpaceService).
On("GET", "/zone", _ =>
{
    var used = Used();
    return Results.Json(new[] { new { available = quota - used, quota, used, usedbysnapshots = 0L, sched = (string)null, parent = (string)null, name = "root" } });
});
On("GET", "/permission", r =>
{
    var path = store.Existing(r["path"]);
    return Results.Json(new { readable = true, writable = Storage.IsUnder(path, Home) });
});

// A pid with a path names the path below the pid's folder.
On("GET", "/meta", r => Member(string.IsNullOrEmpty(r["pid"]) ? store.Existing(r["path"])
    : string.IsNullOrEmpty(r["path"]) ? store.PathOf(r["pid"]) : store.Existing(store.PathOf(r["pid"]) + "/" + r["path"]), true));
On("PATCH", "/meta", r =>
{
    var path = store.PathOf(r["pid"]);
    store.SetMtime(path, r.Long("mtime"));
    return Member(path);
});

On("GET", "/dir", r => Folder(store.Resolve(r["pid"], r["path"]), (uint)r.Long("offset"), r["members"] == "dirs"));
On("POST", "/dir", r =>
{
    var parent = string.IsNullOrEmpty(r["parent_id"]) ? null : store.PathOf(r["parent_id"]);
    var path = parent == null ? Storage.Normalize(r["path"]) : Storage.Join(parent, r["name"]);
    parent = store.FolderAt(store.Existing(Storage.ParentOf(path) ?? throw new ApiError(409, "'/' exists")));
    if (store.IsFile(path) || store.IsFolder(path)) throw new ApiError(409, $"'{path}' exists");
    Directory.CreateDirectory(store.Disk(path));
    store.SetMtime(path, r.Long("mtime"));
    store.SetMtime(parent, r.Long("parent_mtime"));
    return Folder(path, 0, false);
});
On("DELETE", "/dir", r =>
{
    var path = store.FolderAt(store.Resolve(r["pid"], r["path"]));
    if (Storage.IsUnder(Home, path)) throw new ApiError(403, "The home folder can't be deleted");
    if (r["recursive"] != "true" && store.Members(path).Any()) throw new ApiError(409, $"'{path}' is not empty");
    store.Delete(path);
    store.SetMtime(Storage.ParentOf(path), r.Long("parent_mtime"));
    return Results.Ok();
});
On("POST", "/dir/move", r => Results.Json(Move(r, true)));

object Move(Req r, bool folder)
{
    var srcParent = store.FolderAt(store.PathOf(r["src_parent_id"]));
    var dstParent = store.FolderAt(store.PathOf(r["dst_parent_id"]));
    var source = store.Existing(Storage.Join(srcParent, r["name"]));
    if (store.IsFolder(source) != folder) throw new ApiError(400, $"'{source}' is no {(folder ? "folder" : "file")}");
    var target = Conflict(dstParent, r["new_name"], r["on_exist"]);
    store.Move(source, target);
    store.SetMtime(srcParent, r.Long("src_parent_mtime"));
    store.SetMtime(dstParent, r.Long("dst_parent_mtime"));
    return store.Describe(target, false, Home);
}

// Range requests (bytes=from-to) are answered with 206 and those bytes.
On("GET", "/file", r => Results.File(store.Disk(store.FileAt(store.Resolve(r["pid"], r["path"]))), "application/octet-stream",
    enableRangeProcessing: true));

// PUT creates or replaces, POST only creates; the folder is named by dir (path) or dir_id.
IResult Upload(Req r, bool replace)
{
    var folder = store.FolderAt(string.IsNullOrEmpty(r["dir_id"]) ? store.Existing(r["dir"]) : store.PathOf(r["dir_id"]));
    var path = Storage.Join(folder, r["name"]);
    if (store.IsFolder(path) || (!replace && store.IsFile(path))) throw new ApiError(409, $"'{path}' exists");
    CheckQuota(r.Body.Length - (store.IsFile(path) ? store.Size(path) : 0));
    File.WriteAllBytes(store.Disk(path), r.Body);
    store.SetMtime(path, r.Long("mtime"));
    store.SetMtime(folder, r.Long("parent_mtime"));
    return Member(path);
}

On("PUT", "/file", r => Upload(r, true));
On("POST", "/file", r => Upload(r, false));

// Writes the body into the file at offset: one range of an upload (IUploadService.UploadRange).
On("PATCH", "/file", r =>
{
    var path = store.FileAt(store.PathOf(r["pid"]));
    var offset = r.Long("offset");
    CheckQuota(offset + r.Body.Length - store.Size(path));
    using (var stream = new FileStream(store.Disk(path), FileMode.Open, FileAccess.Write))
    {
        stream.Position = offset;
        stream.Write(r.Body);
    }

    store.SetMtime(path, r.Long("mtime"));
    return Member(path);
});
On("DELETE", "/file", r =>
{
    var path = store.FileAt(store.Resolve(r["pid"], r["path"]));
    store.Delete(path);
    store.SetMtime(Storage.ParentOf(path), r.Long("parent_mtime"));
    return Results.Ok();
});
On("POST", "/file/move", r => Results.Json(Move(r, false)));
On("POST", "/file/rename", r =>
{
    var path = store.FileAt(store.PathOf(r["pid"]));
    var target = Storage.NameOf(path) == r["name"] ? path : Conflict(Storage.ParentOf(path), r["name"], r["on_exist"] ?? "autoname");
    if (target != path) store.Move(path, target);
    return Member(target);
});
On("POST", "/file/truncate", r =>
{
    var path = store.FileAt(store.PathOf(r["pid"]));
    CheckQuota(r.Long("size") - store.Size(path));
    using (var stream = new FileStream(store.Disk(path), FileMode.Open, FileAccess.Write)) stream.SetLength(r.Long("size"));
    store.SetMtime(path, r.Long("mtime"));
    return Member(path);
});
On("DELETE", "/filesystem", r =>
{
    var paths = r.All("path").Select(Storage.Normalize).Where(p => store.IsFile(p) || store.IsFolder(p)).ToList();
    if (paths.Count == 0) throw new ApiError(404, "None of the paths exists");
    if (paths.Any(p => Storage.IsUnder(Home, p))) throw new ApiError(403, "The home folder can't be deleted");
    paths.ForEach(store.Delete);
    return Results.Ok();
});

// Block hashes of a file at a level, for the blocks starting at from..to (all blocks without a range).
On("GET", "/hash", r =>
{
    var path = store.FileAt(store.PathOf(r["pid"]));
    var level = (int)r.Long("level");
    var step = Storage.BlockSizeOf(level);
    using var stream = File.OpenRead(store.Disk(path));
    var (from, to) = string.IsNullOrEmpty(r["from"]) ? (0, stream.Length - 1) : (r.Long("from"), r.Long("to"));
    var hashes = new List<object>();
    for (var offset = from; offset <= to; offset += step)
    {
        hashes.Add(new { offset, hash = Convert.ToHexStringLower(Storage.BlockHash(stream, level, offset)) });
    }

    return Results.Json(new { hashes = new[] { hashes } });
});

// ---- shares (folders) and download links (files) ----

object ShareInfo(Share s, string baseUri)
{
    var path = store.State.Ids.FirstOrDefault(kv => kv.Value == s.Pid).Key;
    var expired = s.ValidUntil <= Storage.Now || s.MaxCount <= s.Count;
    double? ttl = s.ValidUntil == null ? null : expired ? -1 : s.ValidUntil - Storage.Now;
    var info = new Dictionary<string, object>
    {
        ["id"] = s.Id, ["pid"] = s.Pid, ["path"] = Storage.Encode(path), ["name"] = Uri.EscapeDataString(Storage.NameOf(path)),
        ["status"] = expired ? "expired" : "valid", ["ttl"] = ttl, ["created"] = s.Created, ["last_modified"] = s.Modified,
        ["valid_until"] = s.ValidUntil ?? 0, ["size"] = store.Size(path), ["has_password"] = !string.IsNullOrEmpty(s.Password),
        ["password"] = s.Password ?? "", ["uri"] = $"{baseUri}/{(s.Type == "dir" ? "share" : "dl")}/{s.Id}",
    };
    if (s.Type == "dir")
    {
        info["file_type"] = "dir";
        info["writable"] = s.Writable;
    }
    else
    {
        info["type"] = "file";
        info["count"] = s.Count;
        info["maxcount"] = s.MaxCount;
    }

    return info;
}

Share Find(Dictionary<string, Share> shares, string id) =>
    id != null && shares.TryGetValue(id, out var share) ? share : throw new ApiError(404, $"No such share '{id}'");

// Sets what a create or update sends: ttl (empty: no limit), password (empty: none), and the rest
// only where given.
IResult Save(Share s, Req r)
{
    s.Modified = Storage.Now;
    s.ValidUntil = string.IsNullOrEmpty(r["ttl"]) ? null : Storage.Now + (long)double.Parse(r["ttl"]);
    if (r["password"] != null) s.Password = r["password"];
    if (r["writable"] != null) s.Writable = r["writable"] == "true";
    if (!string.IsNullOrWhiteSpace(r["sharekey"])) s.ShareKey = r["sharekey"];
    if (r["maxcount"] != null) s.MaxCount = string.IsNullOrEmpty(r["maxcount"]) ? null : long.Parse(r["maxcount"]);
    store.Save();
    return Results.Json(ShareInfo(s, r.BaseUri));
}

void MapShares(string route, string type, Dictionary<string, Share> shares, string key, Func<Share, string> keyOf)
{
    On("GET", route, r => r[key] == null
        ? Results.Json(shares.Values.Select(s => ShareInfo(s, r.BaseUri)).ToList())
        : Results.Json(ShareInfo(shares.Values.FirstOrDefault(s => keyOf(s) == r[key]) ?? throw new ApiError(404, "No such share"), r.BaseUri)));
    On("POST", route, r =>
    {
        var path = store.Existing(r["path"]);
        if (store.IsFolder(path) != (type == "dir")) throw new ApiError(400, $"'{path}' can't be shared as {type}");
        var pid = store.PidOf(path);
        if (type == "dir" && shares.Values.Any(s => s.Pid == pid)) throw new ApiError(409, $"'{path}' is shared already");
        var share = new Share { Id = store.NewId(type == "dir" ? "s" : "l"), Pid = pid, Type = type, Created = Storage.Now };
        shares[share.Id] = share;
        return Save(share, r);
    });
    On("PUT", route, r => Save(Find(shares, r["id"]), r));
    On("DELETE", route, r =>
    {
        shares.Remove(Find(shares, r["id"]).Id);
        store.Save();
        return Results.Ok();
    });
}

MapShares("/share", "dir", store.State.Shares, "pid", s => s.Pid);
MapShares("/sharelink", "file", store.State.Links, "id", s => s.Id);

// A download link: counted, and refused once expired, used up or without its password.
app.MapGet("/dl/{id}", (string id, string? password) =>
{
    lock (store.Gate)
    {
        var link = Find(store.State.Links, id);
        if (link.ValidUntil <= Storage.Now || link.MaxCount <= link.Count) return Results.StatusCode(410);
        if (!string.IsNullOrEmpty(link.Password) && link.Password != password) return Results.StatusCode(403);
        link.Count++;
        store.Save();
        var path = store.PathOf(link.Pid);
        return Results.File(store.Disk(path), "application/octet-stream", Storage.NameOf(path));
    }
});

On("GET", "/syncedfolder", _ => Results.Json(store.State.SyncedFolders));
On("PUT", "/syncedfolder", r =>
{
    var path = store.FolderAt(store.Existing(r["path"]));
    if (!store.State.SyncedFolders.Contains(path)) store.State.SyncedFolders.Add(path);
    store.Save();
    return Results.Ok();
});
On("DELETE", "/syncedfolder", r =>
{
    if (!store.State.SyncedFolders.Remove(Storage.Normalize(r["path"]))) throw new ApiError(404, "Not marked");
    store.Save();
    return Results.Ok();
});

// ---- the provider's marketing messages (the production channel's MarketingMessageUrl): a config
// naming two message pages of this host, which the app accepts as they lie below its base address ----

app.MapGet("/pririnor/windows/00016/config.xml", (HttpRequest request) =>
{
    // The config always names the same two pages on this host, whereas the provider's server lists
    // whatever messages it currently publishes.
    var pages = $"{request.Scheme}://{request.Host}/pririnor/windows/00016/";
    return Results.Content($"""
        <configuration><messages>
        <message id="1" uri="{pages}welcome.html" width="600" height="400"/>
        <message id="2" uri="{pages}news.html" width="600" height="400"/>
        </messages></configuration>
        """, "application/xml");
});
app.MapGet("/pririnor/windows/00016/{page:regex(^(welcome|news)\\.html$)}", (string page) =>
    Results.Content($"<!DOCTYPE html><html><body><p>{page[..^5]}</p></body></html>", "text/html"));

// ---- web socket: {"type":"subscribe","pids":[...]} in, a doorbell out when something below a
// subscribed folder changed (on disk, by the API or by hand), with that folder's chash and mhash ----

var sockets = new ConcurrentDictionary<WebSocket, ConcurrentDictionary<string, bool>>();
var changed = new ConcurrentQueue<string>();
var ring = new Timer(_ =>
{
    var paths = new HashSet<string>();
    while (changed.TryDequeue(out var path)) paths.Add(path);
    foreach (var (socket, pids) in sockets)
    foreach (var pid in pids.Keys)
    {
        string message;
        lock (store.Gate)
        {
            string folder;
            try { folder = store.PathOf(pid); } catch (ApiError) { continue; }
            if (!paths.Any(p => Storage.IsUnder(p, folder))) continue;
            message = JsonSerializer.Serialize(new { type = "doorbell", subsId = pid, tldChash = store.Chash(folder), tldMhash = store.Mhash(folder) });
        }

        _ = socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None);
    }
});
var watcher = new FileSystemWatcher(store.Root) { IncludeSubdirectories = true, EnableRaisingEvents = true };
void Changed(string fullPath)
{
    var relative = Path.GetRelativePath(store.Root, fullPath);
    changed.Enqueue(relative == "." ? "/" : "/" + relative);
    ring.Change(300, Timeout.Infinite);
}

watcher.Changed += (_, e) => Changed(e.FullPath);
watcher.Created += (_, e) => Changed(e.FullPath);
watcher.Deleted += (_, e) => Changed(e.FullPath);
watcher.Renamed += (_, e) => { Changed(e.OldFullPath); Changed(e.FullPath); };

app.Map("/2.1/subscribe", async context =>
{
    if (!context.WebSockets.IsWebSocketRequest || !Authorized(context))
    {
        context.Response.StatusCode = context.WebSockets.IsWebSocketRequest ? 401 : 400;
        return;
    }

    using var socket = await context.WebSockets.AcceptWebSocketAsync();
    var pids = sockets[socket] = new ConcurrentDictionary<string, bool>();
    var buffer = new byte[64 * 1024];
    try
    {
        while (socket.State == WebSocketState.Open)
        {
            var received = await socket.ReceiveAsync(buffer, context.RequestAborted);
            if (received.MessageType == WebSocketMessageType.Close) break;
            using var message = JsonDocument.Parse(buffer.AsMemory(0, received.Count));
            if (message.RootElement.GetProperty("type").GetString() != "subscribe") continue;
            foreach (var pid in message.RootElement.GetProperty("pids").EnumerateArray()) pids[pid.GetString()!] = true;
        }

        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
    }
    catch (Exception e) when (e is WebSocketException or OperationCanceledException or JsonException)
    {
        app.Logger.LogInformation("Web socket ended: {Message}", e.Message);
    }
    finally
    {
        sockets.TryRemove(socket, out _);
    }
});

app.Logger.LogWarning("Storage stand-in on {Urls}, files in {Root}, user '{User}'", urls, store.Root, UserName);
app.Run();
GC.KeepAlive(watcher);

/// <summary>A request's fields: form first, then query; Body holds an octet-stream body.</summary>
record Req(IQueryCollection Query, IFormCollection Form, byte[] Body, string BaseUri)
{
    public string this[string key] => Form != null && Form.TryGetValue(key, out var v) ? v.ToString() : Query.TryGetValue(key, out var q) ? q.ToString() : null;

    public long Long(string key) => long.TryParse(this[key], out var value) ? value : 0;

    public IEnumerable<string> All(string key) => (Form?[key] ?? StringValues.Empty).Concat(Query[key]);
}
