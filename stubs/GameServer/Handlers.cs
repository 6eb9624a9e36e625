// Stands in for the game server: one handler per module/action of dispatch.php. Each reply is built
// from the state in World and the values of the request.
//
// Units/* production replies (module "Units", sent by NetworkFunctionsBarracks; buildingId = sector.buildings[].id):
//   getProductions       buildingId                                      -> {availableUnits:[unit], buildingData:building, ownUnits:[unit]}
//   startProduction      buildingId, units[i][type], units[i][withCoins]  -> productionReply
//                        (or one unit as type, withCoins; the unit's coins, and withCoins 1 = the missing resources paid with coins)
//   finishProduction     buildingId, ident                               -> productionReply (skip costs in coins)
//   finishAllProductions buildingId                                      -> productionReply (totalSkipCosts in coins)
//   abortProduction      buildingId, ident                               -> productionReply (costs refunded)
//   checkProductions     buildingId, unitId?                             -> productionReply (finished units joined the army)
//   productionReply = {buildingData:building, playerData:player, storageData:storage, ownUnits:[unit]}
//   building.data of types 1, 8, 9, 10 (also in every other building reply) =
//     {maxProductions:i, totalSkipCosts:i, productions:[{ident:s, unitId:i, skipCosts:i, startTime:i, endTime:i}]}
//     in queue order, [0] is running; times are server epoch seconds.
//   unit = the shape of Units/getAvailableUnits; availableUnits = the units whose production == the building's type.
// Errors: 87 coins, 86 resources, 88 player level, 89 workers, 91 queue full, 92 settlers, 95 storage full,
// 96 building level, 18 placement, 60 name taken, 63 friend list full, 68 no invitations, 72/73 message
// refused/receiver unknown, 100 not logged in, 5 anything else.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>The values of one request.</summary>
internal class Req
{
    public Dictionary<string, string> F;
    public Player P;
    public int Now;

    public string S(string k)
    {
        string v;
        return this.F.TryGetValue(k, out v) ? v : string.Empty;
    }

    public bool Has(string k)
    {
        return this.F.ContainsKey(k);
    }

    /// <summary>A number as the client writes it (C# ToString of int, float or bool, "," or "." decimals).</summary>
    public double D(string k)
    {
        return Num(this.S(k));
    }

    public static double Num(string v)
    {
        double d;
        if (v == "True") { return 1; }
        return double.TryParse(v.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
    }

    public int I(string k)
    {
        return (int)Math.Round(this.D(k));
    }

    /// <summary>The values of the fields "prefix[key]", by key, in the order sent.</summary>
    public List<KeyValuePair<string, string>> Arr(string prefix)
    {
        return this.F.Where(e => e.Key.StartsWith(prefix + "[", StringComparison.Ordinal) && e.Key.EndsWith("]", StringComparison.Ordinal))
            .Select(e => new KeyValuePair<string, string>(e.Key.Substring(prefix.Length + 1, e.Key.Length - prefix.Length - 2), e.Value)).ToList();
    }
}

internal partial class World
{
    private static readonly HashSet<string> Open = new HashSet<string> { "Player/checkVersion", "Player/login", "Player/register", "Player/loginDevice", "Player/loginWithUsernameAndPassword", "Game/getTranslations", "Client/logError" };
    private readonly Dictionary<string, Func<Req, Hashtable>> handlers = new Dictionary<string, Func<Req, Hashtable>>();

    /// <summary>Answers one request: {"success":true,"data":{..}} or {"success":false,"error":{message,number,string}}.</summary>
    public Hashtable Dispatch(Dictionary<string, string> form)
    {
        var r = new Req { F = form, Now = Now() };
        string key = r.S("module") + "/" + r.S("action");
        try
        {
            Func<Req, Hashtable> handler;
            if (!this.handlers.TryGetValue(key, out handler)) { throw new GameError(5, "UNKNOWN_ACTION " + key); }
            this.sessions.TryGetValue(r.S("s"), out r.P);
            if (r.P == null && !Open.Contains(key)) { throw new GameError(100, "NOT_LOGGED_IN"); }
            if (r.P != null) { this.Settle(r.P, r.Now); }
            return O("success", true, "data", handler(r) ?? O());
        }
        catch (GameError e)
        {
            return O("success", false, "error", O("message", e.Message, "number", e.Number, "string", e.Message));
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("GameServer " + key + ": " + e);
            return O("success", false, "error", O("message", e.Message, "number", 5, "string", "SERVER_ERROR"));
        }
    }

    private static GameError Bad(string code)
    {
        return new GameError(5, code);
    }

    private void On(string key, Func<Req, Hashtable> handler)
    {
        this.handlers[key] = handler;
    }

    /// <summary>playerData and storageData of the request's player, plus the given keys.</summary>
    private Hashtable Base(Req r, params object[] kv)
    {
        var h = O(kv);
        h["playerData"] = this.PlayerJson(r.P, r.Now);
        h["storageData"] = this.StorageJson(r.P);
        return h;
    }

    private Hashtable Army(Req r, params object[] kv)
    {
        var h = this.Base(r, kv);
        h["ownUnits"] = this.Units(r.P);
        h["ownSpells"] = this.Spells(r.P);
        return h;
    }

    private Bld Own(Req r, string key)
    {
        var b = r.P.Home.B.FirstOrDefault(x => x.Id == r.S(key));
        if (b == null) { throw Bad("BUILDING_NOT_FOUND"); }
        return b;
    }

    private Hashtable BuildingReply(Req r, Bld b)
    {
        return this.Base(r, "buildingData", this.BuildingJson(b, r.Now), "upgradeInfo", this.UpgradeInfo(b, r.P));
    }

    private Player Other(string id)
    {
        Player x;
        if (id == null || !this.players.TryGetValue(id, out x)) { throw Bad("PLAYER_NOT_FOUND"); }
        return x;
    }

    private Sector SectorById(string id)
    {
        Sector s;
        if (!this.sectors.TryGetValue(id, out s)) { throw Bad("SECTOR_NOT_FOUND"); }
        return s;
    }

    private void Register()
    {
        this.RegisterPlayer();
        this.RegisterBase();
        this.RegisterArmy();
        this.RegisterFight();
        this.RegisterSocial();
        this.RegisterQuests();
    }

    // ---------------------------------------------------------------- Player, Game, Client, Tutorial
    private void RegisterPlayer()
    {
        this.On("Player/checkVersion", r => O("success", Math.Abs(r.D("version") - D(this.data, "clientVersion")) < 0.0001));
        this.On("Player/login", r => this.Login(this.ByName(r.S("name")), r.S("password"), r.Now));
        this.On("Player/loginWithUsernameAndPassword", r => this.Login(this.ByName(r.S("username")), r.S("password"), r.Now));
        this.On("Player/register", r => r.S("name").Trim().Length == 0 || this.ByName(r.S("name").Trim()) != null
            ? O("status", "NAME_TAKEN") : this.LoginReply(this.NewPlayer(r.S("name").Trim(), r.S("password"), null, r.Now), r.Now));
        this.On("Player/loginDevice", r => this.LoginReply(
            this.players.Values.FirstOrDefault(x => x.Device != null && x.Device == r.S("deviceId")) ?? this.NewPlayer("Guest" + (this.seq + 1), string.Empty, r.S("deviceId"), r.Now), r.Now));
        this.On("Player/getData", r => this.Army(r));
        this.On("Player/getStorage", r => this.Base(r));
        this.On("Player/changeName", r =>
        {
            string name = r.S("name").Trim();
            var other = this.ByName(name);
            if (name.Length == 0 || (other != null && other != r.P)) { throw new GameError(60, "NAME_TAKEN"); }
            r.P.Name = r.P.Home.Name = name;
            this.Count(r.P, 17, 0, 1);
            return this.Base(r);
        });
        this.On("Player/avatar", r =>
        {
            var avatars = L(H(this.data, "shop"), "avatars");
            int index = r.I("avatarId");
            if (index < 1 || index > avatars.Count) { throw Bad("AVATAR_NOT_FOUND"); }
            var a = (Hashtable)avatars[index - 1];
            if (!r.P.Avatars.Contains(I(a, "id"))) { this.Pay(r.P, I(a, "costs"), new int[12], false); r.P.Avatars.Add(I(a, "id")); }
            r.P.Avatar = index;
            return this.Base(r);
        });
        this.On("Player/options", r =>
        {
            r.P.Invites = r.I("invites");
            r.P.MsgOpt = r.I("messages");
            r.P.Sound = r.D("sound");
            r.P.Music = r.D("music");
            return this.Base(r);
        });
        this.On("Player/setPassword", r => { r.P.Password = r.S("password"); return O(); });
        this.On("Player/tick", r =>
        {
            var h = this.Base(r, "serverData", O("currentTime", r.Now), "incomingMessages", Incoming(r.P), "incomingFriends", r.P.InvitesIn.Count,
                "incomingFights", O("fights", A(r.P.IncomingFights)), "newsToRead", r.P.Tutorial >= 100 && L(this.data, "news").Cast<Hashtable>().Any(n => !r.P.NewsRead.Contains(S(n, "id")))); // the news and ads wait for the tutorial's end
            if (r.S("buildings") == "True") { ((Hashtable)h["playerData"])["currentSector"] = this.SectorJson(r.P.Home, r.P, r.Now); }
            var ads = L(this.data, "fullscreenAds").Cast<Hashtable>().Where(a => r.P.Tutorial >= 100 && I(a, "from") <= r.Now && r.Now < I(a, "to") && r.P.AdsShown.Add(S(a, "_id"))).ToList();
            if (ads.Count > 0) { h["fullscreenAds"] = A(ads); }
            return h;
        });
        this.On("Tutorial/saveTutorialStep", r => { r.P.Tutorial = r.I("step"); return this.Base(r); });
        this.On("Client/logError", r => { Console.Error.WriteLine("GameServer: client error: " + r.S("message") + " " + r.S("additionalData[FullMessage]")); return O(); });
        this.On("Game/getTranslations", r => O("isoCodes", O("loca", S(this.data, "isoCode")),
            "translations", A(H(this.data, "translations").Cast<DictionaryEntry>().Select(e => O("hash", e.Key, "text", e.Value)))));
        this.On("Game/getLevelRewardConfig", r => O("levels", L(this.data, "levels")));
        this.On("Game/getTipsAndTricksConfig", r => O("tips", L(this.data, "tips")));
        this.On("Game/rankingLevel", r => this.Ranking(r, "rankingLevel", x => x.Xp));
        this.On("Game/rankingLeague", r => this.Ranking(r, "rankingLeague", x => x.Fame));
        this.On("Payment/getPaymentItem", r => O("active", H(H(this.data, "payment"), "paymentItem").Count > 0, "paymentItem", H(H(this.data, "payment"), "paymentItem")));
        this.On("Payment/getMobilePackages", r => O("packages", L(H(this.data, "payment"), "packages")));
        this.On("Payment/getStarterpackage", r => O("startpackage", H(H(this.data, "payment"), "starter")));
    }

    private Hashtable Login(Player p, string password, int now)
    {
        return p == null || p.Npc || p.Password != password ? O("status", "LOGIN_FAILED") : this.LoginReply(p, now);
    }

    private Hashtable LoginReply(Player p, int now)
    {
        this.Settle(p, now);
        p.AdsShown.Clear();
        string session = Guid.NewGuid().ToString("N");
        this.sessions[session] = p;
        var pd = this.PlayerJson(p, now);
        pd["currentSector"] = this.SectorJson(p.Home, p, now);
        var rivals = A(this.players.Values.Where(x => x.Npc).Take(2).Select(x => this.Rival(x, now)));
        return O("serverData", O("currentTime", now), "sessionId", session, "playerData", pd, "storageData", this.StorageJson(p),
            "tutorial", O("fight", O("rivals", rivals)), "mapList", this.MapList(p), "ownUnits", this.Units(p), "ownSpells", this.Spells(p),
            "incomingFights", O("fights", A(p.IncomingFights)), "incomingMessages", Incoming(p), "achievements", this.Achievements(p));
    }

    private Hashtable Ranking(Req r, string key, Func<Player, int> score)
    {
        const int Per = 10;
        var list = this.players.Values.OrderByDescending(score).ThenBy(x => x.Name).ToList();
        int pages = Math.Max(1, (list.Count + Per - 1) / Per);
        int page = r.Has("page") ? r.I("page") : r.Has("name") ? Math.Max(0, list.FindIndex(x => string.Equals(x.Name, r.S("name"), StringComparison.OrdinalIgnoreCase))) / Per : 0;
        page = Math.Max(0, Math.Min(pages - 1, page));
        var p = r.P;
        var rows = list.Skip(page * Per).Take(Per).Select((x, i) => O(
            "position", (page * Per) + i + 1, "id", x.Id, "avatar", x.Avatar, "sector", x.Home.Id, "name", x.Name, "level", this.Level(x), "score", x.Xp,
            "league", League(x), "fame", x.Fame, "shield", x.Shield > r.Now ? x.Shield : 0,
            "fight", O("fameWin", this.C("fameWin"), "fameLoose", this.C("fameLoose"), "win", x.Wins, "winPassive", x.WinsPassive, "maxResources", ResList(this.MaxLoot(x))),
            "friends", x != p && !p.Friends.Contains(x.Id) && x.Invites == 1 ? 1 : 0, "messages", x != p && (x.MsgOpt == 0 || x.Friends.Contains(p.Id)) ? 1 : 0));
        return O(key, O("page", page, "pages", pages, "ranking", A(rows)));
    }

    // ---------------------------------------------------------------- Shop, Building, Production, Resources, Sector blocks
    private void RegisterBase()
    {
        this.On("Shop/getOverview", r => O(
            "buildings", A(L(this.data, "buildings").Cast<Hashtable>().Select(it => this.ShopItem(it, r.P))),
            "resourcePackages", L(H(this.data, "shop"), "resourcePackages"), "shields", L(H(this.data, "shop"), "shields"),
            "avatars", A(L(H(this.data, "shop"), "avatars").Cast<Hashtable>().Select(a => O("id", I(a, "id"), "costs", I(a, "costs"), "unlocked", r.P.Avatars.Contains(I(a, "id")))))));
        this.On("Shop/buyBuilding", r =>
        {
            var p = r.P;
            var it = this.Item(r.I("shopId"));
            if (it == null) { throw Bad("ITEM_NOT_FOUND"); }
            var first = (Hashtable)L(it, "levels")[0];
            int x = r.I("posX"), y = r.I("posY");
            if (p.Home.B.Count(b => b.It == it) >= I(it, "max") - this.Unlocks(it).Count(l => l > this.Level(p)) || x < 0 || y < 0 || x >= p.Home.W || y >= p.Home.H) { throw new GameError(18, "NOT_PLACEABLE"); }
            if (this.Level(p) < I(first, "requiredLevel")) { throw new GameError(88, "LEVEL_TOO_LOW"); }
            if (this.FreeWorkers(p) < I(it, "workers")) { throw new GameError(89, "NO_FREE_WORKER"); }
            this.Pay(p, I(first, "coins"), R(first, "res"), r.I("locked") == 1);
            var nb = new Bld { Id = this.NewId("b"), It = it, X = x, Y = y, Rot = r.I("rotation"), Since = r.Now, State = 1, Next = r.Now + I(first, "duration") };
            p.Home.B.Add(nb);
            this.Count(p, 9, I(it, "id"), 1);
            this.Settle(p, r.Now);
            var h = this.Base(r, "buildingData", this.BuildingJson(nb, r.Now));
            if (I(it, "type") == 4) { h["wallPrice"] = O("coins", I(first, "coins") + this.Locked(R(first, "res"))); }
            return h;
        });
        this.On("Shop/buyResources", r =>
        {
            var pack = L(H(this.data, "shop"), "resourcePackages").Cast<Hashtable>().FirstOrDefault(x => I(x, "id") == r.I("packageId"));
            if (pack == null) { throw Bad("PACKAGE_NOT_FOUND"); }
            if (this.StorageLimit(r.P) <= r.P.Res.Sum()) { throw new GameError(95, "STORAGE_FULL"); }
            this.Pay(r.P, I(pack, "costs"), new int[12], false);
            this.AddRes(r.P, I(pack, "resource"), I(pack, "amount"));
            return O("playerData", this.PlayerJson(r.P, r.Now), "storageData", A(new[] { O("resource", I(pack, "resource"), "amount", r.P.Res[I(pack, "resource")]) }));
        });
        this.On("Shop/buyShield", r =>
        {
            var shield = L(H(this.data, "shop"), "shields").Cast<Hashtable>().FirstOrDefault(x => I(x, "id") == r.I("shieldId"));
            if (shield == null) { throw Bad("SHIELD_NOT_FOUND"); }
            this.Pay(r.P, I(shield, "costs"), new int[12], false);
            r.P.Shield = Math.Max(r.Now, r.P.Shield) + I(shield, "duration");
            return this.Base(r);
        });
        this.On("Shop/exchangeResources", r =>
        {
            int res = r.I("resourceId"), amount = r.I("amount");
            if (res < 0 || res > 11 || amount < 0 || r.P.Res[res] < amount) { throw new GameError(86, "NOT_ENOUGH_RESOURCES"); }
            r.P.Res[res] -= amount;
            this.AddXp(r.P, (int)(amount * D(this.data, "exchange")));
            return this.Base(r);
        });
        this.On("Building/getInfo", r => this.BuildingReply(r, this.Own(r, "id")));
        this.On("Building/finishInstant", r => this.FinishNow(r));
        this.On("Building/finishUpgradeInstant", r => this.FinishNow(r));
        this.On("Building/upgrade", r =>
        {
            var b = this.Own(r, "id");
            var levels = L(b.It, "levels");
            if (b.State != 0 || b.Level >= levels.Count || r.I("upgradeId") != UpgradeId(b)) { throw Bad("NO_UPGRADE"); }
            var row = (Hashtable)levels[b.Level];
            if (this.Level(r.P) < I(row, "requiredLevel")) { throw new GameError(88, "LEVEL_TOO_LOW"); }
            if (this.FreeWorkers(r.P) < I(b.It, "workers")) { throw new GameError(89, "NO_FREE_WORKER"); }
            this.Pay(r.P, I(row, "coins"), R(row, "res"), r.I("locked") == 1);
            b.State = 2;
            b.Next = r.Now + I(row, "duration");
            this.Settle(r.P, r.Now);
            return this.BuildingReply(r, b);
        });
        this.On("Building/upgradeInstant", r =>
        {
            var b = this.Own(r, "id");
            var levels = L(b.It, "levels");
            if (b.State != 0 || b.Level >= levels.Count || r.I("upgradeId") != UpgradeId(b)) { throw Bad("NO_UPGRADE"); }
            var row = (Hashtable)levels[b.Level];
            if (this.Level(r.P) < I(row, "requiredLevel")) { throw new GameError(88, "LEVEL_TOO_LOW"); }
            this.Pay(r.P, this.InstantPrice(row), new int[12], false);
            b.State = 2;
            b.Next = r.Now;
            this.Settle(r.P, r.Now);
            return this.BuildingReply(r, b);
        });
        this.On("Building/move", r =>
        {
            var moved = new ArrayList();
            for (int n = 0; r.Has("id[" + n + "]"); n++)
            {
                var b = this.Own(r, "id[" + n + "]");
                b.X = r.I("posX[" + n + "]");
                b.Y = r.I("posY[" + n + "]");
                b.Rot = r.I("rotation[" + n + "]");
                moved.Add(O("id", b.Id, "position", O("x", b.X, "y", b.Y), "rotation", b.Rot));
            }

            return O("buildingData", moved);
        });
        this.On("Building/remove", r =>
        {
            var b = this.Own(r, "id");
            if (Type(b) == 0) { throw Bad("NOT_REMOVABLE"); }
            r.P.Home.B.Remove(b);
            return this.Base(r);
        });
        this.On("Building/getWallUpgradeCosts", r =>
        {
            int coins;
            var cost = this.WallCosts(r, out coins);
            return O("costs", O("coins", coins, "workers", 0, "resources", Named(cost)));
        });
        this.On("Building/upgradeWalls", r =>
        {
            int coins;
            var cost = this.WallCosts(r, out coins);
            this.Pay(r.P, coins, cost, false);
            var walls = this.Walls(r);
            foreach (var b in walls)
            {
                b.State = 2;
                b.Next = r.Now + I(Lv(b, b.Level + 1), "duration");
            }

            this.Settle(r.P, r.Now);
            return this.Base(r, "buildingData", A(walls.Select(b => this.BuildingJson(b, r.Now))));
        });
        this.On("Building/buyBooster", r =>
        {
            var b = this.Own(r, "id");
            if (I(b.It, "boosterPrice") == 0) { throw Bad("NO_BOOSTER"); }
            this.Pay(r.P, I(b.It, "boosterPrice"), new int[12], false);
            int work = b.ProdTotal > 0 ? b.ProdEnd - r.Now + Math.Max(0, Math.Min(b.ProdEnd, b.BoostEnd) - Math.Max(r.Now, b.BoostStart)) : 0;
            b.BoostStart = r.Now;
            b.BoostEnd = Math.Max(r.Now, b.BoostEnd) + I(b.It, "boosterDuration");
            if (work > 0) { b.ProdEnd = Boosted(b, r.Now, work); }
            return this.Base(r, "buildingData", this.BuildingJson(b, r.Now));
        });
        this.On("Resources/clearStorage", r => this.Collect(r, 0));
        this.On("Production/clearStorage", r => this.Collect(r, 1));
        this.On("Production/start", r =>
        {
            var b = this.Own(r, "id");
            int n = r.I("expectedAmount");
            if (Type(b) != 7 || b.ProdTotal > 0 || b.State != 0 || n < 1 || n > St(b, "storage") - (int)b.Stored) { throw Bad("PRODUCTION_NOT_POSSIBLE"); }
            var cost = new int[12];
            foreach (Hashtable x in L(b.It, "input")) { cost[I(x, "type")] += I(x, "amount") * n; }
            this.Pay(r.P, 0, cost, true);
            b.ProdTotal = n;
            b.ProdGiven = 0;
            b.ProdStart = r.Now;
            b.ProdEnd = Boosted(b, r.Now, (int)Math.Ceiling(n * 3600.0 / Math.Max(1, St(b, "productionRate"))));
            return this.Base(r, "buildingData", this.BuildingJson(b, r.Now));
        });
        this.On("Production/skip", r =>
        {
            var b = this.Own(r, "id");
            if (b.ProdTotal == 0) { throw Bad("NOT_PRODUCING"); }
            this.Pay(r.P, this.Skip(b.ProdEnd - r.Now), new int[12], false);
            b.ProdEnd = r.Now;
            this.Settle(r.P, r.Now);
            return this.Base(r, "buildingData", this.BuildingJson(b, r.Now));
        });
        this.On("Sector/removeBlock", r =>
        {
            var k = r.P.Home.K.FirstOrDefault(x => x.Id == r.S("id"));
            if (k == null || k.Destroyed > 0) { throw Bad("BLOCK_NOT_FOUND"); }
            this.Pay(r.P, I(k.It, "coins"), R(k.It, "res"), r.I("locked") == 1);
            k.Destroyed = r.Now + Math.Max(1, I(k.It, "duration"));
            this.AddXp(r.P, I(k.It, "xp"));
            return O("playerData", this.PlayerJson(r.P, r.Now), "sectorData", O("blocks", A(new[] { this.BlockJson(k) })));
        });
    }

    private Hashtable ShopItem(Hashtable it, Player p)
    {
        var first = (Hashtable)L(it, "levels")[0];
        int count = p.Home.B.Count(b => b.It == it), type = I(it, "type"), category = I(it, "category"), level = this.Level(p);
        var later = this.Unlocks(it).Where(l => l > level).ToList();
        var h = O("id", I(it, "id"), "name", S(it, "name"), "type", type, "category", category, "model", I(it, "model"), "price", O("coins", I(first, "coins")),
            "resources", Named(R(first, "res")), "requiredLevel", I(first, "requiredLevel"), "requiredWorkers", I(it, "workers"),
            "dimensions", O("width", I(it, "width"), "height", I(it, "height")), "health", I(first, "health"), "nextUnlockLevel", later.DefaultIfEmpty(-1).Min(),
            "sectorBuildPlaces", I(it, "max"), "maxAmountPerLevel", I(it, "max") - later.Count, "currentAmount", count, "canBeBuildInSector", I(it, "max") > 0,
            "buildingAmountOverAll", count, "duration", I(first, "duration"), "resourcesLocked", this.Locked(R(first, "res"), p));
        if (category == 1 || category == 2) { h["output"] = I(it, "output"); }
        if (type == 7) { h["input"] = L(it, "input"); }
        if (type == 2)
        {
            var def = H(it, "defense");
            h["data"] = O("range", I(first, "attackRange"), "damage", I(first, "damage"), "scope", I(def, "scope"), "speed", I(first, "attackSpeed"), "air", B(def, "air"), "ground", B(def, "ground"));
        }

        return h;
    }

    /// <summary>The levels whose unlockedItems.buildings free one more of the item's "max" (the sector's build places).</summary>
    private List<int> Unlocks(Hashtable it)
    {
        return L(this.data, "levels").Cast<Hashtable>().SelectMany(row => L(H(row, "unlockedItems"), "buildings").Cast<Hashtable>().Where(x => I(x, "id") == I(it, "id")).Select(x => I(row, "level"))).ToList();
    }

    private Hashtable FinishNow(Req r)
    {
        var b = this.Own(r, "id");
        if (b.State == 0) { throw Bad("NOTHING_TO_FINISH"); }
        this.Pay(r.P, this.Skip(b.Next - r.Now), new int[12], false);
        b.Next = r.Now;
        this.Settle(r.P, r.Now);
        return this.BuildingReply(r, b);
    }

    private List<Bld> Walls(Req r)
    {
        var ids = r.Arr("wallIds").Select(e => e.Value).ToList();
        return r.P.Home.B.Where(b => ids.Contains(b.Id) && Type(b) == 4 && b.State == 0 && b.Level < L(b.It, "levels").Count).ToList();
    }

    private int[] WallCosts(Req r, out int coins)
    {
        var cost = new int[12];
        coins = 0;
        foreach (var b in this.Walls(r))
        {
            var row = Lv(b, b.Level + 1);
            coins += I(row, "coins");
            var c = R(row, "res");
            for (int i = 0; i < 12; i++) { cost[i] += c[i]; }
        }

        return cost;
    }

    /// <summary>Moves what a resource (task 0) or production (task 1) building holds into the player's storage.</summary>
    private Hashtable Collect(Req r, int task)
    {
        var b = this.Own(r, "id");
        int output = I(b.It, "output"), amount = (int)b.Stored;
        if (amount > 0 && this.StorageLimit(r.P) <= r.P.Res.Sum()) { throw new GameError(95, "STORAGE_FULL"); }
        int taken = this.AddRes(r.P, output, amount);
        b.Stored -= taken;
        this.Count(r.P, task, output, taken);
        return this.Base(r, "buildingData", this.BuildingJson(b, r.Now));
    }

    // ---------------------------------------------------------------- Units, Spells, Academy, Barracks
    private void RegisterArmy()
    {
        this.On("Units/getAvailableUnits", r => O("availableUnits", this.Units(r.P)));
        this.On("Spells/getSpells", r => O("spells", this.Spells(r.P)));
        this.On("Units/getProductions", r =>
        {
            var b = this.Own(r, "buildingId");
            return O("buildingData", this.BuildingJson(b, r.Now), "availableUnits", A(L(this.data, "units").Cast<Hashtable>().Where(u => I(u, "production") == Type(b)).Select(u => this.UnitJson(u, r.P))), "ownUnits", this.Units(r.P));
        });
        this.On("Units/startProduction", r =>
        {
            var b = this.Own(r, "buildingId");
            var orders = new List<KeyValuePair<int, bool>>();
            for (int i = 0; r.Has("units[" + i + "][type]"); i++) { orders.Add(new KeyValuePair<int, bool>(r.I("units[" + i + "][type]"), r.I("units[" + i + "][withCoins]") == 1)); }
            if (r.Has("type")) { orders.Add(new KeyValuePair<int, bool>(r.I("type"), r.I("withCoins") == 1)); }
            foreach (var order in orders)
            {
                var u = this.Find("units", "configId", order.Key.ToString(CI));
                if (u == null) { throw Bad("UNIT_NOT_FOUND"); }
                if (b.Q.Count >= St(b, "queue")) { throw new GameError(91, "QUEUE_FULL"); }
                if (b.Level < I(u, "buildingLevel")) { throw new GameError(96, "BUILDING_LEVEL_TOO_LOW"); }
                if (this.UsedSettlers(r.P) + I(u, "soldierAmount") > SettlerMax(r.P)) { throw new GameError(92, "NO_SETTLERS"); }
                var job = new Job { Ident = this.NewId("u"), Unit = I(u, "configId"), Coins = I(u, "coins") + (order.Value ? this.Locked(R(u, "res"), r.P) : 0), Cost = order.Value ? Owned(R(u, "res"), r.P) : R(u, "res") };
                this.Pay(r.P, job.Coins, job.Cost, false);
                job.Start = b.Q.Count > 0 ? b.Q[b.Q.Count - 1].End : r.Now;
                job.End = job.Start + (r.P.Tutorial < 100 ? this.C("tutorialTrainingSeconds") : I(u, "duration")); // the tutorial's trainings run until its free "finish all"
                b.Q.Add(job);
            }

            return this.ProductionReply(r, b);
        });
        this.On("Units/finishProduction", r => this.FinishJob(r, "UNIT", false));
        this.On("Units/finishAllProductions", r => this.FinishJob(r, "UNIT", true));
        this.On("Units/abortProduction", r =>
        {
            var b = this.Own(r, "buildingId");
            var job = b.Q.FirstOrDefault(j => j.Ident == r.S("ident"));
            if (job == null) { throw Bad("PRODUCTION_NOT_FOUND"); }
            b.Q.Remove(job);
            Chain(b.Q, r.Now);
            r.P.Coins += job.Coins;
            for (int i = 0; i < 12; i++) { r.P.Res[i] += job.Cost[i]; }
            return this.ProductionReply(r, b);
        });
        this.On("Units/checkProductions", r => this.ProductionReply(r, this.Own(r, "buildingId")));
        this.On("Academy/getResearches", r => O("researches", this.Researches(r.P)));
        this.On("Academy/checkForResearch", r => this.Base(r, "buildingData", this.BuildingJson(this.Own(r, "buildingId"), r.Now), "researches", this.Researches(r.P)));
        this.On("Academy/finishProduction", r => this.FinishJob(r, "RESEARCH", false));
        this.On("Academy/startResearch", r =>
        {
            var b = this.Own(r, "buildingId");
            var all = this.Researches(r.P).Cast<Hashtable>().ToList();
            var research = all.FirstOrDefault(x => S(x["next"], "id") == r.S("researchId"));
            if (research == null || Type(b) != 11) { throw Bad("RESEARCH_NOT_FOUND"); }
            var next = (Hashtable)research["next"];
            if (b.Q.Count >= St(b, "queue")) { throw new GameError(91, "QUEUE_FULL"); }
            if (this.Level(r.P) < I(next, "requiredLevel")) { throw new GameError(88, "LEVEL_TOO_LOW"); }
            if (b.Level < I(next, "requiredBuildingLevel")) { throw new GameError(96, "BUILDING_LEVEL_TOO_LOW"); }
            var cost = new int[12];
            foreach (Hashtable x in L(next, "resources")) { cost[I(x, "resource")] += I(x, "amount"); }
            this.Pay(r.P, 0, cost, r.I("locked") == 1);
            var job = new Job { Ident = this.NewId("r"), Ref = S(next, "id"), Unit = I(research, "configId"), Spell = I(research, "type") == 1 };
            job.Start = b.Q.Count > 0 ? b.Q[b.Q.Count - 1].End : r.Now;
            job.End = job.Start + I(next, "buildDuration");
            b.Q.Add(job);
            return this.Base(r, "buildingData", this.BuildingJson(b, r.Now));
        });
        this.On("Fight/buyUnitPackage", r => this.BuyPackage(r, "units", r.P.Units));
        this.On("Fight/buySpellPackage", r => this.BuyPackage(r, "spells", r.P.Spells));
    }

    private Hashtable ProductionReply(Req r, Bld b)
    {
        return this.Base(r, "buildingData", this.BuildingJson(b, r.Now), "ownUnits", this.Units(r.P));
    }

    /// <summary>Finishes one job (by ident) or all jobs of a unit building or the academy for coins.</summary>
    private Hashtable FinishJob(Req r, string kind, bool all)
    {
        var b = this.Own(r, "buildingId");
        var jobs = all ? b.Q.ToList() : b.Q.Where(j => j.Ident == r.S("ident")).ToList();
        if (jobs.Count == 0) { throw Bad(kind + "_NOT_FOUND"); }
        this.Pay(r.P, all ? (r.P.Tutorial < 100 ? 0 : this.Skip(b.Q[b.Q.Count - 1].End - r.Now)) : this.Skip(jobs[0].End - Math.Max(r.Now, jobs[0].Start)), new int[12], false); // the tutorial's "finish all" is free
        foreach (var j in jobs) { this.Done(r.P, b, j); }
        return kind == "UNIT" ? this.ProductionReply(r, b) : this.Base(r, "buildingData", this.BuildingJson(b, r.Now), "researches", this.Researches(r.P));
    }

    private Hashtable BuyPackage(Req r, string list, Dictionary<int, int> owned)
    {
        var x = this.Find(list, "configId", r.S("configId"));
        var pack = x == null ? null : L(x, "packages").Cast<ArrayList>().FirstOrDefault(a => Convert.ToInt32(a[0], CI) == r.I("packageId"));
        if (pack == null) { throw Bad("PACKAGE_NOT_FOUND"); }
        this.Pay(r.P, Convert.ToInt32(pack[1], CI), new int[12], false);
        Add(owned, I(x, "configId"), Convert.ToInt32(pack[2], CI));
        return O("bought", true, "playerData", this.PlayerJson(r.P, r.Now));
    }

    /// <summary>The research list of the academy: every unit and spell with its current and next step.</summary>
    private ArrayList Researches(Player p)
    {
        var list = new ArrayList();
        foreach (bool spell in new[] { false, true })
        {
            foreach (Hashtable x in L(this.data, spell ? "spells" : "units"))
            {
                int id = I(x, "configId");
                var steps = L(x, "research");
                int step = Get(spell ? p.SpellUpg : p.UnitUpg, id), queued = step + p.Home.B.SelectMany(b => b.Q).Count(j => j.Ref != null && j.Unit == id && j.Spell == spell);
                var h = O("name", S(x, "name"), "configId", id, "type", spell ? 1 : 0, "maxUpgrade", steps.Count, "current", Values(step > 0 ? steps[step - 1] : x, spell, step));
                if (queued < steps.Count)
                {
                    var row = (Hashtable)steps[queued];
                    var next = Values(row, spell, queued + 1);
                    next["id"] = (spell ? "s" : "u") + id + "-" + (queued + 1);
                    next["buildDuration"] = I(row, "duration");
                    next["requiredLevel"] = I(row, "requiredLevel");
                    next["requiredBuildingLevel"] = I(row, "requiredBuildingLevel");
                    next["resources"] = ResList(R(row, "res"));
                    next["resourcesLocked"] = this.Locked(R(row, "res"), p);
                    h["next"] = next;
                    h["maxUpgradeConf"] = Values(steps[steps.Count - 1], spell, steps.Count);
                }

                list.Add(h);
            }
        }

        return list;
    }

    private static Hashtable Values(object x, bool spell, int step)
    {
        var h = O("upgrade", step, "damage", I(x, "damage"), "heal", D(x, "heal"), "hp", I(x, "hp"), "damageSpecial", I(x, "damageSpecial"));
        if (spell)
        {
            h["gold"] = D(x, "gold");
            h["haste"] = D(x, "haste");
            h["resurrect"] = D(x, "resurrect");
            h["spellDuration"] = I(x, "spellDuration");
        }

        return h;
    }
}
