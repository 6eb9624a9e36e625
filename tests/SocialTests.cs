/*
 * Plays social features across two freshly registered accounts on the same server, switching
 * between them with Login, which restarts the program and signs in through the login window. Each
 * test drives the UI through TestGame.Run commands and then checks the menu state, the text from
 * "show", popups, the singletons Friends, Messages and Player, and the last network request.
 * MarkedRows reads which ranking rows are highlighted. Because registering or logging in replaces
 * the current session, the order of these calls decides which account acts at each step.
 */
using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Friends, visits, messages, contacts and ranking (notes/jobs.md §11–§13), two accounts on one server stand-in.</summary>
public class SocialTests
{
    [Fact]
    public void InvitedPlayerAcceptsThenVisitsAndHelpsTheFriend()
    {
        string a = TestGame.UniqueName("fa"), b = TestGame.UniqueName("fb");
        LoginTests.RegisterAndOpenBase(a);
        // B is registered last, so the session now belongs to B and the invitation below is sent
        // from B to A.
        LoginTests.RegisterAndOpenBase(b);
        TestGame.Run("call HUDButtonActions.OnClickOpenFriendList", "wait 1", "call FriendItemManager.OnClickAddFriend");
        Assert.Equal(MenuController.MenuStates.searchPlayer, MenuController.SP.GetState());
        TestGame.Run("set SearchWindow.PlayerName.text " + a, "call SearchWindow.OnClickFindPlayer", "wait 1");
        Assert.Equal(MenuController.MenuStates.searchResult, MenuController.SP.GetState());
        TestGame.Run("call ResultItemManager.OnClickInvitePlayer", "wait 1");
        Assert.Contains(a + " (Level: 1) was invited.", TestGame.Run("show"));

        // A sees the invitation when opening the friend list, accepts, and B joins the strip
        Login(a);
        TestGame.Run("call HUDButtonActions.OnClickOpenFriendList", "wait 1");
        Assert.Equal(MenuController.MenuStates.inviteInfo, MenuController.SP.GetState());
        Assert.Contains("PlayerName=" + b, TestGame.Run("show"));
        Assert.DoesNotContain("PlayerName=" + b, TestGame.Run("call InvitesTab#2.OnClickSetCategory", "wait 1", "show")); // the requests tab lists only A's own requests
        // Goes back to the invitations tab before accepting, then closes and reopens the friend
        // list so its strip is rebuilt with B in it.
        TestGame.Run("call InvitesTab.OnClickSetCategory", "wait 1", "call InviteItemManager.OnClickAcceptFriendship", "wait 1", "call InvitesOverview.OnClickCloseWindow", "call HUDButtonActions.OnClickOpenFriendList", "wait 1");
        Assert.Contains("FriendLevel=1; FriendName=" + b, TestGame.Run("show"));

        // the visit rebuilds B's base with a pin on each resource building; tapping them all sends them at once
        TestGame.Run("call FriendItemManager.OnClickVisitFriend", "wait 2");
        Assert.False(Sector.SP.CurrentSector.IsOwner);
        Assert.Equal(b, Friends.SP.CurrentVisitedFriend.Name);
        // Before any help the visit shows 0 of 2 pins done and a global storage of 950.
        Assert.Contains("FriendName=Base of " + b + "; FriendPins=Help 0 / 2; GlobalStorage=950", TestGame.Run("show"));
        // The pins are copied with ToList so the loop stays valid if tapping a pin changes
        // SectorFriendPins.
        foreach (var pin in BuildingController.SP.SectorFriendPins.ToList())
        {
            TestGame.Run("tap " + pin.transform.position.x + " " + pin.transform.position.z);
        }

        TestGame.Run("wait 1");
        // Both pins are now done and the storage has risen by 20, from 950 to 970.
        Assert.Contains("FriendPins=Help 2 / 2; GlobalStorage=970", TestGame.Run("show"));
        // %5B and %5D are the URL-encoded brackets of pins[0] and pins[1], so both pin ids went
        // out in a single request.
        Assert.Contains("action=pins&friend=" + Friends.SP.CurrentVisitedFriend.Id + "&pins%5B0%5D=1&pins%5B1%5D=2&", NetworkController.SP.LastRequest);
        Assert.Equal("All done", PopupManager.Instance.ActivePopups.Last().Headline.text);
        TestGame.Run("call HUDButtonActions.OnClickGoHome", "wait 2");
        Assert.DoesNotContain("Base of", TestGame.Run("show")); // the visit's name and pins leave with it
    }

    [Fact]
    public void CollectAllTakesTheFriendsRewardsOnceADay()
    {
        string a = TestGame.UniqueName("ca"), b = TestGame.UniqueName("cb");
        LoginTests.RegisterAndOpenBase(a);
        // A's id must be read now, before registering B replaces the current player data.
        string id = Player.SP.CurrentPlayerData.Id;
        LoginTests.RegisterAndOpenBase(b);
        // B sends the friendship request straight through the network function with A's id and
        // name, skipping the search window.
        TestGame.Run("call NetworkFunctionsFriends.InviteFriendshipRequest " + id + " " + a, "wait 1");
        // This is B's own id, which A later accepts.
        string friend = Player.SP.CurrentPlayerData.Id;
        Login(a);
        TestGame.Run("call NetworkFunctionsFriends.AcceptFriendshipRequest " + friend, "wait 1");
        TestGame.Run("call HUDButtonActions.OnClickOpenFriendList", "wait 1", "call HUDButtonActions.OnClickCollectAllFriendRewards", "press OK", "wait 1");
        Assert.Equal(MenuController.MenuStates.collectAllPins, MenuController.SP.GetState());
        // The coin count after collecting is the reference that the second attempt must leave
        // unchanged.
        Assert.Equal(495, Player.SP.CurrentPlayerData.Coins);
        TestGame.Run("call CollectAllRewardWindow.OnClickCloseWindow", "call HUDButtonActions.OnClickCollectAllFriendRewards", "press OK");
        Assert.Equal("There is nothing left to collect.", PopupManager.Instance.ActivePopups.Last().Label.text);
        TestGame.Run("press OK", "call NetworkFunctionsFriends.CollectAllPinsRequest", "wait 1"); // the server refuses too
        // Still 495 coins, so the direct server call paid nothing on the second collection.
        Assert.Equal(495, Player.SP.CurrentPlayerData.Coins);
    }

    [Fact]
    public void ActivityCardBoughtWithoutStarsPaysItsReward()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("act"));
        TestGame.Run("call HUDButtonActions.OnClickOpenFriendActivity", "wait 1");
        // A new account has no friend activity, so the card can only be bought.
        Assert.Contains("ActivityRewardInfo=Not enough friend activity yet.", TestGame.Run("show"));
        TestGame.Run("call ActivityRewardCard.GetReward");
        // Taking a card without stars asks to buy it; the following OK pays for it.
        Assert.Equal("Buy another reward card?", PopupManager.Instance.ActivePopups.Last().Label.text);
        TestGame.Run("press OK", "wait 1");
        Assert.Contains("RewardName=100 Oil", TestGame.Run("show"));
        Assert.Equal(495, Player.SP.CurrentPlayerData.Coins);
        // The card's 100 oil is counted in the storage's oil amount.
        Assert.Equal(500, Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount);
        TestGame.Run("call FriendActivityWindow.OnClickCollectReward", "wait 1");
        Assert.All(Friends.SP.FriendActivity.Reward, c => Assert.False(c.Choosen)); // a new round is dealt
    }

    [Fact]
        public void MessageReachesTheInboxItsSenderBecomesAContactAndTheReplyReachesTheSender()
    {
        string a = TestGame.UniqueName("ma"), b = TestGame.UniqueName("mb");
        LoginTests.RegisterAndOpenBase(a);
        LoginTests.RegisterAndOpenBase(b);
        // Category 2 is the tab whose receiver, subject and text fields are filled next; the
        // message goes from B to A.
        TestGame.Run("call HUDButtonActions.OnClickOpenMessages", "wait 1", "call MessageWindow.SetCategory 2",
            "set MessageWindow.ReceiverName.text " + a, "set MessageWindow.Subject.text Hello", "set MessageWindow.Message.text Come visit", "call MessageWindow.OnClickSendMessage", "wait 1");
        // The check matches the outbox row on SenderName equal to A, the receiver.
        Assert.Contains(Messages.SP.Outbox.Values, m => m.SenderName == a && m.Subject == "Hello");

        Login(a);
        TestGame.Run("call HUDButtonActions.OnClickOpenMessages", "wait 1");
        Assert.Contains("InboxCounter=1 Mails", TestGame.Run("show"));
        // The single unread message from B is counted for A.
        Assert.Equal(1, Player.SP.CurrentPlayerData.PlayerInteraction.CurrentMessages);
        TestGame.Run("call MessageManager.OnClickOpenDetails", "wait 1");
        Assert.Equal(MenuController.MenuStates.messageDetail, MenuController.SP.GetState());
        Assert.Contains("Message=Come visit; Receiver=" + a + "; Subject=Hello; UserName=" + b, TestGame.Run("show"));
        TestGame.Run("call MessageDetail.OnClickAddToContactList", "wait 1");
        Assert.Contains("Name=" + b + "; Level=1; ContactsCounter=1 Contacts", TestGame.Run("show"));
        // Once the detail has been opened, the unread count drops from 1 to 0.
        Assert.Equal(0, Player.SP.CurrentPlayerData.PlayerInteraction.CurrentMessages);
        Assert.Contains(Messages.SP.Contacts.Values, c => c.PlayerName == b && !c.Blocked);

        // back on the inbox tab, A answers the message: the reply reaches B's inbox
        TestGame.Run("call MessagesTab.OnClickSetCategory", "call MessageManager.OnClickOpenDetails", "wait 1", "call MessageDetail.OnClickAnswer",
            "set MessageWindow.MessageInput Thanks", "call MessageWindow.OnClickSendMessage", "wait 1");

        // a new message to the contact ticked in the contact picker
        TestGame.Run("call MessageWindow.SetCategory 2", "call MessageWindow.OnClickOpenContacts", "wait 1", "set ContactSenderManager.Checkbox 1", "call ContactSender.OnClickCloseWindow",
            "set MessageWindow.SubjectInput Picked", "call MessageWindow.OnClickSendMessage", "wait 1");
        // B logs in again to read both messages that A sent.
        Login(b);
        TestGame.Run("call HUDButtonActions.OnClickOpenMessages", "wait 1");
        // The answer keeps the original subject with a Re: prefix and carries the text typed as
        // MessageInput.
        Assert.Contains(Messages.SP.Inbox.Values, m => m.SenderName == a && m.Subject == "Re: Hello" && m.Text == "Thanks");
        Assert.Contains(Messages.SP.Inbox.Values, m => m.SenderName == a && m.Subject == "Picked");
    }

    [Fact]
    public void RankingListsThePlayersAndFindsOneByName()
    {
        string a = TestGame.UniqueName("ra"), b = TestGame.UniqueName("rb");
        LoginTests.RegisterAndOpenBase(a);
        LoginTests.RegisterAndOpenBase(b);
        TestGame.Run("call HUDButtonActions.OnClickOpenRankingList", "wait 1");
        Assert.Equal(MenuController.MenuStates.ranking, MenuController.SP.GetState());
        // The first row must be rank 1 with a player name, a numeric point count and a level in
        // brackets.
        Assert.Matches("Headline=League ranking; PlayerName=[^;]+; Points=[0-9]+ \\(Level: [0-9]+ \\); Rank=1;", TestGame.Run("show"));
        TestGame.Run("call RankingWindow.OnClickShowPlayerRank", "wait 1");
        // B is the logged-in player, so showing the own rank marks B's row and no other.
        Assert.Equal(new[] { b }, MarkedRows());

        // the level tab, then the search for A shows A's page with A's row marked
        TestGame.Run("call RankingWindow.SetCategory 1", "wait 1", "call RankingWindow.OnClickSearchPlayer", "set SearchWindow.PlayerName.text " + a, "call SearchWindow.OnClickFindPlayer", "wait 1");
        Assert.Equal(MenuController.MenuStates.ranking, MenuController.SP.GetState());
        string shown = TestGame.Run("show");
        Assert.Contains("Headline=Level ranking;", shown);
        Assert.DoesNotContain("LeaguePages=", shown); // the league tab's page counter is hidden with its list
        Assert.Equal(new[] { a }, MarkedRows());
    }

    /// <summary>The names on the ranking rows shown as marked.</summary>
    static string[] MarkedRows()
    {
        // Roots that have been destroyed are skipped by the truthiness filter, and the false
        // argument leaves out inactive rows; a row counts as marked when its background sprite
        // name ends in _selected.
        return Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<RankingManager>(false))
            .Where(m => m.Background.spriteName.EndsWith("_selected")).Select(m => m.PlayerName.text).ToArray();
    }

    /// <summary>Boots and logs the registered account in, waiting for the base.</summary>
    static void Login(string name)
    {
        // Boot clears the saved prefs by default, so nothing from the previous account's session
        // carries over and the login has to come from the window.
        TestGame.Boot();
        // The password is derived from the name as pw- followed by the name.
        TestGame.Run("set LoginWindow.ServerChoice LOCAL", "set LoginWindow.NameLabel.text " + name, "set LoginWindow.PasswordLabel pw-" + name, "call LoginWindow.OnClickLogin");
        // The base counts as open once scene 1 is active and the Loader exists and has been
        // disabled.
        TestGame.WaitFor(() => SceneManager.GetActiveScene().buildIndex == 1 && Loader.SP != null && !Loader.SP.enabled);
    }
}
