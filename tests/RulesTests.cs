using System.Linq;
using UnityEngine;
using Xunit;

public class SeedingTests
{
    static readonly string[] Five = { "ann", "bob", "cid", "dan", "eve" };
    static readonly string[] Nine = { "ann", "bob", "cid", "dan", "eve", "fay", "gus", "hal", "ivy" };

    [Fact]
    public void AThirdOfTheTableRoundedUpIsRed()
    {
        GameManager game = TestGame.Launch();
        Assert.True(game.StartGame(Five));
        Assert.Equal(2, game.GetRedCount());
        Assert.Equal(2, game.GetInfectedCount());

        game.AddBoughtPack("Pack01");
        Assert.True(game.StartGame(Nine));
        Assert.Equal(3, game.GetRedCount());
        Assert.Equal(6, game.GetPlayers().Count(player => player.playerFaction == Faction.Blue));
    }

    [Fact]
    public void EachSideGetsOneSpecialRoleUnlessRolesAreOff()
    {
        GameManager game = TestGame.Launch();
        game.AddBoughtPack("Pack01");
        game.SetRoleSelectionMode(RoleSelection.Balanced);
        Assert.True(game.StartGame(Nine));

        var special = game.GetPlayers().Select(player => (player, role: RoleOf(game, player))).Where(pair => pair.role.Contains("Special")).ToArray();
        Assert.Equal(2, special.Length);
        Assert.Contains(special, pair => pair.player.playerFaction == Faction.Blue);
        Assert.Contains(special, pair => pair.player.playerFaction == Faction.Red);
        foreach (var pair in special)
        {
            Assert.Equal(pair.player.playerInitialFaction.ToString(), pair.role["Faction"].AsString);
            Assert.NotEmpty(pair.player.StatusEffects);
        }

        game.SetRoleSelectionMode(RoleSelection.Off);
        Assert.True(game.StartGame(Nine));
        Assert.All(game.GetPlayers(), player => Assert.False(RoleOf(game, player).Contains("Special")));
        Assert.All(game.GetPlayers(), player => Assert.Empty(player.StatusEffects));
    }

    static PropertyTable RoleOf(GameManager game, Player player)
    {
        game.activePlayer = player;
        return game.GetActivePlayerRoleData();
    }

    [Fact]
    public void TheDeckHoldsAnEventPerPlayerWithFewHiddenOnes()
    {
        GameManager game = TestGame.Launch();
        game.AddBoughtPack("Pack01");
        Assert.True(game.StartGame(Nine));
        Assert.Equal(9, game.EventDeck.Distinct().Count());
        Assert.InRange(game.EventDeck.Count(e => e["Hidden"].AsBool), 0, 2);
        Assert.All(game.GetPlayers(), player => Assert.Contains(player.GetLastEvent(), game.EventDeck));
        Assert.Equal(9, game.GetPlayers().Select(player => player.GetLastEvent()).Distinct().Count());

        // With fewer enabled events than players only the deck's public events go round again, so a
        // hidden one reaches one player; with no public event someone would get none.
        foreach (PropertyTable eventData in game.EventData)
            eventData["Banned"].AsBool = eventData.ID != "Brig" && eventData.ID != "Infatuation";
        Assert.True(game.StartGame(Five));
        Assert.Equal(2, game.EventDeck.Count);
        Assert.Equal(1, game.GetPlayers().Count(player => player.GetLastEvent().ID == "Infatuation"));
        Assert.Equal(4, game.GetPlayers().Count(player => player.GetLastEvent().ID == "Brig"));
        game.GetEventData("Brig")["Banned"].AsBool = true;
        Assert.False(game.StartGame(Five));
    }

    [Fact]
    public void StartGameRefusesABadTableAndChangesNothing()
    {
        GameManager game = TestGame.Launch();
        Assert.False(game.StartGame(new[] { "ann", "bob", " ", "cid", "dan" }));
        Assert.False(game.StartGame(Nine.Take(8).ToArray()));
        foreach (PropertyTable eventData in game.EventData)
            eventData["Banned"].AsBool = true;
        Assert.False(game.StartGame(Five));

        Host.Wait(0.5f);
        Assert.Empty(game.GetPlayers());
        Assert.Equal(0, SaveData.Singleton.stats.gamesStarted);
        Assert.Equal("StartScreen", TestGame.Screen());
    }

    [Fact]
    public void ActivePlayerGoesRoundTheTableOnce()
    {
        GameManager game = TestGame.Start();
        Player[] players = game.GetPlayers();
        Assert.Equal(new[] { "Ann", "Bob", "Cid", "Dan", "Eve" }, players.Select(player => player.playerName));
        Assert.Same(players[0], game.activePlayer);
        for (int i = 1; i < 5; i++)
        {
            Assert.True(game.PopNewActivePlayer());
            Assert.Same(players[i], game.activePlayer);
        }
        Assert.False(game.PopNewActivePlayer());
        Assert.Same(players[0], game.activePlayer);
    }
}

public class VoteTests
{
    [Fact]
    public void VotesWeighByVotingPowerLessProtection()
    {
        GameManager game = TestGame.Start();
        Player[] p = game.GetPlayers();
        game.AddVotingPower(p[0], 1);
        game.VoteForPlayer(p[1], p[0]);
        game.VoteForPlayer(p[2], p[3]);
        game.VoteForPlayer(p[2], p[4]);
        game.VoteForPlayer(p[2]);
        p[2].ProtectFromVote();
        p[2].ProtectFromVote();
        game.CountVotes();
        Assert.Same(p[1], game.voteKilledPlayer);
        Assert.Equal(1, SaveData.Singleton.stats.gamesPlayed);
    }

    [Fact]
    public void SilencedAndSecondVotesAreIgnored()
    {
        GameManager game = TestGame.Start();
        Player[] p = game.GetPlayers();
        game.SilencePlayer(p[0]);
        game.VoteForPlayer(p[3], p[2]);
        game.VoteForPlayer(p[1], p[2]);
        game.VoteForPlayer(p[1], p[0]);
        game.VoteForPlayer(p[1], p[4]);
        game.VoteForPlayer(p[3], p[1]);
        game.CountVotes();
        Assert.Equal(3, game.Votes.Count);
        Assert.Same(p[3], game.voteKilledPlayer);
    }

    [Fact]
    public void ATieVotesOutTheHuntersTargetOnlyWhenItLeads()
    {
        GameManager game = TestGame.Start();
        Player[] p = game.GetPlayers();
        game.CountVotes();
        Assert.Null(game.voteKilledPlayer);

        game.VoteForPlayer(p[1], p[0]);
        game.VoteForPlayer(p[3], p[2]);
        game.hunterTarget = p[4];
        game.CountVotes();
        Assert.Null(game.voteKilledPlayer);

        game.hunterTarget = p[3];
        game.CountVotes();
        Assert.Same(p[3], game.voteKilledPlayer);
    }
}

public class PurchaseGateTests
{
    [Fact]
    public void PremiumEventsAndRolesWaitForTheirPack()
    {
        GameManager game = TestGame.Launch();
        PropertyTable premiumEvent = game.GetEventData(game.eventSets["Pack01"][0]);
        PropertyTable freeEvent = game.GetEventData(game.eventSets["Basic"][0]);
        PropertyTable premiumRole = game.RoleData.First(role => role["Pack"].AsString == "Pack01");
        PropertyTable freeRole = game.RoleData.First(role => role.ID == "LoyalBlue");

        Assert.False(game.IsEventEnabled(premiumEvent));
        Assert.True(game.IsEventEnabled(freeEvent));
        freeEvent["Banned"].AsBool = true;
        Assert.False(game.IsEventEnabled(freeEvent));
        Assert.True(game.HasPurchasedEvent(freeEvent));

        freeRole["Banned"].AsBool = true;
        game.SetRoleSelectionMode(RoleSelection.Off);
        Assert.False(game.IsRoleEnabled(freeRole));
        game.SetRoleSelectionMode(RoleSelection.Balanced);
        Assert.True(game.IsRoleEnabled(freeRole));
        Assert.False(game.IsRoleEnabled(premiumRole));
        game.SetRoleSelectionMode(RoleSelection.Custom);
        Assert.False(game.IsRoleEnabled(freeRole));

        game.AddBoughtPack("Pack01");
        Assert.True(game.IsEventEnabled(premiumEvent));
        Assert.True(game.IsRoleEnabled(premiumRole));
    }
}

public class SaveAndTextTests
{
    [Fact]
    public void ConfigAndStatsAreReadBackAfterARestart()
    {
        GameManager game = TestGame.Launch();
        game.SetRoleSelectionMode(RoleSelection.Custom);
        game.GetEventData("Brig")["Banned"].AsBool = true;
        game.RoleData.First(role => role.ID == "LoyalRed")["Banned"].AsBool = true;
        Assert.True(game.StartGame(new[] { "ann", "bob", "cid", "dan", "eve" }));
        game.CountVotes();

        game = TestGame.Launch(keepSave: true);
        Assert.Equal(RoleSelection.Custom, game.roleSelection);
        Assert.True(game.GetEventData("Brig")["Banned"].AsBool);
        Assert.False(game.GetEventData("Power")["Banned"].AsBool);
        Assert.True(game.RoleData.First(role => role.ID == "LoyalRed")["Banned"].AsBool);
        Assert.Equal(new[] { "ann", "bob", "cid", "dan", "eve" }, SaveData.Singleton.config.lastPlayerList);
        SavedStats stats = SaveData.Singleton.stats;
        Assert.Equal((2, 1, 1), (stats.timesLaunched, stats.gamesStarted, stats.gamesPlayed));

        Host.Run("start");
        Assert.Equal(new[] { "Ann", "Bob", "Cid", "Dan", "Eve" }, game.GetPlayers().Select(player => player.playerName));
    }

    [Fact]
    public void MissingKeysReadAsEmptyAndAreNotCreated()
    {
        PropertyTable table = PropertyTable.Load("[{\"ID\":\"A\",\"Hidden\":true,\"Category\":2}]")[0];
        Assert.Equal((true, 2, "A"), (table["Hidden"].AsBool, table["Category"].AsInt, table["ID"].AsString));
        Assert.Equal((string.Empty, 0, false), (table["Name"].AsString, table["Name"].AsInt, table["Name"].AsBool));
        Assert.False(table.Contains("Name"));
        table["Name"].AsString = "x";
        Assert.True(table.Contains("Name"));
    }

    [Fact]
    public void PlaceholdersNameOnlyThePlayersThatAreSet()
    {
        GameManager game = TestGame.Start();
        game.targetPlayer = game.GetPlayers()[1];
        Assert.Equal("Ann sees Bob, not {target2}", TextUtils.ReplacePlaceholders("{player} sees {target}, not {target2}"));
        Assert.Equal("{player} sees {target}", TextUtils.ReplacePlaceholders("{player} sees {target}", false));
    }
}
