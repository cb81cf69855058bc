// Does the engine's part for the game's scripts: builds the one scene in code, filled as the editor would
// (missing art is plain named objects), then plays it from typed commands and prints what the screen shows.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Seconds that each simulated frame adds to Time.time; at 0.05, one second of game time takes
    /// 20 frames.
    /// </summary>
    const float FrameTime = 0.05f;

    /// <summary>
    /// Words that press keys. Command looks here before it looks at the button names, so a word
    /// found here is always a key press and never a button click.
    /// </summary>
    static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
    {
        { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
        { "return", KeyCode.Return }, { "backspace", KeyCode.Backspace }, { "escape", KeyCode.Escape },
    };

    // The scene's objects that buttons call and the screen shows, set each time the scene is built.
    static GameManager gameManager;
    static Board board;
    static Ambulance ambulance;
    /// <summary>
    /// This is the scene's own SceneManager component, not
    /// UnityEngine.SceneManagement.SceneManager, which this file always names in full.
    /// </summary>
    public static SceneManager menu;
    public static TextMeshProUGUI pointsText, turnText, scoreHud, scoreText;
    public static Image fill;
    public static StorageIcon vaccineStorage, treatmentStorage, cureStorage;

    public static void Main(string[] args)
    {
        // An optional first argument seeds UnityEngine.Random, so a run can be repeated with the
        // same random sequence. int.Parse throws if the argument is not a whole number.
        if (args.Length > 0)
        {
            UnityEngine.Random.InitState(int.Parse(args[0]));
        }
        Console.WriteLine("Keys: up down left right return backspace escape. Buttons: north south east west diagnose vaccinate treat undo go pause restart exit.");
        Console.WriteLine("Cells: A ambulance, * highlighter, d v t planned diagnose, vaccinate, treat; X infected, S scouted, +N vaccinated with N charges, vN tN vaccine and treatment stock.");
        RegisterScene();
        // LoadScene only marks scene 0 as pending. BuildScene runs at the start of the first
        // Engine.Frame inside RunFrames, so gameManager, board and the rest stay null until then.
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        RunFrames();
        Print();
        string line;
        // The words of each input line run in order, one frame apiece. RunFrames then lets any
        // plan playback finish, and the screen is printed once per line. End of input ends the
        // program.
        while ((line = Console.ReadLine()) != null)
        {
            foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                Command(word);
                // Engine.running is cleared by Application.Quit. Once a command has quit, the
                // program returns at once, skipping the line's remaining words and the final
                // print.
                if (!Engine.running)
                {
                    return;
                }
            }
            RunFrames();
            Print();
        }
    }

    public static void RegisterScene()
    {
        // Clearing first keeps BuildScene at index 0, the index that LoadScene and the restart
        // button pass, even if this runs more than once.
        UnityEngine.SceneManagement.SceneManager.scenesInBuild.Clear();
        UnityEngine.SceneManagement.SceneManager.scenesInBuild.Add(BuildScene);
    }

    /// <summary>
    /// Presses a key or clicks a button, then runs one frame.
    /// </summary>
    static void Command(string word)
    {
        // The switch is evaluated on every call and only its matching arm is evaluated. Each
        // delegate is therefore bound to whatever ambulance, gameManager and menu the latest
        // BuildScene stored, so commands after a restart reach the new objects.
        System.Action button = word switch
        {
            "north" => ambulance.NorthAction,
            "south" => ambulance.SouthAction,
            "east" => ambulance.EastAction,
            "west" => ambulance.WestAction,
            "diagnose" => ambulance.DiagnoseAction,
            "vaccinate" => ambulance.VaccinateAction,
            "treat" => ambulance.TreatAction,
            "undo" => ambulance.UndoAction,
            "go" => ambulance.StartExecuteActions,
            "pause" => gameManager.TogglePause,
            "restart" => () => menu.GotoScene(0),
            "exit" => menu.ExitGame,
            _ => null,
        };
        // Key words win over button words. A word in neither prints a message and returns without
        // running a frame, so an unknown word leaves the game untouched.
        if (keys.TryGetValue(word, out KeyCode key))
        {
            Input.Press(key);
        }
        else if (button != null)
        {
            button();
        }
        else
        {
            Console.WriteLine("Unknown command: " + word);
            return;
        }
        // Each command gets one frame. Input.Press only shows through GetKeyDown in the next
        // frame, and this frame also gives the Update that reacts to a click.
        Engine.Frame(FrameTime);
    }

    /// <summary>
    /// Frames while a plan plays back and no menu shows, then half a second more for the screen to settle.
    /// </summary>
    static void RunFrames()
    {
        // Before the first frame no coroutine exists, so the && stops before reading gameManager,
        // which is still null until the pending load builds the scene. The loop also stops as soon
        // as the pause or game-over menu is active, even if coroutines remain.
        while (Engine.runningCoroutines > 0 && !gameManager.PauseMenu.gameObject.activeSelf && !gameManager.GameOverMenu.gameObject.activeSelf)
        {
            Engine.Frame(FrameTime);
        }
        // The settle period: 0.5 s at FrameTime 0.05 is about 10 frames, the exact count depending
        // on float rounding of Time.time.
        float until = Time.time + 0.5f;
        while (Time.time < until)
        {
            Engine.Frame(FrameTime);
        }
    }

    static void BuildScene()
    {
        // Prefabs sit under an inactive holder, so they get no messages.
        Transform prefabs = Make("Prefabs", null);
        // Instantiate copies a prefab with no parent and with the prefab's own activeSelf. Copies
        // made from these come out active, so they get Awake at once and Start and Update from the
        // next frame.
        prefabs.gameObject.SetActive(false);

        gameManager = Add<GameManager>("GameManager", null);
        gameManager.turnLimit = 10;
        gameManager.PauseMenu = Make("PauseMenu", null);
        gameManager.GameOverMenu = Make("GameOverMenu", null);
        scoreText = gameManager.scoreText = Add<TextMeshProUGUI>("ScoreText", gameManager.GameOverMenu);
        // RunFrames and Print read these two activeSelf flags to tell when a menu is shown.
        gameManager.PauseMenu.gameObject.SetActive(false);
        gameManager.GameOverMenu.gameObject.SetActive(false);

        DetailManager details = Add<DetailManager>("DetailManager", null);
        details.detailObjects = new[] { Make("Tree", prefabs), Make("Rock", prefabs), Make("Bench", prefabs) };

        EffectsBank effects = Add<EffectsBank>("EffectsBank", null);
        effects.InfectedEffect = Make("Infected", prefabs);
        effects.ScoutedEffect = Make("Scouted", prefabs);
        // Each stock effect gets three icons. Print reads an effect's count as how many of those
        // icon children are active, so it never shows more than 3.
        effects.VaccinatedEffect = Storage("Vaccinated", prefabs, 3);
        effects.VaccineCounterEffect = Storage("VaccineStock", prefabs, 3);
        effects.TreatmentCounterEffect = Storage("TreatmentStock", prefabs, 3);

        Add<VirusManager>("VirusManager", null);

        var materials = new[] { new Material { name = "Brick" }, new Material { name = "Stone" }, new Material { name = "Wood" } };
        HospitalTile hospital = TilePrefab<HospitalTile>("Hospital", prefabs, materials, 1);
        hospital.TreatmentGeneration = 2;
        Tile pharmacy = TilePrefab<Tile>("Pharmacy", prefabs, materials, 1);
        pharmacy.VaccineGeneration = 2;
        Tile lab = TilePrefab<Tile>("Lab", prefabs, materials, 1);
        lab.CureGeneration = 4;
        Tile house = TilePrefab<Tile>("House", prefabs, materials, 2);

        board = Add<Board>("Board", null);
        // A 5 by 5 board gives the 25 cells that Print lays out, with Cell mapping tile positions
        // to 0..4 on each axis.
        board.xSize = 5;
        board.ySize = 5;
        board.tileBag = board.gameObject.AddComponent<TileBag>();
        board.tileBag.frequencies = new List<TileBag.TileFrequency>
        {
            new TileBag.TileFrequency { tile = hospital, requiredCount = 1 },
            new TileBag.TileFrequency { tile = pharmacy, requiredCount = 1, frequency = 2 },
            new TileBag.TileFrequency { tile = lab, requiredCount = 1, frequency = 1 },
            new TileBag.TileFrequency { tile = house, frequency = 22 },
        };
        Add<Ground>("Ground", null);

        Transform vehicle = Make("Ambulance", null);
        vehicle.gameObject.AddComponent<LineRenderer>();
        ambulance = vehicle.gameObject.AddComponent<Ambulance>();
        ambulance.actionSpeed = 0.25f;
        ambulance.offset = new Vector3(0, 0.5f, 0);
        ambulance.iconOffset = new Vector3(0, 0.5f, 0);
        // A full 10-point plan of one action, plus the one past the budget that the preview places
        // before it checks the budget.
        Transform icons = Make("ActionIcons", null);
        ambulance.diagnoseIcons = Icons("DiagnoseIcon", icons, 11);
        ambulance.innoculateIcons = Icons("VaccinateIcon", icons, 6);
        ambulance.treatIcons = Icons("TreatIcon", icons, 4);
        GraphicObject visual = Add<GraphicObject>("AmbulanceVisual", null);
        visual.targetObject = vehicle;
        ambulance.visual = visual.transform;
        Spinner highlighter = Add<Spinner>("Highlighter", null);
        highlighter.spinSpeed = 90;
        ambulance.highlighter = highlighter.transform;

        Transform hud = Make("HUD", null);
        ActionPointUI points = Add<ActionPointUI>("ActionPoints", hud);
        // The chained assignments give the HUD component and Print the same objects, so Print
        // shows exactly what ActionPointUI last wrote to them.
        pointsText = points.textbox = Add<TextMeshProUGUI>("PointsText", hud);
        fill = points.image = Add<Image>("Fill", hud);
        points.fillGradient = new Gradient
        {
            colorKeys = new[] { new GradientColorKey(new Color(1, 0, 0), 0), new GradientColorKey(new Color(1, 1, 0), 0.5f), new GradientColorKey(new Color(0, 1, 0), 1) },
        };
        vaccineStorage = points.vaccineStorage = Storage("VaccineStorage", hud, 10);
        treatmentStorage = points.treatmentStorage = Storage("TreatmentStorage", hud, 10);
        cureStorage = points.cureStorage = Storage("CureStorage", hud, 1);
        turnText = points.turnCounter = Add<TextMeshProUGUI>("TurnCounter", hud);
        scoreHud = gameManager.scoreUIText = Add<TextMeshProUGUI>("Score", hud);

        menu = Add<SceneManager>("Menu", null);
    }

    /// <summary>
    /// A new GameObject starts at the origin and joins the scene at once. Setting its parent keeps
    /// that world position, so every object made here sits at the origin however it is nested.
    /// </summary>
    static Transform Make(string name, Transform parent)
    {
        Transform t = new GameObject(name).transform;
        t.parent = parent;
        return t;
    }

    /// <summary>
    /// AddComponent runs Awake at once when the object is active. Fields assigned after Add are
    /// therefore unset during Awake and first seen from Start, which the next frame sends. Under
    /// the inactive Prefabs holder, Awake waits until a copy is made.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component => Make(name, parent).gameObject.AddComponent<T>();

    static List<Transform> Icons(string name, Transform parent, int count)
    {
        var icons = new List<Transform>();
        for (int i = 0; i < count; i++)
        {
            icons.Add(Make(name, parent));
        }
        return icons;
    }

    static StorageIcon Storage(string name, Transform parent, int count)
    {
        StorageIcon storage = Add<StorageIcon>(name, parent);
        // The icons become children of the StorageIcon, which is how Shown counts them: a storage
        // built with 10 icons, 4 of them active, prints 4.
        storage.icons = Icons(name + "Icon", storage.transform, count).ConvertAll(icon => icon.gameObject);
        return storage;
    }

    static T TilePrefab<T>(string name, Transform prefabs, Material[] materials, int score) where T : Tile
    {
        T tile = Add<T>(name, prefabs);
        tile.score = score;
        Transform model = Make("Model", tile.transform);
        MaterialVariation variation = model.gameObject.AddComponent<MaterialVariation>();
        variation.mrs = new[] { model.GetComponent<MeshRenderer>() };
        variation.materials = materials;
        model.gameObject.AddComponent<Detail>();
        return tile;
    }

    /// <summary>
    /// Prints the HUD, a shown menu and the board, top row first, from what is visible in the scene.
    /// </summary>
    static void Print()
    {
        Console.WriteLine($"points {pointsText.text}  fill {fill.fillAmount:F2} {fill.color}  vaccines {Shown(vaccineStorage.transform)}  treatments {Shown(treatmentStorage.transform)}  cure {Shown(cureStorage.transform)}  turn {turnText.text}  score {scoreHud.text}");
        if (gameManager.PauseMenu.gameObject.activeSelf)
        {
            Console.WriteLine("[pause menu]");
        }
        if (gameManager.GameOverMenu.gameObject.activeSelf)
        {
            Console.WriteLine("[game over menu] " + scoreText.text);
        }

        // Each active marker adds its letter to its cell, after one leading space, in the order A,
        // *, d, v, t. For example, the ambulance and the highlighter on one cell give " A*".
        var marks = new string[board.xSize, board.ySize];
        Mark(marks, ambulance.visual, "A");
        Mark(marks, ambulance.highlighter, "*");
        ambulance.diagnoseIcons.ForEach(icon => Mark(marks, icon, "d"));
        ambulance.innoculateIcons.ForEach(icon => Mark(marks, icon, "v"));
        ambulance.treatIcons.ForEach(icon => Mark(marks, icon, "t"));

        var cells = new string[board.xSize, board.ySize];
        // Every child of the board is treated as a tile and placed by Cell from its world
        // position. If two tiles land on one cell, the later one overwrites the earlier.
        for (int i = 0; i < board.transform.childCount; i++)
        {
            Transform tile = board.transform.GetChild(i);
            (int x, int y) = Cell(tile.position);
            // Instantiate names each copy "<name>(Clone)", so a house tile prints as "House"
            // followed by its marks.
            cells[x, y] = tile.name.Replace("(Clone)", "") + marks[x, y];
            for (int c = 0; c < tile.childCount; c++)
            {
                Transform shown = tile.GetChild(c);
                if (shown.gameObject.activeSelf)
                {
                    // Only active children count, and effect copies are told apart by their clone
                    // names. Any other child, such as a tile's Model, adds "". Counts come from
                    // active icons, e.g. " +2" for a vaccination with 2 of its 3 icons shown.
                    cells[x, y] += shown.name switch
                    {
                        "Infected(Clone)" => " X",
                        "Scouted(Clone)" => " S",
                        "Vaccinated(Clone)" => " +" + Shown(shown),
                        "VaccineStock(Clone)" => " v" + Shown(shown),
                        "TreatmentStock(Clone)" => " t" + Shown(shown),
                        _ => "",
                    };
                }
            }
        }
        // The highest y is printed first, so y = 4 is the first printed row. Each cell is padded
        // to 22 characters, and the row's trailing spaces are dropped.
        for (int y = board.ySize - 1; y >= 0; y--)
        {
            string row = "";
            for (int x = 0; x < board.xSize; x++)
            {
                row += cells[x, y].PadRight(22);
            }
            Console.WriteLine(row.TrimEnd());
        }
    }

    /// <summary>
    /// This assumes tiles centred on the origin, one unit apart. With xSize 5 the offset is 2, so x
    /// = -2 maps to column 0 and x = 2 to column 4. Rounding absorbs float drift, such as 1.9999
    /// becoming 2.
    /// </summary>
    static (int, int) Cell(Vector3 position) =>
        ((int)MathF.Round(position.x + (board.xSize - 1) / 2f), (int)MathF.Round(position.z + (board.ySize - 1) / 2f));

    static void Mark(string[,] marks, Transform shown, string mark)
    {
        if (shown.gameObject.activeSelf)
        {
            (int x, int y) = Cell(shown.position);
            // A cell that is still null gets the leading space first, so its marks read " A", then
            // " A*".
            marks[x, y] += (marks[x, y] == null ? " " : "") + mark;
        }
    }

    /// <summary>
    /// Only active direct children are counted; a storage icon's own children are not.
    /// </summary>
    static int Shown(Transform storage)
    {
        int count = 0;
        for (int i = 0; i < storage.childCount; i++)
        {
            count += storage.GetChild(i).gameObject.activeSelf ? 1 : 0;
        }
        return count;
    }
}
