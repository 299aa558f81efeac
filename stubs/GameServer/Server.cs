// Stand-in for the game server: the state it keeps (saves, bans, rating rooms, logs) and the answer to each ctr/act.
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer;

/// <summary>
/// Every answer is {"error":0,"data":{...}} in the shape that the client's code parses, built from
/// what clients sent before. The state is one JSON object, kept in memory and written to the state
/// file after each request that changes it.
/// </summary>
public sealed class Server
{
    // Stock sids of MaterialsID.MONEY and MaterialsID.CRYSTAL, which GameSyncWindow reads per save.
    private const string MoneySid = "2";
    private const string CrystalSid = "3";
    private const int RoomSize = 50;
    private const int LevelsPerTier = 10;
    private const int PrestigeTopSize = 100;
    private const string NoRoom = "0";
    private static readonly string[] BanNames = { "NO_BAN", "TIME_REWIND_BAN", "PAYMENTS_CRACK_BAN", "REPAIR_BAN", "SAVE_REPAIR" };

    private readonly string statePath;
    private readonly JsonObject state;
    private readonly object gate = new();

    public Server(string statePath)
    {
        this.statePath = statePath;
        state = File.Exists(statePath) ? JsonNode.Parse(File.ReadAllText(statePath)) as JsonObject : null;
        state ??= new JsonObject();
    }

    private static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public (int status, JsonObject reply, string note) Handle(Dictionary<string, string> q)
    {
        lock (gate)
        {
            string ctr = Program.Get(q, "ctr"), act = Program.Get(q, "act"), uid = Program.Get(q, "uID");
            string note = null;
            bool changed = true;
            JsonNode data;
            switch (ctr + "/" + act)
            {
                case "user/time":
                    data = new JsonObject { ["__time"] = Now, ["ban"] = BanOf(uid) };
                    changed = false;
                    break;
                case "user/unban":
                    User(uid)["ban"] = 0;
                    data = new JsonObject { ["__time"] = Now, ["ban"] = 0 };
                    break;
                case "admin/setban":
                    data = SetBan(uid, Program.Get(q, "ban"));
                    note = "ban " + data["ban"];
                    break;
                case "admin/setgift":
                    data = SetGift(uid, Program.Get(q, "gift"));
                    note = "gift " + Str(data["adminGift"]);
                    break;
                case "admin/setactions":
                    state["actions"] = JsonNode.Parse(Program.Get(q, "actions") ?? "") as JsonObject ?? throw new ArgumentException("actions is not a JSON object");
                    state["actionsTime"] = Now;
                    data = new JsonObject { ["__time"] = Now };
                    note = "actions " + string.Join(",", ((JsonObject)state["actions"]).Select(p => p.Key));
                    break;
                case "user/campaign":
                    note = AddTo(User(uid), "campaigns", new JsonObject { ["link"] = DecodeLink(Program.Get(q, "link")), ["at"] = Now });
                    data = new JsonObject();
                    break;
                case "user/link":
                    data = Link(uid, Program.Get(q, "fk"));
                    break;
                case "user/getfriends":
                    data = new JsonObject { ["result"] = FriendLevels(Program.Get(q, "fIDs")) };
                    changed = false;
                    break;
                case "user/actions":
                    data = Actions(Program.Get(q, "lastChange"));
                    changed = false;
                    break;
                case "user/session":
                    Section(User(uid), "sessions")[Program.Get(q, "id") ?? "0"] = new JsonObject
                    {
                        ["time"] = Program.Get(q, "time"), ["midnight"] = Program.Get(q, "midnight"), ["at"] = Now
                    };
                    note = "session " + Program.Get(q, "id") + " time " + Program.Get(q, "time");
                    data = new JsonObject();
                    break;
                case "user/online":
                    User(uid)["online"] = Now;
                    User(uid)["platform"] = Program.Get(q, "platform");
                    data = new JsonObject();
                    break;
                case "user/report":
                    note = AddTo(state, "reports", Record(q, "uID", "aka", "email", "msg"));
                    data = new JsonObject();
                    break;
                case "sync/push":
                    data = Push(uid, Program.Get(q, "data"), out note);
                    break;
                case "sync/pop":
                    data = Pop(uid, Program.Get(q, "fk"), Program.Get(q, "field"), out note);
                    changed = false;
                    break;
                case "sync/prestige":
                    data = Prestige(uid);
                    changed = false;
                    break;
                case "sync/quest":
                    note = AddTo(state, "quests", Record(q, "uID", "qID", "qData"));
                    data = new JsonObject();
                    break;
                case "rating/begin":
                    data = new JsonObject { ["result"] = Join(q, out note) };
                    break;
                case "rating/findroom":
                    data = FindRoom(q);
                    changed = false;
                    break;
                case "rating/roomdata":
                    data = RoomData(Program.Get(q, "ratingID"), Program.Get(q, "roomID"));
                    changed = false;
                    break;
                case "rating/kick":
                    data = new JsonObject { ["result"] = Kick(q, out note) };
                    break;
                case "orders/set":
                    note = AddTo(state, "orders", Record(q, "uID", "level", "order"));
                    data = new JsonObject();
                    break;
                case "errorlog/send":
                    note = AddTo(state, "errors", Record(q, "uID", "cl", "e", "message", "os"));
                    data = new JsonObject();
                    break;
                default:
                    if (ctr != "statistics")
                        return (404, Program.Error("unknown ctr/act " + ctr + "/" + act), "unknown");
                    JsonObject entry = Record(q, "uID", "platform", "pay");
                    entry["act"] = act;
                    entry["data"] = UnpackStatistics(Program.Get(q, "data"));
                    note = AddTo(state, "statistics", entry);
                    data = new JsonObject();
                    break;
            }

            if (changed)
                Save();
            return (200, new JsonObject { ["error"] = 0, ["data"] = data }, note);
        }
    }

    // ---- users and saves ----

    private JsonObject User(string uid)
    {
        return Section(Section(state, "users"), uid ?? "");
    }

    private JsonObject FindUser(string uid)
    {
        return uid != null && Section(state, "users")[uid] is JsonObject user ? user : null;
    }

    private IEnumerable<(string uid, JsonObject user, JsonObject save)> SavedUsers()
    {
        foreach (var pair in Section(state, "users"))
        {
            if (pair.Value is JsonObject user && user["save"] is JsonObject save)
                yield return (pair.Key, user, save);
        }
    }

    private static JsonObject SaveUser(JsonObject save)
    {
        return save?["user"] as JsonObject;
    }

    /// <summary>
    /// The social id linked to a user: the one user/link last named, else the one its save carries.
    /// </summary>
    private static string FkOf(JsonObject user)
    {
        string fk = Str(user["fk"]);
        return string.IsNullOrEmpty(fk) ? Str(SaveUser(user["save"] as JsonObject)?["fk"]) : fk;
    }

    private (string uid, JsonObject user, JsonObject save) FindByFk(string fk)
    {
        if (string.IsNullOrEmpty(fk))
            return default;
        return SavedUsers().Where(u => FkOf(u.user) == fk)
            .OrderByDescending(u => Int(u.user["lastvisit"])).FirstOrDefault();
    }

    private int BanOf(string uid)
    {
        return (int)Int(FindUser(uid)?["ban"]);
    }

    private JsonObject SetBan(string uid, string ban)
    {
        int value = Array.IndexOf(BanNames, ban);
        if (value < 0 && (!int.TryParse(ban, out value) || value < 0 || value >= BanNames.Length))
            throw new ArgumentException("ban must be 0-4 or one of " + string.Join(", ", BanNames));
        User(uid)["ban"] = value;
        return new JsonObject { ["uID"] = uid, ["ban"] = value };
    }

    /// <summary>
    /// The gift {sid:count,...} is held beside the user's save, which a push does not touch, in the list
    /// of {sid:count} that the client reads from user.adminGift. The client reads it from the pop that follows its
    /// start-up push, so the first pop after a push hands it over, once (a restore's pop before any push does not).
    /// </summary>
    private JsonObject SetGift(string uid, string gift)
    {
        if (string.IsNullOrEmpty(uid) || JsonNode.Parse(gift ?? "") is not JsonObject items || items.Count == 0)
            throw new ArgumentException("uID and gift {\"sid\":count,...} are needed");
        var list = new JsonArray(items.Select(p => (JsonNode)new JsonObject { [p.Key] = (int)Int(p.Value) }).ToArray());
        User(uid)["adminGift"] = list;
        User(uid)["adminGiftAt"] = Now;
        return new JsonObject { ["uID"] = uid, ["adminGift"] = list.DeepClone() };
    }

    /// <summary>
    /// Top-level keys of the pushed save replace the stored ones, so a push of one part (the tutorial's
    /// quests) keeps the rest; "worlds" is merged per world, since each push carries only the world the
    /// player is on. The save as it stood before is kept as "&lt;uID&gt;backup", which TimeTraveler.Punish pops.
    /// </summary>
    private JsonObject Push(string uid, string pushedText, out string note)
    {
        if (string.IsNullOrEmpty(uid))
            throw new ArgumentException("uID is missing");
        if (JsonNode.Parse(pushedText ?? "") is not JsonObject pushed)
            throw new ArgumentException("data is not a JSON object");

        JsonObject user = User(uid);
        if (user["save"] is JsonObject old)
            Section(state, "backups")[uid + "backup"] = old.DeepClone();

        JsonObject save = user["save"] as JsonObject ?? new JsonObject();
        foreach (var pair in pushed)
        {
            if (pair.Key == "worlds" && pair.Value is JsonObject worlds && save["worlds"] is JsonObject kept)
            {
                foreach (var world in worlds)
                    kept[world.Key] = world.Value?.DeepClone();
            }
            else
            {
                save[pair.Key] = pair.Value?.DeepClone();
            }
        }
        user["save"] = save;
        user["lastvisit"] = Now;

        note = "stored " + string.Join(",", pushed.Select(p => p.Key)) + " (" + pushedText.Length + " chars)";
        return new JsonObject { ["__time"] = Now };
    }

    /// <summary>
    /// {"json":save} for a stored save (by uID, else by the fk that a friend visit sends), with the ban
    /// that the server holds for its owner in save.user.ban and, when the owner pops it by uID after a push,
    /// the admin gift not yet delivered in save.user.adminGift (a pushed one is dropped); {} when there is
    /// none, so the reply holds no "json". With "field", only that field of the save's user record (or of the save) comes back.
    /// </summary>
    private JsonObject Pop(string uid, string fk, string field, out string note)
    {
        JsonObject save = uid != null && uid.EndsWith("backup", StringComparison.Ordinal)
            ? Section(state, "backups")[uid] as JsonObject
            : FindUser(uid)?["save"] as JsonObject;
        string owner = uid != null && uid.EndsWith("backup", StringComparison.Ordinal) ? uid[..^"backup".Length] : uid;

        if (!string.IsNullOrEmpty(field))
        {
            var fields = new JsonObject();
            JsonNode value = SaveUser(save)?[field] ?? save?[field];
            if (value != null)
                fields[field] = value.DeepClone();
            note = field + (value == null ? " not stored" : " = " + Str(value));
            return new JsonObject { ["json"] = fields };
        }

        if (save == null && !string.IsNullOrEmpty(fk))
            (owner, _, save) = FindByFk(fk);
        if (save == null)
        {
            note = "no save";
            return new JsonObject();
        }

        JsonObject copy = save.DeepClone().AsObject();
        note = "save of " + owner;
        if (copy["user"] is JsonObject user)
        {
            user["ban"] = BanOf(owner);
            user.Remove("adminGift");
            JsonObject held = FindUser(owner);
            if (owner == uid && string.IsNullOrEmpty(fk) && held?["adminGift"] is JsonNode gift && Int(held["lastvisit"]) >= Int(held["adminGiftAt"]))
            {
                held.Remove("adminGift");
                held.Remove("adminGiftAt");
                user["adminGift"] = gift.DeepClone();
                note += ", gift " + Str(gift) + " delivered";
                Save();
            }
        }
        return new JsonObject { ["json"] = copy };
    }

    /// <summary>
    /// Links the social id to the user and lists the other saves linked to it, as GameSyncWindow shows
    /// them: {"users":{uID:{level, "2":coins, "3":gems, aka, lastvisit, appVersion}}}.
    /// </summary>
    private JsonObject Link(string uid, string fk)
    {
        if (!string.IsNullOrEmpty(fk))
            User(uid)["fk"] = fk;

        var users = new JsonObject();
        foreach (var (other, user, save) in SavedUsers())
        {
            if (other == uid || string.IsNullOrEmpty(fk) || FkOf(user) != fk)
                continue;
            JsonObject saveUser = SaveUser(save);
            JsonObject stock = save["stock"] as JsonObject;
            users[other] = new JsonObject
            {
                ["level"] = Int(saveUser?["level"]),
                [MoneySid] = Int(stock?[MoneySid]),
                [CrystalSid] = Int(stock?[CrystalSid]),
                ["aka"] = Str(saveUser?["aka"]) ?? "",
                ["lastvisit"] = Int(user["lastvisit"]),
                ["appVersion"] = Str(saveUser?["deviceInfo"]?["appversion"]) ?? "0.0.0"
            };
        }
        return new JsonObject { ["users"] = users };
    }

    /// <summary>
    /// {fID:{"level":n}} for each asked id (a social id, or a user id) that has a stored save.
    /// </summary>
    private JsonObject FriendLevels(string fIds)
    {
        var result = new JsonObject();
        if (JsonNode.Parse(fIds ?? "[]") is not JsonArray ids)
            return result;

        foreach (string id in ids.Select(Str).Where(id => !string.IsNullOrEmpty(id)).Distinct())
        {
            JsonObject save = FindUser(id)?["save"] as JsonObject ?? FindByFk(id).save;
            JsonNode level = SaveUser(save)?["level"];
            if (level != null)
                result[id] = new JsonObject { ["level"] = Int(level) };
        }
        return result;
    }

    /// <summary>
    /// Prestige of every saved user (save.user.Prestige), best first: "top" holds the first ones,
    /// "friends" the users whose fk is in the asking user's friendsIDs, "position" its own rank (0 when
    /// it has no save). Both lists are objects keyed "0", "1", ... as the client reads their Keys.
    /// </summary>
    private JsonObject Prestige(string uid)
    {
        var ranked = SavedUsers().Where(u => SaveUser(u.save) != null)
            .OrderByDescending(u => Int(SaveUser(u.save)["Prestige"])).ThenBy(u => u.uid, StringComparer.Ordinal).ToList();

        var friendIds = new HashSet<string>((FindUser(uid)?["save"]?["friendsIDs"] as JsonArray ?? new JsonArray())
            .Select(Str).Where(id => !string.IsNullOrEmpty(id)));

        return new JsonObject
        {
            ["error"] = 0,
            ["position"] = ranked.FindIndex(u => u.uid == uid) + 1,
            ["top"] = PrestigeList(ranked.Take(PrestigeTopSize)),
            ["friends"] = PrestigeList(ranked.Where(u => u.uid != uid && friendIds.Contains(FkOf(u.user) ?? "")))
        };
    }

    private static JsonObject PrestigeList(IEnumerable<(string uid, JsonObject user, JsonObject save)> users)
    {
        var list = new JsonObject();
        foreach (var (uid, user, save) in users)
        {
            JsonObject saveUser = SaveUser(save);
            list[list.Count.ToString()] = new JsonObject
            {
                ["_id"] = uid,
                ["fk"] = FkOf(user) ?? "",
                ["aka"] = Str(saveUser["aka"]) ?? "",
                ["photo"] = Str(saveUser["photo"]) ?? "",
                ["level"] = Int(saveUser["level"]),
                ["Prestige"] = Int(saveUser["Prestige"])
            };
        }
        return list;
    }

    private JsonNode Actions(string lastChange)
    {
        // The actions come from the "actions" section of the state, which admin/setactions sets at "actionsTime";
        // they are sent to a client whose last fetch (lastChange, the __time of its last reply) is older.
        long.TryParse(lastChange, out long since);
        JsonNode actions = Int(state["actionsTime"]) > since ? state["actions"]?.DeepClone() : null;
        return new JsonObject { ["__time"] = Now, ["data"] = actions as JsonObject ?? new JsonObject() };
    }

    // ---- rating rooms: state.ratings[ratingID][roomID] = {tier, players:{fk or uID:{uID, points}}} ----

    private static string PlayerKey(Dictionary<string, string> q)
    {
        string fk = Program.Get(q, "fk");
        return string.IsNullOrEmpty(fk) ? Program.Get(q, "uID") ?? "" : fk;
    }

    private (string roomId, JsonObject room) RoomOf(string ratingId, string key)
    {
        foreach (var pair in Section(Section(state, "ratings"), ratingId ?? ""))
        {
            if (pair.Value is JsonObject room && Section(room, "players").ContainsKey(key))
                return (pair.Key, room);
        }
        return default;
    }

    /// <summary>
    /// Puts the player into a room of the rating: its own if it has one, else one of its tier (levels in
    /// bands of ten) with a free place, else a new room. It starts with its materialCount as points.
    /// </summary>
    private JsonObject Join(Dictionary<string, string> q, out string note)
    {
        string ratingId = Program.Get(q, "ratingID") ?? "", key = PlayerKey(q);
        var (roomId, room) = RoomOf(ratingId, key);
        if (room == null)
        {
            long level = Int(Program.Get(q, "level") ?? Str(SaveUser(FindUser(Program.Get(q, "uID"))?["save"] as JsonObject)?["level"]));
            long tier = 1 + level / LevelsPerTier;
            JsonObject rooms = Section(Section(state, "ratings"), ratingId);
            (roomId, room) = rooms.Where(r => r.Value is JsonObject o && Int(o["tier"]) == tier && Section(o, "players").Count < RoomSize)
                .Select(r => (r.Key, (JsonObject)r.Value)).FirstOrDefault();
            if (room == null)
            {
                long next = Int(state["nextRoom"]) + 1;
                state["nextRoom"] = next;
                roomId = "room" + next;
                room = new JsonObject { ["tier"] = tier, ["players"] = new JsonObject() };
                rooms[roomId] = room;
            }
            Section(room, "players")[key] = new JsonObject { ["uID"] = Program.Get(q, "uID"), ["points"] = Int(Program.Get(q, "materialCount")) };
        }
        note = key + " in " + roomId;
        return RoomReply(roomId, room);
    }

    private JsonObject FindRoom(Dictionary<string, string> q)
    {
        var (roomId, room) = RoomOf(Program.Get(q, "ratingID"), PlayerKey(q));
        return room == null ? new JsonObject { ["roomID"] = NoRoom } : new JsonObject { ["data"] = RoomReply(roomId, room) };
    }

    private JsonObject RoomData(string ratingId, string roomId)
    {
        JsonObject room = roomId == null ? null : Section(Section(state, "ratings"), ratingId ?? "")[roomId] as JsonObject;
        return room == null ? new JsonObject { ["roomID"] = roomId, ["tier"] = 0, ["players"] = new JsonObject() } : RoomReply(roomId, room);
    }

    private JsonObject Kick(Dictionary<string, string> q, out string note)
    {
        string key = PlayerKey(q);
        Join(q, out _);
        var (roomId, room) = RoomOf(Program.Get(q, "ratingID") ?? "", key);
        JsonObject player = (JsonObject)Section(room, "players")[key];
        player["points"] = Int(player["points"]) + Int(Program.Get(q, "count"));
        note = key + " has " + player["points"] + " points in " + roomId;
        return RoomReply(roomId, room);
    }

    /// <summary>
    /// {roomID, tier, players:{key:{name, photo, points}}}, names and photos from the players' saves.
    /// </summary>
    private JsonObject RoomReply(string roomId, JsonObject room)
    {
        var players = new JsonObject();
        foreach (var pair in Section(room, "players"))
        {
            JsonObject saveUser = SaveUser(FindUser(Str(pair.Value?["uID"]))?["save"] as JsonObject);
            players[pair.Key] = new JsonObject
            {
                ["name"] = Str(saveUser?["aka"]) ?? "",
                ["photo"] = Str(saveUser?["photo"]) ?? "",
                ["points"] = Int(pair.Value?["points"])
            };
        }
        return new JsonObject { ["roomID"] = roomId, ["tier"] = Int(room["tier"]), ["players"] = players };
    }

    // ---- logs ----

    private static JsonObject Record(Dictionary<string, string> q, params string[] keys)
    {
        var record = new JsonObject { ["at"] = Now };
        foreach (string key in keys)
            record[key] = Program.Get(q, key);
        return record;
    }

    /// <summary>
    /// Appends the entry to the list and returns it as one short line for the console.
    /// </summary>
    private static string AddTo(JsonObject owner, string list, JsonObject entry)
    {
        if (owner[list] is not JsonArray array)
            owner[list] = array = new JsonArray();
        array.Add(entry);
        string line = entry.ToJsonString(Program.JsonOut).Replace("\\n", " ");
        return line.Length > 300 ? line[..300] + "..." : line;
    }

    /// <summary>
    /// Statistics come as gzip, then base64 with "+/" turned into "-_"; kept as the JSON they hold.
    /// </summary>
    private static JsonNode UnpackStatistics(string packed)
    {
        if (string.IsNullOrEmpty(packed))
            return null;
        try
        {
            string base64 = packed.Replace('-', '+').Replace('_', '/');
            base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
            using var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(base64)), CompressionMode.Decompress);
            using var reader = new StreamReader(gzip, Encoding.UTF8);
            return JsonNode.Parse(reader.ReadToEnd());
        }
        catch (Exception e) when (e is FormatException or InvalidDataException or JsonException)
        {
            return packed;
        }
    }

    private static string DecodeLink(string link)
    {
        if (string.IsNullOrEmpty(link))
            return link;
        try
        {
            string base64 = link.Replace('-', '+').Replace('_', '/');
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
        catch (FormatException)
        {
            return link;
        }
    }

    // ---- state ----

    private static JsonObject Section(JsonObject owner, string name)
    {
        if (owner[name] is not JsonObject section)
            owner[name] = section = new JsonObject();
        return section;
    }

    private void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(statePath));
        string temp = statePath + ".tmp";
        File.WriteAllText(temp, state.ToJsonString(Program.JsonOut));
        File.Move(temp, statePath, true);
    }

    private static string Str(JsonNode node)
    {
        if (node == null)
            return null;
        return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
    }

    private static long Int(JsonNode node)
    {
        return Int(Str(node));
    }

    private static long Int(string text)
    {
        return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value)
            ? (long)value : 0;
    }
}
