/*
 * Tests that play rounds through Host taps, picks and waits, and check the game state each step
 * leaves behind. RoleLoopTests checks what each Red sees on their role screen, including players
 * whose statuses fake their side. EventScreenTests usually starts a game in which every player
 * holds one event, lets Ann play it, and checks the effect on players, votes and targets.
 * VoteAndResultTests plays a Confirm round and a full vote, then checks the result screens and the
 * restart. Players are found by name through TestGame, so every lookup refers to the game started
 * most recently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoleLoopTests
{
    /// <summary>
    /// Taps at most twenty times until the role screen belongs to this player; if it never does,
    /// Assert.Same fails. The names are sorted so comparisons ignore the order of the list.
    /// </summary>
    static string[] ListedOnRoleScreen(Player player)
    {
        for (int i = 0; i < 20 && !(TestGame.Screen() == "RoleScreen" && GameManager.Singleton.activePlayer == player); i++)
            Host.Run("tap");
        RoleScreen screen = Host.CurrentScreen().GetComponent<RoleScreen>();
        Assert.Same(player, GameManager.Singleton.activePlayer);
        return screen.infectedList.GetComponentsInChildren<Text>().Select(text => text.text).OrderBy(name => name).ToArray();
    }

    [Fact]
    public void RedsSeeTheOtherRedsAsFakeRolesShowThem()
    {
        // The started game needs at least two Reds, because reds[1] is read. FakeBlue keeps
        // reds[1] off the other Red's list and FakeRed puts the Blue on it. So reds[0] sees only
        // the Blue, while reds[1] sees reds[0] and the Blue, and reds[1]'s screen also shows the
        // RoleScreenMore text.
        GameManager game = TestGame.Start();
        Player[] reds = game.GetPlayers().Where(player => player.playerFaction == Faction.Red).ToArray();
        Player blue = game.GetPlayers().First(player => player.playerFaction == Faction.Blue);
        reds[1].AddStatusEffect("FakeBlue");
        blue.AddStatusEffect("FakeRed");

        Assert.Equal(new[] { blue.playerName }, ListedOnRoleScreen(reds[0]));
        Assert.Equal(new[] { reds[0].playerName, blue.playerName }.OrderBy(name => name), ListedOnRoleScreen(reds[1]));
        Assert.Contains(Localizer.Singleton.GetString("RoleScreenMore"), Host.CurrentScreen().GetComponent<RoleScreen>().otherInfectedText.text);

        // On a private screen the share label slides out and is switched off.
        Host.Wait(0.5f);
        Assert.False(game.shareLabel.gameObject.activeSelf);
        Assert.True(game.hideScreenLabel.gameObject.activeSelf);
    }

    [Fact]
    public void ImperfectInformationListsOneName()
    {
        GameManager game = TestGame.Start();
        // With imperfectVirusInformation set, the Red sees exactly one name, even though a Blue
        // faking Red could also be listed.
        game.imperfectVirusInformation = true;
        Player red = game.GetPlayers().First(player => player.playerFaction == Faction.Red);
        game.GetPlayers().First(player => player.playerFaction == Faction.Blue).AddStatusEffect("FakeRed");
        Assert.Single(ListedOnRoleScreen(red));
    }
}

public class EventScreenTests
{
    /// <summary>
    /// Each access looks the player up again by name, so these always refer to the game started
    /// last.
    /// </summary>
    static Player Ann { get { return TestGame.Player("Ann"); } }
    static Player Bob { get { return TestGame.Player("Bob"); } }

    static Faction Other(Faction faction)
    {
        return faction == Faction.Red ? Faction.Blue : Faction.Red;
    }

    /// <summary>
    /// Every player holds the event; Ann, first at the table, opens it, picks Bob (and Cid) and
    /// continues.
    /// </summary>
    static GameManager PlayAnnsEvent(string eventID, Action<GameManager> arrange = null, params string[] picks)
    {
        // arrange runs after the start and before the event opens, so any side or status changes
        // it makes are in place when the event resolves. Tapping on the guard screen opens a
        // screen named after the event ID.
        GameManager game = TestGame.StartWithOnly(eventID);
        if (arrange != null)
            arrange(game);
        TestGame.Advance("EventGuardScreen");
        Host.Run("tap");
        Assert.Equal(eventID, TestGame.Screen());
        // Each pick is a player's name. The final tap leaves the event screen.
        foreach (string pick in picks)
            Host.Run("pick " + pick);
        Host.Run("tap");
        return game;
    }

    [Fact]
    public void PickedPlayersAreActedOn()
    {
        // After Brig on Bob, the VoteForPlayer call between Ann and Bob records nothing, and Bob
        // carries the Brig status. NegativeVote gives Bob one protected vote. EarlyVote records at
        // once a single vote from Ann for Bob. Hunter makes Bob the hunter target.
        GameManager game = PlayAnnsEvent("Brig", null, "Bob");
        game.VoteForPlayer(Ann, Bob);
        Assert.Empty(game.Votes);
        Assert.Contains("Brig", Bob.StatusEffects);

        game = PlayAnnsEvent("NegativeVote", null, "Bob");
        Assert.Equal(1, Bob.protectedVotes);

        game = PlayAnnsEvent("EarlyVote", null, "Bob");
        Assert.Same(Bob, game.Votes.Single().forPlayer);
        Assert.Same(Ann, game.Votes.Single().fromPlayer);

        game = PlayAnnsEvent("Hunter", null, "Bob");
        Assert.Same(Bob, game.hunterTarget);

        // Six at the table: five entries in a grid of two columns, the second row mirrored.
        TestGame.StartWithOnly("Brig", 1, "ann", "bob", "cid", "dan", "eve", "fay");
        TestGame.Advance("Brig");
        // Reads localScale.x of each entry's "text" child, where -1 means mirrored.
        Assert.Equal(new[] { 1f, 1f, -1f, -1f, 1f }, Host.CurrentScreen().GetComponentsInChildren<PlayerPickerOrientation>().Select(entry => TestGame.Get<RectTransform>(entry, "text").localScale.x));

        game = PlayAnnsEvent("Power", null, "Bob");
        // With Bob picked for Power, the two VoteForPlayer calls shown end with Cid voted out, and
        // the screen stays on EventWaitingScreen.
        game.VoteForPlayer(TestGame.Player("Cid"), Bob);
        game.VoteForPlayer(TestGame.Player("Dan"), TestGame.Player("Eve"));
        game.CountVotes();
        Assert.Equal("Cid", game.voteKilledPlayer.playerName);
        Assert.Equal("EventWaitingScreen", TestGame.Screen());
    }

    [Fact]
    public void SidesChangeThroughInjectionSwapAndUndercover()
    {
        // Injection brings Bob, first put on the other side, onto Ann's side. Swap exchanges a
        // Blue Ann and a Red Bob, tagging Ann with Swap and Bob with SwapTarget. Undercover with
        // the same setup makes Ann Red and opens a result screen that names Bob.
        PlayAnnsEvent("Injection", game => Bob.SetFaction(Other(Ann.playerFaction)), "Bob");
        Assert.Equal(Ann.playerFaction, Bob.playerFaction);
        Assert.Contains("Injection", Bob.StatusEffects);

        PlayAnnsEvent("Swap", game => { Ann.SetFaction(Faction.Blue); Bob.SetFaction(Faction.Red); }, "Bob");
        Assert.Equal((Faction.Red, Faction.Blue), (Ann.playerFaction, Bob.playerFaction));
        Assert.Contains("Swap", Ann.StatusEffects);
        Assert.Contains("SwapTarget", Bob.StatusEffects);

        PlayAnnsEvent("Undercover", game => { Ann.SetFaction(Faction.Blue); Bob.SetFaction(Faction.Red); }, "Bob");
        Assert.Equal(Faction.Red, Ann.playerFaction);
        Assert.Equal("UndercoverResultScreen", TestGame.Screen());
        Assert.Contains("Bob", Host.Run("show"));

        // Flip takes no pick. It turns a Blue Ann Red and marks her Infected, unless she is Loyal.
        PlayAnnsEvent("Flip", game => Ann.SetFaction(Faction.Blue));
        Assert.Equal(Faction.Red, Ann.playerFaction);
        Assert.Contains("Infected", Ann.StatusEffects);

        PlayAnnsEvent("Flip", game => { Ann.SetFaction(Faction.Blue); Ann.AddStatusEffect("Loyal"); });
        Assert.Equal(Faction.Blue, Ann.playerFaction);
        Assert.DoesNotContain("Infected", Ann.StatusEffects);
    }

    [Fact]
    public void RevealsShowTheTargetAndTheirApparentSide()
    {
        // InfoForTwo shows Bob's apparent side, Blue, even though he is Red. Detector's target is
        // one of the two picked players.
        GameManager game = PlayAnnsEvent("InfoForTwo", g => { Bob.SetFaction(Faction.Red); Bob.SetApparentFaction(Faction.Blue); }, "Bob");
        Assert.Equal("TargetRevealScreen", TestGame.Screen());
        string shown = Host.Run("show");
        Assert.Contains("Target: Bob", shown);
        Assert.Contains("TargetSide: [Blue]", shown);

        game = PlayAnnsEvent("Detector", null, "Bob", "Cid");
        Assert.Contains(game.targetPlayer.playerName, new[] { "Bob", "Cid" });

        foreach (string eventID in new[] { "OneRandom", "HiddenOneRandom" })
        {
            game = TestGame.StartWithOnly(eventID);
            TestGame.Advance(eventID);
            Assert.NotSame(Ann, game.targetPlayer);
            Assert.Contains("TargetSide: [" + game.targetPlayer.CheckFaction() + "]", Host.Run("show"));
        }

        // LastEvent targets Eve and names the event in its info text.
        game = TestGame.StartWithOnly("LastEvent");
        TestGame.Advance("LastEvent");
        Assert.Equal("Eve", game.targetPlayer.playerName);
        Assert.Contains("infoText: " + game.GetEventData("LastEvent")["Name"].AsString, Host.Run("show"));
    }

    /// <summary>
    /// Ann and whoever else is named seem Red, the others Blue.
    /// </summary>
    static void SeemRed(GameManager game, params Player[] reds)
    {
        // Ann is always made to seem Red. Setting every player's apparent side makes the split
        // exact.
        foreach (Player player in game.GetPlayers())
            player.SetApparentFaction(player == Ann || reds.Contains(player) ? Faction.Red : Faction.Blue);
    }

    [Fact]
    public void PairsAreChosenAmongTheOtherPlayers()
    {
        GameManager game = TestGame.StartWithOnly("OneOfTwo");
        // Every other player seems Blue, so no pair from different sides exists and the
        // AllSameTeamTarget text is shown instead.
        SeemRed(game);
        TestGame.Advance("OneOfTwo");
        Assert.Contains("Targets: " + game.GetEventData("OneOfTwo")["AllSameTeamTarget"].AsString, Host.Run("show"));

        game = TestGame.StartWithOnly("OneOfTwo");
        // With Bob also seeming Red, the two targets seem to be on different sides and are shown
        // as "first / second".
        SeemRed(game, Bob);
        TestGame.Advance("OneOfTwo");
        Assert.NotEqual(game.targetPlayer.CheckFaction(), game.targetPlayer2.CheckFaction());
        Assert.Contains("Targets: " + game.targetPlayer.playerName + " / " + game.targetPlayer2.playerName, Host.Run("show"));

        // Ann's side has one other member, so the friends are two of the three Blues.
        for (int seed = 1; seed <= 4; seed++)
        {
            // Four seeds, so the check covers several different draws.
            game = TestGame.StartWithOnly("TwoFriends", seed);
            SeemRed(game, Bob);
            TestGame.Advance("TwoFriends");
            Assert.NotSame(game.targetPlayer, game.targetPlayer2);
            Assert.All(new[] { game.targetPlayer, game.targetPlayer2 }, player => Assert.Equal(Faction.Blue, player.CheckInitialFaction()));
        }
    }

    [Fact]
    public void PersonalGoalsReplaceTheSidesGoal()
    {
        // Grudge picks a target other than Ann and shows the name in capitals. Ann's win then
        // depends only on whether that target was voted out.
        GameManager game = TestGame.StartWithOnly("Grudge");
        TestGame.Advance("Grudge");
        Player target = game.targetPlayer;
        Assert.NotSame(Ann, target);
        Assert.Contains("Target: " + target.playerName.ToUpper(), Host.Run("show"));
        game.voteKilledPlayer = target;
        Assert.True(Ann.HasWon());
        game.voteKilledPlayer = null;
        Assert.False(Ann.HasWon());

        // With every other player an Ambassador, one of them is taken.
        game = TestGame.StartWithOnly("Grudge");
        foreach (Player player in game.GetPlayers().Where(player => player != Ann))
            player.AddStatusEffect("Ambassador");
        TestGame.Advance("Grudge");
        Assert.NotSame(Ann, game.targetPlayer);

        // Infatuation ties Ann's result to her target's. Strain makes Ann win by being voted out
        // herself and gives her the Strain status.
        game = TestGame.StartWithOnly("Infatuation");
        TestGame.Advance("Infatuation");
        game.voteKilledPlayer = game.targetPlayer;
        Assert.Equal(game.targetPlayer.HasWon(), Ann.HasWon());

        game = TestGame.StartWithOnly("Strain");
        TestGame.Advance("Strain");
        game.voteKilledPlayer = Ann;
        Assert.True(Ann.HasWon());
        Assert.Contains("Strain", Ann.StatusEffects);
    }

    [Fact]
    public void ALoyalPlayerGetsNoChoiceFromDefect()
    {
        // A Loyal Ann sees InstructionsLoyalist, and tapping on leaves her side as it was and adds
        // no tag ending in Defector.
        GameManager game = TestGame.StartWithOnly("Defect");
        Ann.AddStatusEffect("Loyal");
        Faction before = Ann.playerFaction;
        TestGame.Advance("Defect");
        Assert.Contains("Instructions: " + game.GetEventData("Defect")["InstructionsLoyalist"].AsString, Host.Run("show"));
        Host.Run("tap");
        Assert.Equal(before, Ann.playerFaction);
        Assert.DoesNotContain(Ann.StatusEffects, tag => tag.EndsWith("Defector"));
    }

    [Fact]
    public void ChoicesFollowTheSelectedButton()
    {
        // ChooseVoteShield with Vote selected records one vote, for Ann. Defect with its button
        // moves Ann to the other side and tags her by the side she left. After Ambassador,
        // SetFaction refuses a change and returns false. Confirm shows InstructionsNew to a player
        // whose side changed before it.
        GameManager game = TestGame.StartWithOnly("ChooseVoteShield");
        TestGame.Advance("ChooseVoteShield");
        Host.Run("click Vote");
        Host.Run("tap");
        Assert.Same(Ann, game.Votes.Single().forPlayer);

        game = TestGame.StartWithOnly("Defect");
        Faction before = Ann.playerFaction;
        TestGame.Advance("Defect");
        Host.Run("click Defect");
        Host.Run("tap");
        Assert.Equal(Other(before), Ann.playerFaction);
        Assert.Contains(before == Faction.Red ? "RedDefector" : "BlueDefector", Ann.StatusEffects);

        game = TestGame.StartWithOnly("Ambassador");
        TestGame.Advance("Ambassador");
        Assert.False(Ann.SetFaction(Other(Ann.playerFaction)));

        game = TestGame.StartWithOnly("Confirm");
        Ann.SetFaction(Other(Ann.playerFaction));
        TestGame.Advance("Confirm");
        Assert.Contains(game.GetEventData("Confirm")["InstructionsNew"].AsString, Host.Run("show"));
    }
}

public class VoteAndResultTests
{
    /// <summary>
    /// Plays a round of Confirm events, then everyone votes for Bob but Bob, who votes for Ann.
    /// </summary>
    static GameManager VoteBobOut(Action<GameManager> arrange)
    {
        GameManager game = TestGame.StartWithOnly("Confirm");
        arrange(game);
        List<string> opened = new List<string>();
        // The handler is attached after arrange, so opened logs every screen initialised from here
        // on.
        game.PostScreenInit += () => opened.Add(TestGame.Screen());
        TestGame.Advance("VoteStartScreen");
        // The vote start screen lists the round's event, numbered from 1.
        Assert.Contains("eventName: 1. " + game.GetEventData("Confirm")["Name"].AsString, Host.Run("show"));
        // Players vote in GetPlayers order, and each vote screen must belong to that voter.
        // Everyone but Bob votes for Bob and Bob votes for Ann, so Bob is voted out.
        foreach (Player voter in game.GetPlayers())
        {
            TestGame.Advance("VoteScreen");
            Assert.Same(voter, game.activePlayer);
            Host.Run(voter.playerName == "Bob" ? "pick Ann" : "pick Bob");
            Host.Run("tap");
        }
        // Each screen is opened and initialised once: no screen follows itself.
        Assert.DoesNotContain(opened.Skip(1).Zip(opened, (next, previous) => next == previous), same => same);
        return game;
    }

    [Fact]
    public void TheLastVoteCountsAndOpensTheResult()
    {
        // The last vote is counted at once: the result screen opens, Bob is out and one game is
        // recorded.
        GameManager game = VoteBobOut(g => { });
        Assert.Equal("PlayerResultScreen", TestGame.Screen());
        Assert.Equal("Bob", game.voteKilledPlayer.playerName);
        Assert.Equal(1, SaveData.Singleton.stats.gamesPlayed);
    }

    [Fact]
    public void TheResultRevealsSidesWinnerAndGoalsInOrder()
    {
        // Bob moves between sides, ending Blue, and gains Infected and then Cured. Cid's override
        // needs Cid voted out and Dan's needs Bob voted out, so with Bob voted out Cid loses and
        // Dan wins.
        GameManager game = VoteBobOut(g =>
        {
            Player bob = TestGame.Player("Bob");
            Player cid = TestGame.Player("Cid");
            bob.SetFaction(Faction.Blue);
            bob.SetFaction(Faction.Red);
            bob.AddStatusEffect("Infected");
            bob.AddStatusEffect("Cured");
            bob.SetFaction(Faction.Blue);
            cid.AddStatusEffect("Strain");
            cid.SetOverrideWinCondition(player => g.voteKilledPlayer == player);
            Player dan = TestGame.Player("Dan");
            dan.AddStatusEffect("Grudge");
            dan.AddStatusTarget("Grudge", bob);
            dan.SetOverrideWinCondition(player => g.voteKilledPlayer == bob);
        });
        Animator logo = Host.CurrentScreen().transform.Find("FactionLogo").GetComponent<Animator>();
        bool initiallyRed = game.voteKilledPlayer.playerInitialFaction == Faction.Red;

        List<bool> shownRed = new List<bool>();
        // Six seconds in steps of 0.1 s. A value is recorded only while StartFlipping is set and
        // only when it differs from the last one. So the list holds each side once in turn: the
        // starting side, the other side, then the starting side again.
        for (int frame = 0; frame < 60; frame++)
        {
            Frame.Step(0.1f);
            if (logo.IsTriggerSet("StartFlipping") && (shownRed.Count == 0 || shownRed.Last() != logo.GetBool("IsRed")))
                shownRed.Add(logo.GetBool("IsRed"));
        }
        Assert.Equal(new[] { initiallyRed, !initiallyRed, initiallyRed }, shownRed);

        // Line gives the index of the first line containing the text. The checks are: statuses
        // appear in the order gained, the Red win text is shown, Cid is listed before Dan, and two
        // lines below each player's name is their result.
        string result = Host.Run("wait 10");
        string[] lines = result.Split('\n');
        int Line(string text) => Array.FindIndex(lines, line => line.Contains(text));
        Assert.True(Line(game.GetStatusData("Infected")["Name"].AsString.ToUpper()) < Line(game.GetStatusData("Cured")["Name"].AsString.ToUpper()));
        Assert.Contains(Localizer.Singleton.GetString("RedWins"), result);
        Assert.True(Line("Player: CID") < Line("Player: DAN"));
        Assert.Contains(Localizer.Singleton.GetString("PlayerLost"), lines[Line("Player: CID") + 2]);
        Assert.Contains(Localizer.Singleton.GetString("PlayerWon"), lines[Line("Player: DAN") + 2]);
        // The Grudge goal is shown with its placeholders filled in.
        Assert.Contains("Goal: " + TextUtils.ReplacePlaceholders(game.GetStatusData("Grudge")["WinCondition"].AsString), result);
    }

    [Fact]
    public void HoldingRestartReturnsToTheStartScreen()
    {
        VoteBobOut(g => { });
        // Holding Restart on the finished results goes back to the start screen.
        Host.Run("wait 10");
        Host.Run("hold Restart");
        Assert.Equal("StartScreen", TestGame.Screen());

        Host.Run("start Fay Gus Hal Ivy Jon");
        // Inactive texts are included. The new overview lists the five names in order as "- Name",
        // and its first line starting with a digit begins "1. ".
        Text[] overview = TestGame.Get<Transform>(GameManager.Singleton, "overviewList").GetComponentsInChildren<Text>(true);
        Assert.Equal(new[] { "- Fay", "- Gus", "- Hal", "- Ivy", "- Jon" }, overview.Where(text => text.text.StartsWith("- ")).Select(text => text.text));
        Assert.StartsWith("1. ", overview.First(text => char.IsDigit(text.text[0])).text);
    }
}
