/*
 * Drives the game's scripts through Host the way a player would. Each test builds a scene with
 * Host.Load or a level tap, calls screen methods, runs frames and commands, and checks saved ints,
 * panels, texts and components. xUnit makes a new instance per test, so the constructor clears
 * PlayerPrefs before each one. Static state such as Time.timeScale and RCC_Settings carries over
 * from test to test, and the assembly attribute keeps any two tests from running at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-in engine's state is shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    public JobTests() => PlayerPrefs.DeleteAll();

    /// <summary>
    /// Builds the scene and casts its screen script, so asking for the wrong type throws
    /// InvalidCastException.
    /// </summary>
    static T Open<T>(string scene) where T : MonoBehaviour
    {
        Host.Load(scene);
        return (T)Host.screen;
    }

    /// <summary>
    /// Reaches the level through the level list's SelectLevel tap, so CurrentLevel is saved as a
    /// player's choice would save it, and LoadNext then builds the level scene.
    /// </summary>
    static GamePlay Level(int level)
    {
        Host.Load("LevelSelection");
        Host.Tap("SelectLevel", level.ToString());
        return (GamePlay)Host.screen;
    }

    /// <summary>
    /// Catches what the action writes to the console. The old writer comes back in finally, even
    /// when the action throws.
    /// </summary>
    static string Output(Action tap)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { tap(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    [Fact]
    public void GarageOpensOnTheFirstCar()
    {
        // Saved cash 700 and saved car index 2. The test expects the garage to open on car 0
        // anyway, saving CarIndex 0 and marking Car1 as owned.
        PlayerPrefs.SetInt("Score", 700);
        PlayerPrefs.SetInt("CarIndex", 2);
        var garage = Open<InAppPurchase>("Garage");
        Assert.True(garage.Cars[0].item.activeSelf);
        Assert.Equal(("Falcon", "0", "200 km/h", "700"), (garage.nameTxt.text, garage.priceTxt.text, garage.speedTxt.text, garage.Text_Cash.text));
        // The sliders show Car1's stats, those Host.Car gives for i = 0.
        Assert.Equal(new[] { 200f, 2000, 1500, 7000 }, new[] { garage.speedOfCar.value, garage.BrakeOfCar.value, garage.TorqueOfCar.value, garage.AccelerationOfCar.value });
        Assert.Equal(1, PlayerPrefs.GetInt("Car1"));
        Assert.Equal(0, PlayerPrefs.GetInt("CarIndex"));
    }

    [Fact]
    public void PagingWrapsBothWaysAndShowsBuyOrPlay()
    {
        var garage = Open<InAppPurchase>("Garage");
        // Prev from the first car wraps to the third and prints only the touch sound, whose name
        // comes from the AudioClip field Sound_Touch.
        Assert.Equal("Sound: Sound_Touch", Output(garage.Prev).Trim());
        Assert.Equal("Phantom", garage.nameTxt.text);
        Assert.True(garage.Cars[2].item.activeSelf && !garage.Cars[0].item.activeSelf);
        // Phantom costs 1500 and isn't owned, so Buy shows instead of Play.
        Assert.True(garage.BuyButton.activeSelf && !garage.PlayButton.activeSelf);
        garage.Next();
        Assert.Equal("Falcon", garage.nameTxt.text);
        Assert.True(garage.PlayButton.activeSelf && !garage.BuyButton.activeSelf);
    }

    [Fact]
    public void BuyingTakesThePriceOnlyWithEnoughCash()
    {
        // With 600 cash, Viper's 500 leaves 100 and marks Car2 as owned. Phantom's 1500 is then
        // more than 100, so NotEnough shows and the cash stays.
        PlayerPrefs.SetInt("Score", 600);
        var garage = Open<InAppPurchase>("Garage");
        garage.Next();
        garage.Buy();
        Assert.True(garage.BuyCanvas.activeSelf);
        garage.Buy_Yes();
        Assert.Equal((100, 1, "100"), (PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("Car2"), garage.Text_Cash.text));
        garage.Next();
        garage.Buy();
        Assert.True(garage.NotEnough.activeSelf && !garage.BuyCanvas.activeSelf);
        Assert.Equal(100, PlayerPrefs.GetInt("Score"));
    }

    [Fact]
    public void VideoBonusAndBulletsChangeTheCash()
    {
        var garage = Open<InAppPurchase>("Garage");
        // The video gives 500 from 0, and two purchases of 10 bullets then spend all 500. A third
        // purchase with no cash shows NotEnough and adds nothing.
        garage.WatchVideo_Yes();
        Assert.Equal(500, PlayerPrefs.GetInt("Score"));
        garage.BulletIncrease(10);
        garage.BulletIncrease(10);
        Assert.Equal((0, 20, "20"), (PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("BoughtBullets"), garage.bulletIncTxt.text));
        Assert.False(garage.NotEnough.activeSelf);
        garage.BulletIncrease(10);
        Assert.True(garage.NotEnough.activeSelf);
        Assert.Equal(20, PlayerPrefs.GetInt("BoughtBullets"));
    }

    [Fact]
    public void SteeringSetsTheSettingsAndButtons()
    {
        var garage = Open<InAppPurchase>("Garage");
        var settings = RCC_Settings.Instance;
        (bool, bool, bool, bool, bool) State() => (settings.useAccelerometerForSteering, settings.useSteeringWheelForSteering,
            garage.Tilt_btn.interactable, garage.Steering_btn.interactable, garage.Menul_btn.interactable);
        // The tuple holds the tilt flag and the steering wheel flag, then whether the Tilt,
        // Steering and Menul buttons are interactable. Each mode disables its own button.
        garage.Tilt();
        Assert.Equal((true, false, false, true, true), State());
        garage.Stearing();
        Assert.Equal((false, true, true, false, true), State());
        garage.Buttons();
        Assert.Equal((false, false, true, true, false), State());
    }

    [Fact]
    public void VolumeButtonMutesAndUnmutesOnEachScreen()
    {
        // The first toggle mutes (volume 0, sprite 0) and the second restores volume 1 and sprite
        // 1, so the volume ends at 1 for the next screen.
        void Check(Action triggerAudio, Button volumeBtn, Sprite[] volImg)
        {
            triggerAudio();
            Assert.Equal((0f, volImg[0]), (AudioListener.volume, volumeBtn.GetComponent<Image>().sprite));
            triggerAudio();
            Assert.Equal((1f, volImg[1]), (AudioListener.volume, volumeBtn.GetComponent<Image>().sprite));
        }
        var garage = Open<InAppPurchase>("Garage");
        Check(garage.triggerAudio, garage.volumeBtn, garage.volImg);
        var game = Level(1);
        Check(game.triggerAudio, game.volumeBtn, game.volImg);
    }

    [Fact]
    public void PlayLevelLeadsThroughTheLevelListToTheLevel()
    {
        // Next moves to car index 1, and PlayLevel saves it as CarIndex. On a fresh run only level
        // 1 is open.
        Open<InAppPurchase>("Garage").Next();
        Host.Tap("PlayLevel");
        Assert.Equal(("LevelSelection", 1), (Host.scene, PlayerPrefs.GetInt("CarIndex")));
        var levels = (LevelManger)Host.screen;
        Assert.True(levels.levelButtons[0].interactable && !levels.levelButtons[1].interactable);
        PlayerPrefs.SetInt("Stars1", 3);
        // Stars on level 1 open level 2, since Start reads them again when the scene is rebuilt.
        Assert.True(Open<LevelManger>("LevelSelection").levelButtons[1].interactable);
        // The string "2" reaches SelectLevel as the int 2.
        Host.Tap("SelectLevel", "2");
        Assert.Equal(("MainScene", 2), (Host.scene, PlayerPrefs.GetInt("CurrentLevel")));
    }

    [Fact]
    public void LevelStartsWithItsCarAtTheSpawnPointAndWaitsForPlay()
    {
        PlayerPrefs.SetInt("CarIndex", 1);
        // Car index 1 and a BehaviorValue of 2, with the settings left on Racing; the test expects
        // the level to switch them to Drift.
        PlayerPrefs.SetInt("BehaviorValue", 2);
        RCC_Settings.Instance.behaviorType = RCC_Settings.BehaviorType.Racing;
        var game = Level(3);
        // _Levels[2] is level 3, and PlayerCars[1] is the saved car, placed at that level's spawn
        // point.
        Assert.True(game._Levels[2].levelToActivate.activeSelf && !game._Levels[0].levelToActivate.activeSelf);
        Assert.True(game.PlayerCars[1].activeSelf && !game.PlayerCars[0].activeSelf);
        Assert.Equal(game._Levels[2].playerPosition.position, game.PlayerCars[1].transform.position);
        Assert.True(game.Instruction_pnl.activeSelf);
        Assert.Equal(("StreetLight within 60 s", "Level 3"), (game.instruction_txt.text, game.levelName_txt.text));
        // The level waits with time almost stopped until Play sets timeScale back to 1.
        Assert.True(Time.timeScale < 1e-6);
        Assert.Equal(RCC_Settings.BehaviorType.Drift, RCC_Settings.Instance.behaviorType);
        game.Play();
        Assert.True(game.OnPlay_pnl.activeSelf && !game.Instruction_pnl.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void TimerShowsTheTimeLeftAndFailsTheLevelWhenItRunsOut()
    {
        var game = Level(1);
        game.Play();
        // 21 frames of 0.02 s make 0.42 s, so the 60-second timer shows 00:59. Waiting 60 s then
        // runs 3000 more frames, past the limit.
        for (int i = 0; i < 21; i++)
            Host.Frame();
        Assert.Equal("00:59", game.timerTxt.text);
        Host.Command("wait", "60");
        Assert.True(game.LvlFail_pnl.activeSelf && !game.lvlUp_Pnl.activeSelf);
        Assert.Equal(RigidbodyConstraints.FreezeAll, game.PlayerCars[0].GetComponent<Rigidbody>().constraints);
    }

    [Fact]
    public void DriftTargetsWinWithTheRewardForTheTimeLeft()
    {
        var game = Level(1);
        game.Play();
        // Level 1's goal is a longest drift of 500: 499 doesn't win and 500 does, and the reward
        // of 2300 goes into the saved cash.
        Host.Command("longest", "499");
        Assert.False(game.lvlUp_Pnl.activeSelf);
        Host.Command("longest", "500");
        Assert.True(game.lvlUp_Pnl.activeSelf);
        Assert.Equal(2300, PlayerPrefs.GetInt("Score"));
        game = Level(2);
        game.Play();
        // Level 2's goal is a drift total of 1000, and the same reward of 2300 brings the cash to
        // 4600.
        Host.Command("drift", "999");
        Assert.False(game.lvlUp_Pnl.activeSelf);
        Host.Command("drift", "1000");
        Assert.True(game.lvlUp_Pnl.activeSelf);
        Assert.Equal(("2300", 4600), (game.rewardTxt.text, PlayerPrefs.GetInt("Score")));
    }

    [Fact]
    public void DestroyLevelCountsItsOwnTagAndWinsOnTheThird()
    {
        var game = Level(3);
        game.Play();
        var walker = Host.Find<TSTrafficAI>().gameObject;
        var trashBox = new GameObject("trashBox") { tag = "TrashBox" };
        // A collision with the untagged walker counts nothing and destroys nothing.
        game.PlayerCars[0].SendMessage("OnCollisionEnter", new Collision { gameObject = walker });
        // The only active TrashBox is the test's own object, since the TrashBox level's objects
        // sit under a hidden root. The hit destroys it, but the StreetLight level doesn't count
        // it, so the counter stays 0/3.
        Host.Command("hit", "TrashBox");
        Assert.True(walker && !trashBox);
        Host.Frame();
        Assert.Equal("0/3", game.driftPoints_txt.text);
        var first = GameObject.FindWithTag("StreetLight");
        // Each hit destroys the street light it found, so the next hit finds another one.
        Host.Command("hit", "StreetLight");
        Assert.False(first);
        Host.Command("hit", "StreetLight");
        Assert.Equal("2/3", game.driftPoints_txt.text);
        Assert.False(game.lvlUp_Pnl.activeSelf);
        // The third street light reaches the level's target of 3 and wins.
        Host.Command("hit", "StreetLight");
        Assert.True(game.lvlUp_Pnl.activeSelf);
    }

    [Fact]
    public void SecondLapWinsAndTheCheckerIsOffOutsideLapLevels()
    {
        // Level 7 is a lap level with a target of two laps, and each lap command drives the whole
        // path once.
        var game = Level(7);
        game.Play();
        var checker = game.PlayerCars[0].GetComponent<WaypointChacker>();
        Host.Command("lap");
        Assert.Equal(1, checker.lap);
        Assert.False(game.lvlUp_Pnl.activeSelf);
        Host.Command("lap");
        Assert.True(game.lvlUp_Pnl.activeSelf);
        // A new level 1 scene is built here, and its lap checker is expected to be disabled.
        Assert.False(Level(1).PlayerCars[0].GetComponent<WaypointChacker>().enabled);
    }

    [Fact]
    public void PauseStopsTheEngineAndTime()
    {
        var game = Level(1);
        game.Play();
        var car = game.PlayerCars[0].GetComponent<RCC_CarControllerV3>();
        // Pausing stops the engine and time and shows the pause panel; a second call undoes all
        // three.
        game.PauseUnPause();
        Assert.Equal((false, 0f, true), (car.engineRunning, Time.timeScale, game.Pause_pnl.activeSelf));
        game.PauseUnPause();
        Assert.Equal((true, 1f, false), (car.engineRunning, Time.timeScale, game.Pause_pnl.activeSelf));
        game.PauseUnPause();
        // Leaving for the main menu while paused must set timeScale back to 1, since the static
        // value outlives the scene.
        game.MainMenu();
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void NextLevelRecordsTheStarsAndOpensTheNextLevel()
    {
        Level(1).Play();
        // Winning level 1 by drift saves 3 stars for it, which opens level 2 but not level 3 in
        // the list.
        Host.Command("longest", "500");
        Host.Tap("NextLevel");
        Assert.Equal(("LevelSelection", 3), (Host.scene, PlayerPrefs.GetInt("Stars1")));
        var levels = (LevelManger)Host.screen;
        Assert.True(levels.levelButtons[1].interactable && !levels.levelButtons[2].interactable);
    }

    [Fact]
    public void PedestrianWalksFromTheTrafficAI()
    {
        Level(1);
        var ai = Host.Find<TSTrafficAI>();
        // Steering 1, brake 0.3 and throttle 0.8; the test expects an animator speed of 0.5 and a
        // direction of 45.
        Host.Command("walk", "1", "0.3", "0.8");
        var animator = ai.GetComponent<Animator>();
        Assert.Equal(0.5f, animator.GetFloat("Speed"), 4);
        Assert.Equal(45f, animator.GetFloat("Direction"));
        var body = ai.GetComponent<Rigidbody>();
        Assert.Equal(RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ, body.constraints);
        body.velocity = new Vector3(3, 0, -4);
        // The reported speed is the velocity's length: (3, 0, -4) gives the square root of 9 + 16,
        // which is 5.
        ai.UpdateCarSpeed(out float speed);
        Assert.Equal(5f, speed, 4);
    }

    [Fact]
    public void AntiRollBarPushesTheWheelsApart()
    {
        Level(1);
        var bar = Host.Find<TSAntiRollBar>();
        // Compressions of 0.3 and 0.1 give equal and opposite forces of 1200 on the two wheels.
        Host.Command("roll", "0.3", "0.1");
        Assert.Equal(1200f, bar.wheel1.AntiRollBarForce, 2);
        Assert.Equal(-1200f, bar.wheel2.AntiRollBarForce, 2);
    }

    [Fact]
    public void FollowerReachesEachWaypointInTurnAndStartsAgain()
    {
        Level(1);
        var follower = Host.Find<followWayPoint>();
        // Index 0 is the Loop root at the origin, since GetComponentsInChildren lists the root
        // before its three points.
        var points = follower.spawnPoints.GetComponentsInChildren<Transform>();
        var reached = new List<int>();
        // Runs up to 2000 frames, recording a point each time the follower comes within 1 unit of
        // one other than the last recorded.
        for (int i = 0; i < 2000 && reached.Count < 5; i++)
        {
            Host.Frame();
            int near = Array.FindIndex(points, p => Vector3.Distance(p.position, follower.transform.position) <= 1);
            if (near >= 0 && (reached.Count == 0 || reached[^1] != near))
                reached.Add(near);
        }
        // Expects the origin, then the three points in order, then the origin again.
        Assert.Equal(new[] { 0, 1, 2, 3, 0 }, reached);
    }
}
