/*
 * Drives the menu and loading scenes through the Host helpers and checks what the player sees and
 * what is stored. It covers the loading delay, the cash shown, which levels the unlock keys open
 * and the moves between panels. It also covers buying and picking the second bus, where the chosen
 * bus starts, and the store and exit buttons. Each test sets prefs to its case and then starts the
 * game again through Menu or Level.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Host;

public class MenuTests
{
    [Fact]
    public void LoadingReachesTheMenuAndAsksForAnAdOnlyOnTheWayHome()
    {
        // The output spans the start, the level and the way home, and exactly one line asks for an
        // interstitial. The ad therefore belongs to going home, not to the first start.
        var output = Level(1, 1, "click Pause", "click Home", "wait 4");
        Assert.Equal("MainMenu", Engine.Scene);
        Assert.Equal(1, Count(output, "ShowCBorAdmobInterstitial"));

        // From a fresh start the loading screen still shows at 3.9 seconds and gives way to the
        // menu at 4, with no ad line.
        output = Capture(Game.Start) + Run("wait 3.9");
        Assert.Equal("Loading", Engine.Scene);
        output += Run("wait 0.1");
        Assert.Equal("MainMenu", Engine.Scene);
        Assert.DoesNotContain("Ad:", output);
    }

    [Fact]
    public void CashShowsAtLeastOneHundred()
    {
        // Cash below 100 is raised: a stored 0 is shown and saved as 100, while 450 is shown
        // unchanged.
        PlayerPrefs.SetInt("TotalCash", 0);
        Menu();
        Assert.Equal("100", Get<Text>("TotalCash").text);
        Assert.Equal(100, PlayerPrefs.GetInt("TotalCash"));

        PlayerPrefs.SetInt("TotalCash", 450);
        Menu();
        Assert.Equal("450", Get<Text>("TotalCash").text);
    }

    [Fact]
    public void EachUnlockKeyOpensItsOwnLevelAndLockedLevelsIgnoreTaps()
    {
        // Each round opens one level only. A level button must be enabled exactly when its key is
        // T, with the Unlocked or Locked sprite to match.
        for (int level = 2; level <= 15; level++)
        {
            for (int other = 2; other <= 15; other++)
            {
                PlayerPrefs.SetString(UnlockKey(other), other == level ? "T" : "F");
            }
            Menu("click Play", "click PlayButton");
            for (int other = 2; other <= 15; other++)
            {
                var button = Get<Button>("Level" + other);
                Assert.Equal(other == level, button.enabled);
                Assert.Equal(other == level ? "Unlocked" : "Locked", button.image.sprite.name);
            }
        }

        // After the loop only level 15 is open, so tapping Level2 must leave the scene and the
        // stored Level of 1 unchanged. The output must then report that nothing happened.
        PlayerPrefs.SetInt("Level", 1);
        var output = Run("click Level2");
        Assert.Contains("Nothing happened", output);
        Assert.Equal("MainMenu", Engine.Scene);
        Assert.Equal(1, PlayerPrefs.GetInt("Level"));
    }

    [Fact]
    public void PlayAndBackMoveBetweenThePanels()
    {
        Menu("click Play");
        Assert.Null(Shown("MainMenuPanel"));
        Assert.NotNull(Shown("BusSelectionPanel"));
        Assert.True(Get<Animator>("MainCamera").GetBool("BusSelection"));

        Run("click PlayButton");
        Assert.NotNull(Shown("LevelsPanel"));
        Assert.Null(Shown("BusSelectionPanel"));

        Run("click Back");
        Assert.NotNull(Shown("BusSelectionPanel"));
        Assert.Null(Shown("LevelsPanel"));

        Run("click Back");
        Assert.NotNull(Shown("MainMenuPanel"));
        Assert.Null(Shown("BusSelectionPanel"));
        Assert.False(Get<Animator>("MainCamera").GetBool("BusSelection"));
    }

    [Fact]
    public void NextBusShowsItsPriceUntilOwned()
    {
        // While bus 2 is not owned, its price of 500 shows and the play button is hidden. Once
        // ownership is stored, two NextBus clicks cycle back to Bus2, now with the play button and
        // no buy button.
        PlayerPrefs.SetInt("Bus2", 0);
        Menu("click Play", "click NextBus");
        Assert.NotNull(Shown("Bus2"));
        Assert.Null(Shown("Bus1"));
        Assert.Equal("500", Get<Text>("Price").text);
        Assert.Null(Shown("PlayButton"));

        PlayerPrefs.SetInt("Bus2", 1);
        Run("click NextBus");
        Assert.NotNull(Shown("Bus1"));
        Run("click NextBus");
        Assert.NotNull(Shown("Bus2"));
        Assert.NotNull(Shown("PlayButton"));
        Assert.Null(Shown("BuyButton"));
    }

    [Fact]
    public void BuyingBus2TakesThePriceOnlyWhenTheCashCoversIt()
    {
        PlayerPrefs.SetInt("Bus2", 0);
        PlayerPrefs.SetInt("TotalCash", 100);
        // 100 cash is short of 500, so the no-cash message is up at 1.9 seconds and gone at 2, and
        // neither cash nor ownership changes. With 650, buying leaves 650 - 500 = 150.
        Menu("click Play", "click NextBus", "click BuyButton", "wait 1.9");
        Assert.NotNull(Shown("NoCashMsg"));
        Assert.Equal(100, PlayerPrefs.GetInt("TotalCash"));
        Assert.Equal(0, PlayerPrefs.GetInt("Bus2"));
        Run("wait 0.1");
        Assert.Null(Shown("NoCashMsg"));

        PlayerPrefs.SetInt("TotalCash", 650);
        Run("click BuyButton");
        Assert.Equal(150, PlayerPrefs.GetInt("TotalCash"));
        Assert.Equal("150", Get<Text>("TotalCash").text);
        Assert.Equal(1, PlayerPrefs.GetInt("Bus2"));
        Assert.NotNull(Shown("NewBusUnlockMsg"));
        Assert.NotNull(Shown("PlayButton"));
        Assert.Null(Shown("BuyButton"));
    }

    [Fact]
    public void TheChosenBusStartsTheChosenLevelAtItsStartPoseInNeutral()
    {
        // With level 5 and bus 2, the bus stands at the level's first child and starts in neutral,
        // and neither the other bus nor level 1 is shown.
        Level(5, 2);
        Assert.Equal("GamePlay", Engine.Scene);
        Assert.Null(Shown("Bus1"));
        Assert.Null(Shown("Level1"));
        Assert.Equal(Shown("Level5").transform.GetChild(0).position, Shown("Bus2").transform.position);
        Assert.True(Get<RCC_CarControllerV3>("Bus2").NGear);
    }

    [Fact]
    public void ExitStopsAndRateUsAndMoreGamesWriteTheStoreAddresses()
    {
        // Rate us and more games each write an Open URL line with a store address, and Exit sets
        // the quit flag. Rate us on the completion panel writes a store address too.
        var output = Menu("click RateUs", "click MoreGames", "click Exit");
        Assert.Contains("Open URL: market://details?id=com.samplestudio.busdrivinghillclimb", output);
        Assert.Contains("Open URL: https://play.google.com/store/apps/developer?id=Sample+Studio", output);
        Assert.True(Engine.Quitting);

        output = Complete(1) + Run("click RateUs");
        Assert.Contains("Open URL: market://details?id=", output);
    }
}
