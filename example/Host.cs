// The engine's part for the game's scripts: builds each scene in code, sends the engine's messages,
// and turns typed commands into a player's taps and the physics' events.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Holds the built scene's name and its screen script in static fields that the tests read too;
/// Load must run first, since Tap and Show both reach through screen.
/// </summary>
public static class Host
{
    /// <summary>
    /// The name of the scene last built. "MainMenu" is stored as "Garage", so it can differ from
    /// the name asked for.
    /// </summary>
    public static string scene;
    // The scene's screen script: InAppPurchase, LevelManger or GamePlay.
    public static MonoBehaviour screen;
    /// <summary>
    /// Public instance members only, so private fields of a screen script are neither filled by
    /// Screen&lt;T&gt; nor listed as panels by Show.
    /// </summary>
    const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public;

    /// <summary>
    /// Builds the garage, then runs one command per input line until the input ends, printing the
    /// screen after every line, a failed one included.
    /// </summary>
    public static void Main()
    {
        Load("Garage");
        Show();
        for (string line; (line = Console.ReadLine()) != null; )
        {
            Console.WriteLine("> " + line);
            // Splitting drops empty entries, so a blank line gives an empty array that Command
            // ignores. A method called through reflection throws TargetInvocationException, so its
            // inner exception's message is printed when there is one.
            try { Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) { Console.WriteLine("Can't: " + (e.InnerException ?? e).Message); }
            Show();
        }
    }

    /// <summary>
    /// Order matters here. The old objects are destroyed before the new ones are made, and every
    /// object gets Awake before any gets Start, so a Start can use what another object's Awake set.
    /// </summary>
    public static void Load(string name)
    {
        SceneManager.LoadScene(name); // ends the objects of the scene before
        // Cleared, or the LoadNext after a tap or frame would build this scene again.
        SceneManager.sceneToLoad = null;
        // "MainMenu" holds no script of this code: the garage is shown in its place.
        scene = name == "MainMenu" ? "Garage" : name;
        // Any name other than Garage and LevelSelection builds the level scene.
        screen = scene == "Garage" ? Garage() : scene == "LevelSelection" ? LevelSelection() : MainScene();
        Send("Awake");
        Send("Start");
    }

    /// <summary>
    /// FindObjectsOfType returns a finished array of the active objects. An object made by a
    /// handler gets no message until the next pass, and hidden objects get none.
    /// </summary>
    static void Send(string message)
    {
        foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
            go.SendMessage(message);
    }

    /// <summary>
    /// Acts only when a script called SceneManager.LoadScene since the last load. That call has
    /// already destroyed the old objects, and the named scene is built here, after the whole frame
    /// or tap.
    /// </summary>
    static void LoadNext()
    {
        if (SceneManager.sceneToLoad != null)
            Load(SceneManager.sceneToLoad);
    }

    /// <summary>
    /// One fixed step of 0.02 s times timeScale, so deltaTime is 0 while a script holds timeScale
    /// at 0. FixedUpdate reaches all objects before Update reaches any, and a scene change asked
    /// for in either pass is built after both.
    /// </summary>
    public static void Frame()
    {
        Time.deltaTime = 0.02f * Time.timeScale;
        Send("FixedUpdate");
        Send("Update");
        LoadNext();
    }

    // A tap on a button: calls that public method of the screen script.
    public static void Tap(string method, string argument = null)
    {
        // Public instance methods only, looked up by name alone.
        var tapped = screen.GetType().GetMethod(method);
        if (tapped == null)
        {
            Console.WriteLine("No button calls " + method);
            return;
        }
        // A method with no parameters gets no argument. Otherwise it gets one value: the argument
        // as an int when it parses ("2" gives 2 for SelectLevel), or else the string, or null when
        // none was given.
        tapped.Invoke(screen, tapped.GetParameters().Length == 0 ? null : new[] { int.TryParse(argument, out int n) ? n : (object)argument });
        LoadNext();
    }

    public static void Command(params string[] words)
    {
        // Parsed with the invariant culture, so "0.3" means 0.3 on any machine. A missing or
        // non-numeric word throws, and Main prints the error.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        var game = screen as GamePlay;
        // Outside the level scene, game and car are null, so the car commands fail there. In the
        // level scene, car is the player car picked by carIndex.
        var car = game?.PlayerCars[game.carIndex];
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "wait":
                // Seconds become frames of 0.02 s: wait 1 runs Round(1 / 0.02) = 50 frames, and
                // wait 60 runs 3000.
                for (int i = 0; i < MathF.Round(Number(1) / 0.02f); i++)
                    Frame();
                // Prints nothing after the colon when no active follower exists.
                Console.WriteLine("follower: " + Find<followWayPoint>()?.transform.position);
                break;
            case "drift":
                // Sets the drift score where the car physics would, then runs one frame so the
                // goals are checked.
                car.GetComponent<RCC_CarControllerV3>().driftPoints = (int)Number(1);
                Frame();
                break;
            case "longest":
                car.GetComponent<RCC_CarControllerV3>().longestDriftPoint = (int)Number(1);
                Frame();
                break;
            case "hit":
                // Hands the car's scripts a collision with the first active object carrying the
                // tag, as the physics would. Objects of hidden levels are not found, and no match
                // throws.
                car.SendMessage("OnCollisionEnter", new Collision { gameObject = GameObject.FindWithTag(words[1]) ?? throw new Exception("nothing tagged " + words[1]) });
                Frame();
                break;
            case "lap":
                // GetComponentsInChildren lists the path's root first, so Skip(1) leaves the four
                // lap points. The car is placed on each with a frame between, so an enabled
                // WaypointChacker waiting for point 1 counts one lap per command.
                foreach (var point in car.GetComponent<WaypointChacker>().waypoints.GetComponentsInChildren<Transform>().Skip(1))
                {
                    car.transform.position = point.position;
                    Frame();
                }
                break;
            case "walk":
                var walker = Find<TSTrafficAI>();
                // Calls the delegate that a script stored in the walker's TSTrafficAI, with
                // steering, brake and throttle from the words and not upside down. If no script
                // stored one, it throws.
                walker.OnUpdateAI(Number(1), Number(2), Number(3), false);
                Frame();
                var animator = walker.GetComponent<Animator>();
                Console.WriteLine("Speed: " + animator.GetFloat("Speed") + "  Direction: " + animator.GetFloat("Direction"));
                break;
            case "roll":
                var bar = Find<TSAntiRollBar>();
                // Sets the two wheels' compression where the wheel physics would. After one frame,
                // the forces the bar wrote are printed.
                bar.wheel1.compression = Number(1);
                bar.wheel2.compression = Number(2);
                Frame();
                Console.WriteLine("AntiRollBarForce: " + bar.wheel1.AntiRollBarForce + "  " + bar.wheel2.AntiRollBarForce);
                break;
            default:
                // Any other word is a button, and the second word, or null when there is none,
                // becomes its argument.
                Tap(words[0], words.ElementAtOrDefault(1));
                break;
        }
    }

    /// <summary>
    /// Gives the first active object of that type in creation order, or null when there is none.
    /// </summary>
    public static T Find<T>() where T : Object => Object.FindObjectOfType(typeof(T)) as T;

    // What the screen shows: the scene, its shown panels and open buttons, each active Text, cash and time scale.
    public static void Show()
    {
        // Panels are the screen script's public GameObject fields that are active in the
        // hierarchy; open buttons are the active, interactable ones.
        var panels = screen.GetType().GetFields(Instance).Select(f => f.GetValue(screen)).OfType<GameObject>().Where(g => g.activeInHierarchy);
        var buttons = ((Button[])Object.FindObjectsOfType(typeof(Button))).Where(b => b.interactable);
        Console.WriteLine($"[{scene}] shown: {string.Join(" ", panels.Select(g => g.name))}  open: {string.Join(" ", buttons.Select(b => b.name))}");
        Console.WriteLine("  " + string.Join(" | ", ((Text[])Object.FindObjectsOfType(typeof(Text))).Select(t => t.name + ": " + t.text)));
        // The cash is the saved Score key, which reads 0 until something sets it.
        Console.WriteLine($"  Score: {PlayerPrefs.GetInt("Score")}  timeScale: {Time.timeScale}");
    }

    static GameObject Hidden(string name)
    {
        // Made inactive, so Send gives it no messages and the Find methods don't see it until a
        // script activates it.
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    // The screen script with its inspector fields filled, each object named after its field.
    static T Screen<T>() where T : MonoBehaviour
    {
        // The script's own object is active, so it gets Awake, Start and the frame messages.
        var script = new GameObject(typeof(T).Name).AddComponent<T>();
        // Each public field gets a new object named after the field. GameObject fields get a
        // hidden one; AudioClip fields get a clip, so a played sound prints the field's name;
        // component fields get an active object holding that component. Arrays and other types
        // stay at their defaults for the caller to fill.
        foreach (var field in typeof(T).GetFields(Instance))
        {
            if (field.FieldType == typeof(GameObject))
                field.SetValue(script, Hidden(field.Name));
            else if (field.FieldType == typeof(AudioClip))
                field.SetValue(script, new AudioClip { name = field.Name });
            else if (field.FieldType.IsSubclassOf(typeof(Component)))
                field.SetValue(script, new GameObject(field.Name).AddComponent(field.FieldType));
        }
        return script;
    }

    static Sprite[] VolumeButton(Button volumeBtn)
    {
        // Index 0 is the muted sprite and 1 the sound-on one, which the button shows first.
        Sprite[] volImg = { new Sprite { name = "Muted" }, new Sprite { name = "SoundOn" } };
        volumeBtn.gameObject.AddComponent<Image>().sprite = volImg[1];
        return volImg;
    }

    static GameObject Car(string name, int i)
    {
        // Hidden, so the screen script decides which car shows. The stats grow with i: i = 0 gives
        // speed 200, brake 2000, torque 1500 and RPM 7000, and i = 2 gives 240, 3000, 2000 and
        // 8000.
        var car = Hidden(name).AddComponent<RCC_CarControllerV3>();
        car.maxspeed = 200 + 20 * i;
        car.brakeTorque = 2000 + 500 * i;
        car.engineTorque = 1500 + 250 * i;
        car.maxEngineRPM = 7000 + 500 * i;
        return car.gameObject;
    }

    static InAppPurchase Garage()
    {
        new GameObject("MainCamera").tag = "MainCamera";
        var garage = Screen<InAppPurchase>();
        string[] names = { "Falcon", "Viper", "Phantom" };
        int[] prices = { 0, 500, 1500 };
        // Car1 to Car3 cost 0, 500 and 1500, so the first car is free.
        garage.Cars = names.Select((name, i) => new InAppPurchase.IAP { item = Car("Car" + (i + 1), i), name = name, price = prices[i] }).ToArray();
        garage.PlayButton.SetActive(true);
        garage.volImg = VolumeButton(garage.volumeBtn);
        return garage;
    }

    static LevelManger LevelSelection()
    {
        var levels = Screen<LevelManger>();
        // Seven buttons, Level1 to Level7, with index 0 for level 1. They are active components,
        // so Show lists them.
        levels.levelButtons = Enumerable.Range(1, 7).Select(i => new GameObject("Level" + i).AddComponent<Button>()).ToArray();
        return levels;
    }

    static Transform Path(string name, params Vector3[] points)
    {
        // The root stays at the origin, so GetComponentsInChildren, which lists the root first,
        // also yields a point at the origin ahead of name1, name2 and so on.
        var path = new GameObject(name).transform;
        for (int i = 0; i < points.Length; i++)
        {
            var point = new GameObject(name + (i + 1)).transform;
            point.position = points[i];
            point.parent = path;
        }
        return path;
    }

    static void Under(GameObject panel, params Component[] items)
    {
        // Parented to the panel, so while the panel is hidden they are inactive in the hierarchy
        // and Show and the Find methods skip them.
        foreach (var item in items)
            item.transform.parent = panel.transform;
    }

    static GamePlay.Levels Level(GamePlay.LevelType type, int number)
    {
        // Each level is a hidden root with its spawn point at (0, 0, -20). For the three destroy
        // types, three objects tagged with the type hang under the root, and FindWithTag sees them
        // only while that root is active.
        var level = Hidden("Level" + number);
        var spawn = new GameObject("playerPosition").transform;
        spawn.parent = level.transform;
        spawn.position = new Vector3(0, 0, -20);
        if (type == GamePlay.LevelType.StreetLight || type == GamePlay.LevelType.TrashBox || type == GamePlay.LevelType.FireHydrant)
            for (int i = 1; i <= 3; i++)
            {
                var thing = new GameObject(type.ToString() + i);
                thing.tag = type.ToString();
                thing.transform.parent = level.transform;
            }
        // Every level shares the same goals: 60 s, a longest drift of 500, a drift total of 1000,
        // three things to destroy and two laps.
        return new GamePlay.Levels { _Leveltype = type, levelToActivate = level, playerPosition = spawn, instructions = type + " within 60 s", levelName = "Level " + number,
            myTimer = 60, totalLongestDriftPoint = 500, totalDriftPoints = 1000, totalNoOfThingsToDestory = 3, totalLaps = 2 };
    }

    static GamePlay MainScene()
    {
        // The cars come first, so that a lap or hit is counted before GamePlay checks the goals in a frame.
        var lap = Path("Lap", new Vector3(0, 0, 40), new Vector3(40, 0, 40), new Vector3(40, 0, 0), new Vector3(0, 0, 0));
        // PlayerCar1 to PlayerCar3 get the same stats as the garage's Car1 to Car3.
        var cars = Enumerable.Range(1, 3).Select(i => Car("PlayerCar" + i, i - 1)).ToArray();
        foreach (var car in cars)
        {
            car.AddComponent<Rigidbody>();
            car.AddComponent<CollisionDestroy>();
            car.AddComponent<WaypointChacker>().waypoints = lap;
        }

        var game = Screen<GamePlay>();
        game.PlayerCars = cars;
        game.volImg = VolumeButton(game.volumeBtn);
        Under(game.Instruction_pnl, game.instruction_txt, game.levelName_txt);
        Under(game.OnPlay_pnl, game.timerTxt, game.driftPoints_txt);
        Under(game.lvlUp_Pnl, game.rewardTxt, game.totalScore_txt, game.finalTime, game.yourPositionOnSuccess_txt);
        Under(game.LvlFail_pnl, game.yourPositionOnFail_txt);
        // One level per LevelType value in the enum's order, numbered from 1, so level n is the
        // nth value.
        game._Levels = Enum.GetValues<GamePlay.LevelType>().Select((type, i) => Level(type, i + 1)).ToArray();

        var pedestrian = new GameObject("Pedestrian");
        pedestrian.AddComponent<Animator>();
        pedestrian.AddComponent<Rigidbody>();
        pedestrian.AddComponent<TSTrafficAI>();
        pedestrian.AddComponent<PedestrianController>();

        var bar = new GameObject("TrafficCar").AddComponent<TSAntiRollBar>();
        bar.wheel1 = new GameObject("wheel1").AddComponent<TSSimpleCar_Wheel>();
        bar.wheel2 = new GameObject("wheel2").AddComponent<TSSimpleCar_Wheel>();
        Under(bar.gameObject, bar.wheel1, bar.wheel2);

        var follower = new GameObject("Follower").AddComponent<followWayPoint>();
        // Starts 5 units from the Loop root at the origin, which counts as its first point.
        follower.transform.position = new Vector3(0, 0, -5);
        follower.spawnPoints = Path("Loop", new Vector3(10, 0, 0), new Vector3(10, 0, 10), new Vector3(0, 0, 10));
        follower.hiz = 10;
        return game;
    }
}
