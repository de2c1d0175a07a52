// Stand-in for the app's back end (which can't be had): an ASP.NET Core minimal API on 127.0.0.1
// that computes every reply from seed.json and from what clients posted, kept in memory.
// Run: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--Seed file.json]
//      [--AuthMode AutoCreateUsernameAndPassword|Confirmedemail]
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
}
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
// Property names go out as written (the client models mix casings; Newtonsoft reads them case-insensitively).
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

// ---- seed data ----
var seedFile = app.Configuration["Seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
// The seed's links to pages of this server name http://127.0.0.1:5080; they point at the address it listens on.
var self = (builder.Configuration["urls"] ?? "http://127.0.0.1:5080").Split(';')[0].TrimEnd('/');
var seed = JsonNode.Parse(File.ReadAllText(seedFile).Replace("http://127.0.0.1:5080", self)).AsObject();
var appInfo = seed["Application"].AsObject();
if (!string.IsNullOrEmpty(app.Configuration["AuthMode"]))
{
    appInfo["authenticationMode"] = app.Configuration["AuthMode"];
}
int appId = (int)appInfo["appid"];
// The launcher's apps: the application and the seed's other applications, each with its own accounts and events.
var apps = new[] { appInfo }.Concat(seed["OtherApplications"]?.AsArray().Select(x => x.AsObject()) ?? Enumerable.Empty<JsonObject>()).ToList();
var policy = seed["PrivacyPolicy"].AsObject();
appInfo["PrivacyPolicyId"] = (int)policy["Id"];
var segmentation = seed["Segmentation"].AsObject();
var events = seed["Events"].AsArray().Select(e => e.AsObject()).ToList();
foreach (var other in apps.Skip(1))
{
    foreach (var e in other["Events"]?.AsArray().Select(x => x.DeepClone().AsObject()) ?? Enumerable.Empty<JsonObject>())
    {
        e["ApplicationId"] = (int)other["appid"];
        events.Add(e);
    }
    other.Remove("Events");
}
var information = seed["Information"]?.AsArray().Select(x => x.AsObject()).ToList() ?? new List<JsonObject>();

// ---- state kept in memory ----
var gate = new object();
var accounts = new List<Account>();
var sessions = new Dictionary<string, Session>();
var groupAnswers = new List<GroupAnswer>();
var groupUpdated = new Dictionary<int, DateTime>();
var mailbox = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
var photos = new Dictionary<string, byte[]>();
var linkedinCodes = new Dictionary<string, JsonObject>();
var linkedinTokens = new Dictionary<string, JsonObject>();
var providerTokens = new Dictionary<string, (string Provider, string Email)>();
var microsoftCodes = new Dictionary<string, (string Email, string ClientId)>();
// A small JPEG: LinkedIn's display images.
var samplePhoto = Convert.FromBase64String("/9j/4AAQSkZJRgABAQEASABIAAD/2wBDAP//////////////////////////////////////////////////////////////////////////////////////wgALCAABAAEBAREA/8QAFBABAAAAAAAAAAAAAAAAAAAAAP/aAAgBAQABPxA=");
var started = DateTime.UtcNow;
started = new DateTime(started.Ticks - started.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);

// Group selection questions learn their event and options their question; all count as changed at start.
foreach (var e in events)
{
    foreach (var q in Questions(e))
    {
        q["EventId"] = (int)e["Id"];
        q["ApplicationInstance"] = (string)e["Name"];
        groupUpdated[(int)q["Id"]] = started;
        foreach (var o in Options(q))
        {
            o["GroupSelectionId"] = (int)q["Id"];
        }
    }
}

// Collapse "//" (the app's base URLs may end in a slash) before routing.
app.Use((ctx, next) =>
{
    if (ctx.Request.Path.Value?.Contains("//") == true)
    {
        ctx.Request.Path = new PathString(Regex.Replace(ctx.Request.Path.Value, "/{2,}", "/"));
    }
    return next();
});
app.UseRouting();

// ---- application, time, privacy policy ----
Map("/Client/GetApplicationInfo", r => (object)apps.FirstOrDefault(x => x["appid"].ToString() == r["appId"]) ?? NotFound());

Map("/Client/GetCurrentUTC", r => DateTime.UtcNow);

Map("/PrivacyPolicy/GetCurrentPolicy", r => AppOf(r) != 0 || SessionOf(r) != null ? policy : NotFound());

Map("/PrivacyPolicy/GetPrivacyPolicyInformationCombined", r =>
{
    var s = SessionOf(r);
    if (s == null)
    {
        return new { NewPolicy = false, Policy = (string)null, PolicyId = 0, ErrorOccured = true, ErrorMessage = "Invalid session" };
    }
    return new { NewPolicy = s.Account.AcceptedPolicyId != (int)policy["Id"], Policy = (string)policy["PolicyText"], PolicyId = (int)policy["Id"], ErrorOccured = false, ErrorMessage = (string)null };
});

MapAuth("/PrivacyPolicy/AcceptPolicy", (r, s) =>
{
    if (r["policyId"] != ((int)policy["Id"]).ToString())
    {
        return Result(false, "Unknown policy");
    }
    s.Account.AcceptedPolicyId = (int)policy["Id"];
    return Result(true);
});

// ---- accounts and log-in ----
Map("/Client/CreateAccountPhoneAutoUsernameAndPassword", r =>
{
    if (AppOf(r) == 0)
    {
        return new { Success = false, ErrorCode = "UnknownApplication", Username = (string)null, Password = (string)null };
    }
    var a = NewAccount(AppOf(r));
    a.UserName = "user" + Hex(4);
    a.Password = Hex(8);
    a.FirstName = r["FirstName"] ?? "";
    a.LastName = r["LastName"] ?? "";
    return new { Success = true, ErrorCode = (string)null, Username = a.UserName, a.Password };
});

Map("/MobileAuth/Auth", r =>
{
    var a = accounts.FirstOrDefault(x => x.Password != null && x.AppId == AppOf(r)
        && string.Equals(x.UserName, r["Username"], StringComparison.OrdinalIgnoreCase) && x.Password == r["Password"]);
    return LogOn(a, "Invalid username or password");
});

Map("/Client/CreateAccountConfirmedEmail", r =>
{
    var email = r["email"]?.Trim();
    if (AppOf(r) == 0 || email == null || !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
    {
        return new { Success = false, ErrorCode = "InvalidEmail", Username = (string)null, Password = (string)null };
    }
    var a = accounts.FirstOrDefault(x => x.AppId == AppOf(r) && string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase));
    if (a == null)
    {
        a = NewAccount(AppOf(r));
        a.UserName = a.Email = email;
    }
    if (!string.IsNullOrEmpty(r["FirstName"]))
    {
        a.FirstName = r["FirstName"];
        a.LastName = r["LastName"] ?? "";
    }
    // Four digits, as the app's code screen takes them (one box each).
    a.Code = RandomNumberGenerator.GetInt32(0, 10000).ToString("D4");
    a.CodePhoneId = r["phoneId"] ?? "";
    mailbox[email] = a.Code;
    Console.WriteLine($"MAIL to {email}: your code is {a.Code}");
    return new { Success = true, ErrorCode = (string)null, Username = email, Password = (string)null };
});

Map("/Client/VerifyAccountConfirmedEmail", r =>
{
    var a = accounts.FirstOrDefault(x => x.AppId == AppOf(r) && string.Equals(x.Email, r["email"]?.Trim(), StringComparison.OrdinalIgnoreCase));
    if (AppOf(r) == 0 || a == null || a.Code == null || a.Code != r["code"]?.Trim() || a.CodePhoneId != (r["phoneId"] ?? ""))
    {
        return new { Success = false, ErrorCode = "InvalidCode", AccountResponse = "AccountNotRecognized", AccountResponseText = "The code does not match", Password = (string)null };
    }
    a.Code = null;
    var password = Hex(8);
    a.DevicePasswords[a.CodePhoneId] = password;
    return new { Success = true, ErrorCode = (string)null, AccountResponse = "AccountRecognized", AccountResponseText = "Account recognized", Password = password };
});

Map("/Client/LogOnConfirmedEmail", r =>
{
    var a = accounts.FirstOrDefault(x => x.AppId == AppOf(r) && string.Equals(x.Email, r["email"]?.Trim(), StringComparison.OrdinalIgnoreCase)
        && x.DevicePasswords.TryGetValue(r["phoneId"] ?? "", out var p) && p == r["password"]);
    return LogOn(a, "Unknown e-mail, device or password");
});

Map("/PushNotification/RegisterAndroidFCM", r =>
{
    var s = SessionOf(r);
    if (s == null || string.IsNullOrEmpty(r["uri"]))
    {
        return Results.Json(new { Success = "false" }, statusCode: s == null ? 401 : 400);
    }
    // A device registers its token again after each log-on; it is kept once.
    if (!s.Account.PushTokens.Contains(r["uri"]))
    {
        s.Account.PushTokens.Add(r["uri"]);
    }
    Console.WriteLine($"PUSH TOKEN of {s.Account.Email ?? s.Account.UserName} ({s.Account.FirstName} {s.Account.LastName}): {r["uri"]}");
    return new { Success = "true" };
});

// ---- events ----
// Public events plus the code-only events this account has unlocked.
MapAuth("/MobileAuth/ListApplicationInstances", (r, s) =>
    events.Where(e => Visible(e, s.Account)).OrderBy(e => (int?)e["SortOrder"] ?? 0).Select(e => EventOut(e, s)).ToList());

MapAuth("/MobileAuth/GetEventByEventCode", (r, s) =>
{
    var e = events.FirstOrDefault(x => AppOfEvent(x) == s.Account.AppId && string.Equals((string)x["EventCode"], r["eventCode"]?.Trim(), StringComparison.OrdinalIgnoreCase));
    if (e == null)
    {
        return new { Id = 0 };
    }
    s.Account.Unlocked.Add((int)e["Id"]);
    return EventOut(e, s);
});

Map("/MobileAuth/ChangeEventWithDeviceType", r =>
{
    // On failure the caller's session stays as it was, so its token comes back unchanged; the error codes are the
    // ones the app tells apart (Auth_InvalidAppCode: the event needs its access code).
    var s = SessionOf(r);
    if (s == null)
    {
        return EventChange(false, null, "Auth_InvalidCredentials");
    }
    var e = events.FirstOrDefault(x => AppOfEvent(x) == s.Account.AppId && ((int)x["Id"]).ToString() == r["applicationInstanceId"]);
    if (e == null)
    {
        return EventChange(false, r["auth"], "Auth_InvalidInstance");
    }
    bool codeOk = string.Equals((string)e["EventCode"], r["code"]?.Trim(), StringComparison.OrdinalIgnoreCase);
    if ((bool?)e["RequiresApplicationCode"] == true && !codeOk && !s.Account.Unlocked.Contains((int)e["Id"]))
    {
        return EventChange(false, r["auth"], "Auth_InvalidAppCode");
    }
    s.Account.Unlocked.Add((int)e["Id"]);
    return EventChange(true, NewSession(s.Account, (int)e["Id"]), null);
});

MapAuth("/Application/GetCurrentInstanceInformationV2", (r, s) =>
{
    var e = s.EventId > 0
        ? EventById(s.EventId)
        : events.FirstOrDefault(x => Visible(x, s.Account) && string.Equals((string)x["EventCode"], r["eventCode"]?.Trim(), StringComparison.OrdinalIgnoreCase));
    return e == null ? new { Id = 0 } : EventOut(e, s);
});

// ---- participant ----
Map("/Participant/CheckIfParticipantExistsV2", r =>
{
    var s = SessionOf(r);
    if (s == null && sessions.TryGetValue(r["auth"] ?? "", out var gone) && gone.Account.Deleted)
    {
        return new { Success = false, ErrorOccured = false, ErrorMessage = (string)null, Message = "deleted" };
    }
    return s == null
        ? new { Success = false, ErrorOccured = true, ErrorMessage = "Invalid session", Message = "unknown" }
        : new { Success = true, ErrorOccured = false, ErrorMessage = (string)null, Message = "exists" };
});

MapAuth("/Participant/GetMyParticipantInfo", (r, s) =>
{
    var a = s.Account;
    var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(appId + ":" + a.UserName)))[..16].ToLowerInvariant();
    return new
    {
        a.Id, ParticipantId = a.Id, OwningUserId = a.UserName, ApplicationId = a.AppId.ToString(), s.EventId,
        a.FirstName, a.LastName, Email = a.Email ?? "", UserHash = hash, a.PhotoUrl,
        Phone = a.Profile.GetValueOrDefault("Phone", ""), Company = a.Profile.GetValueOrDefault("Company", ""), Title = a.Profile.GetValueOrDefault("Title", ""),
        Website = a.Profile.GetValueOrDefault("Website", ""), Notes = a.Profile.GetValueOrDefault("Notes", ""),
        LinkedInPublicProfileUrl = a.Profile.GetValueOrDefault("LinkedInPublicProfileUrl", ""), FacebookProfileId = a.Profile.GetValueOrDefault("FacebookProfileId", ""),
        Instagram = a.Profile.GetValueOrDefault("Instagram", ""), TwitterHandle = a.Profile.GetValueOrDefault("TwitterHandle", ""), LinkedInId = a.Profile.GetValueOrDefault("LinkedInId", ""),
        ModifiedUtc = a.Modified.ToString("o", CultureInfo.InvariantCulture),
        Interests = a.Interests.TryGetValue(s.EventId, out var i) ? i : new List<string>(),
        ParticipantGroups = GroupsOf(a, s.EventId),
    };
});

MapAuth("/Participant/ListAllInterests", (r, s) => InterestsOf(EventById(s.EventId)));

MapAuth("/Participant/SetParticipantInterests", (r, s) =>
{
    if (r["participantId"] != s.Account.Id.ToString())
    {
        return Result(false, "Not your participant");
    }
    var all = InterestsOf(EventById(s.EventId));
    var chosen = r.Indexed("selectedInterests").Select(x => x.Value).ToList();
    if (chosen.Any(c => !all.Contains(c)))
    {
        return Result(false, "Unknown interest");
    }
    s.Account.Interests[s.EventId] = chosen.Distinct().ToList();
    s.Account.Modified = DateTime.UtcNow;
    return Result(true);
});

// ---- segmentation (profiling questions of the application) ----
MapAuth("/Segment/CheckSegmentsCompletedStatus", (r, s) =>
{
    bool done = (bool?)appInfo["EnableSegmentation"] != true || Segments().All(g => s.Account.SegmentAnswers.ContainsKey((int)g["Id"]));
    return new { Completed = done };
});

MapAuth("/Segment/GetParticipantSegmentQuestions", (r, s) =>
{
    var list = Segments().Select(g =>
    {
        var o = g.DeepClone().AsObject();
        s.Account.SegmentAnswers.TryGetValue((int)g["Id"], out var v);
        bool text = (string)g["Type"] == "FreeText";
        o["Value"] = text ? v : null;
        o["SelectedChoice"] = !text && int.TryParse(v, out var c) ? c : 0;
        return o;
    }).ToList();
    return new { Title = (string)segmentation["Title"], Introduction = (string)segmentation["Introduction"], Segments = list };
});

MapAuth("/Segment/SendSegmentsResponse", (r, s) =>
{
    // Form fields as APIHelper.ToKeyValue writes them (SegmentResponses[0].Id ...), or a JSON body.
    var sent = new List<(string Id, string Value)>();
    if (r.Body?["SegmentResponses"] is JsonArray arr)
    {
        sent.AddRange(arr.Select(x => (x?["Id"]?.ToString(), x?["Value"]?.ToString())));
    }
    else
    {
        var ids = r.Indexed("SegmentResponses", ".Id");
        var values = r.Indexed("SegmentResponses", ".Value");
        sent.AddRange(ids.Select(x => (x.Value, values.TryGetValue(x.Key, out var v) ? v : null)));
    }
    var given = new Dictionary<int, string>();
    foreach (var (id, value) in sent)
    {
        // An empty text or choice 0 means "not answered".
        var g = Segments().FirstOrDefault(x => ((int)x["Id"]).ToString() == id);
        bool text = (string)g?["Type"] == "FreeText";
        var v = value?.Trim();
        if (string.IsNullOrEmpty(v) || !text && v == "0")
        {
            v = null;
        }
        if (g == null || !text && v != null && !g["Choices"].AsArray().Any(c => ((int)c["Id"]).ToString() == v))
        {
            return Result(false, $"Unknown segment or choice: {id} = {value}");
        }
        given[(int)g["Id"]] = v;
    }
    foreach (var (id, v) in given)
    {
        if (v == null)
        {
            s.Account.SegmentAnswers.Remove(id);
        }
        else
        {
            s.Account.SegmentAnswers[id] = v;
        }
    }
    return Result(true);
});

// ---- group selections (event hub base; Authorization: Basic <session token>) ----
MapAuth("/groupselections", (r, s) =>
{
    DateTime? since = DateTime.TryParse(r["createdSince"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : null;
    var list = Questions(EventById(s.EventId)).Where(q => since == null || groupUpdated[(int)q["Id"]] >= since).Select(QuestionOut).ToList();
    return new { RequestTime = DateTime.UtcNow, GroupSelections = list, DeletedGroupSelections = new List<int>() };
});

MapAuth("/groupselections/getgroupselection", (r, s) =>
{
    var q = Questions(EventById(s.EventId)).FirstOrDefault(x => ((int)x["Id"]).ToString() == r["groupSelectionId"]);
    return q == null ? NotFound() : QuestionOut(q);
});

MapAuth("/groupselections/getuserresponses", (r, s) =>
    groupAnswers.Where(x => x.Account == s.Account && x.EventId == s.EventId).Select(x => new
    {
        x.Id, GroupSelectionId = x.QuestionId, ResponseQuestionOptionId = x.OptionId, ParticipantId = x.Account.Id, UserId = x.Account.UserName, IsDeleted = false,
    }).ToList());

MapAuth("/groupselections/validateandpostgroupselectionresponse", (r, s) =>
{
    var item = r.Body?["Items"]?.AsArray().FirstOrDefault();
    var q = Questions(EventById(s.EventId)).FirstOrDefault(x => (int)x["Id"] == ((int?)item?["ItemId"] ?? -1));
    var optionId = (int?)item?["Data"]?.AsArray().FirstOrDefault()?["Id"] ?? -1;
    var option = q == null ? null : Options(q).FirstOrDefault(o => (int)o["Id"] == optionId && (bool?)o["IsDeleted"] != true);
    if (option == null)
    {
        return Problem("optionnotfound", "The question or option does not exist");
    }
    var mine = groupAnswers.FirstOrDefault(x => x.Account == s.Account && x.QuestionId == (int)q["Id"]);
    bool late = (bool?)q["HasDeadline"] == true && (DateTime?)q["AvailableTillUTC"] < DateTime.UtcNow;
    int participantId = (int?)r.Body["ParticipantId"] ?? 0;
    if (late || mine != null && (bool?)q["IsEditable"] != true || participantId != 0 && participantId != s.Account.Id)
    {
        return Problem("validationfailed", "The answer can't be given or changed");
    }
    if (mine?.OptionId != optionId && (bool?)option["IsLimitSeat"] == true && groupAnswers.Count(x => x.OptionId == optionId) >= (int)option["LimitSeatQuantity"])
    {
        return Problem("seatpercategoryfull", "No seats left");
    }
    groupAnswers.Remove(mine);
    groupAnswers.Add(new GroupAnswer(groupAnswers.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1, s.Account, s.EventId, (int)q["Id"], optionId));
    // Seat counts changed, so the question counts as modified for later syncs.
    groupUpdated[(int)q["Id"]] = DateTime.UtcNow;
    return QuestionOut(q);
});

// ---- dialogues: the event's dialogue items, the answers posted to the dialogue ingestor, their results, and the user state service ----
var dialogueAnswers = new List<DialogueAnswer>();
var userStates = new Dictionary<(int Account, int EventId), JsonNode>();
IEnumerable<JsonObject> Dialogues(int eventId) => seed["Dialogues"]?.AsArray().Select(d => d.AsObject()).Where(d => (int)d["EventId"] == eventId) ?? Enumerable.Empty<JsonObject>();

// All of the session's event's items when no time is given; else those published since (none are changed later).
MapAuth("/dialogue", (r, s) =>
{
    DateTime? since = DateTime.TryParse(r["createdSince"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : null;
    var list = Dialogues(s.EventId).Where(n => since == null || started >= since.Value.AddSeconds(-1)).Select(n =>
    {
        var o = n.DeepClone().AsObject();
        o.Remove("EventId");
        o["Created"] = started;
        o["Modififed"] = started;
        o["PublishedUTCDate"] ??= started;
        var mine = dialogueAnswers.LastOrDefault(a => a.Account == s.Account && a.ItemId == (int)n["Id"]);
        o["IsAnswered"] = mine != null;
        o["TextAnswer"] = mine?.Text;
        return o;
    }).ToList();
    return new { RequestTime = DateTime.UtcNow, Notifications = list, DeletedNotifications = new List<int>() };
});

// A response (JSON: Auth, Route, Items[ItemId, Type, Text, Data[Id, Val]]). 400 for an item of another event, an
// option the item does not have, an empty text, or a second answer to an item that takes one only.
Map("/api/DialogueIngestor", r =>
{
    var body = r.Body;
    if (body == null || !sessions.TryGetValue((string)body["Auth"] ?? "", out var s))
    {
        return Denied();
    }
    foreach (var item in body["Items"]?.AsArray() ?? new JsonArray())
    {
        var n = (string)body["Route"] == "program" ? SessionQuestion(s.EventId, (int?)body["ProgramId"] ?? -1, (int?)item["ItemId"] ?? -1)
            : Dialogues(s.EventId).FirstOrDefault(x => (int)x["Id"] == ((int?)item["ItemId"] ?? -1));
        var data = item["Data"]?.AsArray().Select(x => ((int)x["Id"], (int?)x["Val"] ?? 0)).ToList() ?? new List<(int, int)>();
        var options = n?["NotificationOptions"]?.AsArray().Select(o => (int)o["Id"]).ToList() ?? new List<int>();
        string text = (string)item["Text"];
        bool once = (bool?)n?["IsRespondOnlyOnce"] == true && dialogueAnswers.Any(a => a.Account == s.Account && a.ItemId == (int)n["Id"]);
        if (n == null || data.Any(x => !options.Contains(x.Item1)) || (string)item["Type"] == "text" && string.IsNullOrWhiteSpace(text) || once)
        {
            return Problem("invalid response", "The item can't take this answer");
        }
        dialogueAnswers.Add(new DialogueAnswer(s.Account, (int)n["Id"], (string)body["Route"], text, data));
    }
    return Results.Ok();
});

// The results page of an item: the answers of every participant, counted per option (or the texts given).
app.MapGet("/api/GetResultsClient/{module}/{id:int}/{auth}", (string module, int id, string auth) =>
{
    lock (gate)
    {
        if (!sessions.TryGetValue(Uri.UnescapeDataString(auth), out var s) || Dialogues(s.EventId).FirstOrDefault(x => (int)x["Id"] == id) is not JsonObject n)
        {
            return Results.StatusCode(404);
        }
        var answers = dialogueAnswers.Where(a => a.ItemId == id).GroupBy(a => a.Account).Select(g => g.Last()).ToList();
        var lines = new List<string> { $"{n["Title"]}: {answers.Count} answers" };
        foreach (var o in n["NotificationOptions"]?.AsArray() ?? new JsonArray())
        {
            var given = answers.SelectMany(a => a.Data).Where(x => x.Id == (int)o["Id"]).ToList();
            lines.Add((string)n["NotificationType"] is "RankingAction" or "ScalingAction"
                ? $"{o["Text"]}: average {(given.Count == 0 ? 0 : given.Average(x => x.Val)):0.#}"
                : $"{o["Text"]}: {given.Count}");
        }
        lines.AddRange(answers.Where(a => !string.IsNullOrEmpty(a.Text)).Select(a => "\"" + a.Text + "\""));
        return Results.Content("<html><body><p>" + string.Join("</p><p>", lines.Select(System.Net.WebUtility.HtmlEncode)) + "</p></body></html>", "text/html");
    }
});

// The user state service (UserStateManagement's StateManager): the state an account posted for an event, with a new
// stamp at each post; GET answers it (IsUpdated when the stamp differs from lastModified); DELETE forgets it.
app.MapMethods("/api/UserState/{eventId:int}", new[] { "GET", "POST", "DELETE" }, async (HttpRequest request, int eventId) =>
{
    var req = await Req.Read(request);
    lock (gate)
    {
        if (!sessions.TryGetValue(req["auth"] ?? "", out var s))
        {
            return Results.StatusCode(401);
        }
        var key = (s.Account.Id, eventId);
        if (request.Method == "DELETE")
        {
            userStates.Remove(key);
            return Results.Ok();
        }
        if (request.Method == "POST")
        {
            var state = req.Body?.AsObject() ?? new JsonObject();
            state["Id"] = key.ToString();
            state["LastModified"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            userStates[key] = state;
        }
        userStates.TryGetValue(key, out var stored);
        return Results.Json(new { EventUserStateObject = stored, IsUpdated = stored != null && (string)stored["LastModified"] != req["lastModified"], PollingTime = 0 });
    }
});

// ---- tickets, check-in, web access and the pages the in-app browser shows ----
// The participant's ticket for the session's event; fetching it checks the participant in there. Its QR
// code (a BMP image) carries the ticket's code. No ticket for the event: an empty one.
MapAuth("/Ticket/ParticipantCheckIn", (r, s) =>
{
    var ticket = seed["Tickets"]?.AsArray().FirstOrDefault(t => (int)t["EventId"] == s.EventId);
    if (ticket == null || r["eventId"] != s.EventId.ToString())
    {
        return new { EventId = s.EventId, Email = (string)null, TicketAttachment = (string)null, TicketType = new JsonArray() };
    }
    s.Account.CheckedIn.Add(s.EventId);
    Console.WriteLine($"CHECK-IN {s.Account.FirstName} {s.Account.LastName} ({s.Account.Id}) at event {s.EventId} with the ticket");
    var code = $"TICKET-{s.EventId}-{s.Account.Id}-" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes($"{appId}:{s.EventId}:{s.Account.Id}")))[..8];
    var image = new QRCoder.BitmapByteQRCode(new QRCoder.QRCodeGenerator().CreateQrCode(code, QRCoder.QRCodeGenerator.ECCLevel.M)).GetGraphic(4);
    return new
    {
        EventId = s.EventId,
        Email = s.Account.Email ?? "",
        TicketAttachment = "data:image/bmp;base64," + Convert.ToBase64String(image),
        TicketType = ticket["TicketTypes"]?.DeepClone() ?? new JsonArray(),
    };
});

// A code the participant scanned: the session's event's check-in code is taken (and noted), any other refused.
MapAuth("/Participant/ParticipantScan", (r, s) =>
{
    var code = seed["CheckInCodes"]?.AsArray().FirstOrDefault(c => (int)c["EventId"] == s.EventId);
    if (code == null || !string.Equals((string)code["Code"], r["value"]?.Trim(), StringComparison.Ordinal))
    {
        return Result(false, $"\"{r["value"]}\" is not the check-in code of {(string)EventById(s.EventId)?["Name"] ?? "this event"}.");
    }
    s.Account.CheckInCodeScanned.Add(s.EventId);
    return Result(true);
});

// Self check-in at the session's event: only where the event offers it and after its check-in code was scanned.
MapAuth("/Participant/ParticipantSelfCheckIn", (r, s) =>
{
    if ((bool?)EventById(s.EventId)?["EnableParticipantSelfCheckIn"] != true || !s.Account.CheckInCodeScanned.Contains(s.EventId))
    {
        return new { Success = false, IsAlreadyCheckIn = false };
    }
    bool already = !s.Account.CheckedIn.Add(s.EventId);
    Console.WriteLine($"CHECK-IN {s.Account.FirstName} {s.Account.LastName} ({s.Account.Id}) at event {s.EventId}" + (already ? " (again)" : ""));
    return new { Success = true, IsAlreadyCheckIn = already };
});

// The code a web page shows (its GUID) signs that page in as the participant, for the module and event it was
// made for: scanned for another module, event or program, or with another event code, it is refused.
var webSessions = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
MapAuth("/WebAccess/ParticipantScan", (r, s) =>
{
    var page = seed["WebAccessCodes"]?.AsArray().FirstOrDefault(w => string.Equals((string)w["GUID"], r["GUID"]?.Trim(), StringComparison.OrdinalIgnoreCase));
    if (page == null)
    {
        return Result(false, "This code belongs to no web page.");
    }
    int eventId = (int)page["EventId"];
    var e = EventById(eventId);
    bool sameEntity = ((int?)page["EntityId"] ?? 0).ToString() == (string.IsNullOrEmpty(r["EntityId"]) ? "0" : r["EntityId"]);
    bool codeOk = (string)page["WebAccessModule"] != "PrivateEvent" || string.Equals((string)e?["EventCode"], r["EventCode"], StringComparison.OrdinalIgnoreCase);
    if ((string)page["WebAccessModule"] != r["WebAccessModule"] || eventId != s.EventId || r["EventId"] != eventId.ToString() || !sameEntity || !codeOk)
    {
        return Result(false, $"This code opens {(string)page["Title"]}; scan it where the app offers that.");
    }
    webSessions[(string)page["GUID"]] = s.Account;
    Console.WriteLine($"WEB ACCESS {(string)page["Title"]} ({(string)page["GUID"]}) signed in as {s.Account.FirstName} {s.Account.LastName} ({s.Account.Id})");
    return Result(true);
});

// Pages and files of this server that the seed links to (the in-app browser opens them).
app.MapGet("/Pages/{name}", (string name) =>
{
    var page = seed["Pages"]?.AsArray().FirstOrDefault(p => (string)p["Name"] == name);
    return page == null
        ? Results.NotFound()
        : Results.Content($"<html><head><title>{(string)page["Title"]}</title></head><body>{(string)page["Html"]}</body></html>", "text/html; charset=utf-8");
});

app.MapGet("/Files/{name}", (string name) =>
{
    var file = seed["Files"]?.AsArray().FirstOrDefault(f => (string)f["Name"] == name);
    return file == null
        ? Results.NotFound()
        : Results.File(Encoding.UTF8.GetBytes((string)file["Content"]), (string)file["MimeType"], name);
});

// ---- test-only: who a web page's code signed in, if anyone ----
app.MapGet("/_test/webaccess", (string guid) =>
{
    lock (gate)
    {
        return webSessions.TryGetValue(guid ?? "", out var a) ? Results.Text($"{a.FirstName} {a.LastName}") : Results.NotFound();
    }
});

// ---- test-only: the last code mailed to an address ----
app.MapGet("/_test/mailbox", (string email) =>
{
    lock (gate)
    {
        return mailbox.TryGetValue(email ?? "", out var code) ? Results.Text(code) : Results.NotFound();
    }
});

// ---- test-only (sign-up): switch the application's authentication mode; no mode = the one it started with ----
var seedAuthMode = (string)appInfo["authenticationMode"];
app.MapPost("/_test/authmode", (string mode) =>
{
    lock (gate)
    {
        appInfo["authenticationMode"] = string.IsNullOrEmpty(mode) ? seedAuthMode : mode;
        return Results.Text((string)appInfo["authenticationMode"]);
    }
});

// ---- test-only (privacy policy): publish a new version of the policy with the text given; no text = the seed's ----
var seedPolicy = policy.DeepClone().AsObject();
app.MapPost("/_test/policy", (string text) =>
{
    lock (gate)
    {
        bool reset = string.IsNullOrEmpty(text);
        policy["Id"] = reset ? (int)seedPolicy["Id"] : (int)policy["Id"] + 1;
        policy["PolicyText"] = reset ? (string)seedPolicy["PolicyText"] : text;
        policy["Date"] = reset ? (string)seedPolicy["Date"] : DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        appInfo["PrivacyPolicyId"] = (int)policy["Id"];
        return Results.Text(((int)policy["Id"]).ToString());
    }
});

// ---- about the event, my information and notes: the participant's own information for the session's event ----
// The seed's rows of the event, those naming a group only for its members, with {FirstName}, {LastName} and
// {ParticipantId} filled in for the account.
MapAuth("/Participant/GetMyEventExtraInformation", (r, s) =>
{
    var a = s.Account;
    var groups = GroupsOf(a, s.EventId);
    var rows = (seed["ParticipantInformation"]?.AsArray() ?? new JsonArray()).Select(x => x.AsObject())
        .Where(x => (int)x["EventId"] == s.EventId && (x["Group"] == null || groups.Contains((string)x["Group"])))
        .Select(x => new
        {
            KeyValue = (string)x["KeyValue"],
            KeyInformation = ((string)x["KeyInformation"]).Replace("{FirstName}", a.FirstName).Replace("{LastName}", a.LastName).Replace("{ParticipantId}", a.Id.ToString()),
        })
        .ToList();
    return new { id = a.Id, ParticipantId = a.Id, ParticipantOwningUserId = a.UserName, ParticipantKeyInformationData = rows };
});

// ---- agenda: the event's sessions with their tracks and tags ----
// Sessions count as changed when the server started; a client that synced after that gets no sessions again.
MapAuth("/Program/ListProgram", (r, s) =>
{
    var agenda = seed["Agenda"]?[s.EventId.ToString()];
    bool since = DateTime.TryParse(r["modifiedSince"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) && d >= started;
    var sessions = since ? new JsonArray() : agenda?["Sessions"]?.DeepClone().AsArray() ?? new JsonArray();
    foreach (var p in sessions)
    {
        p["Modified"] = started.ToString("o", CultureInfo.InvariantCulture);
        foreach (var list in new[] { "ProgramMedias", "LinkedCustomCategories", "EvaluationQuestionIds", "ProgramQuestionIds", "TagIds", "ParticipantGroups" })
        {
            p[list] ??= new JsonArray();
        }
    }
    return new
    {
        TotalProgramItems = sessions.Count,
        RequestTime = DateTime.UtcNow,
        ProgramItems = sessions,
        Tags = agenda?["Tags"]?.DeepClone() ?? new JsonArray(),
        TrackInformations = agenda?["Tracks"]?.DeepClone() ?? new JsonArray(),
        EvaluationQuestions = since ? new JsonArray() : agenda?["EvaluationQuestions"]?.DeepClone() ?? new JsonArray(),
        ParticipantQuestions = since ? new JsonArray() : agenda?["ParticipantQuestions"]?.DeepClone() ?? new JsonArray(),
        DeletedPrograms = new JsonArray(),
        DeletedTrackInformations = new JsonArray(),
        DeletedEvaluationQuestions = new JsonArray(),
    };
});

// ---- information: the event's information items with their folders; the usage data the app reports ----
// Seed items count as changed at start; a sync with modifiedSince gets the items changed after it.
var usageReports = new List<JsonObject>();

MapAuth("/CustomCategory/ListCustomCategories", (r, s) =>
{
    var all = InformationOf(s.EventId).ToList();
    bool incremental = DateTime.TryParse(r["modifiedSince"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var since);
    var changed = all.Where(i => !incremental || started > since).Select(i => InformationOut(s.EventId, i)).ToList();
    return new { RequestTime = DateTime.UtcNow, TotalCustomCategories = all.Count, CustomCategoryItems = changed, DeletedCustomCategories = new List<int>() };
});

// Usage data (views of information items, sessions ...), Authorization: Basic <session token>; kept with the account it came from.
Map("/analytics/reportUsageData", r =>
{
    var s = SessionOf(r);
    if (s == null || r.Body is not JsonArray rows)
    {
        return Denied();
    }
    foreach (var row in rows.OfType<JsonObject>())
    {
        var kept = row.DeepClone().AsObject();
        kept["AccountId"] = s.Account.Id;
        kept["EventId"] = s.EventId;
        usageReports.Add(kept);
    }
    return Result(true);
});

// Test-only: the usage reports received, of one type (Information, Program ...) or all.
app.MapGet("/_test/usage", (string type) =>
{
    lock (gate)
    {
        return Results.Json(usageReports.Where(u => string.IsNullOrEmpty(type) || string.Equals((string)u["Type"], type, StringComparison.OrdinalIgnoreCase)).ToList());
    }
});

// ---- home items: answers to the start page items, kept per participant and event; their results pages ----
var brandAnswers = new List<BrandAnswer>();

JsonObject BrandById(string id) => seed["Brands"]?.AsArray().Select(b => b.AsObject()).FirstOrDefault(b => ((int)b["brandId"]).ToString() == id);

IEnumerable<JsonObject> BrandOptions(JsonObject b) => b["Options"]?.AsArray().Select(o => o.AsObject()) ?? Enumerable.Empty<JsonObject>();

IEnumerable<BrandAnswer> BrandAnswersOf(JsonObject b, int eventId) => brandAnswers.Where(x => x.EventId == eventId && x.BrandId == (int)b["brandId"]);

JsonArray BrandsOut(Session s)
{
    var list = seed["Brands"]?.DeepClone().AsArray() ?? new JsonArray();
    foreach (var b in list.Select(x => x.AsObject()))
    {
        var mine = BrandAnswersOf(b, s.EventId).LastOrDefault(x => x.Account == s.Account && x.Options != null);
        foreach (var o in BrandOptions(b))
        {
            o["IsSelected"] = mine != null && mine.Options.Contains((int)o["subBrandId"]) ? 1 : 0;
        }
    }
    return list;
}

// The application's brand items (home), with their choices; each choice says whether the caller picked it
// (IsSelected 1 or 0) in the event of the session.
MapAuth("/Brand/GetBrandList", (r, s) => BrandsOut(s));

// A text answer: a TextAction keeps the latest, one that takes several answers keeps each.
MapAuth("/Brand/PostTextFeedback", (r, s) =>
{
    var b = BrandById(r["brandId"]);
    var type = (string)b?["BrandTypeName"];
    if (type != "TextAction" && type != "TextMultipleAnswersOption")
    {
        return Result(false, "No such text item");
    }
    if (string.IsNullOrWhiteSpace(r["text"]))
    {
        return Result(false, "The answer is empty");
    }
    if ((bool?)b["EnableToSelectMultipleOptions"] != true)
    {
        brandAnswers.RemoveAll(x => x.Account == s.Account && x.EventId == s.EventId && x.BrandId == (int)b["brandId"]);
    }
    brandAnswers.Add(new BrandAnswer(s.Account, s.EventId, (int)b["brandId"], null, r["text"].Trim(), DateTime.UtcNow));
    return Result(true);
});

// The picked choices replace the participant's earlier ones; a ChoiceAction takes exactly one.
MapAuth("/Brand/PostOptionFeedback", (r, s) =>
{
    var b = BrandById(r["brandId"]);
    var type = (string)b?["BrandTypeName"];
    if (type != "ChoiceAction" && type != "MultipleChoiceAction")
    {
        return Result(false, "No such choice item");
    }
    var ids = (r["subBrandIds"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => int.TryParse(x, out var id) ? id : -1).Distinct().ToList();
    var known = BrandOptions(b).Select(o => (int)o["subBrandId"]).ToHashSet();
    if (ids.Count == 0 || ids.Any(id => !known.Contains(id)) || (type == "ChoiceAction" && ids.Count > 1))
    {
        return Result(false, "Not a choice of this item");
    }
    brandAnswers.RemoveAll(x => x.Account == s.Account && x.EventId == s.EventId && x.BrandId == (int)b["brandId"]);
    brandAnswers.Add(new BrandAnswer(s.Account, s.EventId, (int)b["brandId"], ids, null, DateTime.UtcNow));
    return Result(true);
});

// The results page of an item: everyone's answers in the caller's event (choices with their counts), or only the caller's.
MapAuth("/Brand/Results", (r, s) => BrandPage(BrandById(r["brandId"]), s, false));
MapAuth("/Brand/MyResults", (r, s) => BrandPage(BrandById(r["brandId"]), s, true));

IResult BrandPage(JsonObject b, Session s, bool mine)
{
    if (b == null)
    {
        return NotFound();
    }
    var answers = BrandAnswersOf(b, s.EventId).Where(x => !mine || x.Account == s.Account).ToList();
    bool anonymous = (bool?)b["EnableResponseAnonymously"] == true;
    var html = new StringBuilder("<html><body><h1>" + System.Net.WebUtility.HtmlEncode((string)b["Title"]) + (mine ? " - my answers" : " - answers") + "</h1><ul>");
    if (BrandOptions(b).Any())
    {
        foreach (var o in BrandOptions(b))
        {
            html.Append("<li>" + System.Net.WebUtility.HtmlEncode((string)o["Text"]) + ": " + answers.Count(x => x.Options?.Contains((int)o["subBrandId"]) == true) + "</li>");
        }
    }
    else
    {
        foreach (var a in answers.Where(x => x.Text != null))
        {
            var who = anonymous || mine ? "" : (a.Account.FirstName + " " + a.Account.LastName).Trim() + ": ";
            html.Append("<li>" + System.Net.WebUtility.HtmlEncode(who + a.Text) + "</li>");
        }
    }
    html.Append("</ul>" + (answers.Count == 0 ? "<p>No answers yet.</p>" : "") + "</body></html>");
    return Results.Content(html.ToString(), "text/html");
}

// ---- own profile, account deletion, LinkedIn import, sign-in with Google ----
// Own details: the names are required and an e-mail address may belong to one account only; a photo comes as the
// multipart file "photo" and is served back under /files/participants/.
// The bytes of a multipart form's uploaded "photo"; null when none came.
async Task<byte[]> PhotoBytes(IFormCollection form)
{
    var photo = form.Files.GetFile("photo");
    if (photo == null)
    {
        return null;
    }
    using var copy = new MemoryStream();
    await photo.CopyToAsync(copy);
    return copy.ToArray();
}

app.MapPost("/Participant/UpdateMyParticipantInfo", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var bytes = await PhotoBytes(form);
    lock (gate)
    {
        var s = sessions.TryGetValue(form["auth"].ToString(), out var found) && !found.Account.Deleted ? found : null;
        if (s == null)
        {
            return Denied();
        }
        var a = s.Account;
        string F(string key) => form[key].ToString().Trim();
        var email = F("Email");
        if (F("Id") != a.Id.ToString())
        {
            return Results.Json(Result(false, "Not your participant"));
        }
        if (F("FirstName").Length == 0 || F("LastName").Length == 0)
        {
            return Results.Json(Result(false, "First and last name are required"));
        }
        if (email.Length > 0 && (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")
            || accounts.Any(x => x != a && x.AppId == a.AppId && !x.Deleted && string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase))))
        {
            return Results.Json(Result(false, "The e-mail address is invalid or already in use"));
        }
        a.FirstName = F("FirstName");
        a.LastName = F("LastName");
        if (email.Length > 0)
        {
            a.Email = email;
        }
        foreach (var key in Account.ProfileFields)
        {
            a.Profile[key] = F(key);
        }
        if (bytes?.Length > 0)
        {
            var name = $"{a.Id}-{++a.PhotoVersion}.jpg";
            photos[name] = bytes;
            a.PhotoUrl = $"{request.Scheme}://{request.Host}/files/participants/{name}";
        }
        a.Modified = DateTime.UtcNow;
        return Results.Json(Result(true));
    }
});

app.MapGet("/files/participants/{name}", (string name) =>
{
    lock (gate)
    {
        return photos.TryGetValue(name, out var bytes) ? Results.Bytes(bytes, "image/jpeg") : NotFound();
    }
});

// Deleting my data: the account keeps its id but loses its sign-in, names, answers and choices; its sessions then
// learn that it was deleted (CheckIfParticipantExistsV2), and its e-mail address may sign up anew.
MapAuth("/Participant/ClearMyParticipantData", (r, s) =>
{
    var a = s.Account;
    if (a.Deleted)
    {
        return Result(false, "Already deleted");
    }
    a.Deleted = true;
    a.UserName = a.Password = a.Email = a.Code = null;
    a.FirstName = a.LastName = "";
    a.DevicePasswords.Clear();
    a.SegmentAnswers.Clear();
    a.Interests.Clear();
    a.Profile.Clear();
    a.PhotoUrl = null;
    groupAnswers.RemoveAll(x => x.Account == a);
    return Result(true);
});

// LinkedIn stand-in (LinkedinUrl in the settings): the sign-in page; signing in as a member of the seed's
// LinkedinMembers (the page's "account" field, which the device's signin command fills) sends the browser to the
// app's redirect address with a one-time code; the code buys a token, the token reads the member's profile.
app.MapGet("/linkedin/oauth/v2/authorization", (string redirect_uri, string account) =>
{
    lock (gate)
    {
        if (string.IsNullOrEmpty(account))
        {
            return Results.Content("<html><body><h1>Sign in to LinkedIn</h1><form><input name='account'/></form></body></html>", "text/html");
        }
        var member = LinkedinMember(account);
        if (member == null)
        {
            return Results.Text($"No LinkedIn member '{account}'", statusCode: 404);
        }
        var code = Hex(8);
        linkedinCodes[code] = member;
        return Results.Redirect(redirect_uri + (redirect_uri.Contains('?') ? "&" : "?") + "code=" + code);
    }
});

Map("/linkedin/oauth/v2/accessToken", r =>
{
    if (r["grant_type"] != "authorization_code" || r["code"] == null || !linkedinCodes.Remove(r["code"], out var member))
    {
        return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
    }
    var token = Hex(16);
    linkedinTokens[token] = member;
    return new { access_token = token, expires_in = 5184000 };
});

app.MapGet("/linkedin/v2/me", (HttpRequest request) =>
{
    lock (gate)
    {
        string header = request.Headers.Authorization;
        var token = header?.StartsWith("Bearer ") == true ? header[7..] : null;
        if (token == null || !linkedinTokens.TryGetValue(token, out var m))
        {
            return Results.StatusCode(401);
        }
        string language = (string)m["Language"], country = (string)m["Country"], locale = language + "_" + country;
        JsonObject Name(string text) => new JsonObject
        {
            ["localized"] = new JsonObject { [locale] = text },
            ["preferredLocale"] = new JsonObject { ["country"] = country, ["language"] = language },
        };
        var profile = new JsonObject { ["id"] = (string)m["Id"], ["firstName"] = Name((string)m["FirstName"]), ["lastName"] = Name((string)m["LastName"]) };
        if ((bool?)m["HasPicture"] == true)
        {
            // Display images from small to large, as LinkedIn lists them.
            var elements = new JsonArray();
            foreach (var size in new[] { 100, 200, 400, 800 })
            {
                var url = $"{request.Scheme}://{request.Host}/linkedin/media/{(string)m["Account"]}-{size}.jpg";
                elements.Add(new JsonObject { ["identifiers"] = new JsonArray(new JsonObject { ["identifier"] = url }) });
            }
            profile["profilePicture"] = new JsonObject { ["displayImage~"] = new JsonObject { ["elements"] = elements } };
        }
        return Results.Json(profile);
    }
});

app.MapGet("/linkedin/media/{name}", (string name) =>
{
    lock (gate)
    {
        var member = LinkedinMember(name.Split('-')[0]);
        return member != null && (bool?)member["HasPicture"] == true ? Results.Bytes(samplePhoto, "image/jpeg") : NotFound();
    }
});

// Google through the maker's core services (CoreServicesUrl): the sign-in page; signing in with an e-mail address
// (the device's signin command) returns to the app's callback with a token that names that address.
app.MapGet("/mobileauth/{provider}", (string provider, string account) =>
{
    lock (gate)
    {
        if (string.IsNullOrEmpty(account))
        {
            return Results.Content($"<html><body><h1>Sign in with {provider}</h1><form><input name='account'/></form></body></html>", "text/html");
        }
        if (!Regex.IsMatch(account, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
        {
            return Results.Text($"No {provider} account '{account}'", statusCode: 404);
        }
        var token = Hex(16);
        providerTokens[token] = (provider.ToLowerInvariant(), account);
        return Results.Redirect("renledexevents://#access_token=" + token);
    }
});

// Microsoft stand-in (MicrosoftLoginUrl in the settings; MSAL's authority): the sign-in page; signing in with an e-mail
// address returns to the app's redirect address with a one-time code (and MSAL's state), which buys an access token and
// an id token that names the address.
app.MapGet("/microsoft/{tenant}/oauth2/v2.0/authorize", (string redirect_uri, string state, string client_id, string account) =>
{
    lock (gate)
    {
        if (string.IsNullOrEmpty(account))
        {
            return Results.Content("<html><body><h1>Sign in to your Microsoft account</h1><form><input name='account'/></form></body></html>", "text/html");
        }
        if (!Regex.IsMatch(account, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
        {
            return Results.Text($"No Microsoft account '{account}'", statusCode: 404);
        }
        var code = Hex(8);
        microsoftCodes[code] = (account, client_id);
        return Results.Redirect(redirect_uri + "?code=" + code + "&state=" + Uri.EscapeDataString(state ?? ""));
    }
});

Map("/microsoft/{tenant}/oauth2/v2.0/token", r =>
{
    if (r["grant_type"] != "authorization_code" || r["code"] == null || !microsoftCodes.Remove(r["code"], out var signedIn))
    {
        return Results.Json(new { error = "invalid_grant", error_description = "The code is unknown or used" }, statusCode: 400);
    }
    string B64(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    var uid = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(signedIn.Email.ToLowerInvariant())))[..32].ToLowerInvariant();
    const string tenant = "9188040d-6c67-4c5b-b112-36a304b66dad";
    long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    var idToken = B64("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + B64(new JsonObject
    {
        ["aud"] = signedIn.ClientId, ["iss"] = $"https://login.microsoftonline.com/{tenant}/v2.0", ["iat"] = now, ["nbf"] = now, ["exp"] = now + 3600,
        ["name"] = signedIn.Email, ["oid"] = uid, ["preferred_username"] = signedIn.Email, ["sub"] = uid, ["tid"] = tenant, ["ver"] = "2.0",
    }.ToJsonString()) + ".";
    var token = Hex(16);
    providerTokens[token] = ("microsoft", signedIn.Email);
    return new Dictionary<string, object>
    {
        ["token_type"] = "Bearer", ["scope"] = "User.Read openid profile", ["expires_in"] = 3600, ["ext_expires_in"] = 3600,
        ["access_token"] = token, ["id_token"] = idToken, ["client_info"] = B64($"{{\"uid\":\"{uid}\",\"utid\":\"{tenant}\"}}"),
    };
});

// A confirmed-e-mail account recognized by a provider's token that names its address: the device gets a password.
Map("/Client/VerifyAccountConfirmedEmailByAuthService", r =>
{
    var a = accounts.FirstOrDefault(x => !x.Deleted && x.AppId == AppOf(r) && string.Equals(x.Email, r["email"]?.Trim(), StringComparison.OrdinalIgnoreCase));
    if (AppOf(r) == 0 || a == null || r["authtoken"] == null || !providerTokens.TryGetValue(r["authtoken"], out var signedIn)
        || signedIn.Provider != r["authenticationservice"]?.ToLowerInvariant() || !string.Equals(signedIn.Email, a.Email, StringComparison.OrdinalIgnoreCase))
    {
        return new { Success = false, ErrorCode = "InvalidToken", AccountResponse = "AccountNotRecognized", AccountResponseText = "The sign-in does not match this e-mail address", Password = (string)null };
    }
    providerTokens.Remove(r["authtoken"]);
    var password = Hex(8);
    a.DevicePasswords[r["phoneId"] ?? ""] = password;
    return new { Success = true, ErrorCode = (string)null, AccountResponse = "AccountRecognized", AccountResponseText = "Account recognized", Password = password };
});

// ---- chat: the chat's user token and Firebase sign-in (custom token, refresh), the Realtime Database's
// chats/{base64(user)} and chats/{base64(user)}-sent nodes (read once, or streamed), messages posted through the
// server, blocks, and the web chat's social token ----
var chatSeed = seed["Chat"]?.AsObject();
var chatMembers = chatSeed?["Members"]?.AsArray().Select(m => m.AsObject()).ToList() ?? new List<JsonObject>();
var chatCustomTokens = new Dictionary<string, string>();
var chatIdTokens = new Dictionary<string, (string User, DateTime Expires)>();
var chatRefreshTokens = new Dictionary<string, string>();
// Node name (base64 of the user id, "-sent" for what the user sent) -> messages by key, in key order.
var chatNodes = new Dictionary<string, SortedDictionary<string, JsonObject>>();
var chatStreams = new List<(string Node, System.Threading.Channels.Channel<string> Out)>();
var chatBlocks = new List<(int Id, int By, int Blocked)>();
long chatSeq = 0;

string ChatNode(string user) => Convert.ToBase64String(Encoding.UTF8.GetBytes(user));

JsonObject ChatAccountOf(int id) => accounts.FirstOrDefault(a => a.Id == id && !a.Deleted) is Account a
    ? new JsonObject { ["Id"] = a.Id, ["UserName"] = a.UserName }
    : chatMembers.FirstOrDefault(m => (int)m["Id"] == id);

// Writes the message under a new key to the receiver's node and to the sender's "-sent" node, and tells open streams.
void ChatWrite(int from, string fromUser, int to, string toUser, string text, string clientGuid)
{
    var key = "-M" + (started.Ticks / 10000 + ++chatSeq).ToString("D15");
    var message = new JsonObject { ["ToPId"] = to, ["FrPId"] = from, ["Msg"] = text, ["Time"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture), ["AppId"] = appId.ToString(), ["ClientGuid"] = clientGuid };
    foreach (var node in new[] { ChatNode(toUser), ChatNode(fromUser) + "-sent" })
    {
        if (!chatNodes.TryGetValue(node, out var messages))
        {
            chatNodes[node] = messages = new SortedDictionary<string, JsonObject>(StringComparer.Ordinal);
        }
        messages[key] = message.DeepClone().AsObject();
        foreach (var stream in chatStreams.Where(x => x.Node == node))
        {
            stream.Out.Writer.TryWrite(new JsonObject { ["path"] = "/" + key, ["data"] = message.DeepClone() }.ToJsonString());
        }
    }
}

// The user's chat token for Firebase sign-in; on the first one the seed's members greet the user.
Map("/Messaging/GetUserToken", r =>
{
    if (SessionOf(r) is not Session s || string.IsNullOrEmpty(s.Account.UserName))
    {
        return new { Success = false, Token = (string)null };
    }
    if (!chatNodes.ContainsKey(ChatNode(s.Account.UserName)))
    {
        chatNodes[ChatNode(s.Account.UserName)] = new SortedDictionary<string, JsonObject>(StringComparer.Ordinal);
        foreach (var m in chatMembers.Where(m => !string.IsNullOrEmpty((string)m["Greeting"])))
        {
            ChatWrite((int)m["Id"], (string)m["UserName"], s.Account.Id, s.Account.UserName, (string)m["Greeting"], null);
        }
    }
    var token = Hex(16);
    chatCustomTokens[token] = s.Account.UserName;
    return new { Success = true, Token = token };
});

// Firebase's token exchange (JSON or form): a custom token (once) or a refresh token gives an id token for an hour.
async Task<string> ChatTokenField(HttpRequest request, string name)
{
    if (request.HasFormContentType)
    {
        return (await request.ReadFormAsync())[name].FirstOrDefault();
    }
    var body = await new StreamReader(request.Body).ReadToEndAsync();
    var m = Regex.Match(body, "[\"']" + name + "[\"']\\s*:\\s*[\"']([^\"']*)[\"']");
    return m.Success ? m.Groups[1].Value : null;
}

(string Id, string Refresh) ChatSignIn(string user)
{
    var id = Hex(16);
    var refresh = Hex(16);
    chatIdTokens[id] = (user, DateTime.UtcNow.AddHours(1));
    chatRefreshTokens[refresh] = user;
    return (id, refresh);
}

app.MapPost("/identitytoolkit/v3/relyingparty/verifyCustomToken", async (HttpRequest request, string key) =>
{
    var token = await ChatTokenField(request, "token");
    lock (gate)
    {
        if (string.IsNullOrEmpty(key) || token == null || !chatCustomTokens.Remove(token, out var user))
        {
            return Results.Json(new { error = new { code = 400, message = "INVALID_CUSTOM_TOKEN" } }, statusCode: 400);
        }
        var (id, refresh) = ChatSignIn(user);
        return Results.Json(new { kind = "identitytoolkit#VerifyCustomTokenResponse", idToken = id, refreshToken = refresh, expiresIn = "3600" });
    }
});

app.MapPost("/securetoken/v1/token", async (HttpRequest request, string key) =>
{
    var refreshToken = await ChatTokenField(request, "refresh_token");
    lock (gate)
    {
        if (string.IsNullOrEmpty(key) || refreshToken == null || !chatRefreshTokens.Remove(refreshToken, out var user))
        {
            return Results.Json(new { error = new { code = 400, message = "INVALID_REFRESH_TOKEN" } }, statusCode: 400);
        }
        var (id, refresh) = ChatSignIn(user);
        return Results.Json(new { access_token = id, refresh_token = refresh, expires_in = "3600", token_type = "Bearer" });
    }
});

// The Realtime Database (REST): a user reads only their own nodes; "Accept: text/event-stream" streams them.
app.MapGet("/firebase/chats/{node}.json", async (HttpContext context, string node, string auth) =>
{
    System.Threading.Channels.Channel<string> channel = null;
    string snapshot;
    lock (gate)
    {
        if (auth == null || !chatIdTokens.TryGetValue(auth, out var signedIn) || signedIn.Expires < DateTime.UtcNow
            || (node != ChatNode(signedIn.User) && node != ChatNode(signedIn.User) + "-sent"))
        {
            context.Response.StatusCode = 401;
            return Results.Json(new { error = "Permission denied" }, statusCode: 401);
        }
        var all = new JsonObject();
        foreach (var m in chatNodes.GetValueOrDefault(node) ?? new SortedDictionary<string, JsonObject>())
        {
            all[m.Key] = m.Value.DeepClone();
        }
        snapshot = all.Count == 0 ? "null" : all.ToJsonString();
        if (context.Request.Headers.Accept.ToString().Contains("text/event-stream"))
        {
            channel = System.Threading.Channels.Channel.CreateUnbounded<string>();
            chatStreams.Add((node, channel));
        }
    }
    if (channel == null)
    {
        return Results.Content(snapshot, "application/json");
    }
    context.Response.ContentType = "text/event-stream";
    try
    {
        await context.Response.WriteAsync("event: put\ndata: {\"path\":\"/\",\"data\":" + snapshot + "}\n\n", context.RequestAborted);
        await context.Response.Body.FlushAsync(context.RequestAborted);
        await foreach (var data in channel.Reader.ReadAllAsync(context.RequestAborted))
        {
            await context.Response.WriteAsync("event: put\ndata: " + data + "\n\n", context.RequestAborted);
            await context.Response.Body.FlushAsync(context.RequestAborted);
        }
    }
    catch (OperationCanceledException)
    {
    }
    finally
    {
        lock (gate)
        {
            chatStreams.RemoveAll(x => x.Out == channel);
        }
    }
    return Results.Empty;
});

// A message to a participant (form: ToPid, Msg; or JSON {chatMessageDTO}); refused ("NotAllowed") when either blocked the other.
Map("/Messaging/PostChatMessage", r =>
{
    if (SessionOf(r) is not Session s)
    {
        return new { Success = false, Reason = "NotSignedIn" };
    }
    var dto = r.Body?["chatMessageDTO"];
    int.TryParse(dto != null ? dto["ToPId"]?.ToString() : r["ToPid"], out int to);
    var text = dto != null ? (string)dto["Msg"] : r["Msg"];
    var receiver = ChatAccountOf(to);
    if (receiver == null || string.IsNullOrWhiteSpace(text))
    {
        return new { Success = false, Reason = "Invalid" };
    }
    if (chatBlocks.Any(b => (b.By == s.Account.Id && b.Blocked == to) || (b.By == to && b.Blocked == s.Account.Id)))
    {
        return new { Success = false, Reason = "NotAllowed" };
    }
    ChatWrite(s.Account.Id, s.Account.UserName, to, (string)receiver["UserName"], text, dto != null ? (string)dto["ClientGuid"] : r["ClientGuid"]);
    return new { Success = true, Reason = (string)null };
});

MapAuth("/Messaging/BlockParticipant", (r, s) =>
{
    if (!int.TryParse(r["participantId"], out int id) || ChatAccountOf(id) == null || id == s.Account.Id)
    {
        return Result(false, "Unknown participant");
    }
    if (!chatBlocks.Any(b => b.By == s.Account.Id && b.Blocked == id))
    {
        chatBlocks.Add((chatBlocks.Count + 1, s.Account.Id, id));
    }
    return Result(true);
});

MapAuth("/Messaging/UnblockParticipant", (r, s) =>
{
    int.TryParse(r["participantId"], out int id);
    return Result(chatBlocks.RemoveAll(b => b.By == s.Account.Id && b.Blocked == id) > 0, "Not blocked");
});

MapAuth("/Messaging/ListBlockedParticipants", (r, s) => new
{
    ListOfChatBlocks = chatBlocks.Where(b => b.By == s.Account.Id).Select(b => new { ApplicationId = appId, ParticipantId = b.By, BlockedParticipantId = b.Blocked, b.Id }).ToList(),
});

// The web chat's credential: a token (a JWT that expires in an hour) and the team of the application.
MapAuth("/Social/GetSocialToken", (r, s) =>
{
    string B64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    var exp = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds();
    var payload = $"{{\"sub\":\"{appId}-{s.Account.Id}\",\"exp\":{exp}}}";
    return new { Token = B64("{\"alg\":\"HS256\",\"typ\":\"JWT\"}") + "." + B64(payload) + "." + B64(Hex(16)), Team = "team-" + appId };
});

// ---- participants, leaderboard and points ----
// The event's participants: the seed's, and the accounts that joined the event (with their interests there).
var seedParticipants = seed["Participants"]?.AsArray().Select(x => x.AsObject()).ToList() ?? new List<JsonObject>();
var gamificationRules = seed["GamificationRules"]?.AsArray().Select(x => x.AsObject()).ToList() ?? new List<JsonObject>();
// Points earned: the seed's, then what clients submit (event, participant, rule, item).
var earned = (seed["GamificationPoints"]?.AsArray() ?? new JsonArray()).Select(x => new EarnedPoint((int)x["EventId"], (int)x["ParticipantId"], (int)x["RuleId"], (string)x["ItemId"])).ToList();
var advertisementClicks = new List<(int AccountId, string AdvertisementId)>();
const int WelcomePointsRule = 9;

bool Joined(Account a, int eventId) => sessions.Values.Any(x => x.Account == a && x.EventId == eventId);

JsonObject ParticipantOut(JsonObject p, int eventId)
{
    var o = p.DeepClone().AsObject();
    o.Remove("Events");
    o["ParticipantId"] = (int)p["Id"];
    o["EventId"] = eventId;
    o["Interests"] = p["Interests"]?[eventId.ToString()]?.DeepClone() ?? new JsonArray();
    o["ParticipantGroups"] = new JsonArray();
    return o;
}

MapAuth("/Participant/Index", (r, s) =>
{
    var list = seedParticipants.Where(p => p["Events"].AsArray().Any(e => (int)e == s.EventId)).Select(p => ParticipantOut(p, s.EventId)).ToList();
    DateTime? since = DateTime.TryParse(r["modifiedSince"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : null;
    if (since >= started)
    {
        list.Clear();
    }
    foreach (var a in accounts.Where(a => Joined(a, s.EventId) && (since == null || a.Modified >= since)))
    {
        list.Add(new JsonObject
        {
            ["Id"] = a.Id, ["ParticipantId"] = a.Id, ["OwningUserId"] = a.UserName, ["EventId"] = s.EventId, ["FirstName"] = a.FirstName, ["LastName"] = a.LastName,
            ["Email"] = a.Email ?? "", ["Company"] = a.Profile.GetValueOrDefault("Company", ""), ["Title"] = a.Profile.GetValueOrDefault("Title", ""),
            ["Interests"] = new JsonArray((a.Interests.TryGetValue(s.EventId, out var i) ? i : new List<string>()).Select(x => (JsonNode)x).ToArray()),
            ["ParticipantGroups"] = new JsonArray(GroupsOf(a, s.EventId).Select(x => (JsonNode)x).ToArray()),
        });
    }
    return new { Participants = list, DeletedParticipants = new List<int>(), RequestTime = DateTime.UtcNow };
});

IEnumerable<JsonObject> RulesOf(int eventId) => gamificationRules.Where(x => (int)x["EventId"] == eventId);

// What a participant earned in the event: the welcome points for joining it (when it has that rule), and each point earned.
List<(int RuleId, string ItemId, int Points)> PointsOf(int participantId, int eventId)
{
    var list = new List<(int, string, int)>();
    var welcome = RulesOf(eventId).FirstOrDefault(x => (int)x["RuleId"] == WelcomePointsRule);
    if (welcome != null && accounts.FirstOrDefault(a => a.Id == participantId) is Account a && Joined(a, eventId))
    {
        list.Add((WelcomePointsRule, participantId.ToString(), (int)welcome["Points"]));
    }
    foreach (var e in earned.Where(x => x.EventId == eventId && x.ParticipantId == participantId))
    {
        var rule = RulesOf(eventId).FirstOrDefault(x => (int)x["RuleId"] == e.RuleId);
        list.Add((e.RuleId, e.ItemId, (int?)rule?["Points"] ?? 0));
    }
    return list;
}

MapAuth("/Gamification/GetAllGamificationRulesForEvent", (r, s) =>
    RulesOf(s.EventId).Select(x => new { RuleId = (int)x["RuleId"], RuleName = (string)x["RuleName"], Points = (int)x["Points"], Frequency = (string)x["Frequency"] }).ToList());

// The ranks: everyone with points in the event, most points first (the top ten), and the caller's own rank and points.
MapAuth("/Gamification/GetTopParticipantRanksinEvent", (r, s) =>
{
    var ids = seedParticipants.Select(p => (int)p["Id"]).Concat(accounts.Select(a => a.Id)).Distinct();
    var ranked = ids.Select(id => (Id: id, Points: PointsOf(id, s.EventId).Sum(x => x.Points))).Where(x => x.Points > 0)
        .OrderByDescending(x => x.Points).ThenBy(x => x.Id).Select((x, i) => new { ParticipantId = x.Id, Rank = i + 1, x.Points }).ToList();
    var mine = ranked.FirstOrDefault(x => x.ParticipantId == s.Account.Id);
    return new
    {
        EventName = (string)EventById(s.EventId)?["Name"],
        MyRank = new
        {
            ParticipantId = s.Account.Id, Rank = mine?.Rank ?? 0, Points = mine?.Points ?? 0,
            ParticipantGamificationPoints = PointsOf(s.Account.Id, s.EventId).Select(x => new { ParticipantId = s.Account.Id, x.RuleId, x.ItemId, x.Points }).ToList(),
        },
        ParticipantsRanks = ranked.Take(10).ToList(),
    };
});

// A rule the event has, earned once in the event (frequency 1) or once per item (N).
MapAuth("/Gamification/SubmitRule", (r, s) =>
{
    var rule = RulesOf(s.EventId).FirstOrDefault(x => ((int)x["RuleId"]).ToString() == r["gamificationRuleId"]);
    if (rule == null)
    {
        return Result(false, "The event has no such rule");
    }
    int ruleId = (int)rule["RuleId"];
    var mine = earned.Where(x => x.EventId == s.EventId && x.ParticipantId == s.Account.Id && x.RuleId == ruleId);
    if (((string)rule["Frequency"]).Trim() == "1" ? mine.Any() : mine.Any(x => x.ItemId == r["itemId"]))
    {
        return Result(false, "Already earned");
    }
    earned.Add(new EarnedPoint(s.EventId, s.Account.Id, ruleId, r["itemId"]));
    return Result(true);
});

MapAuth("/Analytics/ReportAdvertisementClick", (r, s) =>
{
    var known = EventById(s.EventId)?["Advertisements"]?.AsArray().Any(x => ((int)x["id"]).ToString() == r["id"]) == true;
    if (!known)
    {
        return Result(false, "Unknown advertisement");
    }
    advertisementClicks.Add((s.Account.Id, r["id"]));
    return Result(true);
});

// ---- session questions and evaluation: a session's questions are answered through the dialogue
// ingestor (Route "program", above); its evaluation is posted here ----
var evaluations = new Dictionary<(int Account, int ProgramId), List<(int QuestionId, string Answer)>>();

// The answers (form: ProgramId, ProgramEvaluationsDtos[i].EvaluationQuestionId / .Answer) to the evaluation questions
// of a session of the session's event; a later post replaces the earlier one. Refused: a session without those
// questions, no answers, or a grade that is not a whole number of stars from 1 to 5.
MapAuth("/Program/PostEvaluationQuestionResponse", (r, s) =>
{
    int programId = int.TryParse(r["ProgramId"], out var pid) ? pid : -1;
    var session = seed["Agenda"]?[s.EventId.ToString()]?["Sessions"]?.AsArray().FirstOrDefault(p => (int)p["Id"] == programId);
    var asked = session?["EvaluationQuestionIds"]?.AsArray().Select(x => int.Parse(x.ToString())).ToList() ?? new List<int>();
    var answers = new List<(int QuestionId, string Answer)>();
    for (int i = 0; r[$"ProgramEvaluationsDtos[{i}].EvaluationQuestionId"] is string id; i++)
    {
        answers.Add((int.TryParse(id, out var q) ? q : -1, r[$"ProgramEvaluationsDtos[{i}].Answer"]));
    }
    var questions = seed["Agenda"]?[s.EventId.ToString()]?["EvaluationQuestions"]?.AsArray() ?? new JsonArray();
    bool BadGrade((int QuestionId, string Answer) a) => (string)questions.FirstOrDefault(q => (int)q["Id"] == a.QuestionId)?["Type"] == "Grade"
        && !(int.TryParse(a.Answer, out var stars) && stars >= 1 && stars <= 5);
    if (answers.Count == 0 || answers.Any(a => !asked.Contains(a.QuestionId) || string.IsNullOrWhiteSpace(a.Answer) || BadGrade(a)))
    {
        return Problem("invalid evaluation", "The session can't take these answers");
    }
    evaluations[(s.Account.Id, programId)] = answers;
    return new { Success = true, ErrorOccured = false };
});

// ---- activity feed: the Realtime Database paths the feed reads (activityfeed/{app}/{Base64 of the event
// id}), signed in through the chat's token exchange (above), the posts, likes and comments clients send, the recent
// interactions with one's own posts ----
var feedPosts = new List<JsonObject>();
var feedComments = new List<JsonObject>();
var feedPhotos = new Dictionary<string, byte[]>();
int feedKeys = 0, feedIds = 0, feedCommentIds = 0;
string FeedKey() => "-Feed" + (++feedKeys).ToString("D6");

JsonObject NewPost(int eventId, int participantId, string text, string imageUrl, DateTime createdOn, bool approved)
{
    var post = new JsonObject
    {
        ["Key"] = FeedKey(), ["Id"] = ++feedIds, ["EventId"] = eventId, ["ParticipantId"] = participantId, ["Comment"] = text ?? "",
        ["ImageUrl"] = imageUrl ?? "", ["SmallImageUrl"] = imageUrl ?? "",
        ["ActivityFeedPostTypeId"] = string.IsNullOrEmpty(imageUrl) ? 3 : string.IsNullOrEmpty(text) ? 1 : 2,
        ["IsApproved"] = approved, ["IsDeleted"] = false, ["CreatedOn"] = createdOn, ["ReCreatedOn"] = createdOn,
        ["ImageRotationOrientation"] = "0", ["Height"] = string.IsNullOrEmpty(imageUrl) ? 0 : 300, ["Width"] = string.IsNullOrEmpty(imageUrl) ? 0 : 400,
    };
    feedPosts.Add(post);
    return post;
}

JsonObject NewComment(JsonObject post, int participantId, string type, string text, DateTime at)
{
    var c = new JsonObject
    {
        ["Id"] = ++feedCommentIds, ["PostKey"] = (string)post["Key"], ["FireBaseId"] = (string)post["Key"], ["participantId"] = participantId,
        ["Comment"] = text ?? "", ["CommentType"] = type, ["CreatedOn"] = at,
    };
    feedComments.Add(c);
    return c;
}

// The seed's posts (oldest first, each its minutes before the start) with their likes and comments.
foreach (var x in (seed["FeedPosts"]?.AsArray() ?? new JsonArray()).Select(x => x.AsObject()).OrderByDescending(x => (int)x["MinutesAgo"]))
{
    var post = NewPost((int)x["EventId"], (int)x["ParticipantId"], (string)x["Comment"], (string)x["ImageUrl"], started.AddMinutes(-(int)x["MinutesAgo"]), (bool?)x["IsApproved"] ?? true);
    foreach (var c in (x["Interactions"]?.AsArray() ?? new JsonArray()).Select(c => c.AsObject()))
    {
        NewComment(post, (int)c["ParticipantId"], (string)c["CommentType"], (string)c["Comment"], started.AddMinutes(-(int)c["MinutesAgo"]));
    }
}

// A post as the Realtime Database holds it, its likes and comments counted.
JsonObject PostOut(JsonObject post)
{
    var o = post.DeepClone().AsObject();
    o.Remove("Key");
    var interactions = feedComments.Where(c => (string)c["PostKey"] == (string)post["Key"]).ToList();
    o["ActivityFeedCommentsDtos"] = new JsonArray(interactions.Select(c => { var d = c.DeepClone().AsObject(); d.Remove("PostKey"); return (JsonNode)d; }).ToArray());
    o["ActivityFeedLikeCounts"] = interactions.Count(c => (string)c["CommentType"] == "Like");
    o["ActivityFeedCommentsCount"] = interactions.Count(c => (string)c["CommentType"] == "Comment");
    o["ActivityFeedInteractionsCount"] = interactions.Count;
    o["ApplicationInstanceId"] = (int)post["EventId"];
    o["FirebaseId"] = (string)post["Key"];
    return o;
}

JsonObject PostByKey(string key) => feedPosts.FirstOrDefault(x => (string)x["Key"] == key && !(bool)x["IsDeleted"]);

// Realtime Database reads (?auth= an id token): a node as JSON, filtered as Firebase's REST queries do (orderBy "$key" or
// a child, startAt, endAt, limitToFirst, limitToLast); with Accept: text/event-stream the node as one "put", then kept open.
app.MapGet("/firebase/{**path}", async (HttpContext ctx, string path) =>
{
    var q = ctx.Request.Query;
    JsonNode node;
    lock (gate)
    {
        if (!chatIdTokens.TryGetValue(q["auth"].ToString(), out var signedIn) || signedIn.Expires < DateTime.UtcNow)
        {
            return Results.Json(new { error = "Permission denied" }, statusCode: 401);
        }
        node = FirebaseNode(path.EndsWith(".json") ? path[..^5] : path, q);
    }
    if (ctx.Request.Headers.Accept.ToString().Contains("text/event-stream"))
    {
        ctx.Response.ContentType = "text/event-stream";
        await ctx.Response.WriteAsync("event: put\ndata: " + new JsonObject { ["path"] = "/", ["data"] = node }.ToJsonString() + "\n\n");
        await ctx.Response.Body.FlushAsync();
        try
        {
            await Task.Delay(Timeout.Infinite, ctx.RequestAborted);
        }
        catch (OperationCanceledException)
        {
        }
        return Results.Empty;
    }
    return Results.Text(node?.ToJsonString() ?? "null", "application/json");
});

JsonNode FirebaseNode(string path, IQueryCollection q)
{
    var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
    if (parts.Length != 3 || parts[0] != "activityfeed")
    {
        return null;
    }
    var eventId = Encoding.UTF8.GetString(Convert.FromBase64String(parts[2]));
    var children = feedPosts.Where(x => ((int)x["EventId"]).ToString() == eventId && !(bool)x["IsDeleted"])
        .Select(x => (Key: (string)x["Key"], Value: (JsonNode)PostOut(x))).ToList();
    string Arg(string name) => q.TryGetValue(name, out var v) ? JsonNode.Parse(v.ToString())?.ToString() : null;
    var orderBy = Arg("orderBy") ?? "$key";
    string SortValue((string Key, JsonNode Value) c) => orderBy == "$key" ? c.Key : c.Value[orderBy]?.ToString() ?? "";
    children = children.OrderBy(SortValue, StringComparer.Ordinal).ThenBy(c => c.Key, StringComparer.Ordinal).ToList();
    if (orderBy != "$key")
    {
        children = children.Where(c => c.Value[orderBy] != null).ToList();
    }
    if (Arg("startAt") is string from)
    {
        children = children.Where(c => string.CompareOrdinal(SortValue(c), from) >= 0).ToList();
    }
    if (Arg("endAt") is string to)
    {
        children = children.Where(c => string.CompareOrdinal(SortValue(c), to) <= 0).ToList();
    }
    if (Arg("limitToFirst") is string first)
    {
        children = children.Take(int.Parse(first)).ToList();
    }
    if (Arg("limitToLast") is string last)
    {
        children = children.Skip(Math.Max(0, children.Count - int.Parse(last))).ToList();
    }
    if (children.Count == 0)
    {
        return null;
    }
    var o = new JsonObject();
    foreach (var c in children)
    {
        o[c.Key] = c.Value;
    }
    return o;
}

// A new post (multipart: postType, id, comment, photo). The reply's ErrorOccured is false when it is kept.
app.MapPost("/ActivityFeed/CreateOrUpdateActivityFeedPostV1", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var bytes = await PhotoBytes(form);
    lock (gate)
    {
        var s = sessions.TryGetValue(request.Query["auth"].ToString(), out var found) && !found.Account.Deleted ? found : null;
        if (s == null)
        {
            return Results.Json(new { ErrorOccured = true, ErrorMessage = "Invalid session" });
        }
        string text = form["comment"].ToString(), imageUrl = null;
        if (string.IsNullOrWhiteSpace(text) && bytes == null)
        {
            return Results.Json(new { ErrorOccured = true, ErrorMessage = "Post either text or a photo" });
        }
        if (bytes != null)
        {
            var name = Guid.NewGuid().ToString("N") + ".jpeg";
            feedPhotos[name] = bytes;
            imageUrl = $"{request.Scheme}://{request.Host}/files/feed/{name}";
        }
        NewPost(s.EventId, s.Account.Id, text, imageUrl, DateTime.UtcNow, true);
        return Results.Json(new { ErrorOccured = false, ErrorMessage = (string)null });
    }
});

app.MapGet("/files/feed/{name}", (string name) =>
{
    lock (gate)
    {
        return feedPhotos.TryGetValue(name, out var bytes) ? Results.Bytes(bytes, "image/jpeg") : Results.NotFound();
    }
});

object FeedResult(bool ok, string error = null) => new { ErrorOccured = !ok, ErrorMessage = error, Success = ok };

// One's own post: its text changed, or deleted.
MapAuth("/ActivityFeed/EditFeedPostText", (r, s) =>
{
    var post = PostByKey(r["firebaseId"]);
    if (post == null || (int)post["ParticipantId"] != s.Account.Id)
    {
        return FeedResult(false, "Not your post");
    }
    if (string.IsNullOrWhiteSpace(r["Comment"]) && string.IsNullOrEmpty((string)post["ImageUrl"]))
    {
        return FeedResult(false, "Post either text or a photo");
    }
    post["Comment"] = r["Comment"] ?? "";
    return FeedResult(true);
});

MapAuth("/ActivityFeed/DeleteActivityItemPost", (r, s) =>
{
    var post = PostByKey(r["firebaseId"]);
    if (post == null || (int)post["ParticipantId"] != s.Account.Id)
    {
        return FeedResult(false, "Not your post");
    }
    post["IsDeleted"] = true;
    return FeedResult(true);
});

// A like (once per participant) or its removal.
MapAuth("/ActivityFeed/PostLikeOrUnlike", (r, s) =>
{
    var post = PostByKey(r["firebaseId"]);
    if (post == null)
    {
        return FeedResult(false, "No such post");
    }
    var mine = feedComments.Where(c => (string)c["PostKey"] == (string)post["Key"] && (string)c["CommentType"] == "Like" && (int)c["participantId"] == s.Account.Id).ToList();
    if (string.Equals(r["isLike"], "true", StringComparison.OrdinalIgnoreCase))
    {
        if (mine.Count == 0)
        {
            NewComment(post, s.Account.Id, "Like", "", DateTime.UtcNow);
        }
    }
    else
    {
        feedComments.RemoveAll(mine.Contains);
    }
    return FeedResult(true);
});

// A comment: new on the post named (FeedFireBaseId), or one's own changed (Id); deleted by its Id.
MapAuth("/ActivityFeed/PostComment", (r, s) =>
{
    if (string.IsNullOrWhiteSpace(r["Comment"]))
    {
        return FeedResult(false, "Write a comment");
    }
    if (int.TryParse(r["Id"], out var id) && id > 0)
    {
        var c = feedComments.FirstOrDefault(x => (int)x["Id"] == id && (string)x["CommentType"] == "Comment");
        if (c == null || (int)c["participantId"] != s.Account.Id)
        {
            return FeedResult(false, "Not your comment");
        }
        c["Comment"] = r["Comment"];
        return FeedResult(true);
    }
    var post = PostByKey(r["FeedFireBaseId"]);
    if (post == null)
    {
        return FeedResult(false, "No such post");
    }
    var comment = NewComment(post, s.Account.Id, "Comment", r["Comment"], DateTime.UtcNow);
    return new { ErrorOccured = false, ErrorMessage = (string)null, Success = true, FeedPostCommentId = ((int)comment["Id"]).ToString(), FeedPostId = ((int)post["Id"]).ToString(), FireBaseId = (string)post["Key"] };
});

MapAuth("/ActivityFeed/DeletePostComment", (r, s) =>
{
    var c = feedComments.FirstOrDefault(x => int.TryParse(r["Id"], out var id) && (int)x["Id"] == id && (string)x["CommentType"] == "Comment");
    if (c == null || (int)c["participantId"] != s.Account.Id)
    {
        return FeedResult(false, "Not your comment");
    }
    feedComments.Remove(c);
    return FeedResult(true);
});

// The likes and comments on the caller's posts in the event, newest first (CommentTypeId 1 a like, 2 a comment).
MapAuth("/ActivityFeed/GetFeedInteractions", (r, s) => new
{
    activityFeedInteractionLogs = feedComments
        .Select(c => (c, post: PostByKey((string)c["PostKey"])))
        .Where(x => x.post != null && (int)x.post["EventId"] == s.EventId && (int)x.post["ParticipantId"] == s.Account.Id)
        .OrderByDescending(x => (int)x.c["Id"])
        .Select(x => new { Id = (int)x.c["Id"], ActivityFeedId = (string)x.post["Key"], ParticipantId = (int)x.c["participantId"], CommentTypeId = (string)x.c["CommentType"] == "Like" ? 1 : 2, TimeStamp = (DateTime)x.c["CreatedOn"] })
        .ToList(),
});

// One post by its key, as the feed's detail reads it: here a comment's author is its ParticipantId.
MapAuth("/ActivityFeed/GetActivityFeed", (r, s) =>
{
    if (PostByKey(r["feedKeyId"]) is not JsonObject post)
    {
        return new { };
    }
    var o = PostOut(post);
    foreach (var c in o["ActivityFeedCommentsDtos"].AsArray().Select(c => c.AsObject()))
    {
        c["ParticipantId"] = (int)c["participantId"];
        c.Remove("participantId");
    }
    return (object)o;
});

// ---- launcher: the apps a launcher adds by their code or encoded name, named by an id only the server reads ----
Map("/Client/GetContainerAppByCode", r => ContainerApp(apps.FirstOrDefault(x => string.Equals((string)x["Code"], r["code"]?.Trim(), StringComparison.OrdinalIgnoreCase))));

Map("/Client/GetAppByEncodedName", r => ContainerApp(apps.FirstOrDefault(x => string.Equals((string)x["EncodedName"], r["code"]?.Trim(), StringComparison.OrdinalIgnoreCase))));

Map("/Client/GetContainerAppInfo", r => (object)apps.FirstOrDefault(x => EncryptedAppId(x) == r["appIdEncrypted"]) ?? NotFound());

// ---- image gallery, live streams and virtual meetings: the event's images (thumbnail and original, served
// here as BMP pictures of the seed's sizes); an event's "LiveStream" in the seed becomes its LiveStreamingDto, starting
// and ending the seed's hours from the server's start; the other events' streams are off ----
foreach (var e in events)
{
    if (e["LiveStream"] is JsonObject live)
    {
        e.Remove("LiveStream");
        var dto = live.DeepClone().AsObject();
        var start = started.AddHours((double)dto["StartsInHours"]);
        var end = started.AddHours((double)dto["EndsInHours"]);
        dto.Remove("StartsInHours");
        dto.Remove("EndsInHours");
        dto["EventId"] = (int)e["Id"];
        dto["EnableLiveStreaming"] = true;
        dto["LiveStreamingStartDateUtc"] = start;
        dto["LiveStreamingEndDateUtc"] = end;
        dto["LiveStreamingStartDate"] = start;
        dto["LiveStreamingEndDate"] = end;
        e["LiveStreamingDto"] = dto;
    }
    else
    {
        // An event without a stream still has its (disabled) stream settings, as the players read them.
        e["LiveStreamingDto"] = new JsonObject { ["EventId"] = (int)e["Id"], ["EnableLiveStreaming"] = false };
    }
}

JsonArray GalleryOf(int eventId) => seed["ImageArchive"]?.AsArray().FirstOrDefault(x => (int)x["EventId"] == eventId)?["Images"]?.AsArray() ?? new JsonArray();

// The images of the session's event (both addresses URL-encoded, as the app expects them).
MapAuth("/Event/GetImageArchive", (r, s) => GalleryOf(s.EventId).Select(i => new
{
    ThumbUrl = Uri.EscapeDataString($"{self}/gallery/{s.EventId}/{(string)i["Name"]}-thumb.bmp"),
    OriginalUrl = Uri.EscapeDataString($"{self}/gallery/{s.EventId}/{(string)i["Name"]}.bmp"),
    ImageTitle = (string)i["Title"],
}).ToList());

// An image of an event's gallery: a plain picture of its size (a thumbnail a quarter of it).
app.MapGet("/gallery/{eventId:int}/{file}", (int eventId, string file) =>
{
    lock (gate)
    {
        var name = Path.GetFileNameWithoutExtension(file);
        bool thumb = name.EndsWith("-thumb");
        var image = GalleryOf(eventId).FirstOrDefault(i => (string)i["Name"] == (thumb ? name[..^6] : name));
        if (image == null)
        {
            return NotFound();
        }
        int w = (int)image["Width"], h = (int)image["Height"];
        return Results.Bytes(Bmp(thumb ? Math.Max(1, w / 4) : w, thumb ? Math.Max(1, h / 4) : h), "image/bmp");
    }
});

// A grey 24-bit BMP picture of the size given.
static byte[] Bmp(int width, int height)
{
    int row = (width * 3 + 3) / 4 * 4;
    var bytes = new byte[54 + row * height];
    bytes[0] = (byte)'B';
    bytes[1] = (byte)'M';
    BitConverter.GetBytes(bytes.Length).CopyTo(bytes, 2);
    BitConverter.GetBytes(54).CopyTo(bytes, 10);
    BitConverter.GetBytes(40).CopyTo(bytes, 14);
    BitConverter.GetBytes(width).CopyTo(bytes, 18);
    BitConverter.GetBytes(height).CopyTo(bytes, 22);
    BitConverter.GetBytes((short)1).CopyTo(bytes, 26);
    BitConverter.GetBytes((short)24).CopyTo(bytes, 28);
    for (int i = 54; i < bytes.Length; i++)
    {
        bytes[i] = 0xCC;
    }
    return bytes;
}

// ---- push messages: test-only, whose account registered a device's push token, if anyone's ----
app.MapGet("/_test/pushtoken", (string token) =>
{
    lock (gate)
    {
        var a = accounts.FirstOrDefault(x => x.PushTokens.Contains(token ?? ""));
        return a == null ? Results.NotFound() : Results.Text($"{a.FirstName} {a.LastName}");
    }
});

app.Run();

// ---- helpers ----

// A launcher's look-up of an app: whether it is there, and its id as the launcher calls hand it on.
object ContainerApp(JsonObject a) => new { Success = a != null, ApplicationId = a == null ? null : EncryptedAppId(a) };

string EncryptedAppId(JsonObject a) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("app:" + a["appid"])))[..16];

// A question of a session (Route "program" of the dialogue ingestor) in the form the ingestor checks: its options
// as NotificationOptions; null when the session of the event does not ask it.
JsonObject SessionQuestion(int eventId, int programId, int questionId)
{
    var agenda = seed["Agenda"]?[eventId.ToString()];
    var session = agenda?["Sessions"]?.AsArray().FirstOrDefault(p => (int)p["Id"] == programId);
    if (session?["ProgramQuestionIds"]?.AsArray().Any(x => x.ToString() == questionId.ToString()) != true
        || agenda?["ParticipantQuestions"]?.AsArray().FirstOrDefault(q => (int)q["id"] == questionId) is not JsonObject q)
    {
        return null;
    }
    return new JsonObject
    {
        ["Id"] = questionId,
        ["NotificationOptions"] = new JsonArray(q["programQuestionOptions"]?.AsArray().Select(o => (JsonNode)new JsonObject { ["Id"] = (int)o["Id"] }).ToArray() ?? Array.Empty<JsonNode>()),
    };
}
void Map(string path, Func<Req, object> handler)
{
    app.MapMethods(path, new[] { "GET", "POST" }, async (HttpRequest request) =>
    {
        var req = await Req.Read(request);
        lock (gate)
        {
            var result = handler(req);
            return result as IResult ?? Results.Json(result);
        }
    });
}

// Endpoints that need a session answer 401 with an empty body without one (the clients then throw and
// fall back); endpoints whose model carries a failure use Map and answer it.
void MapAuth(string path, Func<Req, Session, object> handler) => Map(path, r => SessionOf(r) is Session s ? handler(r, s) : Denied());

Session SessionOf(Req r)
{
    var token = r["auth"] ?? r.Basic;
    return token != null && sessions.TryGetValue(token, out var s) && !s.Account.Deleted ? s : null;
}

string NewSession(Account a, int eventId)
{
    var token = Guid.NewGuid().ToString("N");
    sessions[token] = new Session(a, eventId);
    return token;
}

Account NewAccount(int app)
{
    var a = new Account { Id = 101 + accounts.Count, AppId = app };
    accounts.Add(a);
    return a;
}

object LogOn(Account a, string error) => a == null
    ? new { Valid = false, ErrorMessage = error, SessionIdentifier = (string)null, IsApplicationAdmin = false, AuthIsMissingInstanceId = false }
    : new { Valid = true, ErrorMessage = (string)null, SessionIdentifier = NewSession(a, 0), IsApplicationAdmin = false, AuthIsMissingInstanceId = true };

object EventChange(bool valid, string token, string error) =>
    new { Valid = valid, ErrorMessage = error, SessionIdentifier = token, IsApplicationAdmin = false, AuthIsMissingInstanceId = false };

IEnumerable<JsonObject> InformationOf(int eventId) => information.Where(x => (int)x["EventId"] == eventId).SelectMany(x => x["Items"].AsArray().Select(i => i.AsObject()));

// An item as the app reads it: its folder as a CategoryFolder, its groups and dates.
JsonObject InformationOut(int eventId, JsonObject item)
{
    var o = item.DeepClone().AsObject();
    o.Remove("FolderId");
    var folder = information.Where(x => (int)x["EventId"] == eventId).SelectMany(x => x["Folders"]?.AsArray() ?? new JsonArray())
        .FirstOrDefault(f => item["FolderId"] != null && (int)f["Id"] == (int)item["FolderId"]);
    o["CategoryFolder"] = folder?.DeepClone();
    if (folder != null)
    {
        o["CategoryFolder"]["ApplicationId"] = appId;
    }
    o["ParticipantGroups"] ??= new JsonArray();
    o["Created"] = started;
    o["Modified"] = started;
    return o;
}

JsonObject EventById(int id) => events.FirstOrDefault(e => (int)e["Id"] == id);

bool Visible(JsonObject e, Account a) => AppOfEvent(e) == a.AppId && ((bool?)e["RequiresApplicationCode"] != true || a.Unlocked.Contains((int)e["Id"]));

// The known application a request names by its appid, or 0.
int AppOf(Req r) => apps.FirstOrDefault(x => x["appid"].ToString() == r["appid"]) is JsonObject a ? (int)a["appid"] : 0;

// An event's application: the seed names it for another application's events.
int AppOfEvent(JsonObject e) => (int?)e["ApplicationId"] ?? appId;

JsonObject EventOut(JsonObject e, Session s)
{
    var o = e.DeepClone().AsObject();
    o.Remove("Interests");
    o.Remove("GroupSelections");
    int id = (int)e["Id"];
    var questions = Questions(e).ToList();
    o["IsCurrent"] = s.EventId == id;
    o["EnableGroupSelectionOnAppLevel"] = questions.Count > 0;
    o["GroupSelectionLastModifiedDate"] = questions.Count > 0 ? questions.Max(q => groupUpdated[(int)q["Id"]]) : null;
    o["ParticipantGroups"] = new JsonArray(GroupsOf(s.Account, id).Select(g => (JsonNode)g).ToArray());
    o["IsCheckedIn"] = s.Account.CheckedIn.Contains(id);
    // The information folders pinned to the drawer.
    o["PinnedFolders"] = new JsonArray(information.Where(x => (int)x["EventId"] == id).SelectMany(x => x["Folders"]?.AsArray() ?? new JsonArray())
        .Where(f => (bool?)f["PinnedToMenu"] == true).Select(f => (JsonNode)new JsonObject { ["Id"] = (int)f["Id"], ["Name"] = (string)f["Name"], ["Icon"] = (string)f["FontAwesomeIconCode"] }).ToArray());
    return o;
}

List<string> InterestsOf(JsonObject e) => e?["Interests"]?.AsArray().Select(x => (string)x).ToList() ?? new List<string>();

IEnumerable<JsonObject> Questions(JsonObject e) => e?["GroupSelections"]?.AsArray().Select(q => q.AsObject()) ?? Enumerable.Empty<JsonObject>();

IEnumerable<JsonObject> Options(JsonObject q) => q["GroupSelectionOptions"].AsArray().Select(o => o.AsObject());

IEnumerable<JsonObject> Segments() => segmentation["Segments"].AsArray().Select(g => g.AsObject());

List<string> GroupsOf(Account a, int eventId) => groupAnswers.Where(x => x.Account == a && x.EventId == eventId)
    .Select(x => (string)Options(Questions(EventById(eventId)).First(q => (int)q["Id"] == x.QuestionId)).First(o => (int)o["Id"] == x.OptionId)["AssignedGroupName"])
    .ToList();

JsonObject QuestionOut(JsonObject q)
{
    var o = q.DeepClone().AsObject();
    o["LastUpdatedUTC"] = groupUpdated[(int)q["Id"]];
    o["ModifiedDateTime"] = groupUpdated[(int)q["Id"]];
    foreach (var option in Options(o))
    {
        int taken = groupAnswers.Count(x => x.OptionId == (int)option["Id"]);
        option["SeatsLeft"] = (bool?)option["IsLimitSeat"] == true ? Math.Max(0, (int)option["LimitSeatQuantity"] - taken) : 0;
    }
    return o;
}

JsonObject LinkedinMember(string account) => seed["LinkedinMembers"]?.AsArray().Select(m => m.AsObject())
    .FirstOrDefault(m => string.Equals((string)m["Account"], account, StringComparison.OrdinalIgnoreCase));

static IResult Denied() => Results.StatusCode(401);

static IResult NotFound() => Results.StatusCode(404);

static IResult Problem(string detail, string title) => Results.Problem(detail: detail, title: title, statusCode: 400);

static object Result(bool success, string error = null) => new { Success = success, ErrorOccured = !success, ErrorMessage = error };

static string Hex(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

/// <summary>One request's parameters: query and form fields, a JSON body, and a Basic token.</summary>
record Req(Dictionary<string, string> Fields, JsonNode Body, string Basic)
{
    public string this[string key] => Fields.TryGetValue(key, out var v) ? v : null;

    /// <summary>Fields named like "name[3]suffix" (APIHelper.ToKeyValue's list form), by index.</summary>
    public SortedDictionary<int, string> Indexed(string name, string suffix = "")
    {
        var found = new SortedDictionary<int, string>();
        var pattern = new Regex("^" + Regex.Escape(name) + @"\[(\d+)\]" + Regex.Escape(suffix) + "$", RegexOptions.IgnoreCase);
        foreach (var f in Fields)
        {
            var m = pattern.Match(f.Key);
            if (m.Success)
            {
                found[int.Parse(m.Groups[1].Value)] = f.Value;
            }
        }
        return found;
    }

    public static async Task<Req> Read(HttpRequest r)
    {
        var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var q in r.Query)
        {
            fields[q.Key] = q.Value.ToString();
        }
        JsonNode body = null;
        if (r.HasFormContentType)
        {
            foreach (var f in await r.ReadFormAsync())
            {
                fields[f.Key] = f.Value.ToString();
            }
        }
        else if (r.ContentType?.Contains("json") == true)
        {
            try
            {
                body = await JsonNode.ParseAsync(r.Body, new JsonNodeOptions { PropertyNameCaseInsensitive = true });
            }
            catch (System.Text.Json.JsonException)
            {
            }
        }
        string header = r.Headers.Authorization;
        var basic = header?.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase) == true ? header[6..].Trim() : null;
        return new Req(fields, body, basic);
    }
}

class Account
{
    public int Id, AppId;
    public string UserName, Password, Email, FirstName = "", LastName = "", Code, CodePhoneId;
    public int AcceptedPolicyId;
    public DateTime Modified = DateTime.UtcNow;
    public Dictionary<string, string> DevicePasswords = new();
    public Dictionary<int, string> SegmentAnswers = new();
    public Dictionary<int, List<string>> Interests = new();
    public HashSet<int> Unlocked = new();
    public List<string> PushTokens = new();
    public HashSet<int> CheckedIn = new(), CheckInCodeScanned = new();
    public bool Deleted;
    public string PhotoUrl;
    public int PhotoVersion;
    public Dictionary<string, string> Profile = new();
    /// <summary>The details of the own profile besides names and e-mail.</summary>
    public static readonly string[] ProfileFields = { "Company", "Title", "Phone", "Website", "Notes", "LinkedInPublicProfileUrl", "FacebookProfileId", "Instagram", "TwitterHandle", "LinkedInId" };
}

record Session(Account Account, int EventId);

record GroupAnswer(int Id, Account Account, int EventId, int QuestionId, int OptionId);

record DialogueAnswer(Account Account, int ItemId, string Route, string Text, List<(int Id, int Val)> Data);

record BrandAnswer(Account Account, int EventId, int BrandId, List<int> Options, string Text, DateTime At);

record EarnedPoint(int EventId, int ParticipantId, int RuleId, string ItemId);
