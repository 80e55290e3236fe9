/*
 * Plays the game through Example's commands and checks it by reading scene objects by name, saved
 * PlayerPrefs values and lines printed to the console. Each test sets any saved values it needs,
 * calls Example.Open to build the menu from them, then issues commands whose frames run the game's
 * Start, Update and coroutines. Because Example.Run is called directly, a failing command throws
 * into the test instead of being printed. Waits are counted in 0.02 s frames, so the timing
 * asserts depend on that frame length and on Time.timeScale.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

// The tests share PlayerPrefs, the static fields and the one scene
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from empty PlayerPrefs and plays through the example's scenes and commands.
public class GameTests {

    /// <summary>
    /// Collects everything written to the console during one test; xUnit makes a new instance for
    /// each test, so each test sees only its own output.
    /// </summary>
    readonly StringWriter printed = new StringWriter();

    public GameTests() {
        // Clears the saved values in memory and deletes playerprefs.txt, so progress written by
        // one test never reaches the next.
        PlayerPrefs.DeleteAll();
        // A test that ends paused would otherwise leave this static value lowered for the next
        // one.
        Time.timeScale = 1;
        Console.SetOut(printed);
    }

    /// <summary>
    /// Commands run one after another, each followed by the frame that Example.Run adds, except
    /// show and wait.
    /// </summary>
    static void Run(params string[] commands) {
        foreach (string command in commands) {
            Example.Run(command);
        }
    }

    static GameObject Get(string name) {
        // Includes inactive objects; First throws if the current scene has no object of that name.
        return SceneManager.objects.First(o => o.name == name);
    }

    static string TextOf(string name) {
        return Get(name).GetComponent<Text>().text;
    }

    static float SliderOf(string name) {
        return Get(name).GetComponent<Slider>().value;
    }

    static string[] MaterialsOf(string name) {
        // Material names in slot order, for example Green, Glass, Chrome.
        return Get(name).GetComponent<Renderer>().materials.Select(m => m.name).ToArray();
    }

    string[] Printed(string start) {
        // Every line printed since the test began that starts with the prefix; tests count these
        // to check that a sound or action happened exactly once.
        return printed.ToString().Split(Environment.NewLine).Where(line => line.StartsWith(start)).ToArray();
    }

    // Traffic stands at the nodes of checkpoint i alone, and the manager counts it
    static void AssertTrafficAt(int i) {
        GameObject[] cars = GameObject.FindGameObjectsWithTag("TrafficCar");
        // Order matters: node a at x -4 comes before b at x 4, and exactly two cars must be found,
        // so no traffic of an earlier checkpoint may remain. The prefab is outside the scene and
        // inactive objects are skipped, so only active clones count.
        Assert.Equal(new[] { Get("Node" + i + "a").transform.position, Get("Node" + i + "b").transform.position }, cars.Select(c => c.transform.position));
        Assert.Equal(cars.Length, AIContoller.manager.currentVehicles);
    }

    [Fact]
    public void MenuShowsSavedProgress() {
        // Values are saved before Open, because the menu reads them when it is built.
        PlayerPrefs.SetInt("currentLevel", 2);
        PlayerPrefs.SetInt("level2checkpoint", 3);
        Example.Open();
        Assert.Equal("COMPLETED", TextOf("Text1"));
        // Progress1 at 1, the slider's default maxValue, means level 1 is full.
        Assert.Equal(1, SliderOf("Progress1"));
        Assert.False(Get("LevelLocked1").activeSelf);
        Assert.False(Get("LevelLocked2").activeSelf);
        // Level 2 has checkPointCounts[2] = 7, so 3 saved gives 3/7 in the text and 3/7 on its
        // 0..1 slider.
        Assert.Equal("CHECKPOINT 3/7", TextOf("Text2"));
        Assert.Equal(3f / 7, SliderOf("Progress2"));
        Assert.True(Get("LevelLocked3").activeSelf);
        // Level 3 stays locked and its slider hidden.
        Assert.False(Get("Progress3").activeSelf);
        Assert.Equal("PROGRESS %27", TextOf("ProgressText"));
        Assert.Equal(default, Get("Levels").GetComponent<RectTransform>().anchoredPosition);

        PlayerPrefs.SetInt("currentLevel", 6);
        // A second Open rebuilds the menu from the changed value.
        Example.Open();
        Assert.Equal(new Vector2(1052, 0), Get("Levels").GetComponent<RectTransform>().anchoredPosition);
    }

    [Fact]
    public void StartLevelStartsUnlockedLevelsAndReplaysCompletedOnes() {
        PlayerPrefs.SetInt("currentLevel", 3);
        PlayerPrefs.SetInt("level1checkpoint", 8);
        PlayerPrefs.SetInt("level2checkpoint", 6);
        PlayerPrefs.SetInt("level3checkpoint", 8);
        Example.Open();
        // Level 4 is past currentLevel 3, so the menu stays loaded.
        Run("Menu StartLevel 4");
        Assert.Equal(0, SceneManager.activeScene);

        // A completed level starts at checkpoint 0, goes on to the next, also from 0 when it is
        // completed, and locks nothing again
        Run("Menu StartLevel 1");
        // Level 1 loads as scene 2, and its text counts 9 checkpoints, from the table.
        Assert.Equal(2, SceneManager.activeScene);
        Assert.Equal("Checkpoint 0/9", TextOf("CheckPointText"));
        for (int i = 1; i <= 9; i++) {
            // CheckPoint9 is level 1's last, because a level scene has one checkpoint more than
            // the table: 0 to 9.
            Run("enter CheckPoint" + i);
        }
        // 85 frames, 1.7 s, are enough for the next level's scene to load.
        Run("wait 1.7");
        Assert.Equal(3, SceneManager.activeScene);
        Assert.Equal("Checkpoint 0/7", TextOf("CheckPointText"));
        for (int i = 1; i <= 7; i++) {
            Run("enter CheckPoint" + i);
        }
        Run("wait 1.7");
        Assert.Equal(4, SceneManager.activeScene);
        Run("Engine MainMenu");
        // Level 3's saved 8 of 9 is left as it was, since this run only reached its start.
        Assert.Equal("CHECKPOINT 8/9", TextOf("Text3"));
    }

    [Fact]
    public void SteeringControlIsSavedAndRestored() {
        // With nothing saved, the menu selects acceleration steering.
        Example.Open();
        Assert.True(Get("AccelerationCheckMark").activeSelf);
        Assert.False(Get("SteeringWheelCheckMark").activeSelf);
        // The static RCC_Settings instance agrees with the selected check mark.
        Assert.True(RCC_Settings.Instance.useAccelerometerForSteering);

        Run("Menu SelectControl 0");
        Assert.False(Get("AccelerationCheckMark").activeSelf);
        Assert.True(Get("SteeringWheelCheckMark").activeSelf);
        Assert.False(RCC_Settings.Instance.useAccelerometerForSteering);
        Assert.True(RCC_Settings.Instance.useSteeringWheelForSteering);

        // Reopening shows that the choice comes from PlayerPrefs, not from the old scene.
        Example.Open();
        Assert.False(Get("AccelerationCheckMark").activeSelf);
        Assert.True(Get("SteeringWheelCheckMark").activeSelf);
    }

    [Fact]
    public void CarColorIsSavedAndShownInTheLevel() {
        Example.Open();
        // Color 2 is Green in colors.
        Run("Menu SelectColor 2");
        AssertPainted();
        Run("Menu StartLevel 0");
        // Repeating the check after the load shows that the level paints its own parts from the
        // saved color.
        AssertPainted();

        static void AssertPainted() {
            // The chosen color lands in the body's slot 0, the left door's slot 2 and the right
            // door's slot 1, while the other slots keep their placeholders.
            Assert.Equal(new[] { "Green", "Glass", "Chrome" }, MaterialsOf("Body"));
            Assert.Equal(new[] { "Paint", "Glass", "Green" }, MaterialsOf("LeftDoor"));
            Assert.Equal(new[] { "Paint", "Green", "Chrome" }, MaterialsOf("RightDoor"));
        }
    }

    [Fact]
    public void OptionsAndLicensesPanelsOpenAndClose() {
        Example.Open();
        // Each command toggles; opening options also hides the licenses button, and closing shows
        // it again.
        Run("Menu OpenCloseOptions");
        Assert.True(Get("OptionsPanel").activeSelf);
        Assert.False(Get("LicensesButton").activeSelf);
        Run("Menu OpenCloseOptions");
        Assert.False(Get("OptionsPanel").activeSelf);
        Assert.True(Get("LicensesButton").activeSelf);
        Run("Menu OpenCloseLicenses");
        Assert.True(Get("LicensesPanel").activeSelf);
        Run("Menu OpenCloseLicenses");
        Assert.False(Get("LicensesPanel").activeSelf);
    }

    [Fact]
    public void RateUsOpensTheStorePageAndQuitQuits() {
        Example.Open();
        Run("Menu RateUs", "Menu QuitGame");
        // The package name set in BuildMenu appears in the store link.
        Assert.Single(Printed("open URL market://details?id=com.example.trucktrailer"));
        // Quit only prints and sets Application.hasQuit, which Main's loop checks; the tests do
        // not run Main.
        Assert.Single(Printed("quit"));
    }

    [Fact]
    public void LevelStartsAtTheSavedCheckPoint() {
        PlayerPrefs.SetInt("level0checkpoint", 3);
        Example.Open();
        Run("Menu StartLevel 0");
        // The car starts at Restart3, z 290, ten before checkpoint 3.
        Assert.Equal(Get("Restart3").transform.position, Get("Car").transform.position);
        // CheckPoint3 counts as passed and is hidden; CheckPoint4 is the next to reach.
        Assert.False(Get("CheckPoint3").activeSelf);
        Assert.True(Get("CheckPoint4").activeSelf);
        Assert.Equal("Checkpoint 3/8", TextOf("CheckPointText"));
        // A value of 3 survives the slider's clamp only because the level raised maxValue from its
        // default of 1.
        Assert.Equal(3, SliderOf("CheckPointSlider"));
        // Traffic stands at the nodes of checkpoint 3, z 350.
        AssertTrafficAt(3);
    }

    [Fact]
    public void PassingACheckPointSavesItAndMovesTheTraffic() {
        Example.Open();
        Run("Menu StartLevel 0", "enter CheckPoint1");
        // The checkpoint is saved within the frame of the enter command.
        Assert.Equal(1, PlayerPrefs.GetInt("level0checkpoint"));
        Assert.False(Get("CheckPoint1").activeSelf);
        // After that one frame the text still shows 0/8; it changes only after the wait below.
        Assert.Equal("Checkpoint 0/8", TextOf("CheckPointText"));
        AssertTrafficAt(1);

        Run("wait 0.1");
        // Five frames later the text, the slider and the sound have caught up.
        Assert.Equal("Checkpoint 1/8", TextOf("CheckPointText"));
        Assert.Equal(1, SliderOf("CheckPointSlider"));
        Assert.Single(Printed("CheckPointSound: sound plays"));
    }

    [Fact]
    public void FinishingALevelLoadsTheNextOrTheMenuAfterTheLast() {
        // With 7 saved, entering CheckPoint8, level 0's last, finishes the level.
        PlayerPrefs.SetInt("level0checkpoint", 7);
        Example.Open();
        Run("Menu StartLevel 0", "enter CheckPoint8", "wait 0.1");
        Assert.True(Get("EndGamePanel").activeSelf);
        Assert.Equal("LOADING NEXT LEVEL", TextOf("EndGameText"));
        // Reaching the end unlocks level 1 at once.
        Assert.Equal(1, PlayerPrefs.GetInt("currentLevel"));
        // 71 frames, about 1.42 s, after the enter command level 0 is still loaded; 10 frames
        // more, about 1.62 s, and level 1 is.
        Run("wait 1.3");
        Assert.Equal(1, SceneManager.activeScene);
        Run("wait 0.2");
        Assert.Equal(2, SceneManager.activeScene);

        // Level 8 is the last in checkPointCounts, and its last checkpoint is CheckPoint7.
        PlayerPrefs.SetInt("currentLevel", 8);
        PlayerPrefs.SetInt("level8checkpoint", 6);
        Example.Open();
        Run("Menu StartLevel 8", "enter CheckPoint7", "wait 1.7");
        Assert.Equal(0, SceneManager.activeScene);
        // Finishing the last level goes back to the menu, with full progress.
        Assert.Equal("PROGRESS %100", TextOf("ProgressText"));
    }

    [Fact]
    public void HardCrashRestartsAtTheLastCheckPoint() {
        Example.Open();
        // A hit of 5.4 does not end the game.
        Run("Menu StartLevel 0", "enter CheckPoint1", "hit 5.4", "wait 0.2");
        Assert.False(Get("EndGamePanel").activeSelf);

        // Moving car and trailer off their places makes the restart visible in the positions
        // checked below.
        Get("Car").transform.position = new Vector3(3, 0, 170);
        Get("Trailer").transform.position = new Vector3(3, 0, 160);
        // A hit of 5.5 does, and the crash sound plays only once over both hits.
        Run("hit 5.5", "wait 0.1");
        Assert.True(Get("EndGamePanel").activeSelf);
        Assert.Equal("STARTING AT LAST CHECKPOINT", TextOf("EndGameText"));
        Assert.Single(Printed("CrashSound: sound plays"));

        // 2.1 s later the car is at Restart1, z 90, the restart of the last checkpoint passed.
        Run("wait 2.1");
        Assert.Equal(Get("Restart1").transform.position, Get("Car").transform.position);
        Assert.Equal(new Vector3(0.01860762f, -1.39f, -4.55f), Get("Trailer").transform.localPosition);
        Assert.False(Get("Car").GetComponent<Rigidbody>().isKinematic);
        Assert.False(Get("EndGamePanel").activeSelf);
        // Traffic is put back at checkpoint 1's nodes, as after passing it.
        AssertTrafficAt(1);
    }

    [Fact]
    public void PauseNearlyStopsTimeUntilResume() {
        Example.Open();
        // Pause swaps the pause button for the pause panel.
        Run("Menu StartLevel 0", "Engine Pause");
        Assert.False(Get("PauseButton").activeSelf);
        Assert.True(Get("PausePanel").activeSelf);
        // 50 frames pass, but scaled time grows by 0.02 times the lowered timeScale each frame, so
        // the end panel stays hidden after hit 9.
        Run("hit 9", "wait 1");
        Assert.False(Get("EndGamePanel").activeSelf);

        Run("Engine Resume");
        Assert.True(Get("PauseButton").activeSelf);
        Assert.False(Get("PausePanel").activeSelf);
        // Once time runs normally again, the earlier hit shows the end panel within five frames.
        Run("wait 0.1");
        Assert.True(Get("EndGamePanel").activeSelf);
    }

    [Fact]
    public void MainMenuFromALevelRestoresTime() {
        Example.Open();
        Run("Menu StartLevel 0", "Engine Pause", "Engine MainMenu");
        // Leaving a paused level puts timeScale back to 1, so the menu runs at normal speed.
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, SceneManager.activeScene);
    }

    [Fact]
    public void HornStartsOverWhenPressedWhilePlaying() {
        Example.Open();
        // Pressing while the horn plays stops it and plays it again, which the three printed lines
        // show in order.
        Run("Menu StartLevel 0", "Engine Horn", "Engine Horn");
        Assert.Equal(new[] { "Horn: sound plays", "Horn: sound stops", "Horn: sound plays" }, Printed("Horn"));
        Assert.True(Get("Horn").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void HeadlightsSwitchOnAndOff() {
        Example.Open();
        Run("Menu StartLevel 0", "Engine Headlights");
        Assert.True(Get("Headlights").activeSelf);
        // Switching on turns both images green; switching off returns them to white, the Image
        // default.
        Assert.Equal(Color.green, Get("HeadlightsIcon").GetComponent<Image>().color);
        Assert.Equal(Color.green, Get("HeadlightsButton").GetComponent<Image>().color);
        Run("Engine Headlights");
        Assert.False(Get("Headlights").activeSelf);
        Assert.Equal(Color.white, Get("HeadlightsIcon").GetComponent<Image>().color);
        Assert.Equal(Color.white, Get("HeadlightsButton").GetComponent<Image>().color);
    }

    [Fact]
    public void WipersStopAtTheirRestPosition() {
        Example.Open();
        Run("Menu StartLevel 0", "Engine Wiper");
        Animator wipers = Get("Wipers").GetComponent<Animator>();
        Assert.True(wipers.enabled);

        // The animation would move the wiper; here the test puts it mid-sweep, then at rest
        Get("WiperLeft").transform.localEulerAngles = new Vector3(0, 0, 30);
        // While the left wiper is away from rest, the wipers keep running through these presses
        // and the wait.
        Run("Engine Wiper", "wait 0.1", "Engine Wiper");
        Assert.True(wipers.enabled);
        Get("WiperLeft").transform.localEulerAngles = default;
        Run("wait 0.1");
        // Back at rest, the animator is off within five frames.
        Assert.False(wipers.enabled);

        Run("Engine Wiper");
        // A later press starts the wipers again.
        Assert.True(wipers.enabled);
    }
}
