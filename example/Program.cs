// Plays Unity's part for the game's scripts: builds the objects of each scene in code and wires the
// public fields as the scenes would, runs frames and coroutines, and turns typed commands into
// button presses, triggers and collisions.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Run needs Open first: it finds its objects by name in SceneManager.objects, which only Open's
/// frame fills.
/// </summary>
public static class Example {

    // Checkpoints of each level, as the menu counts them; a level scene has one more, its start
    static readonly int[] checkPointCounts = { 8, 9, 7, 9, 8, 7, 9, 8, 7 };
    /// <summary>
    /// Index i names the material that Paint gives back at position i, so a color choice of 2 means
    /// Green.
    /// </summary>
    static readonly string[] colors = { "Red", "Blue", "Green", "Yellow" };
    /// <summary>
    /// Seconds per simulated frame; wait turns its seconds into whole frames of this length, so
    /// wait 0.1 runs 5 frames and wait 1.7 runs 85.
    /// </summary>
    const float frame = 0.02f;

    public static void Main() {
        // The menu is built before the first command is read.
        Open();
        string line;
        // Reading stops at end of input or once Application.Quit has set hasQuit; the flag is
        // tested first, so no line is read after a quit.
        while (!Application.hasQuit && (line = Console.ReadLine()) != null) {
            try {
                Run(line);
            } catch (Exception e) {
                // A failing command, such as an unknown object name, a message with no receiver or
                // a number that does not parse, is reported, and the loop reads the next line.
                Console.WriteLine("error: " + e.Message);
            }
        }
    }

    // Opens the main menu on an empty scene
    public static void Open() {
        // The builder must be in place before RunFrame carries out the load, since the load calls
        // it.
        SceneManager.builder = Build;
        // Clearing first means the objects of an earlier scene get no Update in the frame below,
        // and their coroutines are dropped there because their owners are no longer in the scene.
        SceneManager.objects.Clear();
        // This only records the request; the menu is built at the end of the next frame.
        SceneManager.LoadScene(0);
        // Runs the load and then Start of the new menu's behaviours, so the menu is ready when
        // Open returns.
        SceneManager.RunFrame(frame);
    }

    // Carries out one command; each but show and wait is followed by one frame
    public static void Run(string line) {
        // Runs of spaces count as one separator, and a blank line yields no words and does
        // nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return;
        }
        // show is checked before the length test because it takes no argument.
        if (words[0] == "show") {
            Show();
            return;
        }
        if (words.Length < 2) {
            throw new ArgumentException("unknown command: " + line);
        }
        switch (words[0]) {
            case "wait":
                // The bound is the rounded frame count, so 1.7 / 0.02 gives 85 frames. Scaled time
                // grows by frame times Time.timeScale each frame, so under a small timeScale the
                // same frames move coroutines much less.
                for (int i = 0; i < Math.Round(Number(words[1]) / frame); i++) {
                    SceneManager.RunFrame(frame);
                }
                return;
            case "enter":
                // enter X sends the car's OnTriggerEnter the Collider of object X; level
                // checkpoints get one in BuildLevel, so enter CheckPoint3 hands over that
                // checkpoint's collider.
                Named("Car").SendMessage("OnTriggerEnter", Named(words[1]).GetComponent<Collider>());
                break;
            case "hit":
                // hit v sends the trailer a collision with one contact point and a relative
                // velocity of v along z, so its magnitude is v itself: hit 5.5 gives 5.5.
                Named("Trailer").SendMessage("OnCollisionEnter", new Collision { contacts = new ContactPoint[1], relativeVelocity = new Vector3(0, 0, Number(words[1])) });
                break;
            default:
                // Any other command is object, method and an optional whole number: Menu
                // StartLevel 4 calls StartLevel(4) on the Menu object's behaviours. Without a
                // third word null is passed, which Call hands only to a method that takes a
                // parameter; a third word that is not an integer throws FormatException.
                Named(words[0]).SendMessage(words[1], words.Length > 2 ? int.Parse(words[2]) : null);
                break;
        }
        // One frame lets Update, coroutines and any scene load that the command asked for run
        // before the next command.
        SceneManager.RunFrame(frame);
    }

    static float Number(string word) {
        // The invariant culture makes 0.1 parse the same in every locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static GameObject Named(string name) {
        // Unlike GameObject.Find this also finds inactive objects, so commands can reach hidden
        // panels; a missing name throws ArgumentException, which Main reports.
        return SceneManager.objects.FirstOrDefault(o => o.name == name) ?? throw new ArgumentException("no object named " + name);
    }

    // One line for each object of the scene, with the state of its components
    static void Show() {
        foreach (GameObject o in SceneManager.objects) {
            // Describe gives one comma-led part per component, empty when there is nothing to
            // show, so a line reads like Horn, playing.
            Console.WriteLine(o.name + (o.activeSelf ? "" : " (inactive)") + string.Concat(o.GetComponents<Component>().Select(Describe)));
        }
    }

    static string Describe(Component component) {
        // Each case matches one component type; a Transform at the origin and the game's
        // behaviours fall to the empty case, and a RectTransform is matched as a Transform.
        return component switch {
            Text text => ", text \"" + text.text + "\"",
            Slider slider => ", slider " + slider.value,
            Image image => ", color " + image.color,
            AudioSource audio => audio.isPlaying ? ", playing" : "",
            Animator animator => animator.enabled ? ", animator on" : ", animator off",
            Renderer renderer => ", materials " + string.Join(" ", renderer.materials.Select(m => m.name)),
            Rigidbody body => body.isKinematic ? ", kinematic" : "",
            Transform transform when transform.position != default => ", at " + transform.position,
            _ => ""
        };
    }

    // Scene 0 is the main menu, scene i the level i - 1
    public static void Build(int scene) {
        // Scene 3, say, builds level 2.
        if (scene == 0) {
            BuildMenu();
        } else {
            BuildLevel(scene - 1);
        }
    }

    static GameObject Make(string name, bool active = true) {
        // An inactive object is still added to the scene, so Named and Show can reach it.
        GameObject made = new GameObject(name);
        made.SetActive(active);
        return made;
    }

    static T Make<T>(string name) where T: Component, new() {
        // The object keeps the Transform its constructor adds, and for a behaviour AddComponent
        // runs Awake before this returns.
        return new GameObject(name).AddComponent<T>();
    }

    // The car body and both doors, three materials each; gives back the color materials, blank
    // placeholders named by their color
    static Material[] Paint(out GameObject body, out GameObject leftDoor, out GameObject rightDoor) {
        body = Make<Renderer>("Body").gameObject;
        leftDoor = Make<Renderer>("LeftDoor").gameObject;
        rightDoor = Make<Renderer>("RightDoor").gameObject;
        // Each part gets its own three fresh materials in the order Paint, Glass, Chrome; the
        // setter keeps a copy of the array.
        foreach (GameObject part in new[] { body, leftDoor, rightDoor }) {
            part.GetComponent<Renderer>().materials = new[] { new Material("Paint"), new Material("Glass"), new Material("Chrome") };
        }
        // Index i of the result is named colors[i].
        return colors.Select(color => new Material(color)).ToArray();
    }

    static void BuildMenu() {
        Menu menu = Make<Menu>("Menu");
        // The URL that RateUs opens holds this name, as the tests check.
        menu.packageName = "com.example.trucktrailer";
        menu.progressBar = Make<Slider>("ProgressBar");
        // Slider values are clamped to minValue..maxValue, 0..1 by default, so this slider needs
        // 100 here to hold values above 1.
        menu.progressBar.maxValue = 100;
        menu.progressText = Make<Text>("ProgressText");
        menu.levels = Make<RectTransform>("Levels");
        // The options and licenses panels start hidden; the check marks and the licenses button
        // start shown.
        menu.optionsPanel = Make("OptionsPanel", false);
        menu.steeringWheelCheckMark = Make("SteeringWheelCheckMark");
        menu.accelerationCheckMark = Make("AccelerationCheckMark");
        menu.licensesButton = Make("LicensesButton");
        menu.licensesPanel = Make("LicensesPanel", false);
        menu.materialColors = Paint(out menu.carBody, out menu.leftDoor, out menu.rightDoor);
        // One lock, text and slider for each level, named by the level index 0 to 8; they are not
        // wired to Menu fields, and the tests read them by name.
        for (int i = 0; i < checkPointCounts.Length; i++) {
            Make("LevelLocked" + i);
            Make<Text>("Text" + i);
            Make<Slider>("Progress" + i);
        }
    }

    // A road along z: checkpoint i at 100 i, its restart position 10 before it, and its two traffic
    // nodes 50 after it, one each side
    static void BuildLevel(int level) {
        Engine engine = Make<Engine>("Engine");
        // One more than the menu count, because checkpoint 0 is the start: level 0 gets
        // CheckPoint0 to CheckPoint8.
        int count = checkPointCounts[level] + 1;
        engine.checkPoints = new Transform[count];
        engine.restartPositions = new Transform[count];
        for (int i = 0; i < count; i++) {
            CheckPoint checkPoint = Make<CheckPoint>("CheckPoint" + i);
            // The tag and Collider give enter a collider to hand to the car for each checkpoint.
            checkPoint.gameObject.tag = "Checkpoint";
            checkPoint.gameObject.AddComponent<Collider>();
            // For i = 3: checkpoint at z 300, restart at z 290, nodes at (-4, 0, 350) and (4, 0,
            // 350).
            checkPoint.transform.position = new Vector3(0, 0, 100 * i);
            checkPoint.trafficNodes = new[] { MakeNode("Node" + i + "a", -4, i), MakeNode("Node" + i + "b", 4, i) };
            engine.checkPoints[i] = checkPoint.transform;
            engine.restartPositions[i] = Make("Restart" + i).transform;
            engine.restartPositions[i].position = new Vector3(0, 0, 100 * i - 10);
        }

        GameObject traffic = Make("Traffic");
        // AddComponent runs Awake at once, so AIContoller.manager points at this scene's manager
        // before any Start of the new scene runs.
        traffic.AddComponent<AIContoller>();
        PlayerCar playerCar = Make<PlayerCar>("Car");
        playerCar.createAI = traffic.AddComponent<CreateAI>();
        // Built with inScene false, the prefab stays out of SceneManager.objects and tag searches;
        // only its clones from Instantiate enter the scene, carrying the tag.
        playerCar.createAI.trafficCar = new GameObject("TrafficCar", false) { tag = "TrafficCar" };
        engine.car = playerCar.gameObject;
        // Car and trailer each get a Rigidbody, whose isKinematic flag Show and the tests read.
        engine.car.AddComponent<Rigidbody>();
        engine.trailer = Make<Trailer>("Trailer").gameObject;
        engine.trailer.AddComponent<Rigidbody>();

        // Panels and headlights start inactive and the wiper animator off, so each later change to
        // them shows in Show.
        engine.endGamePanel = Make("EndGamePanel", false);
        engine.endGameText = Make<Text>("EndGameText");
        engine.pausePanel = Make("PausePanel", false);
        engine.pauseButton = Make("PauseButton");
        engine.horn = Make<AudioSource>("Horn");
        engine.iHeadlights = Make<Image>("HeadlightsIcon");
        engine.bHeadlights = Make<Image>("HeadlightsButton");
        engine.headlights = Make("Headlights", false);
        engine.wipers = Make<Animator>("Wipers").gameObject;
        engine.wipers.GetComponent<Animator>().enabled = false;
        engine.wiperl = Make("WiperLeft");
        engine.textCurrentCheckPoint = Make<Text>("CheckPointText");
        engine.sliderCurrentCheckPoint = Make<Slider>("CheckPointSlider");
        engine.audioCheckPoint = Make<AudioSource>("CheckPointSound");
        engine.audioCrash = Make<AudioSource>("CrashSound");
        // The level gets its own body, doors and color materials, made the same way as the menu's.
        engine.materialColors = Paint(out engine.carBody, out engine.leftDoor, out engine.rightDoor);
    }

    static Node MakeNode(string name, float x, int checkPoint) {
        Node node = Make<Node>(name);
        // Nodes stand 50 past their checkpoint, with x giving the side, -4 or 4.
        node.transform.position = new Vector3(x, 0, 100 * checkPoint + 50);
        return node;
    }
}
