using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Single() throws unless exactly one live object of type T exists, so both a missing menu and
    /// a duplicate one fail the test here.
    /// </summary>
    static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Single();
    }

    /// <summary>
    /// Expected labels are looked up by key, so the assertions depend on which key the game shows,
    /// not on its wording.
    /// </summary>
    static string Text(string key)
    {
        return Localizer.Singleton.GetString(key);
    }

    /// <summary>
    /// Captures only what the action writes to Console.Out. The finally puts the previous writer
    /// back even when the action throws. Debug output goes to standard error and is never captured
    /// here.
    /// </summary>
    static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try { action(); }
        finally { Console.SetOut(console); }
        return printed.ToString();
    }

    [Fact]
    public void EventMenuSelectsBansAndAppliesPresets()
    {
        // Before Pack01 is bought, a hidden event can be selected and shows its description with a
        // purchase label but no ban button. "Nothing named" is what the host answers for a target
        // that isn't present.
        GameManager game = TestGame.Launch();
        Host.Run("click EventMenuTab");
        Host.Run("click EventMenu/" + game.GetEventData("HiddenOneRandom")["Name"].AsString);
        string shown = Host.Run("show EventMenu");
        Assert.Contains("SelectedDescription: " + Text("EventHidden") + " - ", shown);
        Assert.Contains("BuyDescriptionLabel", shown);
        Assert.StartsWith("Nothing named", Host.Run("click EventMenu/BanButton"));

        // Swap is shown dimmed. Calling its ban toggle from code while it is locked opens the buy
        // popup instead, and the popup's label shows in the full "show".
        Host.Run("click EventMenu/Swap");
        Assert.Contains("SelectedImage: [Swap] (dimmed)", Host.Run("show EventMenu"));
        Find<EventMenu>().ToggleSelectedEventBan();
        Assert.Contains("BuyButtonLabel: " + Text("BuyButton"), Host.Run("show"));

        // With the pack added, the ban button exists and sets Brig's Banned flag. The button then
        // offers EventEnable and Brig's name is dimmed.
        game.AddBoughtPack("Pack01");
        Host.Run("click EventMenuTab");
        Host.Run("click EventMenu/Brig");
        Host.Run("click EventMenu/BanButton");
        Assert.True(game.GetEventData("Brig")["Banned"].AsBool);
        shown = Host.Run("show EventMenu");
        Assert.Contains("BanButtonLabel: " + Text("EventEnable"), shown);
        Assert.Contains("Name: Brig (dimmed)", shown);

        // The Beginner preset bans exactly the events outside its set, so each event's Banned flag
        // must equal "not in the set". The preset is then marked as selected.
        Host.Run("click EventMenu/Beginner");
        Assert.All(game.EventData, e => Assert.Equal(!game.eventSets["Beginner"].Contains(e.ID), e["Banned"].AsBool));
        Assert.Contains("Name: Beginner (selectedText)", Host.Run("show EventMenu"));
        // Toggling the selected event's ban makes the bans differ from the preset whichever way
        // the flag goes, so Beginner is shown unselected again.
        Host.Run("click EventMenu/BanButton");
        Assert.Contains("Name: Beginner (unselectedText)", Host.Run("show EventMenu"));
    }

    [Fact]
    public void RolesMenuSetsTheModeAndGatesBans()
    {
        GameManager game = TestGame.Launch();
        Host.Run("click RolesMenuTab");
        Host.Run("click Custom");
        // The mode is stored in the saved config as its int value. At this point the ban button is
        // not present.
        Assert.Equal((int)RoleSelection.Custom, SaveData.Singleton.config.roleSelection);
        Assert.Contains("ModeDescription: " + Text("RoleSelectionCustom"), Host.Run("show RolesMenu"));
        Assert.StartsWith("Nothing named", Host.Run("click RolesMenu/BanButton"));

        // A role from Pack01 is locked: toggling its ban opens the buy prompt rather than banning
        // it.
        PropertyTable premium = game.RoleData.First(role => role["Pack"].AsString == "Pack01");
        Host.Run("click RolesMenu/" + premium["Name"].AsString);
        Find<RolesMenu>().ToggleSelectedRoleBan();
        Assert.Contains("BuyButtonLabel", Host.Run("show"));

        game.AddBoughtPack("Pack01");
        // After the pack is added, reopening the tab shows the ban button offering EventDisable,
        // and clicking it bans the Pack01 role. Switching to Balanced removes the ban button
        // entirely.
        Assert.Contains("BanButtonLabel: " + Text("EventDisable"), Host.Run("click RolesMenuTab"));
        Host.Run("click RolesMenu/BanButton");
        Assert.True(premium["Banned"].AsBool);
        Host.Run("click Balanced");
        Assert.Equal(RoleSelection.Balanced, game.roleSelection);
        Assert.StartsWith("Nothing named", Host.Run("click RolesMenu/BanButton"));
    }

    [Fact]
    public void ReferencesFollowEachNewDeckAndRoleMode()
    {
        GameManager game = TestGame.Launch();
        RectTransform statuses = TestGame.Get<RectTransform>(Find<ReferenceMenu>(), "statusLayout");
        // The status reference holds one row for each status that has a Description and isn't
        // marked DoNotDisplay.
        Assert.Equal(game.StatusData.Count(status => status.Contains("Description") && !status["DoNotDisplay"].AsBool), statuses.childCount);

        game.AddBoughtPack("Pack01");
        // In a nine-player game with Pack01 added, no roles reference exists. In the deck
        // reference, an event's name appears after the hidden-events banner exactly when that
        // event is marked Hidden.
        Assert.True(game.StartGame(new[] { "ann", "bob", "cid", "dan", "eve", "fay", "gus", "hal", "ivy" }));
        Host.Wait(0.5f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<RolesReference>());
        string deck = Host.Run("click EventReferenceTab");
        string afterBanner = deck.Substring(deck.IndexOf("Banner: " + Text("HiddenEventTitle")));
        foreach (PropertyTable eventData in game.EventDeck)
            Assert.Equal(eventData["Hidden"].AsBool, afterBanner.Contains("Name: " + eventData["Name"].AsString));

        // In Custom mode with LoyalRed banned, the five-player roles reference leaves LoyalRed out
        // and keeps LoyalBlue. The event panel holds five tiles, or six when the deck has a hidden
        // event.
        game.SetRoleSelectionMode(RoleSelection.Custom);
        game.RoleData.First(role => role.ID == "LoyalRed")["Banned"].AsBool = true;
        Assert.True(game.StartGame(new[] { "ann", "bob", "cid", "dan", "eve" }));
        Host.Wait(0.5f);
        string roles = Host.Run("click RolesReferenceTab");
        Assert.DoesNotContain(game.RoleData.First(role => role.ID == "LoyalRed")["Name"].AsString, roles);
        Assert.Contains(game.RoleData.First(role => role.ID == "LoyalBlue")["Name"].AsString, roles);
        int tiles = Host.Run("show EventReferencePanel").Split('\n').Count(line => line.StartsWith("  Name: "));
        Assert.Equal(5 + (game.EventDeck.Any(e => e["Hidden"].AsBool) ? 1 : 0), tiles);
    }

    [Fact]
    public void PauseStopsTimeUntilResumed()
    {
        TestGame.Launch();
        // Pausing sets timeScale to 0 and resuming sets it back to 1. TrimEnd drops the trailing
        // newline, so each Equal checks that the sheet holds only that one label line.
        Host.Run("click Pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("  ResumeLabel: " + Text("Resume"), Host.Run("show ReferenceSheet").TrimEnd());
        Host.Run("click Resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("  PauseLabel: " + Text("Pause"), Host.Run("show ReferenceSheet").TrimEnd());
    }

    [Fact]
    public void ADeclinedPurchaseBlocksInputUntilTheErrorCloses()
    {
        GameManager game = TestGame.Launch();
        Host.Run("click EventMenuTab");
        // BuyPack is called directly. The store answers on a later frame, so right after the call
        // the popup shows the waiting label and the host refuses the click with "Input is
        // blocked.".
        Host.Run("click EventMenu/BuyDescription");
        Find<BuyPackPopup>().BuyPack();
        Assert.Contains("BuyButtonLabel: " + Text("BuyButtonWaiting"), Host.Run("show BuyPackPopup"));
        Assert.Equal("Input is blocked.", Host.Run("click EventMenuTab").Split('\n')[0]);

        // After the PaymentDeclined answer, the BuyErrorTitle error is shown and input is still
        // blocked. The price reads PricePlaceholder because the store's price string is empty by
        // default. No restore button appears and the pack stays unbought.
        string shown = Host.Run("show");
        Assert.Contains("Text: " + Text("BuyErrorTitle"), shown);
        Assert.Contains("Price: " + Text("PricePlaceholder"), shown);
        Assert.Contains("(input blocked)", shown);
        Assert.DoesNotContain("RestoreButton", shown);
        Assert.False(game.HasBoughtPack("Pack01"));

        // Closing the error lifts the input block.
        Host.Run("click ErrorCloser");
        Assert.DoesNotContain("(input blocked)", Host.Run("show"));

        // The store stays set up when the scene is loaded again; the new shop still hears its answer.
        SceneManager.LoadSceneAsync("MainScene");
        Host.Wait(1f);
        Host.Run("click EventMenuTab");
        Host.Run("click EventMenu/BuyDescription");
        Find<BuyPackPopup>().BuyPack();
        // The decline of the second purchase shows up within the half-second wait.
        Assert.Contains("Text: " + Text("BuyErrorTitle"), Host.Run("wait 0.5"));
    }

    [Fact]
    public void AnApprovedPurchaseUnlocksThePack()
    {
        GameManager game = TestGame.Launch();
        // ApprovePurchases is read when the purchase starts, so it must be set before clicking
        // BuyButton. PriceString is what the popup shows as the price. Once approved, the store
        // gives the product a receipt and calls ProcessPurchase, which ends in BuyPostText with
        // input free, and a nine-player game then starts.
        UnityPurchasing.ApprovePurchases = true;
        UnityPurchasing.PriceString = "2.00";
        Host.Run("click EventMenuTab");
        Assert.Contains("Price: 2.00", Host.Run("click EventMenu/BuyDescription"));
        Host.Run("click BuyButton");
        string shown = Host.Run("show");
        Assert.Contains("Text: " + Text("BuyPostText"), shown);
        Assert.DoesNotContain("(input blocked)", shown);
        Assert.True(game.StartGame(new[] { "ann", "bob", "cid", "dan", "eve", "fay", "gus", "hal", "ivy" }));
    }

    [Fact]
    public void TheReviewPromptComesEveryFewGamesUntilAnswered()
    {
        TestGame.Launch();
        // A fresh save gives no prompt. With two games played and saved, a relaunch shows it.
        // Dismiss hides it within two seconds and records reviewDismissed.
        Assert.DoesNotContain(Text("ReviewText"), Host.Run("show"));
        SaveData.Singleton.stats.gamesPlayed = 2;
        SaveData.Singleton.SaveStats();

        TestGame.Launch(keepSave: true);
        Assert.Contains(Text("ReviewText"), Host.Run("show"));
        Host.Run("click Dismiss");
        Assert.DoesNotContain(Text("ReviewText"), Host.Run("wait 2"));
        Assert.True(SaveData.Singleton.stats.reviewDismissed);

        // With the flag cleared, five games gives no prompt and six gives one again. Clicking
        // Review prints its URL, and after a further relaunch reviewDismissed reads true.
        SaveData.Singleton.stats.reviewDismissed = false;
        SaveData.Singleton.stats.gamesPlayed = 5;
        SaveData.Singleton.SaveStats();
        TestGame.Launch(keepSave: true);
        Assert.DoesNotContain(Text("ReviewText"), Host.Run("show"));
        SaveData.Singleton.stats.gamesPlayed = 6;
        SaveData.Singleton.SaveStats();
        TestGame.Launch(keepSave: true);
        Assert.Contains("Open URL: www.app-site.example", Printed(() => Host.Run("click Review")));
        TestGame.Launch(keepSave: true);
        Assert.True(SaveData.Singleton.stats.reviewDismissed);
    }

    [Fact]
    public void SoundTogglesAndFeedbackOpensItsPage()
    {
        GameManager game = TestGame.Launch();
        // The first click mutes the audio player and the label then reads SoundOn; the second
        // click unmutes it and the label reads SoundOff. Joining the click output with the show
        // output lets the label be found in either. Feedback's URL goes to standard output, which
        // Printed captures.
        Assert.Contains("SoundLabel: " + Text("SoundOn"), Host.Run("click Sound") + Host.Run("show Sound"));
        Assert.True(game.audioPlayer.mute);
        Host.Run("click Sound");
        Assert.False(game.audioPlayer.mute);
        Assert.Contains("SoundLabel: " + Text("SoundOff"), Host.Run("show Sound"));
        Assert.Contains("Open URL: https://www.game-site.example/feedback", Printed(() => Host.Run("click Feedback")));
    }
}
