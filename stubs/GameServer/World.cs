// Stands in for the game server: its state (players, sessions, bases, fights) kept in memory and
// seeded from data.json, the clock-driven timers, and the JSON shapes the client's callbacks read
// (see notes/protocol.md). Game rules beyond costs, timers and the client's own fight reports are
// not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

/// <summary>An error reply: number is what the client translates as ERROR_CODE_number.</summary>
internal class GameError : Exception
{
    public GameError(int number, string code) : base(code) { this.Number = number; }

    public int Number { get; private set; }
}

internal class Player
{
    public string Id, Name, Password = string.Empty, Device;
    public bool Npc;
    public int Coins, Xp, Fame, Tutorial, Avatar = 1, Invites = 1, MsgOpt, Workers, FightsMax, Fights, FightNext, Shield, FriendsMax, Wins, WinsPassive, Map;
    public double Sound = 1, Music = 1;
    public int[] Res = new int[12];
    public Dictionary<int, int> Units = new Dictionary<int, int>(), Spells = new Dictionary<int, int>(), UnitUpg = new Dictionary<int, int>(), SpellUpg = new Dictionary<int, int>(), Ach = new Dictionary<int, int>();
    public HashSet<int> Avatars = new HashSet<int>();
    public HashSet<string> Conquered = new HashSet<string>(), NewsRead = new HashSet<string>(), StoryDone = new HashSet<string>();
    public List<string> Friends = new List<string>(), InvitesIn = new List<string>(), RequestsOut = new List<string>(), Contacts = new List<string>(), Blocks = new List<string>();
    public List<Hashtable> Inbox = new List<Hashtable>(), Outbox = new List<Hashtable>(), Sys = new List<Hashtable>(), IncomingFights = new List<Hashtable>(), Cards = new List<Hashtable>();
    public Dictionary<string, int> Count = new Dictionary<string, int>(), VisitedBy = new Dictionary<string, int>(), Visited = new Dictionary<string, int>();
    public Dictionary<string, HashSet<int>> Pins = new Dictionary<string, HashSet<int>>();
    public long PayId;
    public bool TimeFailed;
    public int PinDay, CardDay, MiniIdx, MiniCool, MiniBase, TimeIdx, TimeCool, TimeBase, TimeStart, TimeEnd;
    public int ActivitySince;
    public HashSet<string> AdsShown = new HashSet<string>();
    public Sector Home;
    public FightState Fight;
}

internal class Sector
{
    public string Id, Name, MapId = string.Empty;
    public int W = 40, H = 40, Env, Type = 2;
    public Player Owner;
    public int[] Loot = new int[12];
    public List<Bld> B = new List<Bld>();
    public List<Block> K = new List<Block>();
}

/// <summary>A building; It is its shop item from the data file.</summary>
internal class Bld
{
    public string Id;
    public Hashtable It;
    public int Level = 1, State, Next, X, Y, Rot, Since, BoostStart, BoostEnd, ProdTotal, ProdGiven, ProdStart, ProdEnd;
    public double Stored;
    public List<Job> Q = new List<Job>();
}

/// <summary>A queued unit production (Ref null) or research (Ref = research id).</summary>
internal class Job
{
    public string Ident, Ref;
    public int Unit, Start, End, Coins;
    public bool Spell;
    public int[] Cost = new int[12];
}

internal class Block
{
    public string Id;
    public Hashtable It;
    public int X, Y, Rot, Destroyed;
}

internal class FightState
{
    public Sector S;
    public Player Def;
    public bool Test, Active;
    public int Timeout, Placed, Alive;
    public HashSet<string> Destroyed = new HashSet<string>();
    public Dictionary<string, int> Storage = new Dictionary<string, int>();
}

/// <summary>The server state and the reply builders; the handlers are in Handlers.cs.</summary>
internal partial class World
{
    private static readonly CultureInfo CI = CultureInfo.InvariantCulture;
    private static readonly string[] ResNames = { "hydrogen", "oil", "minerals", "crystals", "water", "ore", "algae", "protein_powder", "fuel", "energy_drink", "ammo", "gas" };
    private readonly Hashtable data;
    private readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
    private readonly Dictionary<string, Player> sessions = new Dictionary<string, Player>();
    private readonly Dictionary<string, Sector> sectors = new Dictionary<string, Sector>();
    private int seq;

    public World(string dataFile)
    {
        this.data = Json.Decode(File.ReadAllText(dataFile)).ToObject();
        int now = Now();
        foreach (Hashtable map in L(this.data, "maps"))
        {
            foreach (Hashtable s in L(map, "sectors"))
            {
                var sector = this.Build(S(s, "layout"), S(s, "id"), S(s, "name"), null, now);
                sector.MapId = S(map, "id");
                sector.Type = I(s, "type");
                sector.Loot = R(s, "loot");
            }
        }

        foreach (Hashtable e in L(this.data, "enemies"))
        {
            var p = new Player { Id = S(e, "id"), Name = S(e, "name"), Npc = true, Xp = I(e, "xp"), Fame = I(e, "fame"), Avatar = I(e, "avatar", 1), Res = R(e, "resources"), FriendsMax = 5, Invites = 0 };
            p.Home = this.Build(S(e, "layout"), "home-" + p.Id, p.Name, p, now);
            this.players[p.Id] = p;
        }

        this.Register();
    }

    public static int Now()
    {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    // ---- data access ----
    private static int I(object h, string k, int d = 0)
    {
        object v = h is Hashtable ? ((Hashtable)h)[k] : null;
        return v == null ? d : Convert.ToInt32(v, CI);
    }

    private static double D(object h, string k)
    {
        object v = h is Hashtable ? ((Hashtable)h)[k] : null;
        return v == null ? 0 : Convert.ToDouble(v, CI);
    }

    private static string S(object h, string k)
    {
        object v = h is Hashtable ? ((Hashtable)h)[k] : null;
        return v == null ? string.Empty : Convert.ToString(v, CI);
    }

    private static bool B(object h, string k)
    {
        return h is Hashtable && ((Hashtable)h)[k] is bool && (bool)((Hashtable)h)[k];
    }

    private static Hashtable H(object h, string k)
    {
        return (h is Hashtable ? ((Hashtable)h)[k] as Hashtable : null) ?? new Hashtable();
    }

    private static ArrayList L(object h, string k)
    {
        return (h is Hashtable ? ((Hashtable)h)[k] as ArrayList : null) ?? new ArrayList();
    }

    /// <summary>Resource amounts from a data object {"resource number": amount}.</summary>
    private static int[] R(object h, string k)
    {
        var r = new int[12];
        foreach (DictionaryEntry e in H(h, k)) { r[int.Parse((string)e.Key, CI)] = Convert.ToInt32(e.Value, CI); }
        return r;
    }

    private static Hashtable O(params object[] kv)
    {
        var h = new Hashtable();
        for (int i = 0; i < kv.Length; i += 2) { h[kv[i]] = kv[i + 1]; }
        return h;
    }

    private static ArrayList A(IEnumerable items)
    {
        var a = new ArrayList();
        foreach (object o in items) { a.Add(o); }
        return a;
    }

    private static int Get<TK>(Dictionary<TK, int> d, TK k)
    {
        int v;
        return d.TryGetValue(k, out v) ? v : 0;
    }

    private static void Add<TK>(Dictionary<TK, int> d, TK k, int n)
    {
        d[k] = Get(d, k) + n;
    }

    private int C(string key)
    {
        return I(this.data, key);
    }

    private Hashtable Find(string list, string idKey, string id)
    {
        foreach (Hashtable x in L(this.data, list)) { if (S(x, idKey) == id) { return x; } }
        return null;
    }

    private Hashtable Item(int shopId)
    {
        return this.Find("buildings", "id", shopId.ToString(CI));
    }

    private string NewId(string prefix)
    {
        return prefix + (++this.seq).ToString(CI);
    }

    // ---- resource and price helpers ----
    private static Hashtable Named(int[] r)
    {
        var h = new Hashtable();
        for (int i = 0; i < 12; i++) { h[ResNames[i]] = r[i]; }
        return h;
    }

    private static ArrayList ResList(int[] r)
    {
        var a = new ArrayList();
        for (int i = 0; i < 12; i++) { if (r[i] != 0) { a.Add(O("resource", i, "amount", r[i])); } }
        return a;
    }

    /// <summary>Coins that replace a resource cost ("locked" payment), as the client's own formula; given a player, only the resources he lacks.</summary>
    private int Locked(int[] r, Player p = null)
    {
        int sum = 0;
        for (int i = 0; i < 12; i++)
        {
            if (r[i] > 0 && (p == null || p.Res[i] < r[i])) { sum += Math.Max(1, (int)Math.Ceiling(Math.Pow(r[i], D(this.data, "lockedFactor")) - D(this.data, "lockedMinus"))); }
        }

        return sum;
    }

    /// <summary>Coins that finish a timer now, as the client prices it: ceil(max(minutes^0.56 - 5, 1)).</summary>
    private int Skip(int seconds)
    {
        return seconds <= 0 ? 0 : (int)Math.Ceiling(Math.Max(Math.Pow(seconds / 60.0, 0.56) - 5, 1));
    }

    /// <summary>The part of a cost that the player has in store; what he lacks is left out.</summary>
    private static int[] Owned(int[] r, Player p)
    {
        return r.Select((n, i) => p.Res[i] < n ? 0 : n).ToArray();
    }

    /// <summary>Takes coins and resources; locked pays the resources the player lacks with coins instead (and no coin price).</summary>
    private void Pay(Player p, int coins, int[] res, bool locked)
    {
        if (locked) { coins = this.Locked(res, p); res = Owned(res, p); }
        if (p.Coins < coins) { throw new GameError(87, "NOT_ENOUGH_COINS"); }
        for (int i = 0; i < 12; i++) { if (p.Res[i] < res[i]) { throw new GameError(86, "NOT_ENOUGH_RESOURCES"); } }
        p.Coins -= coins;
        for (int i = 0; i < 12; i++) { p.Res[i] -= res[i]; }
    }

    /// <summary>Adds a resource up to the storage limit; returns what was added.</summary>
    private int AddRes(Player p, int r, int n)
    {
        n = Math.Max(0, Math.Min(n, this.StorageLimit(p) - p.Res.Sum()));
        p.Res[r] += n;
        return n;
    }

    private void Count(Player p, int task, int item, int n)
    {
        Add(p.Count, task + ":" + item, n);
        Add(p.Count, task + ":*", n);
    }

    private static int Counter(Player p, int task, int item)
    {
        return Get(p.Count, task + ":" + (item < 0 ? "*" : item.ToString(CI)));
    }

    // ---- player values ----
    private Hashtable LevelRow(int level)
    {
        return this.Find("levels", "level", level.ToString(CI));
    }

    private int Level(Player p)
    {
        int level = 1;
        foreach (Hashtable row in L(this.data, "levels")) { if (p.Xp >= I(row, "xp")) { level = Math.Max(level, I(row, "level")); } }
        return level;
    }

    private void AddXp(Player p, int n)
    {
        int before = this.Level(p);
        p.Xp += n;
        for (int l = before + 1; l <= this.Level(p); l++)
        {
            var rewards = H(this.LevelRow(l), "rewards");
            p.Coins += I(rewards, "coins");
            p.Fights += I(rewards, "fights");
            if (p.Fights >= p.FightsMax) { p.FightNext = 0; }
            foreach (Hashtable x in L(rewards, "resources")) { this.AddRes(p, I(x, "id"), I(x, "amount")); }
            foreach (Hashtable x in L(rewards, "units")) { Add(p.Units, I(x, "id"), I(x, "amount")); }
        }
    }

    private static int League(Player p)
    {
        return 1 + (p.Fame / 100);
    }

    private static Hashtable Lv(Bld b, int level)
    {
        var levels = L(b.It, "levels");
        return (Hashtable)levels[Math.Max(0, Math.Min(levels.Count, level) - 1)];
    }

    private static int St(Bld b, string k)
    {
        return I(Lv(b, b.Level), k);
    }

    private static int Type(Bld b)
    {
        return I(b.It, "type");
    }

    private int StorageLimit(Player p)
    {
        return p.Home.B.Where(b => b.State != 1 && (Type(b) == 0 || Type(b) == 3)).Sum(b => St(b, "storage"));
    }

    private int FreeWorkers(Player p)
    {
        return p.Workers - p.Home.B.Where(b => b.State != 0).Sum(b => I(b.It, "workers"));
    }

    private static int SettlerMax(Player p)
    {
        return p.Home.B.Where(b => b.State != 1).Sum(b => St(b, "settlers"));
    }

    private int UsedSettlers(Player p)
    {
        return L(this.data, "units").Cast<Hashtable>().Sum(u => Get(p.Units, I(u, "configId")) * I(u, "soldierAmount"))
            + p.Home.B.SelectMany(b => b.Q).Where(j => j.Ref == null).Sum(j => I(this.Find("units", "configId", j.Unit.ToString(CI)), "soldierAmount"));
    }

    // ---- timers ----
    /// <summary>Brings a player's base up to the clock: finished builds, produced resources, units, researches.</summary>
    private void Settle(Player p, int now)
    {
        foreach (var b in p.Home.B.ToList())
        {
            if (b.State != 0 && now >= b.Next)
            {
                if (b.State == 2) { b.Level++; this.Count(p, 10, I(b.It, "id"), 1); }
                b.State = 0;
                b.Next = 0;
                b.Since = now;
                this.AddXp(p, St(b, "xp"));
            }

            if (Type(b) == 6)
            {
                if (b.State == 0)
                {
                    int boosted = Math.Max(0, Math.Min(now, b.BoostEnd) - Math.Max(b.Since, b.BoostStart));
                    b.Stored = Math.Min(St(b, "storage"), b.Stored + (St(b, "productionRate") * (now - b.Since + boosted) / 3600.0));
                }

                b.Since = now;
            }

            if (Type(b) == 7 && b.ProdTotal > 0)
            {
                int made = now >= b.ProdEnd ? b.ProdTotal : (int)((long)(now - b.ProdStart) * b.ProdTotal / Math.Max(1, b.ProdEnd - b.ProdStart));
                b.Stored += made - b.ProdGiven;
                b.ProdGiven = made;
                if (made >= b.ProdTotal) { b.ProdTotal = b.ProdGiven = 0; }
            }

            while (b.Q.Count > 0 && b.Q[0].End <= now) { this.Done(p, b, b.Q[0]); }
        }

        p.Home.K.RemoveAll(k => k.Destroyed > 0 && k.Destroyed <= now);
        int regen = Math.Max(1, this.C("fightRegenSeconds"));
        while (p.FightNext > 0 && now >= p.FightNext)
        {
            p.Fights = Math.Min(p.FightsMax, p.Fights + 1);
            p.FightNext = p.Fights < p.FightsMax ? p.FightNext + regen : 0;
        }

        var tq = this.TimeQuest(p);
        if (p.TimeStart > 0 && now > p.TimeEnd && Counter(p, I(tq, "taskType"), I(tq, "itemId")) - p.TimeBase < I(tq, "amount")) { p.TimeFailed = true; }
    }

    /// <summary>When work seconds of ware production begun at from end, the booster's time counting twice.</summary>
    private static int Boosted(Bld b, int from, int work)
    {
        int a = Math.Max(from, b.BoostStart), rest = work - (a - from), span = b.BoostEnd - a;
        return rest <= 0 || span <= 0 ? from + work : rest <= 2 * span ? a + ((rest + 1) / 2) : b.BoostEnd + rest - (2 * span);
    }

    /// <summary>Completes a queued job: the unit joins the army or the research step is reached.</summary>
    private void Done(Player p, Bld b, Job j)
    {
        b.Q.Remove(j);
        if (j.Ref == null) { Add(p.Units, j.Unit, 1); this.Count(p, 3, j.Unit, 1); }
        else if (j.Spell) { Add(p.SpellUpg, j.Unit, 1); this.Count(p, 12, j.Unit, 1); }
        else { Add(p.UnitUpg, j.Unit, 1); this.Count(p, 11, j.Unit, 1); }
        Chain(b.Q, Now());
    }

    /// <summary>Lines the queue up again: the running job keeps its times, each later one starts when the one before ends.</summary>
    private static void Chain(List<Job> q, int now)
    {
        for (int i = 0; i < q.Count; i++)
        {
            int d = q[i].End - q[i].Start;
            q[i].Start = i == 0 ? Math.Min(q[i].Start, now) : q[i - 1].End;
            q[i].End = q[i].Start + d;
        }
    }

    private void UseFight(Player p, int now)
    {
        if (p.Fights > 0) { p.Fights--; }
        if (p.FightNext == 0 && p.Fights < p.FightsMax) { p.FightNext = now + this.C("fightRegenSeconds"); }
    }

    // ---- creation ----
    private Sector Build(string layoutName, string id, string name, Player owner, int now)
    {
        var layout = H(H(this.data, "layouts"), layoutName);
        var s = new Sector { Id = id, Name = name, Owner = owner, W = I(layout, "width", 40), H = I(layout, "height", 40), Env = I(layout, "environment") };
        foreach (ArrayList b in L(layout, "buildings"))
        {
            s.B.Add(new Bld { Id = this.NewId("b"), It = this.Item(Convert.ToInt32(b[0], CI)), Level = Convert.ToInt32(b[1], CI), X = Convert.ToInt32(b[2], CI), Y = Convert.ToInt32(b[3], CI), Since = now });
        }

        foreach (ArrayList k in L(layout, "blocks"))
        {
            s.K.Add(new Block { Id = this.NewId("o"), It = this.Find("blocks", "blockId", Convert.ToString(k[0], CI)), X = Convert.ToInt32(k[1], CI), Y = Convert.ToInt32(k[2], CI) });
        }

        this.sectors[id] = s;
        return s;
    }

    private Player NewPlayer(string name, string password, string device, int now)
    {
        var np = H(this.data, "newPlayer");
        var p = new Player { Id = this.NewId("p"), Name = name, Password = password ?? string.Empty, Device = device, Coins = I(np, "coins"), Tutorial = I(np, "tutorialStep"), Workers = I(np, "workers"), Avatar = I(np, "avatar", 1) };
        p.PayId = this.seq;
        p.Fights = p.FightsMax = I(np, "fights");
        p.FriendsMax = I(np, "friends");
        var army = p.Tutorial < 100 ? H(np, "tutorial") : np; // a player in the tutorial starts with the base, army and resources its steps use
        p.Res = R(army, "resources");
        foreach (DictionaryEntry e in H(army, "units")) { p.Units[int.Parse((string)e.Key, CI)] = Convert.ToInt32(e.Value, CI); }
        foreach (DictionaryEntry e in H(army, "spells")) { p.Spells[int.Parse((string)e.Key, CI)] = Convert.ToInt32(e.Value, CI); }
        foreach (Hashtable a in L(H(this.data, "shop"), "avatars")) { if (I(a, "costs") == 0) { p.Avatars.Add(I(a, "id")); } }
        p.Home = this.Build(S(army, "layout"), "home-" + p.Id, name, p, now);
        this.players[p.Id] = p;
        return p;
    }

    private Player ByName(string name)
    {
        return this.players.Values.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    // ---- reply shapes ----
    private Hashtable PlayerJson(Player p, int now)
    {
        int level = this.Level(p);
        var next = this.LevelRow(level + 1);
        int regen = this.C("fightRegenSeconds");
        var main = p.Home.B.FirstOrDefault(b => Type(b) == 0);
        return O(
            "id", p.Id, "name", p.Name, "coins", p.Coins, "userIdForPayment", (double)p.PayId,
            "league", O("fame", p.Fame, "league", League(p)),
            "settlers", O("maximum", SettlerMax(p), "soldierReal", this.UsedSettlers(p), "spells", L(this.data, "spells").Cast<Hashtable>().Sum(s => Get(p.Spells, I(s, "configId")) * I(s, "settlerCost"))),
            "score", O("current", p.Xp, "base", I(this.LevelRow(level), "xp"), "next", next == null ? I(this.LevelRow(level), "xp") + 1000 : I(next, "xp"), "level", level),
            "tutorialStep", p.Tutorial, "workers", O("current", this.FreeWorkers(p), "maximum", p.Workers),
            "homeSector", p.Home.Id, "currentMap", S(L(this.data, "maps")[p.Map], "id"),
            "friends", O("maximum", p.FriendsMax, "costs", this.C("friendSlotCost"), "collectAllPinCost", this.C("collectAllPinCost"), "options", O("invites", p.Invites, "messages", p.MsgOpt)),
            "isNpc", p.Npc, "isTutorialNpc", p.Npc, "isDeveloper", false, "hasFirstPaymentItem", false, "hasStartPackage", false,
            "options", O("music", p.Music, "sound", p.Sound), "avatar", p.Avatar,
            "fights", O("maximum", p.FightsMax, "current", p.Fights, "next", p.FightNext, "start", p.FightNext > 0 ? p.FightNext - regen : 0, "costs", O("next", this.C("fightCost"), "maximum", p.FightsMax >= this.C("fightMaxLimit") ? 0 : this.C("fightMaxCost"))),
            "maxUnitsInBattle", main == null ? 0 : St(main, "maxUnits"), "shield", p.Shield > now ? p.Shield : 0);
    }

    private Hashtable StorageJson(Player p)
    {
        var all = Enumerable.Range(0, 12);
        return O(
            "limit", this.StorageLimit(p),
            "resources", A(all.Select(r => O("resource", r, "amount", p.Res[r], "exchange", D(this.data, "exchange")))),
            "locked", A(all.Select(r => O("resource", r, "value", D(this.data, "lockedFactor")))),
            "lockedMinus", A(all.Select(r => O("resource", r, "value", this.C("lockedMinus")))));
    }

    private Hashtable BuildingJson(Bld b, int now)
    {
        var it = b.It;
        int max = L(it, "levels").Count;
        return O(
            "id", b.Id, "name", S(it, "name"), "type", Type(b), "level", b.Level, "configId", I(it, "id"), "state", b.State, "nextState", b.Next,
            "model", I(it, "model") + b.Level - 1, "maxModelId", I(it, "model") + max - 1, "size", O("width", I(it, "width"), "height", I(it, "height")),
            "position", O("x", b.X, "y", b.Y), "rotation", b.Rot, "health", O("current", St(b, "health"), "maximum", St(b, "health")),
            "nextUpgradeLevel", b.Level < max ? I(Lv(b, b.Level + 1), "requiredLevel") : -1, "currentTime", now, "data", this.BuildingData(b, now));
    }

    private Hashtable BuildingData(Bld b, int now)
    {
        var it = b.It;
        int type = Type(b), stored = (int)b.Stored, max = St(b, "storage"), rate = St(b, "productionRate");
        Hashtable h;
        if (type == 2)
        {
            var def = H(it, "defense");
            return O("range", St(b, "attackRange"), "damage", St(b, "damage"), "speed", D(def, "speed"), "maxSpeed", D(def, "maxSpeed"), "scope", I(def, "scope"), "ground", B(def, "ground"), "air", B(def, "air"));
        }

        if (type == 14) { return O("settlers", O("current", St(b, "settlers"), "maximum", St(b, "settlers"))); }
        if (type == 1 || type == 8 || type == 9 || type == 10 || type == 11)
        {
            var jobs = A(b.Q.Select(j => type == 11
                ? O("ident", j.Ident, "researchId", j.Ref, "skipCosts", this.Skip(j.End - Math.Max(now, j.Start)), "startTime", j.Start, "endTime", j.End)
                : O("ident", j.Ident, "unitId", j.Unit, "skipCosts", this.Skip(j.End - Math.Max(now, j.Start)), "startTime", j.Start, "endTime", j.End)));
            return O("maxProductions", St(b, "queue"), "totalSkipCosts", b.Q.Count == 0 ? 0 : this.Skip(b.Q[b.Q.Count - 1].End - now), "productions", jobs);
        }

        if (type == 6)
        {
            bool producing = b.State == 0 && stored < max;
            double perUnit = 3600.0 / Math.Max(1, b.BoostEnd > now ? 2 * rate : rate);
            h = O("storage", O("current", stored, "maximum", max, "notification", stored > 0), "producing", producing, "resource", I(it, "output"),
                "remainingTime", Math.Max(1, (int)Math.Ceiling((1 - (b.Stored - stored)) * perUnit)), "productionRate", rate);
        }
        else if (type == 7)
        {
            bool producing = b.ProdTotal > 0;
            h = O("storage", O("current", stored, "maximum", max, "notification", stored > 0 && !producing), "producing", producing, "resource", I(it, "output"),
                "productionRate", rate, "remainingProducts", b.ProdTotal - b.ProdGiven, "startTime", b.ProdStart, "endTime", b.ProdEnd,
                "productionRange", O("min", 1, "max", Math.Max(1, max - stored)), "productionPossible", !producing && stored < max,
                "skipCosts", producing ? this.Skip(b.ProdEnd - now) : 0, "input", A(L(it, "input").Cast<Hashtable>().Select(x => O("resource", I(x, "type"), "amount", I(x, "amount")))));
        }
        else
        {
            return O();
        }

        h["boosterPrice"] = I(it, "boosterPrice");
        h["boosterDuration"] = I(it, "boosterDuration");
        if (b.BoostEnd > now) { h["booster"] = O("start", b.BoostStart, "end", b.BoostEnd); }
        return h;
    }

    private static int UpgradeId(Bld b)
    {
        return (I(b.It, "id") * 100) + b.Level + 1;
    }

    private int InstantPrice(Hashtable row)
    {
        return I(row, "coins") + this.Locked(R(row, "res")) + this.Skip(I(row, "duration"));
    }

    private static Hashtable Stats(Hashtable row, int id)
    {
        return O("id", id, "queue", I(row, "queue"), "health", I(row, "health"), "damage", I(row, "damage"), "productionRate", I(row, "productionRate"), "storage", I(row, "storage"),
            "attackRange", I(row, "attackRange"), "attackSpeed", I(row, "attackSpeed"), "settlers", I(row, "settlers"), "maxUnits", I(row, "maxUnits"));
    }

    private Hashtable UpgradeInfo(Bld b, Player p)
    {
        var levels = L(b.It, "levels");
        bool has = b.Level < levels.Count;
        var h = O("upgradeActive", b.State == 2, "nextUpgradeLevel", has ? I((Hashtable)levels[b.Level], "requiredLevel") : -1, "nextUpgradeAvailable", has,
            "maxUpgrade", Stats((Hashtable)levels[levels.Count - 1], (I(b.It, "id") * 100) + levels.Count));
        int others = this.StorageLimit(p) - (b.State == 1 ? 0 : St(b, "storage")); // a storage's preview is the player's whole storage (UpgradeBuilding shows Storage.SP.MaxAmount beside it)
        if (Type(b) == 3) { ((Hashtable)h["maxUpgrade"])["storage"] = others + I((Hashtable)levels[levels.Count - 1], "storage"); }
        if (has)
        {
            var row = (Hashtable)levels[b.Level];
            var next = Stats(row, UpgradeId(b));
            next["settlers"] = I(row, "settlers") - St(b, "settlers");
            next["queue"] = I(row, "queue") - St(b, "queue");
            if (Type(b) == 3) { next["storage"] = others + I(row, "storage"); }
            next["model"] = I(b.It, "model") + b.Level;
            next["requiredWorkers"] = I(b.It, "workers");
            next["duration"] = I(row, "duration");
            next["requiredLevel"] = I(row, "requiredLevel");
            next["price"] = O("coins", I(row, "coins"));
            next["resources"] = Named(R(row, "res"));
            next["resourcesLocked"] = this.Locked(R(row, "res"), p);
            h["nextUpgrade"] = next;
            h["coinsPriceInstantUpgrade"] = this.InstantPrice(row);
        }

        return h;
    }

    private Hashtable BlockJson(Block k)
    {
        var h = O("id", k.Id, "name", S(k.It, "name"), "level", 1, "blockId", I(k.It, "blockId"), "position", O("x", k.X, "y", k.Y), "rotation", k.Rot,
            "dimensions", O("width", I(k.It, "width"), "height", I(k.It, "height")), "price", O("coins", I(k.It, "coins")),
            "resources", ResList(R(k.It, "res")), "resourcesLocked", this.Locked(R(k.It, "res")));
        if (k.Destroyed > 0) { h["destroyed"] = k.Destroyed; }
        return h;
    }

    /// <summary>A sector; owner null = no owner. A conquered map sector is shown as the viewer's, without buildings.</summary>
    private Hashtable SectorJson(Sector s, Player owner, int now, bool buildings = true)
    {
        return O(
            "id", s.Id, "name", s.Name, "size", O("width", s.W, "height", s.H), "isStep", s.MapId.Length > 0 && s.Type == 0, "environment", s.Env, "people", 0, "mapId", s.MapId,
            "owner", owner == null ? O("owned", false) : O("owned", true, "id", owner.Id, "name", owner.Name, "isHome", owner.Home == s),
            "buildings", A(buildings ? s.B.Select(b => this.BuildingJson(b, now)) : new Hashtable[0]), "blocks", A(s.K.Select(this.BlockJson)));
    }

    private static Hashtable Packages(Hashtable x, string key)
    {
        return O(key, A(L(x, "packages").Cast<ArrayList>().Select(a => O("packageId", a[0], "coinsPrice", a[1], "amount", a[2], "discount", Convert.ToDouble(a[3], CI)))));
    }

    private Hashtable UnitJson(Hashtable u, Player p)
    {
        int id = I(u, "configId"), step = p == null ? 0 : Get(p.UnitUpg, id);
        var st = step > 0 ? (Hashtable)L(u, "research")[step - 1] : u;
        var target = L(u, "target");
        var h = O("configId", id, "type", I(u, "type"), "amount", p == null ? 0 : Get(p.Units, id), "name", S(u, "name"), "moveSpeed", I(u, "moveSpeed"),
            "buildingLevel", I(u, "buildingLevel"), "productionLevel", I(u, "level"), "production", I(u, "production"), "upgrade", step,
            "target", O("primary", target[0], "secondary", target[1]), "damage", I(st, "damage"), "damageSpecial", I(st, "damageSpecial"), "heal", D(st, "heal"),
            "attackSpeed", D(u, "attackSpeed"), "attackRange", I(u, "attackRange"), "attackScope", I(u, "attackScope"), "hp", I(st, "hp"),
            "special", I(u, "special") > 0 ? O("type", I(u, "special"), "duration", I(u, "specialDuration")) : O(), "soldierAmount", I(u, "soldierAmount"),
            "duration", I(u, "duration"), "resources", Named(R(u, "res")), "costs", O("coins", I(u, "coins")));
        h["unitPackages"] = Packages(u, "p")["p"];
        return h;
    }

    private Hashtable SpellJson(Hashtable s, Player p)
    {
        int id = I(s, "configId"), step = p == null ? 0 : Get(p.SpellUpg, id);
        var st = step > 0 ? (Hashtable)L(s, "research")[step - 1] : s;
        var target = L(s, "target");
        var h = O("configId", id, "type", I(s, "type"), "amount", p == null ? 0 : Get(p.Spells, id), "name", S(s, "name"), "buildingLevel", I(s, "buildingLevel"),
            "productionLevel", I(s, "level"), "target", O("primary", target[0], "secondary", target[1]), "spellType", I(s, "spellType"),
            "damage", I(st, "damage"), "heal", D(st, "heal"), "haste", D(st, "haste"), "gold", D(st, "gold"), "resurrect", I(st, "resurrect"), "spellDuration", I(st, "spellDuration"),
            "attackSpeed", I(s, "attackSpeed"), "attackRange", I(s, "attackRange"), "attackScope", I(s, "attackScope"), "duration", I(s, "duration"),
            "settlerCost", I(s, "settlerCost"), "upgrade", step, "resources", ResList(R(s, "res")), "costs", O("coins", I(s, "coins")));
        h["spellPackages"] = Packages(s, "p")["p"];
        return h;
    }

    private ArrayList Units(Player p)
    {
        return A(L(this.data, "units").Cast<Hashtable>().Select(u => this.UnitJson(u, p)));
    }

    private ArrayList Spells(Player p)
    {
        return A(L(this.data, "spells").Cast<Hashtable>().Select(s => this.SpellJson(s, p)));
    }

    /// <summary>The loot a rival offers: only a storage loses resources in a fight (AbstractBuilding.ReceiveDamage), so a base without one offers none.</summary>
    private int[] MaxLoot(Player def)
    {
        bool storage = def.Home.B.Any(b => Type(b) == 3);
        return def.Res.Select(r => storage ? (int)(r * D(this.data, "lootFraction")) : 0).ToArray();
    }

    private Hashtable Rival(Player e, int now)
    {
        return O("id", e.Id, "name", e.Name, "score", e.Xp, "level", this.Level(e), "avatar", e.Avatar, "fame", e.Fame, "league", League(e), "sector", e.Home.Id,
            "activeShield", e.Shield > now ? e.Shield : 0, "fight", O("fameWin", this.C("fameWin"), "fameLoose", this.C("fameLoose"), "maxResources", ResList(this.MaxLoot(e))));
    }

    private static Hashtable FightJson(FightState f)
    {
        return O("active", f.Active, "won", Won(f), "timeout", f.Timeout, "buildings", A(f.S.B.Select(b => O("destroyed", f.Destroyed.Contains(b.Id)))), "unitsAlive", f.Alive, "units", f.Placed);
    }

    /// <summary>The fight result from the client's reports: the headquarters or at least half of the other buildings destroyed.</summary>
    private static bool Won(FightState f)
    {
        var targets = f.S.B.Where(b => Type(b) != 4).ToList();
        int down = targets.Count(b => f.Destroyed.Contains(b.Id));
        return down > 0 && (targets.Any(b => Type(b) == 0 && f.Destroyed.Contains(b.Id)) || down * 2 >= targets.Count);
    }

    private Hashtable MapData(Player p, Hashtable map)
    {
        var list = L(map, "sectors").Cast<Hashtable>().ToList();
        return O("id", S(map, "id"), "name", S(map, "name"), "map", I(map, "map"), "total", list.Count, "totalSectors", list.Count(s => I(s, "type") != 0),
            "totalSteps", list.Count(s => I(s, "type") == 0), "totalConquered", list.Count(s => p.Conquered.Contains(S(s, "id"))),
            "sectors", A(list.Select(s =>
            {
                bool done = p.Conquered.Contains(S(s, "id"));
                var h = O("id", S(s, "id"), "type", I(s, "type"), "position", O("x", D(s, "x"), "y", D(s, "y")), "conquered", done, "resources", ResList(R(s, "loot")));
                if (!done && I(s, "type") != 3) { h["order"] = I(s, "order"); }
                return h;
            })));
    }

    private ArrayList MapList(Player p)
    {
        return A(L(this.data, "maps").Cast<Hashtable>().Take(p.Map + 1).Select(m => O("id", S(m, "id"), "name", S(m, "name"))));
    }

    private static Hashtable Incoming(Player p)
    {
        return O("system", p.Sys.Count(m => !(bool)m["status"]), "inbox", p.Inbox.Count(m => !(bool)m["status"]));
    }

    private Hashtable Card(Player x)
    {
        return O("id", x.Id, "name", x.Name, "level", this.Level(x), "avatar", x.Avatar, "league", League(x));
    }

    private Hashtable FriendsBlock(Player p, Hashtable into = null, int now = 0)
    {
        now = now == 0 ? Now() : now;
        into = into ?? O();
        into["incomingFriends"] = p.InvitesIn.Count;
        into["friends"] = A(p.Friends.Select(id => this.players[id]).Select(f =>
        {
            bool friendVisited = Get(p.VisitedBy, f.Id) > now - 86400, playerVisited = Get(p.Visited, f.Id) > now - 86400;
            var h = this.Card(f);
            h["deleted"] = 0;
            h["activity"] = O("friend", friendVisited, "player", playerVisited);
            h["activityList"] = A(new[] { O("friendVisited", friendVisited, "playerVisited", playerVisited, "time", now) });
            return h;
        }));
        into["friendInvites"] = A(p.InvitesIn.Select(id => this.Card(this.players[id])));
        into["friendRequests"] = A(p.RequestsOut.Select(id => this.Card(this.players[id])));
        return into;
    }

    private Hashtable PlayerCard(Player x, Player viewer)
    {
        return O("id", x.Id, "name", x.Name, "level", this.Level(x), "invites", x.Invites, "messages", x.MsgOpt == 0 || x.Friends.Contains(viewer.Id) ? 1 : 0,
            "friendlist", x.Friends.Count < x.FriendsMax ? 1 : 0);
    }
}
