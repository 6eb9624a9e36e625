// Stands in for the game server: the handlers of the map, sectors and fights. A fight's course is
// simulated by the client; the server keeps what the client reports (units placed, units alive,
// destroyed buildings) and decides the result from it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal partial class World
{
    private void RegisterFight()
    {
        this.On("Map/getOverview", r =>
        {
            var maps = L(this.data, "maps");
            int index = Math.Max(0, maps.Cast<Hashtable>().ToList().FindIndex(m => S(m, "id") == r.S("id")));
            return O("mapData", this.MapData(r.P, (Hashtable)maps[Math.Min(index, r.P.Map)]), "mapList", this.MapList(r.P));
        });
        this.On("Map/getNextMap", r =>
        {
            var maps = L(this.data, "maps");
            r.P.Map = Math.Min(maps.Count - 1, r.P.Map + 1);
            return O("mapData", this.MapData(r.P, (Hashtable)maps[r.P.Map]), "mapList", this.MapList(r.P));
        });
        this.On("Map/getNextSector", r =>
        {
            var map = this.Find("maps", "id", r.S("id")) ?? (Hashtable)L(this.data, "maps")[r.P.Map];
            var open = L(map, "sectors").Cast<Hashtable>().Where(s => I(s, "type") != 3).OrderBy(s => r.P.Conquered.Contains(S(s, "id")) ? 1 : 0).ThenBy(s => I(s, "order"));
            var next = open.FirstOrDefault();
            if (next == null) { throw Bad("NO_SECTOR"); }
            return this.PveFight(r, this.SectorById(S(next, "id")));
        });
        this.On("Fight/getOverview", r => O("sectorList", A(this.sectors.Values.Where(s => s.MapId.Length > 0).Select(s => O("id", s.Id, "name", s.Name, "type", s.Type)))));
        this.On("Fight/startSimulation", r => this.PveFight(r, this.SectorById(r.S("sectorId"))));
        this.On("Sector/getOverview", r =>
        {
            var s = this.SectorById(r.S("id"));
            if (s == r.P.Home || (s.Owner == null && r.P.Conquered.Contains(s.Id)))
            {
                r.P.Fight = null;
                return this.SectorReply(r, s, r.P, s == r.P.Home);
            }

            return s.Owner == null ? this.PveFight(r, s) : this.PvpFight(r, s);
        });
        this.On("Fight/choose", r =>
        {
            string name = r.S("name").Trim();
            var others = this.players.Values.Where(x => x != r.P && x.Home != null);
            others = name.Length > 0 ? others.Where(x => x.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                : others.Where(x => !r.P.Friends.Contains(x.Id)).OrderBy(x => Math.Abs(this.Level(x) - this.Level(r.P))).ThenBy(x => x.Name).Take(3);
            return O("fightChoice", A(others.Select(x => this.Rival(x, r.Now))));
        });
        this.On("Fight/attackSector", r =>
        {
            var s = this.SectorById(r.S("sectorId"));
            if (s.Owner != null && s.Owner != r.P) { return this.PvpFight(r, s); }
            var f = r.P.Fight != null && r.P.Fight.S == s ? r.P.Fight : (r.P.Fight = new FightState { S = s });
            this.Begin(r, f);
            return O("fightData", FightJson(f));
        });
        this.On("Fight/startAttack", r =>
        {
            var f = this.CurrentFight(r);
            this.Begin(r, f);
            return O("fightData", FightJson(f));
        });
        this.On("Fight/testBase", r =>
        {
            var f = r.P.Fight = new FightState { S = r.P.Home, Test = true, Active = true, Timeout = r.Now + this.C("fightSeconds") };
            var h = this.SectorReply(r, r.P.Home, r.P, true);
            h["fightData"] = FightJson(f);

            // The client takes the fight's opponent from fightPlayer: the player's own base, no fame to win or lose.
            var own = this.Rival(r.P, r.Now);
            own["fight"] = O("fameWin", 0, "fameLoose", 0);
            h["fightPlayer"] = own;
            return h;
        });
        this.On("Fight/setUnits", r => this.Place(r, r.P.Units, "units", 14));
        this.On("Fight/setSpells", r => this.Place(r, r.P.Spells, "spells", 13));
        this.On("Fight/update", r =>
        {
            var f = this.CurrentFight(r);
            this.Report(r, f);
            bool allDown = f.S.B.Where(b => Type(b) != 4).All(b => f.Destroyed.Contains(b.Id));
            // A tutorial fight has no time limit: there the client neither counts its time down nor shows it, and ends it when the camp falls.
            if ((f.Timeout > 0 && r.Now >= f.Timeout && r.P.Tutorial >= 100) || allDown || (f.Placed > 0 && f.Alive == 0 && (f.Test || r.P.Units.Values.Sum() == 0))) { f.Active = false; }
            return O("fightData", FightJson(f));
        });
        this.On("Fight/finish", r => this.Finish(r));
        this.On("Fight/abortFight", r => { r.P.Fight = null; return O(); });
        this.On("Fight/utilities", r => O("ownUnits", this.Units(r.P), "ownSpells", this.Spells(r.P)));
        this.On("Fight/buyNextFight", r =>
        {
            this.Pay(r.P, this.C("fightCost"), new int[12], false);
            r.P.Fights = Math.Min(r.P.FightsMax, r.P.Fights + 1);
            if (r.P.Fights >= r.P.FightsMax) { r.P.FightNext = 0; }
            return this.Base(r);
        });
        this.On("Fight/buyMaxFight", r =>
        {
            if (r.P.FightsMax >= this.C("fightMaxLimit")) { throw Bad("MAXIMUM_REACHED"); }
            this.Pay(r.P, this.C("fightMaxCost"), new int[12], false);
            r.P.FightsMax++;
            r.P.Fights++;
            return this.Base(r);
        });
        this.On("Fight/setFightResultsReceived", r =>
        {
            var ids = r.Arr("ids").Select(e => e.Value).ToList();
            r.P.IncomingFights.RemoveAll(x => ids.Contains((string)x["_id"]));
            return this.Base(r);
        });
    }

    private FightState CurrentFight(Req r)
    {
        if (r.P.Fight == null) { throw Bad("NO_FIGHT"); }
        return r.P.Fight;
    }

    private void Begin(Req r, FightState f)
    {
        if (!f.Active || f.Timeout == 0) { this.UseFight(r.P, r.Now); }
        f.Active = true;
        f.Timeout = r.Now + this.C("fightSeconds");
    }

    /// <summary>A sector with the player's army; owner null for a map sector.</summary>
    private Hashtable SectorReply(Req r, Sector s, Player owner, bool buildings)
    {
        var sector = this.SectorJson(s, owner, r.Now, buildings);
        sector["ownUnits"] = this.Units(r.P);
        sector["ownSpells"] = this.Spells(r.P);
        return O("sectorData", sector, "playerData", this.PlayerJson(r.P, r.Now));
    }

    /// <summary>A map sector to attack: its loot is shown, the fight starts with the first unit (Fight/attackSector).</summary>
    private Hashtable PveFight(Req r, Sector s)
    {
        r.P.Fight = new FightState { S = s };
        var h = this.SectorReply(r, s, null, true);
        ((Hashtable)h["sectorData"])["resources"] = ResList(s.Loot);
        h["fightData"] = FightJson(r.P.Fight);
        return h;
    }

    /// <summary>Another player's base to attack: timeout 0 starts the client's countdown, then Fight/startAttack.</summary>
    private Hashtable PvpFight(Req r, Sector s)
    {
        this.Settle(s.Owner, r.Now);
        r.P.Fight = new FightState { S = s, Def = s.Owner };
        var h = this.SectorReply(r, s, s.Owner, true);
        var enemy = this.Rival(s.Owner, r.Now);
        enemy.Remove("activeShield");
        h["fightPlayer"] = enemy;
        h["fightData"] = FightJson(r.P.Fight);
        ((Hashtable)h["fightData"])["active"] = true;
        return h;
    }

    private Hashtable Place(Req r, Dictionary<int, int> owned, string prefix, int task)
    {
        var f = this.CurrentFight(r);
        foreach (var e in r.Arr(prefix))
        {
            int id = int.Parse(e.Key, CI), n = Math.Min((int)Math.Round(Req.Num(e.Value)), Get(owned, id));
            if (!f.Test) { Add(owned, id, -n); }
            if (task == 14) { f.Placed += n; f.Alive += n; }
            this.Count(r.P, task, id, n);
        }

        return O("fightData", FightJson(f));
    }

    private void Report(Req r, FightState f)
    {
        if (r.Has("unitsAlive")) { f.Alive = r.I("unitsAlive"); }
        foreach (var e in r.Arr("destroyedBuildings")) { f.Destroyed.Add(e.Value); }
        foreach (var e in r.Arr("destroyedStorage")) { f.Storage[e.Key] = (int)Req.Num(e.Value); }
    }

    private Hashtable Finish(Req r)
    {
        var f = this.CurrentFight(r);
        var p = r.P;
        this.Report(r, f);
        f.Active = false;
        bool won = Won(f);
        var loot = new int[12];
        var reply = O();
        if (!f.Test)
        {
            var targets = f.S.B.Where(b => Type(b) != 4).ToList();
            double damage = targets.Count == 0 ? 0 : (double)targets.Count(b => f.Destroyed.Contains(b.Id)) / targets.Count;

            // What FightEndWindow shows: fame only against a player; XP for a won player fight, one a destroyed percent
            // plus a skull's XP at 75 %, at 100 % and for the main building.
            int fame = f.Def == null ? 0 : this.C("fameWin"), percent = (int)Math.Ceiling(100 - ((float)targets.Count(b => !f.Destroyed.Contains(b.Id)) / targets.Count * 100));
            int xp = !won || f.Def == null ? 0 : percent + (this.C("skullXp") * ((percent >= 75 ? 1 : 0) + (percent >= 100 ? 1 : 0) + (targets.Any(b => Type(b) == 0 && f.Destroyed.Contains(b.Id)) ? 1 : 0)));
            // Against a player, won or lost, what the fight HUD counted: each of the rival's maxResources times the storage's lost
            // share, rounded up (the HUD shows the storage hit last; the largest share reported stands for it).
            int share = f.Storage.Values.DefaultIfEmpty(0).Max();
            loot = f.Def != null ? this.MaxLoot(f.Def).Select(x => (int)Math.Ceiling(x * share / 100.0)).ToArray() : won ? (int[])f.S.Loot.Clone() : loot;
            for (int i = 0; i < 12; i++) { loot[i] = this.AddRes(p, i, loot[i]); }
            for (int i = 0; i < 12 && f.Def != null; i++) { f.Def.Res[i] = Math.Max(0, f.Def.Res[i] - loot[i]); }
            if (won)
            {
                if (f.Def != null)
                {
                    f.Def.Fame = Math.Max(0, f.Def.Fame - this.C("fameLoose"));
                }
                else
                {
                    p.Conquered.Add(f.S.Id);
                }

                p.Fame += fame;
                p.Wins++;
                this.Count(p, 6, 0, 1);
                this.Count(p, 8, 0, fame);
                if (damage >= 1) { this.Count(p, 7, 0, 1); }
            }
            else
            {
                p.Fame = Math.Max(0, p.Fame - (f.Def == null ? 0 : this.C("fameLoose")));
                if (f.Def != null) { f.Def.WinsPassive++; f.Def.Fame += this.C("fameWin"); }
            }

            this.Count(p, 5, 0, 1);
            this.AddXp(p, xp);
            if (f.Def != null)
            {
                f.Def.IncomingFights.Add(O("_id", this.NewId("f"), "player", O("name", p.Name), "damage", damage, "mainBuildingDestroyed", targets.Any(b => Type(b) == 0 && f.Destroyed.Contains(b.Id)),
                    "won", !won, "fame", won ? this.C("fameLoose") : this.C("fameWin"), "resources", ResList(loot)));
                f.Def.Sys.Add(this.Message("system", f.Def.Id, "Attack", p.Name + (won ? " raided your base." : " attacked your base and lost."), "System", false, r.Now));
            }
            else if (f.S.MapId.Length > 0)
            {
                reply["mapData"] = this.MapData(p, this.Find("maps", "id", f.S.MapId));
            }
        }

        p.Fight = null;
        reply["fightData"] = O("active", false, "won", won, "lootResources", ResList(loot));
        reply["sectorData"] = O("ownUnits", this.Units(p), "ownSpells", this.Spells(p));
        return this.Base(r, reply.Cast<DictionaryEntry>().SelectMany(e => new[] { e.Key, e.Value }).ToArray());
    }
}
