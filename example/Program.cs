// The start: builds the game's scene in code, as the Unity editor's scene would hold it, and runs it on the engine
// stand-in's frame loop, reading the player's typed commands from standard input.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main has the engine run Build as its scene builder. It then turns each line read into one or
/// more frames until Engine.Quit is set or input ends. Build makes every object in code through
/// helpers that place children by an offset from their parent. It hands templates to Engine.Prefab,
/// so they stay out of the scene until copied. The engine calls Build again on each scene load, so
/// Build rebuilds everything from nothing. Command feeds taps, touches, keys and pauses into a
/// frame's input, calls button listeners itself for click, and prints View's tree of active objects
/// for show.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Engine.Start(Build);
        // Reading stops when ReadLine gives null at the end of input, or once a command has made
        // the game quit. Engine.Quit is tested first, so no further line is consumed after
        // quitting.
        string line;
        while (!Engine.Quit && (line = Console.ReadLine()) != null) Command(line);
    }

    public static void Command(string line)
    {
        // The line is split on the first space only, so a label with spaces stays whole: "click
        // Play again" gives words[0] "click" and arg "Play again". An empty line gives a single
        // empty word and falls through to the help text.
        var words = line.Trim().Split(' ', 2);
        var arg = words.Length > 1 ? words[1] : "";
        // A command that acts ends with one more frame, so that a scene it loads again has started.
        var acts = true;
        switch (words[0])
        {
            case "tap":
                // The fire flag holds for this frame only, so Input.GetButtonDown("Fire1") is true
                // once; the closing frame below runs without it.
                Engine.Frame(fire: true);
                break;
            case "touch":
                // Find matches active objects only, by exact name, and takes the first in the
                // scene list.
                var target = GameObject.Find(arg);
                if (target == null) Engine.Out.WriteLine("no object " + arg);
                // The touch is placed at the object's world x, y rather than at a screen point,
                // with phase Ended. With no such object, the frame still runs, with no touch.
                Engine.Frame(touch: target == null ? (Vector2?)null : new Vector2(target.transform.position.x, target.transform.position.y));
                break;
            case "click":
                // A button matches by its own object name, as the child named "Reset" under
                // noInternet does. It also matches by the Text of any direct child, as
                // selectTeamItem copies do, whose Button sits on the root with a Name Text child.
                // Only buttons on active objects are searched, and the first match in scene order
                // wins.
                var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == arg
                    || Enumerable.Range(0, b.transform.childCount).Any(i => b.transform.GetChild(i).GetComponent<Text>()?.text == arg));
                // Listeners run at once, between frames; the frame after gives any objects they
                // activated their Start and Update.
                if (button == null) Engine.Out.WriteLine("no button " + arg);
                else button.onClick.Invoke();
                Engine.Frame();
                break;
            case "key":
                // KeyCode names only Escape, so "key Escape" is the one name Enum.Parse accepts;
                // any other name makes it throw ArgumentException.
                Engine.Frame(key: Enum.Parse<KeyCode>(arg));
                break;
            case "pause":
            case "resume":
                // Pause sends OnApplicationPause with true or false and runs a frame of its own,
                // so with the closing frame this command runs two.
                Engine.Pause(words[0] == "pause");
                break;
            case "wait":
                // Runs sixty frames per second asked for, at least one, and stops early on quit:
                // "wait 1.5" runs 90 frames, and "wait 0" or "wait 0.001" runs 1. The number is
                // read in the invariant culture, so a dot is the decimal mark; text that is not a
                // number throws FormatException.
                for (int i = Math.Max(1, (int)Math.Round(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture) * 60)); i > 0 && !Engine.Quit; i--) Engine.Frame();
                acts = false;
                break;
            case "show":
                // Each show also moves the game on by one frame before printing, so repeated shows
                // advance it.
                Engine.Frame();
                Engine.Out.Write(View());
                acts = false;
                break;
            default:
                // Unknown or empty commands print this help and run no frame.
                Engine.Out.WriteLine("commands: tap, touch NAME, click LABEL, key NAME, pause, resume, wait SECONDS, show");
                acts = false;
                break;
        }
        if (acts && !Engine.Quit) Engine.Frame();
    }

    // Each active object, indented under its parent, with what the player sees of it.
    public static string View()
    {
        var view = new StringBuilder();
        // Roots are the active Transforms with no parent, in scene order. Prefabs are outside the
        // scene, so they never appear.
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Describe(view, t, "");
        return view.ToString();
    }

    static void Describe(StringBuilder view, Transform t, string indent)
    {
        var go = t.gameObject;
        // An inactive object hides its whole subtree, since the recursion below never runs for it.
        if (!go.activeSelf) return;
        var line = indent + go.name;
        // Positions appear only for objects with a collider or body, with two decimals and a dot
        // whatever the culture. As built, the Bird prints "Bird (-0.50, 0.00)" and its child
        // prints "  Sprite sprite ball".
        if (go.GetComponent<Collider2D>() != null || go.GetComponent<Rigidbody2D>() != null)
            line += FormattableString.Invariant($" ({t.position.x:0.00}, {t.position.y:0.00})");
        if (t.rotation.eulerAngles.z != 0) line += FormattableString.Invariant($" rot {t.rotation.eulerAngles.z:0}");
        var sprite = go.GetComponent<SpriteRenderer>();
        if (sprite != null && sprite.enabled && sprite.sprite != null) line += " sprite " + sprite.sprite.name;
        var text = go.GetComponent<Text>();
        if (text != null) line += " text \"" + text.text + "\"";
        var image = go.GetComponent<Image>();
        // A missing sprite leaves the name empty, since ?. gives null and null concatenates as
        // nothing.
        if (image != null) line += " image " + image.sprite?.name + " " + image.color;
        view.AppendLine(line);
        // Children go two spaces deeper per level, in the order they were parented.
        for (int i = 0; i < t.childCount; i++) Describe(view, t.GetChild(i), indent + "  ");
    }

    /// <summary>
    /// Each name becomes one selectable team, with a sprite of the same name.
    /// </summary>
    static readonly string[] Teams = { "Russia", "Brazil", "Germany", "Argentina", "France", "Spain", "England" };

    // The scene: the game plays in x, y from -1 to 1; pipes come in at x = 1 and go past x = -1.
    public static void Build()
    {
        // PlayerPrefs outlive a scene reload, since only Engine.Start clears them, so saved values
        // carry into each rebuilt scene.
        Obj("Main Camera").AddComponent<Camera>();
        Obj("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();

        var controller = Obj("_GameController");
        var gc = controller.AddComponent<GameController>();
        var generator = controller.AddComponent<PipeGenerator>();
        // Four pipe shapes, with the gap narrowing from 0.6 to 0.45.
        generator.PipePrefab1 = PipePrefab("Pipe1", 0.6f);
        generator.PipePrefab2 = PipePrefab("Pipe2", 0.55f);
        generator.PipePrefab3 = PipePrefab("Pipe3", 0.5f);
        generator.PipePrefab4 = PipePrefab("Pipe4", 0.45f);
        generator.RespawnTime = 1.5f;
        generator.HH = 0.4f;
        generator.Spread = 0.4f;

        var canvas = Obj("Loading");
        var loading = canvas.AddComponent<LoadingController>();
        // The server address comes from GAME_SERVER, else a local default.
        loading.link = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:8018/";
        foreach (var name in Teams) loading.team.Add(new LoadingController.Team { name = name, img = Sprite(name) });
        // Panels start inactive, so click cannot find their buttons until the panels are
        // activated.
        loading.loading = Obj("loading", canvas, active: false);
        loading.noInternet = Obj("noInternet", canvas, active: false);
        UI<Button>(loading.noInternet, "Reset");
        loading.needLogin = Obj("needLogin", canvas, active: false);
        UI<Button>(loading.needLogin, "Games");
        UI<Button>(loading.needLogin, "Guest");
        loading.selectTeam = Obj("selectTeam", canvas, active: false);
        loading.selectTeamContent = Obj("selectTeamContent", loading.selectTeam);
        loading.rankTeam = Obj("rankTeam", canvas, active: false);
        UI<Button>(loading.rankTeam, "Start");
        loading.rankTeamContent = Obj("rankTeamContent", loading.rankTeam);
        loading.buttons = Obj("buttons", canvas);
        // These world buttons sit at y = -1.4, below the play area's lower edge, 0.6 apart in x.
        Touchable<TeamRanking>(loading.buttons, "Ranking", -0.6f, -1.4f).loading = loading;
        Touchable<SocialButton>(loading.buttons, "Facebook", 0, -1.4f).sc = SocialButton.Social.Fb;
        Touchable<SocialButton>(loading.buttons, "Twitter", 0.6f, -1.4f).sc = SocialButton.Social.Tw;
        loading.noBalls = Obj("noBalls", canvas, active: false);
        UI<Button>(loading.noBalls, "FreeAds");
        UI<Button>(loading.noBalls, "Cancel");
        loading.noAds = Obj("noAds", canvas, active: false);
        UI<Button>(loading.noAds, "Ok");
        loading.lifeBar = Obj("lifeBar", canvas, active: false);
        for (int i = 1; i <= 5; i++) UI<Image>(loading.lifeBar, "Ball" + i).sprite = Sprite("ball");
        // With no name given, the Text goes on the timer object itself.
        loading.timer = UI<Text>(Obj("timer", canvas, active: false), null);
        // Item templates: Prefab takes them and their children out of the scene, so only copies
        // made by Instantiate are shown or can be clicked.
        loading.selectTeamItem = Obj("selectTeamItem");
        loading.selectTeamItem.AddComponent<Button>();
        UI<Text>(loading.selectTeamItem, "Name");
        UI<Image>(loading.selectTeamItem, "Logo");
        Engine.Prefab(loading.selectTeamItem);
        loading.rankTeamItem = Obj("rankTeamItem");
        foreach (var name in new[] { "Pos", "Name", "Goals" }) UI<Text>(loading.rankTeamItem, name);
        UI<Image>(loading.rankTeamItem, "Logo");
        Engine.Prefab(loading.rankTeamItem);
        gc.loading = loading;

        var bird = Obj("Bird", null, -0.5f, 0);
        var body = bird.AddComponent<Rigidbody2D>();
        body.isKinematic = true;
        body.gravityScale = 0.4f;
        Box(bird, 0.1f, 0.1f);
        var birdController = bird.AddComponent<BirdController>();
        birdController.JumpForce = 1;
        birdController.loading = loading;
        birdController.FlyClip = new AudioClip { name = "Fly" };
        birdController.DieClip = new AudioClip { name = "Die" };
        birdController.HitClip = new AudioClip { name = "Hit" };
        birdController.ScoresClip = new AudioClip { name = "Scores" };
        UI<SpriteRenderer>(bird, "Sprite").sprite = Sprite("ball");

        var ready = Obj("ReadyScreen");
        ready.AddComponent<ReadyScreen>().loading = loading;
        ready.AddComponent<Text>().text = "Tap to play";

        var numbers = Enumerable.Range(0, 10).Select(i => Sprite(i.ToString())).ToArray();
        gc.MainScores = Digits(null, "MainScores", 0.7f, numbers);

        // At y = 10 the score screen and its children, such as Restart at y = 9.5, lie far outside
        // the -1 to 1 play area.
        var scoreScreen = Obj("ScoreScreen", null, 0, 10);
        scoreScreen.tag = "ScoreScreen";
        var animator = scoreScreen.AddComponent<Animator>();
        animator.enabled = false;
        animator.clipLength = 1;
        animator.clipEndEvent = "ShowAds";
        var menu = scoreScreen.AddComponent<ScoreScreenMenu>();
        menu.gc = gc;
        menu.CurrentScore = Digits(scoreScreen, "CurrentScore", 0.3f, numbers);
        menu.RecordScore = Digits(scoreScreen, "RecordScore", 0.1f, numbers);
        menu.Medal = UI<SpriteRenderer>(scoreScreen, "Medal");
        menu.MedalSprites = new[] { Sprite("bronze"), Sprite("silver"), Sprite("gold") };
        Touchable<RestartButton>(scoreScreen, "Restart", -0.5f, -0.5f);
        Touchable<ScoreButton>(scoreScreen, "Leaderboard", 0, -0.5f);
        Touchable<ShareButton>(scoreScreen, "Share", 0.5f, -0.5f);

        gc.rate = Obj("Rate", active: false);
        var rate = gc.rate.AddComponent<RateButton>();
        rate.loading = loading;
        UI<Button>(gc.rate, "Rate").onClick.AddListener(rate.Rate);
        UI<Button>(gc.rate, "Later").onClick.AddListener(rate.Cancel);

        var ground = Obj("Ground", null, 0.5f, -1);
        // Box returns the collider, so the tag lands on its object. At 4 wide around its centre at
        // x = 0.5, the ground spans x from -1.5 to 2.5.
        Box(ground, 4, 0.2f).gameObject.tag = "Obstacle";
        Scroll(ground, 0.5f, 0.5f);
        Scroll(Obj("Background"), 0.1f, 1);
    }

    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // The parent is set before the position: the setter subtracts the parent's position, so
        // the local offset ends as (x, y). Done the other way round, the offset would also hold
        // the parent's position and count it twice. For example, Restart under the score screen at
        // (0, 10) gets local (-0.5, -0.5) and world (-0.5, 9.5).
        go.transform.position = (parent == null ? Vector3.zero : parent.transform.position) + new Vector3(x, y, 0);
        go.SetActive(active);
        return go;
    }

    // A component on a new child, or on the object itself when no name is given.
    static T UI<T>(GameObject parent, string name, float x = 0, float y = 0) where T : Component, new()
    {
        return (name == null ? parent : Obj(name, parent, x, y)).AddComponent<T>();
    }

    static Sprite Sprite(string name)
    {
        // A sprite carries only a name, which is what View prints.
        return new Sprite { name = name };
    }

    static BoxCollider2D Box(GameObject go, float width, float height)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        return box;
    }

    // A world button, touched through its collider.
    static T Touchable<T>(GameObject parent, string name, float x, float y) where T : Component, new()
    {
        var go = Obj(name, parent, x, y);
        Box(go, 0.3f, 0.2f);
        return go.AddComponent<T>();
    }

    static void Scroll(GameObject go, float speed, float tile)
    {
        var move = go.AddComponent<MoveRepeately>();
        move.Speed = speed;
        move.TileSizeX = tile;
        // The sprite is named after the lower-cased object, giving "ground" and "background".
        go.AddComponent<SpriteRenderer>().sprite = Sprite(go.name.ToLower());
    }

    static ScoresController Digits(GameObject parent, string name, float y, Sprite[] numbers)
    {
        // Four digit renderers, thousands to units, 0.1 apart and centred on the object. All of
        // them read the one shared numbers array, whose index is the digit, since its sprites are
        // named "0" to "9".
        var scores = Obj(name, parent, 0, y).AddComponent<ScoresController>();
        scores.Numbers = numbers;
        scores.ThousandLetter = UI<SpriteRenderer>(scores.gameObject, "Thousands", -0.15f);
        scores.HundredLetter = UI<SpriteRenderer>(scores.gameObject, "Hundreds", -0.05f);
        scores.FirstLetter = UI<SpriteRenderer>(scores.gameObject, "Tens", 0.05f);
        scores.SecondLetter = UI<SpriteRenderer>(scores.gameObject, "Units", 0.15f);
        return scores;
    }

    // A pipe: Top and Bottom obstacles with a scoring Gap between them.
    static GameObject PipePrefab(string name, float gap)
    {
        var pipe = Obj(name);
        pipe.AddComponent<Pipe>().Speed = 0.5f;
        // Each half is 2 high, with its inner edge at plus or minus gap/2. For gap 0.6, Top spans
        // y 0.3 to 2.3 and Bottom spans -2.3 to -0.3, leaving a 0.6 opening that the thin Gap box
        // fills.
        Box(Obj("Top", pipe, 0, gap / 2 + 1), 0.2f, 2).gameObject.tag = "Obstacle";
        Box(Obj("Bottom", pipe, 0, -gap / 2 - 1), 0.2f, 2).gameObject.tag = "Obstacle";
        Box(Obj("Gap", pipe, 0, 0), 0.05f, gap).gameObject.tag = "Scores";
        // Returned out of the scene, so only its copies take part in the frame loop.
        return Engine.Prefab(pipe);
    }
}
