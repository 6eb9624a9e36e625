// Stands in for the game server: the handlers of friends, visits, messages, news, quests and
// achievements. Quest and achievement progress is counted from what the server itself sees
// (buildings bought, resources collected, units trained, fights, invitations, name changes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal partial class World
{
    private void RegisterSocial()
    {
        this.On("Friends/getOverview", r => this.FriendsBlock(r.P));
        this.On("Friends/invite", r =>
        {
            var x = this.Other(r.S("id"));
            if (x == r.P || r.P.Friends.Contains(x.Id) || r.P.RequestsOut.Contains(x.Id)) { return this.FriendsBlock(r.P); }
            if (x.Invites != 1) { throw new GameError(68, "NO_INVITES"); }
            if (r.P.Friends.Count >= r.P.FriendsMax || x.Friends.Count >= x.FriendsMax) { throw new GameError(63, "FRIEND_LIST_FULL"); }
            r.P.RequestsOut.Add(x.Id);
            x.InvitesIn.Add(r.P.Id);
            this.Count(r.P, 15, 0, 1);
            return this.FriendsBlock(r.P);
        });
        this.On("Friends/accept", r =>
        {
            var x = this.Other(r.S("id"));
            if (!r.P.InvitesIn.Contains(x.Id)) { throw Bad("NO_INVITATION"); }
            if (r.P.Friends.Count >= r.P.FriendsMax || x.Friends.Count >= x.FriendsMax) { throw new GameError(63, "FRIEND_LIST_FULL"); }
            Unlink(r.P, x);
            r.P.Friends.Add(x.Id);
            x.Friends.Add(r.P.Id);
            return this.FriendsBlock(r.P);
        });
        this.On("Friends/dismiss", r => { Unlink(r.P, this.Other(r.S("id"))); return this.FriendsBlock(r.P); });
        this.On("Friends/delete", r =>
        {
            var x = this.Other(r.S("id"));
            r.P.Friends.Remove(x.Id);
            x.Friends.Remove(r.P.Id);
            return this.FriendsBlock(r.P);
        });
        this.On("Friends/buyMaxFriend", r =>
        {
            this.Pay(r.P, this.C("friendSlotCost"), new int[12], false);
            r.P.FriendsMax++;
            return this.Base(r);
        });
        this.On("Friends/getRandomPlayerList", r => O("players", A(this.players.Values.Where(x => x != r.P && !r.P.Friends.Contains(x.Id)).Take(5).Select(x => this.PlayerCard(x, r.P)))));
        this.On("Friends/search", r => O("searchResult", A(this.players.Values
            .Where(x => x != r.P && r.S("name").Trim().Length > 0 && x.Name.IndexOf(r.S("name").Trim(), StringComparison.OrdinalIgnoreCase) >= 0).Select(x => this.PlayerCard(x, r.P)))));
        this.On("Visit/getOverview", r =>
        {
            var f = this.Other(r.S("friend"));
            this.Settle(f, r.Now);
            if (Get(r.P.Visited, f.Id) / 86400 != r.Now / 86400) { this.Count(r.P, 2, 0, 1); }
            r.P.Visited[f.Id] = f.VisitedBy[r.P.Id] = r.Now;
            return O("friendData", this.Card(f), "sectorPins", this.PinsJson(r.P, f, r.Now, "amount"), "sectorData", this.SectorJson(f.Home, f, r.Now));
        });
        this.On("Visit/pins", r =>
        {
            var f = this.Other(r.S("friend"));
            this.CollectPins(r.P, f, r.Arr("pins").Select(e => (int)Req.Num(e.Value)), r.Now, new int[12]);
            var h = this.FriendsBlock(r.P, O("storageData", this.StorageJson(r.P), "sectorPins", this.PinsJson(r.P, f, r.Now, "level")), r.Now);
            return h;
        });
        this.On("Visit/finishAll", r =>
        {
            var left = r.P.Friends.Select(this.Other).Where(f => Get(r.P.Visited, f.Id) <= r.Now - 86400).ToList();
            if (left.Count == 0) { throw Bad("NO_PINS"); }
            this.Pay(r.P, this.C("collectAllPinCost"), new int[12], false);
            var got = new int[12];
            int score = left.Sum(f => this.CollectPins(r.P, f, Enumerable.Range(1, 100), r.Now, got));
            this.Count(r.P, 2, 0, left.Count);
            foreach (var f in left) { r.P.Visited[f.Id] = f.VisitedBy[r.P.Id] = r.Now; }
            this.AddXp(r.P, score);
            return this.FriendsBlock(r.P, this.Base(r, "visitRewards", O("resources", ResList(got), "score", score)), r.Now);
        });
        this.On("Visit/activity", r => this.Activity(r));
        this.On("Visit/activityBonus", r =>
        {
            int chosen = r.P.Cards.Count(c => (bool)c["chosen"]);
            if (chosen == 0 || chosen < I(this.Activity(r)["friendActivity"], "stars") / 8) { throw Bad("NOT_ENOUGH_FRIEND_ACTIVITY"); }
            r.P.Cards.Clear();
            r.P.ActivitySince = r.Now;
            return this.Activity(r);
        });
        this.On("Visit/chooseCard", r =>
        {
            var card = r.P.Cards.FirstOrDefault(c => I(c, "id") == r.I("cardId") && !(bool)c["chosen"]);
            if (card == null) { throw Bad("CARD_NOT_FOUND"); }
            if (B(this.Activity(r)["friendActivity"], "onlyForCoins")) { this.Pay(r.P, this.C("activityCardCost"), new int[12], false); }
            int amount = I(card, "amount");
            switch (I(card, "type"))
            {
                case 1: this.AddRes(r.P, I(card, "resource"), amount); break;
                case 2: this.AddXp(r.P, amount); break;
                case 3: r.P.Coins += amount; break;
                case 4: r.P.Fights += amount; break;
                case 5: r.P.Shield = Math.Max(r.Now, r.P.Shield) + (amount * 3600); break;
            }

            card["chosen"] = true;
            return this.Activity(r);
        });
        this.On("Messages/getOverview", r => this.Messages(r.P));
        this.On("Messages/read", r =>
        {
            foreach (var m in r.P.Inbox.Concat(r.P.Sys).Where(m => (string)m["_id"] == r.S("_id"))) { m["status"] = true; }
            return this.Messages(r.P);
        });
        this.On("Messages/delete", r =>
        {
            var ids = r.Arr("_ids").Select(e => e.Value).ToList();
            foreach (var box in r.S("box") == "outbox" ? new[] { r.P.Outbox } : new[] { r.P.Inbox, r.P.Sys }) { box.RemoveAll(m => ids.Contains((string)m["_id"])); }
            return this.Messages(r.P);
        });
        this.On("Messages/send", r =>
        {
            var to = r.S("friends") == "True" ? r.P.Friends.Select(this.Other).ToList()
                : new List<Player> { r.Has("id") ? this.players.Values.FirstOrDefault(x => x.Id == r.S("id")) : this.ByName(r.S("name").Trim()) };
            if (to.Count == 0 || to[0] == null || to[0] == r.P) { throw new GameError(73, "RECEIVER_NOT_FOUND"); }
            if (to.Any(x => x.Blocks.Contains(r.P.Id) || (x.MsgOpt == 1 && !x.Friends.Contains(r.P.Id)))) { throw new GameError(72, "MESSAGE_REFUSED"); }
            foreach (var x in to)
            {
                x.Inbox.Add(this.Message(r.P.Id, x.Id, r.S("subject"), r.S("message"), r.P.Name, false, r.Now));
                r.P.Outbox.Add(this.Message(r.P.Id, x.Id, r.S("subject"), r.S("message"), x.Name, true, r.Now));
            }

            return this.Messages(r.P);
        });
        this.On("Messages/contacts", r => this.Contacts(r.P));
        this.On("Messages/addContact", r => { var x = this.Other(r.S("id")); r.P.Blocks.Remove(x.Id); if (!r.P.Contacts.Contains(x.Id)) { r.P.Contacts.Add(x.Id); } return this.Contacts(r.P); });
        this.On("Messages/addBlock", r => { var x = this.Other(r.S("id")); r.P.Contacts.Remove(x.Id); if (!r.P.Blocks.Contains(x.Id)) { r.P.Blocks.Add(x.Id); } return this.Contacts(r.P); });
        this.On("News/getNews", r => O("news", A(L(this.data, "news").Cast<Hashtable>().Where(n => !r.P.NewsRead.Contains(S(n, "id"))))));
        this.On("News/setRead", r => { r.P.NewsRead.Add(r.S("newsId")); return O("read", true); });
        // playerData only with a claimed reward: the plain fetch follows a fight's finish, whose playerData the client holds back.
        this.On("Achievements/getAchievements", r => O("achievements", this.Achievements(r.P)));
        this.On("Achievements/receiveReward", r =>
        {
            var a = L(this.data, "achievements").Cast<Hashtable>().FirstOrDefault(x => "a" + I(x, "id") == r.S("id"));
            var json = a == null ? null : this.Achievements(r.P).Cast<Hashtable>().First(x => I(x, "id") == I(a, "id"));
            if (json == null || !(bool)json["finished"] || (bool)json["gotReward"]) { throw Bad("NO_REWARD"); }
            r.P.Coins += I(L(json, "reward")[0], "amount");
            Add(r.P.Ach, I(a, "id"), 1);
            return O("achievements", this.Achievements(r.P), "playerData", this.PlayerJson(r.P, r.Now));
        });
    }

    private static void Unlink(Player a, Player b)
    {
        a.InvitesIn.Remove(b.Id);
        a.RequestsOut.Remove(b.Id);
        b.InvitesIn.Remove(a.Id);
        b.RequestsOut.Remove(a.Id);
    }

    private Hashtable Message(string from, string to, string subject, string text, string name, bool read, int now)
    {
        return O("_id", this.NewId("m"), "sender", from, "receiver", to, "time", now, "status", read, "subject", subject, "message", text, "name", name);
    }

    private Hashtable Messages(Player p)
    {
        return O("messagesSystem", A(p.Sys), "messagesInbox", A(p.Inbox), "messagesOutbox", A(p.Outbox), "incomingMessages", Incoming(p));
    }

    private Hashtable Contacts(Player p)
    {
        return O("contacts", A(p.Contacts.Select(id => this.Card(this.players[id]))), "blocks", A(p.Blocks.Select(id => this.Card(this.players[id]))));
    }

    /// <summary>The friend's resource and production buildings carry one pin each (ids 1..n); the pins a visitor helped with are kept for the day.</summary>
    private List<Bld> PinBuildings(Player f)
    {
        return f.Home.B.Where(b => (Type(b) == 6 || Type(b) == 7) && b.State == 0).ToList();
    }

    private HashSet<int> PinsDone(Player p, Player f, int now)
    {
        HashSet<int> done;
        if (p.PinDay != now / 86400) { p.Pins.Clear(); p.PinDay = now / 86400; }
        if (!p.Pins.TryGetValue(f.Id, out done)) { p.Pins[f.Id] = done = new HashSet<int>(); }
        return done;
    }

    private Hashtable PinsJson(Player p, Player f, int now, string amountKey)
    {
        var done = this.PinsDone(p, f, now);
        var pins = this.PinBuildings(f).Select((b, i) => O("id", i + 1, "done", done.Contains(i + 1), "building", b.Id, "resource", I(b.It, "output"), amountKey, this.C("pinAmount") * b.Level));
        return O("amount", this.PinBuildings(f).Count, "done", done.Count, "pins", A(pins));
    }

    private int CollectPins(Player p, Player f, IEnumerable<int> ids, int now, int[] got)
    {
        var buildings = this.PinBuildings(f);
        var done = this.PinsDone(p, f, now);
        int n = 0;
        foreach (int id in ids.Where(i => i >= 1 && i <= buildings.Count && done.Add(i)))
        {
            int output = I(buildings[id - 1].It, "output");
            got[output] += this.AddRes(p, output, this.C("pinAmount") * buildings[id - 1].Level);
            n++;
        }

        return n;
    }

    private Hashtable Activity(Req r)
    {
        var p = r.P;
        if (p.CardDay != r.Now / 86400) { p.Cards.Clear(); p.CardDay = r.Now / 86400; }
        int id = 0, since = Math.Max(r.Now - 86400, p.ActivitySince);
        if (p.Cards.Count == 0)
        {
            foreach (Hashtable c in L(this.data, "activityCards")) { p.Cards.Add(O("id", ++id, "type", I(c, "type"), "resource", I(c, "resource"), "amount", I(c, "amount"), "chosen", false)); }
        }

        // A visit either way since the last collected round gives stars; 8 stars are one free card.
        int stars = this.C("activityStarsPerVisit") * p.Friends.Sum(f => (Get(p.VisitedBy, f) > since ? 1 : 0) + (Get(p.Visited, f) > since ? 1 : 0));
        return this.Base(r, "friendActivity", O("stars", stars, "onlyForCoins", p.Cards.Count(c => (bool)c["chosen"]) >= stars / 8, "rewards", A(p.Cards)), "coinsPriceNextCard", this.C("activityCardCost"));
    }

    private ArrayList Achievements(Player p)
    {
        return A(L(this.data, "achievements").Cast<Hashtable>().Select(a =>
        {
            var steps = L(a, "steps").Cast<object>().Select(x => Convert.ToInt32(x, CI)).ToList();
            var rewards = L(a, "rewards").Cast<object>().Select(x => Convert.ToInt32(x, CI)).ToList();
            int step = Get(p.Ach, I(a, "id")), at = Math.Min(step, steps.Count - 1), amount = Counter(p, I(a, "task"), I(a, "item", -1));
            return O("id", I(a, "id"), "_id", "a" + I(a, "id"), "step", step, "amount", amount, "next", O("basic", at > 0 ? steps[at - 1] : 0, "amount", steps[at]),
                "gotReward", step >= steps.Count, "finished", amount >= steps[at], "reward", A(new[] { O("type", 0, "amount", rewards[at]) }));
        }));
    }

    // ---------------------------------------------------------------- Quests
    private void RegisterQuests()
    {
        this.On("Quests/getAll", r => O(
            "quests", A(new[] { this.MiniJson(r.P), this.TimeJson(r.P) }.Concat(this.Stories(r.P))),
            "cooldowns", O("mini", this.Running(r.P.MiniCool, r.Now), "time", this.Running(r.P.TimeCool, r.Now))));
        this.On("Quests/getStoryQuestConfig", r => O("config", L(this.data, "storyQuests")));
        this.On("Quests/getStoryQuests", r => O("quests", A(this.Stories(r.P))));
        this.On("Quests/getMiniQuests", r => this.QuestReply(r, 0));
        this.On("Quests/getTimeQuests", r => this.QuestReply(r, 2));
        this.On("Quests/getSingle", r => O("quest", r.I("type") == 0 ? this.MiniJson(r.P) : this.TimeJson(r.P), "cooldown", this.Cooldown(r.I("type") == 0 ? r.P.MiniCool : r.P.TimeCool, r.Now)));
        this.On("Quests/startTimeQuest", r =>
        {
            var q = this.TimeQuest(r.P);
            if (r.P.TimeCool > r.Now || r.P.TimeStart > 0 || S(q, "id") != r.S("questId")) { throw Bad("QUEST_NOT_STARTABLE"); }
            r.P.TimeStart = r.Now;
            r.P.TimeEnd = r.Now + I(q, "duration");
            r.P.TimeBase = Counter(r.P, I(q, "taskType"), I(q, "itemId"));
            return O("quest", this.TimeJson(r.P), "cooldown", this.Cooldown(r.P.TimeCool, r.Now));
        });
        this.On("Quests/skipQuestForCoins", r =>
        {
            int type = r.I("questType");
            var q = type == 0 ? this.MiniQuest(r.P) : this.TimeQuest(r.P);
            if (q == null || S(q, "id") != r.S("questId")) { throw Bad("QUEST_NOT_FOUND"); }
            this.Pay(r.P, I(q, "skipCost"), new int[12], false);
            int solved = Counter(r.P, I(q, "taskType"), I(q, "itemId")) - I(q, "amount");
            if (type == 0) { r.P.MiniBase = solved; }
            else { r.P.TimeBase = solved; r.P.TimeStart = r.P.TimeStart > 0 ? r.P.TimeStart : r.Now; r.P.TimeEnd = Math.Max(r.P.TimeEnd, r.Now + 1); }
            return this.QuestReply(r, type);
        });
        this.On("Quests/skipCooldown", r =>
        {
            int type = r.I("questType");
            this.Pay(r.P, this.Skip((type == 0 ? r.P.MiniCool : r.P.TimeCool) - r.Now), new int[12], false);
            if (type == 0) { r.P.MiniCool = 0; } else { r.P.TimeCool = 0; }
            return this.QuestReply(r, type);
        });
        this.On("Quests/getReward", r =>
        {
            int type = r.I("questType"), cooldown = r.Now + this.C("questCooldownSeconds");
            if (type == 1)
            {
                var cfg = L(this.data, "storyQuests").Cast<Hashtable>().FirstOrDefault(c => "sq-" + S(c, "_ident") == r.S("questId"));
                var story = cfg == null ? null : this.StoryJson(r.P, cfg);
                if (story == null || !(bool)story["finished"] || (bool)story["gotReward"]) { throw Bad("NO_REWARD"); }
                foreach (Hashtable reward in L(cfg, "reward")) { this.Reward(r.P, reward); }
                r.P.StoryDone.Add(S(cfg, "_ident"));
                return this.Army(r);
            }

            var quest = type == 0 ? this.MiniJson(r.P) : this.TimeJson(r.P);
            bool failed = type == 2 && r.P.TimeFailed;
            if ((!(bool)quest["finished"] && !failed) || (string)quest["id"] != r.S("questId")) { throw Bad("NO_REWARD"); }
            foreach (Hashtable reward in failed ? new ArrayList() : L(quest, "reward")) { this.Reward(r.P, reward); }
            if (type == 0)
            {
                r.P.MiniIdx++;
                r.P.MiniCool = cooldown;
                var next = this.MiniQuest(r.P);
                r.P.MiniBase = Counter(r.P, I(next, "taskType"), I(next, "itemId"));
            }
            else
            {
                r.P.TimeIdx++;
                r.P.TimeCool = cooldown;
                r.P.TimeStart = r.P.TimeEnd = 0;
                r.P.TimeFailed = false;
            }

            return this.Army(r, "cooldown", O("questType", type, "end", cooldown, "skipCost", this.Skip(cooldown - r.Now)));
        });
    }

    private Hashtable MiniQuest(Player p)
    {
        var list = L(this.data, "miniQuests");
        return list.Count == 0 ? null : (Hashtable)list[p.MiniIdx % list.Count];
    }

    private Hashtable TimeQuest(Player p)
    {
        var list = L(this.data, "timeQuests");
        return list.Count == 0 ? null : (Hashtable)list[p.TimeIdx % list.Count];
    }

    private Hashtable QuestJson(Player p, Hashtable q, int type, int baseline, bool started)
    {
        int amount = I(q, "amount"), current = started ? Math.Max(0, Counter(p, I(q, "taskType"), I(q, "itemId")) - baseline) : 0;
        var h = O("id", S(q, "id"), "questType", type, "finished", started && current >= amount && !(type == 2 && p.TimeFailed), "skipCost", I(q, "skipCost"), "taskType", I(q, "taskType"),
            "todo", O("itemId", I(q, "itemId"), "amount", amount), "current", Math.Min(current, amount), "reward", L(q, "reward"));
        if (type == 2) { h["countdown"] = O("start", p.TimeStart, "end", p.TimeEnd); }
        return h;
    }

    private Hashtable MiniJson(Player p)
    {
        return this.QuestJson(p, this.MiniQuest(p), 0, p.MiniBase, true);
    }

    private Hashtable TimeJson(Player p)
    {
        return this.QuestJson(p, this.TimeQuest(p), 2, p.TimeBase, p.TimeStart > 0);
    }

    private Hashtable QuestReply(Req r, int type)
    {
        return O("quests", A(new[] { type == 0 ? this.MiniJson(r.P) : this.TimeJson(r.P) }), "cooldown", this.Cooldown(type == 0 ? r.P.MiniCool : r.P.TimeCool, r.Now), "playerData", this.PlayerJson(r.P, r.Now));
    }

    private Hashtable Cooldown(int end, int now)
    {
        return O("end", end > now ? end : 0, "skipCost", this.Skip(end - now));
    }

    private Hashtable Running(int end, int now)
    {
        return O("running", end > now, "end", end, "skipCost", this.Skip(end - now));
    }

    /// <summary>A quest reward: {rewardType|type, amount, item|resourceId}; 0 coins, 1 and 3 resource, 2 experience, 4 spells, 5 units.</summary>
    private void Reward(Player p, Hashtable reward)
    {
        int type = reward.ContainsKey("rewardType") ? I(reward, "rewardType") : I(reward, "type");
        int item = reward.ContainsKey("item") ? I(reward, "item") : I(reward, "resourceId"), amount = I(reward, "amount");
        switch (type)
        {
            case 0: p.Coins += amount; break;
            case 1: case 3: this.AddRes(p, item, amount); break;
            case 2: this.AddXp(p, amount); break;
            case 4: Add(p.Spells, item, amount); break;
            case 5: Add(p.Units, item, amount); break;
        }
    }

    private IEnumerable<Hashtable> Stories(Player p)
    {
        int level = this.Level(p);
        return L(this.data, "storyQuests").Cast<Hashtable>().Where(c => I(c, "requiredMinLevel") <= level).Select(c => this.StoryJson(p, c));
    }

    private Hashtable StoryJson(Player p, Hashtable cfg)
    {
        var current = O();
        bool done = true;
        foreach (DictionaryEntry e in H(cfg, "todo"))
        {
            string key = (string)e.Key;
            if (e.Value is ArrayList)
            {
                var list = new ArrayList();
                foreach (Hashtable t in (ArrayList)e.Value)
                {
                    int id = I(t, key == "resourceAmount" ? "type" : "configId"), have = this.StoryValue(p, key, id, I(t, "level"));
                    done &= have >= I(t, key.StartsWith("research", StringComparison.Ordinal) ? "level" : "amount");
                    list.Add(key == "resourceAmount" ? O("type", id, "current", have) : O("configId", id, "current", have));
                }

                current[key] = list;
            }
            else
            {
                int have = this.StoryValue(p, key, 0, 0);
                done &= have >= (key == "fightAmountPercent" ? I(e.Value, "fightAmount") : Convert.ToInt32(e.Value, CI));
                current[key] = key == "fightAmountPercent" ? (object)O("current", have) : have;
            }
        }

        return O("_ident", S(cfg, "_ident"), "_id", "sq-" + S(cfg, "_ident"), "questType", 1, "finished", done, "gotReward", p.StoryDone.Contains(S(cfg, "_ident")), "current", current);
    }

    private int StoryValue(Player p, string key, int id, int level)
    {
        switch (key)
        {
            case "resourceAmount": return Counter(p, 0, id);
            case "settlerAmount": return SettlerMax(p);
            case "fightAmountPercent": return Counter(p, 5, -1);
            case "fightSpellAmount": return Counter(p, 13, id);
            case "fightUnitAmount": return Counter(p, 14, id);
            case "fame": return p.Fame;
            case "friendInvitesAmount": return Counter(p, 15, -1);
            case "produceUnitAmount": return Counter(p, 3, id);
            case "researchUnitLevel": return Get(p.UnitUpg, id);
            case "produceSpellAmount": return Counter(p, 4, id);
            case "researchSpellLevel": return Get(p.SpellUpg, id);
            case "buyBuildingAmount": return Counter(p, 9, id);
            case "buildingUpgradeAmountLevel": return p.Home.B.Count(b => I(b.It, "id") == id && b.Level >= level);
            case "changeName": return Counter(p, 17, -1);
        }

        return 0;
    }
}
