// The start: it plays the engine player's part. It lays out the scenes "Loading", "MainMenu" and
// "GamePlay" with placeholder objects, wired as the editor would wire them, runs frames of 0.02 s and
// passes typed commands to the scripts.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the engine player's part for a console session. Each scene's layout builds placeholder
/// objects and wires them to the game's scripts as the editor would. Main reads one command per
/// line, and Run turns it into a tap, a pointer press, trigger contact, a move or a report. Each
/// command then runs one frame of Step seconds, or as many frames as a wait covers. Layouts run
/// only while Engine loads a scene, so every field is set before any Awake, and Start and Update
/// follow in the next frame.
/// </summary>
public static class Game
{
    /// <summary>
    /// Unscaled seconds per frame; 50 frames make one second.
    /// </summary>
    public const float Step = 0.02f;
    /// <summary>
    /// World positions shared by every level: passengers stand near StopPose, and each level's
    /// three triggers sit at these points.
    /// </summary>
    static readonly Vector3 StopPose = new Vector3(0f, 0f, 40f);
    static readonly Vector3 DropPose = new Vector3(0f, 0f, 200f);
    static readonly Vector3 WaterPose = new Vector3(30f, 0f, 100f);

    static void Main()
    {
        Start();
        string line;
        // Quitting is set by Application.Quit, so a script's exit stops the loop before the next
        // line is read.
        while (!Engine.Quitting && (line = Console.ReadLine()) != null)
        {
            // Echoing piped input makes the output read as a transcript of commands and replies.
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                // As in the engine, a script's error is written out and the game goes on.
                Console.WriteLine("Error: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Registers the three layouts and loads "Loading" first.
    /// </summary>
    public static void Start()
    {
        Engine.Layouts["Loading"] = LayOutLoading;
        Engine.Layouts["MainMenu"] = LayOutMainMenu;
        Engine.Layouts["GamePlay"] = LayOutGamePlay;
        SceneManager.LoadScene("Loading");
        // The load only queues the scene; this frame applies it at its end, and the scripts' Start
        // first runs in the frame of the next command.
        Engine.Frame(Step);
    }

    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank or space-only lines give "", which falls to the default case.
        var command = words.FirstOrDefault() ?? "";
        var name = words.Skip(1).FirstOrDefault();
        // GameObject.Find sees only active objects; with no second word, name is null and nothing
        // laid out here matches.
        var target = GameObject.Find(name);
        // Only the pointer commands need an object on show; show can reach hidden objects through
        // Engine.Objects, and stay and leave take a tag rather than a name.
        if (new[] { "click", "hold", "release", "move" }.Contains(command) && target == null)
        {
            Console.WriteLine(name == null ? "Unknown command: " + line : "Nothing named " + name + " is on show.");
            return;
        }
        try
        {
            switch (command)
            {
                case "click":
                    Click(target);
                    break;
                case "hold":
                    // Every pointer-down handler on the object gets its own event; unlike click,
                    // nothing checks whether a Button is enabled.
                    Array.ForEach(target.GetComponents<IPointerDownHandler>(), h => h.OnPointerDown(new PointerEventData(EventSystem.current)));
                    Engine.Frame(Step);
                    break;
                case "release":
                    Array.ForEach(target.GetComponents<IPointerUpHandler>(), h => h.OnPointerUp(new PointerEventData(EventSystem.current)));
                    Engine.Frame(Step);
                    break;
                case "wait":
                    Frames(words[1], null);
                    break;
                case "stay":
                    // For "stay PickPoint 2", name holds the tag and words[2] the seconds.
                    Frames(words[2], name);
                    break;
                // A bare "leave" drops to the default case.
                case "leave" when name != null:
                    Contact("OnTriggerExit", name);
                    Engine.Frame(Step);
                    break;
                case "move":
                    // Coordinates come from words 2 to 4, as in "move Bus1 0 0 40".
                    target.transform.position = new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));
                    Engine.Frame(Step);
                    break;
                case "show":
                    Show(name);
                    break;
                default:
                    Console.WriteLine("Unknown command: " + line);
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            // Only missing words and unreadable numbers land here, such as "wait" with no seconds
            // or a "move" with too few coordinates; any other script error goes on to Main's
            // handler.
            Console.WriteLine("Unknown command: " + line);
        }
    }

    /// <summary>
    /// The tapped button becomes the selected object; its bound method runs only if it is enabled.
    /// </summary>
    static void Click(GameObject target)
    {
        var button = target.GetComponent<Button>();
        // Selection happens before the check, so a disabled or non-button object still becomes the
        // selected one.
        EventSystem.current.SetSelectedGameObject(target);
        if (button != null && button.enabled)
        {
            button.onClick.Invoke();
        }
        else
        {
            Console.WriteLine("Nothing happened: " + target.name + " is not an enabled button.");
        }
        Engine.Frame(Step);
    }

    static void Frames(string seconds, string tag)
    {
        // This is only a warning; the frames still run, but no contact is sent.
        if (tag != null && !Engine.Objects.Any(o => o.activeInHierarchy && o.CompareTag(tag)))
        {
            Console.WriteLine("Nothing tagged " + tag + " is on show.");
        }
        // "wait 1" gives 1 / 0.02 = 50 frames. A negative time gives none.
        for (var frames = Math.Round(Number(seconds) / Step); frames > 0; frames--)
        {
            if (tag != null)
            {
                // Contact comes before each frame, so the scripts see it in that frame's Update.
                Contact("OnTriggerStay", tag);
            }
            Engine.Frame(Step);
        }
    }

    /// <summary>
    /// The bus on show touches the trigger on show with that tag; with time stopped the physics send nothing.
    /// </summary>
    static void Contact(string message, string tag)
    {
        // The first matching object in creation order wins, so only the level on show supplies its
        // trigger.
        var trigger = Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.CompareTag(tag));
        // When both buses are on show, Bus1 is chosen.
        var bus = GameObject.Find("Bus1") ?? GameObject.Find("Bus2");
        if (trigger != null && bus != null && Time.timeScale > 0f)
        {
            // SendMessage calls the method on each behaviour of the bus, GamePlay among them, and
            // passes the trigger's Collider.
            bus.SendMessage(message, trigger.GetComponent<Collider>());
        }
    }

    static float Number(string text)
    {
        // The invariant culture makes "1.5" parse the same under any system locale; bad text
        // throws FormatException, which Run catches.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static void Show(string name)
    {
        if (name == null)
        {
            Console.WriteLine($"Scene {Engine.Scene}, time scale {Time.timeScale}, sky {RenderSettings.skybox?.name ?? "none"}");
            Console.WriteLine("On show: " + string.Join(", ", Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.name)));
            return;
        }
        // OrderBy is stable and false sorts first, so among objects sharing a name the first
        // active one wins, else the first hidden one.
        var target = Engine.Objects.Where(o => o.name == name).OrderBy(o => !o.activeInHierarchy).FirstOrDefault();
        if (target == null)
        {
            Console.WriteLine("Nothing named " + name + ".");
            return;
        }
        Console.WriteLine($"{name}: {(target.activeInHierarchy ? "on show" : "hidden")}, position {target.transform.position}, rotation {target.transform.rotation}");
        foreach (var component in target.GetComponents<Component>())
        {
            Console.WriteLine("  " + Describe(component));
        }
    }

    static string Describe(Component component)
    {
        // The first matching case wins; only the default case reports a disabled behaviour, as in
        // "PassengerMove (disabled)".
        switch (component)
        {
            case Text text:
                return $"Text \"{text.text}\"";
            case Image image:
                return $"Image fill {image.fillAmount:F2}, sprite {image.sprite?.name ?? "none"}";
            case AudioSource audio:
                return $"AudioSource {(audio.isPlaying ? "playing" : "stopped")}, volume {audio.volume}";
            case SpriteRenderer sprite:
                return "SpriteRenderer colour " + sprite.color;
            case Light light:
                return "Light intensity " + light.intensity;
            case Terrain terrain:
                // Empty until a script sets splat prototypes, so only the label is printed at
                // first.
                return "Terrain textures " + string.Join(", ", terrain.terrainData.splatPrototypes.Select(s => s.texture.name));
            case RCC_CarControllerV3 car:
                return $"Car gear {car.currentGear}, neutral {car.NGear}, semi-automatic {car.semiAutomaticGear}, control {RCC.mobileController}";
            case Rigidbody body:
                return $"Rigidbody velocity {body.velocity}, kinematic {body.isKinematic}, constraints {body.constraints}";
            case Animator animator:
                return animator.ToString();
            default:
                return component.GetType().Name + (component is Behaviour { enabled: false } ? " (disabled)" : "");
        }
    }

    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var gameObject = new GameObject(name);
        // The object is still at the origin when parented, so a position set afterwards is stored
        // relative to the parent and moves with it.
        gameObject.transform.parent = parent?.transform;
        // During a layout, Wake returns at once, so Awake waits until Load wakes every root of the
        // finished scene.
        gameObject.SetActive(active);
        return gameObject;
    }

    static T Make<T>(string name, GameObject parent = null, bool active = true) where T : Component, new()
    {
        return Make(name, parent, active).AddComponent<T>();
    }

    static Button MakeButton(string name, GameObject parent, Action onClick, bool active = true)
    {
        var gameObject = Make(name, parent, active);
        gameObject.AddComponent<Image>();
        var button = gameObject.AddComponent<Button>();
        // A null action leaves the button with no listener.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    static Sprite Art(string name)
    {
        // A name alone is enough for show to report which art is in use.
        return new Sprite { name = name };
    }

    static void LayOutLoading()
    {
        // The implicit bool is false for null or destroyed, so a manager kept from an earlier load
        // is reused, not doubled.
        if (!AdsManager.Instance)
        {
            var ads = Make("AdsManager");
            ads.AddComponent<AdsManager>();
            // The music starts playing as soon as it is made.
            ads.AddComponent<AudioSource>().Play();
        }
        Make<Loading>("Loading");
    }

    static void LayOutMainMenu()
    {
        Make<EventSystem>("EventSystem");
        var menu = Make<MainMenu>("MainMenu");
        menu.MainCamera = Make<Animator>("MainCamera").gameObject;
        menu.MainMenuPanel = Make("MainMenuPanel");
        MakeButton("Play", menu.MainMenuPanel, menu.OnPlayClick);
        MakeButton("Exit", menu.MainMenuPanel, menu.OnExitClick);
        MakeButton("RateUs", menu.MainMenuPanel, menu.RateUs);
        MakeButton("MoreGames", menu.MainMenuPanel, menu.MoreGames);
        menu.TotalCash = Make<Text>("TotalCash");

        menu.BusSelectionPanel = Make("BusSelectionPanel", null, false);
        MakeButton("NextBus", menu.BusSelectionPanel, menu.OnNextBusClick);
        // Hidden at first; Price is its child, so it shows and hides with it.
        menu.BuyButton = MakeButton("BuyButton", menu.BusSelectionPanel, menu.OnBuyClick, false).gameObject;
        menu.Price = Make<Text>("Price", menu.BuyButton);
        menu.PlayButton = MakeButton("PlayButton", menu.BusSelectionPanel, menu.OnBusSelectionPlayClick).gameObject;
        // The two Back buttons share one name and differ only in the panel number they pass;
        // clicking "Back" finds whichever panel is on show, the bus panel's first if both are.
        MakeButton("Back", menu.BusSelectionPanel, () => menu.OnBackClick(1));
        menu.NoCashMsg = Make("NoCashMsg", menu.BusSelectionPanel, false);
        menu.NewBusUnlockMsg = Make("NewBusUnlockMsg", menu.BusSelectionPanel, false);
        menu.LockImage = Make("LockImage", menu.BusSelectionPanel);
        menu.Bus1 = Make("Bus1");
        menu.Bus2 = Make("Bus2", null, false);
        // Bus2 starts hidden and priced at 500.
        menu.Bus2Price = 500;

        menu.LevelsPanel = Make("LevelsPanel", null, false);
        menu.UnlockBg = Art("Unlocked");
        var locked = Art("Locked");
        // Holds levels 2 to 15 only: level 2 goes to index 0, level 15 to index 13.
        menu.LevelButton = new Button[14];
        for (int level = 1; level <= 15; level++)
        {
            // Each lambda captures its own copy; the shared loop variable would be 16 by the time
            // any button is clicked.
            int chosen = level;
            var button = MakeButton("Level" + level, menu.LevelsPanel, () => menu.OnLevelClick(chosen));
            button.image.sprite = menu.UnlockBg;
            if (level > 1)
            {
                // Every level past the first starts locked: disabled and showing the Locked
                // sprite.
                button.enabled = false;
                button.image.sprite = locked;
                menu.LevelButton[level - 2] = button;
            }
        }
        MakeButton("Back", menu.LevelsPanel, () => menu.OnBackClick(2));
        menu.LoadingPanel = Make("LoadingPanel", null, false);
    }

    static void LayOutGamePlay()
    {
        Make<EventSystem>("EventSystem");
        var ui = Make<PlayUI>("PlayUI");
        // Named materials and textures let show print which sky and ground a level chose.
        ui.GrassSky = new Material { name = "GrassSky" };
        ui.DesertSky = new Material { name = "DesertSky" };
        ui.SnowSky = new Material { name = "SnowSky" };
        ui.GrassTextures = new[] { new Texture2D { name = "Grass1" }, new Texture2D { name = "Grass2" } };
        ui.DesertTextures = new[] { new Texture2D { name = "Desert1" }, new Texture2D { name = "Desert2" } };
        ui.SnowTextures = new[] { new Texture2D { name = "Snow1" }, new Texture2D { name = "Snow2" } };
        ui.DirLight = Make<Light>("Light");
        ui.DirLight.gameObject.AddComponent<AudioSource>();
        ui.trn = Make<Terrain>("Terrain");
        // An empty TerrainData gives show nothing to list until a script sets textures.
        ui.trn.terrainData = new TerrainData();
        ui.rain1 = Make("Rain1", null, false);
        ui.rain2 = Make("Rain2", null, false);
        ui.snow1 = Make("Snow1", null, false);
        ui.snow2 = Make("Snow2", null, false);
        ui.tpsCamera = Make("TpsCamera");
        ui.pointer = Make("Pointer", null, false);

        ui.PlayPanel = Make("PlayPanel");
        ui.viperButton = MakeButton("WiperButton", ui.PlayPanel, ui.OnViperClick);
        // Each toggle button gets a hidden Glow child.
        Make("Glow", ui.viperButton.gameObject, false);
        ui.headLightsButton = MakeButton("LightsButton", ui.PlayPanel, ui.OnHeadLightsClick);
        Make("Glow", ui.headLightsButton.gameObject, false);
        ui.driveButton = MakeButton("Drive", ui.PlayPanel, () => ui.ChangeGear(0));
        ui.reverseButton = MakeButton("Reverse", ui.PlayPanel, () => ui.ChangeGear(1));
        ui.changeControl = MakeButton("ChangeControl", ui.PlayPanel, ui.ChangeControls);
        MakeButton("Camera", ui.PlayPanel, ui.OnCameraClick);
        MakeButton("Pause", ui.PlayPanel, ui.OnPauseClick);
        // Clicking the horn runs no listener; only hold and release reach it through its pointer
        // handlers.
        var horn = MakeButton("Horn", ui.PlayPanel, null).gameObject;
        horn.AddComponent<Horn>();
        horn.AddComponent<AudioSource>();
        // One bar is shared by both buses' GamePlay, hidden and empty at the start.
        var parking = Make<Image>("ParkingBar", ui.PlayPanel, false);
        parking.fillAmount = 0f;
        ui.TimeText = Make<Text>("Time", ui.PlayPanel);
        ui.driveGlow = Art("DriveGlow");
        ui.reverseGlow = Art("ReverseGlow");
        ui.driveSimple = Art("DriveSimple");
        ui.reverseSimple = Art("ReverseSimple");
        ui.arrow = Art("Arrows");
        ui.steeringWheel = Art("SteeringWheel");
        ui.driveButton.image.sprite = ui.driveSimple;
        ui.reverseButton.image.sprite = ui.reverseSimple;
        ui.changeControl.image.sprite = ui.steeringWheel;

        ui.PausePanel = Make("PausePanel", null, false);
        // Replay and Home appear on several panels; a click goes to the first active one, in the
        // order pause, fail, complete.
        MakeButton("Resume", ui.PausePanel, ui.OnResumeClick);
        MakeButton("Replay", ui.PausePanel, ui.OnReplay);
        MakeButton("Home", ui.PausePanel, ui.OnHomeClick);
        ui.LevelFailPanel = Make("FailPanel", null, false);
        MakeButton("Replay", ui.LevelFailPanel, ui.OnReplay);
        MakeButton("Home", ui.LevelFailPanel, ui.OnHomeClick);
        var complete = Make("CompletePanel", null, false);
        var cash = Make<Text>("Cash", complete);
        MakeButton("NextLevel", complete, ui.OnNextLevel);
        MakeButton("Replay", complete, ui.OnLevelCompleteReplay);
        MakeButton("Home", complete, ui.OnHomeClick);
        MakeButton("RateUs", complete, ui.RateUs);

        ui.Bus1 = MakeBus("Bus1", ui, parking, complete, cash);
        ui.Bus2 = MakeBus("Bus2", ui, parking, complete, cash);
        // Transform.Find searches only direct children, which MakeBus created.
        ui.bus1Viper = ui.Bus1.transform.Find("Wiper").gameObject;
        ui.bus2Viper = ui.Bus2.transform.Find("Wiper").gameObject;
        ui.bus1HeadLights = ui.Bus1.transform.Find("HeadLights").gameObject;
        ui.bus2HeadLights = ui.Bus2.transform.Find("HeadLights").gameObject;
        ui.bus1FpsCamera = ui.Bus1.transform.Find("FpsCamera").gameObject;
        ui.bus2FpsCamera = ui.Bus2.transform.Find("FpsCamera").gameObject;
        ui.bus1RainSprite = ui.Bus1.transform.Find("RainOverlay").gameObject;
        ui.bus2RainSprite = ui.Bus2.transform.Find("RainOverlay").gameObject;
        var buses = new[] { ui.Bus1, ui.Bus2 };
        // Fifteen levels are built hidden, one per number, each with the same passengers and
        // triggers.
        ui.levels = Enumerable.Range(1, 15).Select(number => MakeLevel(number, buses)).ToArray();

        var traffic = Make<AIContoller>("AIContoller");
        traffic.player = ui.Bus1.transform;
        // The counts match the one car and one pedestrian made below.
        traffic.currentVehicles = 1;
        traffic.currentHumans = 1;
        MakeTraffic("Car", new Vector3(5f, 0f, 0f)).vehicle = true;
        MakeTraffic("Pedestrian", new Vector3(-5f, 0f, 0f)).human = true;
    }

    /// <summary>
    /// Laid out at the origin: its way points lie around it, the last of each path a seat.
    /// </summary>
    static GameObject MakeBus(string name, PlayUI ui, Image parking, GameObject complete, Text cash)
    {
        var bus = Make(name, null, false);
        bus.AddComponent<Rigidbody>();
        bus.AddComponent<RCC_CarControllerV3>();
        var gamePlay = bus.AddComponent<GamePlay>();
        gamePlay.parkingImage = parking;
        gamePlay.playPanel = ui.PlayPanel;
        gamePlay.levelFailPanel = ui.LevelFailPanel;
        gamePlay.levelCompletePanel = complete;
        gamePlay.cashText = cash;
        gamePlay.doors = Make<Animator>("Doors", bus).gameObject;
        // Seats for n = 1, 2, 3 land at (-1, 0, -1), (1, 0, -3) and (-1, 0, -5); the door and
        // aisle points are the same for each path.
        for (int n = 1; n <= 3; n++)
        {
            var points = Make("WayPoints" + n, bus);
            // The bus is still at the origin, so these world positions become its offsets.
            Make("Door" + n, points).transform.position = new Vector3(2f, 0f, 1f);
            Make("Aisle" + n, points).transform.position = new Vector3(0f, 0f, 1f);
            Make("Seat" + n, points).transform.position = new Vector3(n == 2 ? 1f : -1f, 0f, 1f - 2f * n);
        }
        Make<Animator>("Wiper", bus);
        Make("HeadLights", bus, false);
        Make("FpsCamera", bus, false);
        Make<SpriteRenderer>("RainOverlay", bus, false);
        return bus;
    }

    static GameObject MakeLevel(int number, GameObject[] buses)
    {
        var level = Make("Level" + number, null, false);
        // Each level's start point is one unit further back: level 1 at z = -1, level 15 at z =
        // -15.
        Make("Start", level).transform.position = new Vector3(0f, 0f, -number);
        var passengers = Make("Passengers", level);
        var names = new[] { "Male1", "Male2", "Female1" };
        for (int i = 0; i < names.Length; i++)
        {
            var passenger = Make<Animator>(names[i], passengers).gameObject;
            // With i = 0, 1, 2 this puts the three passengers at (4, 0, 38), (4, 0, 40) and (4, 0,
            // 42).
            passenger.transform.position = StopPose + new Vector3(4f, 0f, 2f * i - 2f);
            passenger.AddComponent<Rigidbody>();
            var move = passenger.AddComponent<PassengerMove>();
            // Each passenger starts disabled with no way points, leaving it to the game's scripts
            // to start its walk.
            move.enabled = false;
            move.buses = buses;
            move.speed = 3f;
            move.wayPoints = new Transform[0];
        }
        MakeTrigger("Stop", "PickPoint", level, StopPose);
        // The drop point starts hidden, so "stay DropPoint" finds nothing until a script shows it.
        MakeTrigger("DropPoint", "DropPoint", level, DropPose).SetActive(false);
        MakeTrigger("Water", "Water", level, WaterPose);
        return level;
    }

    static GameObject MakeTrigger(string name, string tag, GameObject level, Vector3 position)
    {
        var trigger = Make<Collider>(name, level).gameObject;
        // Contact and stay look triggers up by this tag, not by name.
        trigger.tag = tag;
        trigger.transform.position = position;
        return trigger;
    }

    /// <summary>
    /// A car or pedestrian near the start, counted by the traffic manager.
    /// </summary>
    static DestroyGameObject MakeTraffic(string name, Vector3 position)
    {
        var root = Make(name);
        root.transform.position = position;
        var cleaner = root.AddComponent<DestroyGameObject>();
        cleaner.myRoot = root;
        // The body's isVisible stays false unless something sets it.
        cleaner.myBody = Make<Renderer>(name + "Body", root);
        return cleaner;
    }
}
