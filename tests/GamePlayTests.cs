/*
 * Plays the game scene through the Host helpers and asserts on objects found by name, stored
 * prefs, the time scale and ad lines counted in the captured output. The Host helpers start the
 * game, pick a bus and level on the menu, then send text commands. Level settings are checked to
 * repeat every four levels and to follow each level's time limit. Within a test, each Run acts on
 * the state the earlier commands left, so their order matters.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Host;

public class GamePlayTests
{
    /// <summary>
    /// Levels 1, 2 and 4 allow 180 seconds and level 3 allows 160, so one second in, the clock
    /// reads 02:59 or 02:39. Only level 1 shows the pointer, and it is gone five seconds in.
    /// </summary>
    [Theory]
    [InlineData(1, "GrassSky", "Grass1", "02:59")]
    [InlineData(2, "DesertSky", "Desert1", "02:59")]
    [InlineData(3, "SnowSky", "Snow1", "02:39")]
    [InlineData(4, "GrassSky", "Grass1", "02:59")]
    public void LevelSetupFollowsTheLevel(int level, string sky, string texture, string time)
    {
        Level(level, 1, "wait 1");
        Assert.Equal(sky, RenderSettings.skybox.name);
        Assert.Equal(texture, Get<Terrain>("Terrain").terrainData.splatPrototypes[0].texture.name);
        Assert.Equal(time, Get<Text>("Time").text);
        Assert.Equal(level == 3, Shown("Snow1") != null);
        Assert.Equal(level == 4, Shown("Rain1") != null);
        // Only the rain level dims the light to 0.3 and plays the sound on the Light object.
        Assert.Equal(level == 4 ? 0.3f : 1f, Get<Light>("Light").intensity);
        Assert.Equal(level == 4, Get<AudioSource>("Light").isPlaying);
        Assert.Equal(level == 1, Shown("Pointer") != null);
        Run("wait 4");
        Assert.Null(Shown("Pointer"));
    }

    [Fact]
    public void LevelsTakeGrassDesertSnowAndRainInTurn()
    {
        var skies = new[] { "GrassSky", "DesertSky", "SnowSky", "GrassSky" };
        for (int level = 1; level <= 15; level++)
        {
            Level(level, 1);
            // Level 7 gives (7 - 1) % 4 = 2, which is SnowSky, and 7 % 4 == 3 shows snow. Level 8
            // gives GrassSky again, with rain since 8 % 4 == 0.
            Assert.Equal(skies[(level - 1) % 4], RenderSettings.skybox.name);
            Assert.Equal(level % 4 == 3, Shown("Snow1") != null);
            Assert.Equal(level % 4 == 0, Shown("Rain1") != null);
        }
    }

    [Fact]
    public void CountdownEndsInTheFailPanel()
    {
        // Level 12 allows 150 seconds, so after 25 the clock shows 02:05 and no fail ad line has
        // been written yet. The next 125 seconds reach zero.
        var output = Level(12, 1, "wait 25");
        Assert.Equal("02:05", Get<Text>("Time").text);
        Assert.Equal(0, Count(output, "ShowUnityAdmobOrCB"));

        output = Run("wait 125");
        Assert.NotNull(Shown("FailPanel"));
        Assert.Null(Shown("PlayPanel"));
        Assert.Equal("00:00", Shown("PlayUI").GetComponent<PlayUI>().TimeText.text);
        // Running out of time must write exactly one ad request line and stop time.
        Assert.Equal(1, Count(output, "ShowUnityAdmobOrCB"));
        Assert.Equal(0f, Time.timeScale);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void DriveAndReverseSetTheGearOfTheChosenBus(int bus)
    {
        // Reverse sets gear -1 and leaves neutral in semi-automatic mode on whichever bus was
        // chosen. Drive then sets gear 0, and each button's sprite swaps between its Glow and
        // Simple forms.
        Level(1, bus, "click Reverse");
        var car = Get<RCC_CarControllerV3>("Bus" + bus);
        Assert.Equal(-1, car.currentGear);
        Assert.False(car.NGear);
        Assert.True(car.semiAutomaticGear);
        Assert.Equal("DriveSimple", Get<Image>("Drive").sprite.name);
        Assert.Equal("ReverseGlow", Get<Image>("Reverse").sprite.name);

        Run("click Drive");
        Assert.Equal(0, car.currentGear);
        Assert.Equal("DriveGlow", Get<Image>("Drive").sprite.name);
        Assert.Equal("ReverseSimple", Get<Image>("Reverse").sprite.name);
    }

    [Fact]
    public void WipersClearTheRainAndLetItBack()
    {
        // Level 4 is a rain level. With the wipers on, the overlay alpha falls into 0.05..0.15
        // within 1.2 seconds, and after they are turned off it climbs back into 0.5..0.7 within
        // one second. The animator bool keeps the name ViperOn.
        Level(4, 1, "click WiperButton", "wait 1.2");
        Assert.True(Get<Animator>("Wiper").GetBool("ViperOn"));
        Assert.True(Shown("WiperButton").transform.Find("Glow").gameObject.activeSelf);
        Assert.InRange(Get<SpriteRenderer>("RainOverlay").color.a, 0.05f, 0.15f);

        Run("click WiperButton", "wait 1");
        Assert.False(Get<Animator>("Wiper").GetBool("ViperOn"));
        Assert.False(Shown("WiperButton").transform.Find("Glow").gameObject.activeSelf);
        Assert.InRange(Get<SpriteRenderer>("RainOverlay").color.a, 0.5f, 0.7f);
    }

    [Fact]
    public void HeadlightsCameraAndControlStyleToggle()
    {
        Level(1, 1, "click LightsButton");
        Assert.NotNull(Shown("HeadLights"));
        Assert.True(Shown("LightsButton").transform.Find("Glow").gameObject.activeSelf);
        Run("click LightsButton");
        Assert.Null(Shown("HeadLights"));
        Assert.False(Shown("LightsButton").transform.Find("Glow").gameObject.activeSelf);

        Run("click Camera");
        Assert.Null(Shown("TpsCamera"));
        Assert.NotNull(Shown("FpsCamera"));
        Run("click Camera");
        Assert.NotNull(Shown("TpsCamera"));
        Assert.Null(Shown("FpsCamera"));

        // The button's sprite names the other style: with steering wheel control active it shows
        // Arrows, and in touch screen mode it shows SteeringWheel.
        Run("click ChangeControl");
        Assert.Equal(RCC_Settings.MobileController.SteeringWheel, RCC.mobileController);
        Assert.Equal("Arrows", Get<Image>("ChangeControl").sprite.name);
        Run("click ChangeControl");
        Assert.Equal(RCC_Settings.MobileController.TouchScreen, RCC.mobileController);
        Assert.Equal("SteeringWheel", Get<Image>("ChangeControl").sprite.name);
    }

    [Fact]
    public void PauseStopsTimeAndResumeRestartsIt()
    {
        // Five seconds while paused must not move the clock off 02:59; after Resume, one second
        // brings it to 02:58.
        Level(1, 1, "wait 1", "click Pause", "wait 5");
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(Shown("PausePanel"));
        Assert.Null(Shown("PlayPanel"));
        Assert.Equal("02:59", Shown("PlayUI").GetComponent<PlayUI>().TimeText.text);

        Run("click Resume", "wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Shown("PausePanel"));
        Assert.Equal("02:58", Get<Text>("Time").text);
    }

    [Fact]
    public void SceneButtonsLoadTheRightSceneAndLevel()
    {
        // Replay reloads GamePlay on the same level and restores the time scale. Home goes to the
        // Loading scene and sets PlayUI.IsHomeClick.
        Level(2, 1, "click Pause", "click Replay");
        Assert.Equal("GamePlay", Engine.Scene);
        Assert.NotNull(Shown("Level2"));
        Assert.Equal(1f, Time.timeScale);

        Run("click Pause", "click Home");
        Assert.Equal("Loading", Engine.Scene);
        Assert.True(PlayUI.IsHomeClick);

        Complete(2);
        // After a completed level, NextLevel returns to the main menu already on the bus selection
        // panel.
        Run("click NextLevel");
        Assert.Equal("MainMenu", Engine.Scene);
        Assert.NotNull(Shown("BusSelectionPanel"));
        Assert.Null(Shown("MainMenuPanel"));

        Complete(2);
        // The stored Level is overwritten with 7 before Replay, yet level 2 must load and 2 must
        // be stored again, so the stored 7 must not decide the level.
        PlayerPrefs.SetInt("Level", 7);
        Run("click Replay");
        Assert.NotNull(Shown("Level2"));
        Assert.Equal(2, PlayerPrefs.GetInt("Level"));
    }

    [Fact]
    public void ParkingAtTheStopPicksUpAndLeavingEarlyEmptiesTheBar()
    {
        // One second at the stop fills half the bar, so a full bar takes about two seconds.
        // Leaving resets it to zero and keeps the stop marker.
        Level(1, 1, "move Bus1 0 0 39", "stay PickPoint 1");
        var bar = Get<GamePlay>("Bus1").parkingImage;
        Assert.InRange(bar.fillAmount, 0.49f, 0.51f);
        Run("leave PickPoint");
        Assert.Equal(0f, bar.fillAmount);
        Assert.NotNull(Shown("Stop"));

        // A full bar with the bus at z 39 snaps it to the stop at z 40, freezes its body and opens
        // the doors. It also starts the first passenger walking, whose position must change within
        // half a second.
        Run("stay PickPoint 2.1");
        Assert.Null(Shown("Stop"));
        Assert.Equal(Shown("Bus1").transform.position, new Vector3(0f, 0f, 40f));
        Assert.True(Get<Rigidbody>("Bus1").isKinematic);
        Assert.True(Get<Animator>("Doors").GetBool("DoorOpen"));
        Assert.True(Get<Animator>("Female1").GetBool("Walk"));
        var start = Shown("Female1").transform.position;
        Run("wait 0.5");
        Assert.NotEqual(start, Shown("Female1").transform.position);
    }

    [Fact]
    public void PassengersTakeTheirSeatsAndTheLastFreesTheBus()
    {
        // After boarding, passenger i sits at Seat i + 1 with that seat's position and rotation:
        // Male1 at Seat1, Male2 at Seat2, Female1 at Seat3. The doors close, the bus can move
        // again and the drop point appears.
        Level(1, 1, "move Bus1 0 0 40", "stay PickPoint 3", "wait 6", "move Bus1 0 0 100");
        var names = new[] { "Male1", "Male2", "Female1" };
        for (int i = 0; i < names.Length; i++)
        {
            var passenger = Shown(names[i]).transform;
            var seat = Shown("Seat" + (i + 1)).transform;
            Assert.Equal(seat.position, passenger.position);
            Assert.Equal(seat.rotation, passenger.rotation);
            Assert.True(passenger.GetComponent<Animator>().GetBool("Sit"));
        }
        Assert.False(Get<Animator>("Doors").GetBool("DoorOpen"));
        Assert.False(Get<Rigidbody>("Bus1").isKinematic);
        Assert.NotNull(Shown("DropPoint"));

        // Leaving the drop point after half a second empties the bar without completing the level.
        Run("stay DropPoint 0.5", "leave DropPoint");
        Assert.Equal(0f, Get<GamePlay>("Bus1").parkingImage.fillAmount);
        Assert.Null(Shown("CompletePanel"));
    }

    [Fact]
    public void DropOffPaysTheTimeLeftAndUnlocksTheNextLevel()
    {
        // Time limit in seconds for each level from 1 to 15, as the completion pay reveals it.
        var limits = new[] { 180, 180, 160, 180, 220, 160, 160, 180, 280, 160, 260, 150, 160, 260, 160 };
        var elapsed = 0;
        for (int level = 1; level <= 15; level++)
        {
            // Every unlock key from 2 to 15 is set to F first, so any T found afterwards comes
            // from this completion or from Level unlocking the level played.
            for (int other = 2; other <= 15; other++)
            {
                PlayerPrefs.SetString(UnlockKey(other), "F");
            }
            PlayerPrefs.SetInt("TotalCash", 200);
            var output = Complete(level);
            var left = Get<PlayUI>("PlayUI").TimeText.text.Split(':');
            // Pay is ten per second left: 02:30 left is 150 seconds and pays 1500.
            var earned = (int.Parse(left[0]) * 60 + int.Parse(left[1])) * 10;
            // The same drive takes the same time on every level, so what is left shows each limit.
            elapsed = level == 1 ? limits[0] - earned / 10 : elapsed;
            // If level 1 used 30 seconds, level 9 must leave 280 - 30 = 250 seconds and pay 2500.
            Assert.Equal(limits[level - 1] - elapsed, earned / 10);
            Assert.NotNull(Shown("CompletePanel"));
            Assert.Null(Shown("PlayPanel"));
            Assert.Equal(earned.ToString(), Get<Text>("Cash").text);
            Assert.Equal(200 + earned, PlayerPrefs.GetInt("TotalCash"));
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(1, Count(output, "ShowAdmobInterstitialCBOrUnity"));
            // Completion unlocks only the next level; on level 15 there is none and this loop does
            // nothing. Keys below the level played stay F.
            for (int other = level + 1; other <= 15; other++)
            {
                Assert.Equal(other == level + 1 ? "T" : "F", PlayerPrefs.GetString(UnlockKey(other)));
            }
            for (int other = 2; other < level; other++)
            {
                Assert.Equal("F", PlayerPrefs.GetString(UnlockKey(other)));
            }
        }
    }

    [Fact]
    public void WaterFailsTheLevelWithOneAd()
    {
        var output = Level(1, 1, "stay Water 1");
        Assert.NotNull(Shown("FailPanel"));
        Assert.Null(Shown("PlayPanel"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1, Count(output, "ShowUnityAdmobOrCB"));

        // A second contact with the water after failing must write no ad line at all.
        var water = Shown("Water").GetComponent<Collider>();
        output = Capture(() => Shown("Bus1").SendMessage("OnTriggerStay", water));
        Assert.DoesNotContain("Ad:", output);
    }

    [Fact]
    public void HornPlaysWhileHeld()
    {
        Level(1, 1, "hold Horn");
        Assert.True(Get<AudioSource>("Horn").isPlaying);
        Run("release Horn");
        Assert.False(Get<AudioSource>("Horn").isPlaying);
    }

    [Fact]
    public void FarUnseenTrafficIsRemoved()
    {
        // A car 100 units out stays. At 500 it is removed and the vehicle count drops to 0, while
        // a pedestrian at 500 whose body is visible is kept.
        Level(1, 1, "move Car 100 0 0");
        Assert.NotNull(Shown("Car"));
        Get<Renderer>("PedestrianBody").isVisible = true;
        Run("move Pedestrian 500 0 0", "move Car 500 0 0");
        Assert.NotNull(Shown("Pedestrian"));
        Assert.Null(Shown("Car"));
        Assert.Equal(0, AIContoller.manager.currentVehicles);

        Get<Renderer>("PedestrianBody").isVisible = false;
        // With no player set, even the far, unseen pedestrian is kept. Once the player is back it
        // is removed and the human count drops to 0.
        var player = AIContoller.manager.player;
        AIContoller.manager.player = null;
        Run("wait 0.1");
        Assert.NotNull(Shown("Pedestrian"));
        AIContoller.manager.player = player;
        Run("wait 0.1");
        Assert.Null(Shown("Pedestrian"));
        Assert.Equal(0, AIContoller.manager.currentHumans);
    }
}
