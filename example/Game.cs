// The host's part, which Unity's scene file and player do in the game: builds the scene in code as
// Unity would load it, registers it under the name the finish states reload, and drives it with
// commands read one a line from stdin.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using Random = UnityEngine.Random;

/// <summary>
/// The key under which Load registers Build in SceneManager.Scenes, and the name it then loads.
/// </summary>
public static class Game
{
    public const string SceneName = "TonkWarsUI";
    /// <summary>
    /// The names Show reports on, in the order it prints them; each must be a key in Named, or Show
    /// throws.
    /// </summary>
    public static readonly string[] Panels = { "mainMenuPanel", "initialWorkshopPanel", "workshopPanel", "shopPanel", "arenaPanel", "finishPanel" };
    public static readonly string[] Buttons = { "pewPewButton", "initialPewPewButton", "workshopPewPewButton", "rerollButton", "speed1Button", "speed2Button", "speed4Button", "pewPewAgainButton" };
    public static readonly string[] Tonks = { "friendly0", "friendly1", "enemy0", "enemy1" };
    public static readonly string[] Views = { "introView", "workshopView", "gameView" };
    /// <summary>
    /// Every object Make created, by name; a later Make with the same name replaces the entry, and
    /// Build clears the whole map before rebuilding.
    /// </summary>
    public static readonly Dictionary<string, GameObject> Named = new Dictionary<string, GameObject>();
    /// <summary>
    /// The container of the SceneContext that the latest Build made; Show resolves the workshop
    /// state from it, so it is only usable after Load.
    /// </summary>
    public static DiContainer Container { get; private set; }

    /// <summary>
    /// One event data, never given a position, passed to every handler the pointer commands call.
    /// </summary>
    private static readonly PointerEventData Pointer = new PointerEventData();
    /// <summary>
    /// Commands built with true reach the target only if EventSystem.RaycastHits accepts it; when
    /// it does not, or the target lacks the handler, nothing happens and nothing is printed, though
    /// Execute still runs a frame.
    /// </summary>
    private static readonly Dictionary<string, Action<GameObject>> PointerCommands = new Dictionary<string, Action<GameObject>>
    {
        ["click"] = x => Send<IPointerClickHandler>(x, true, h => h.OnPointerClick(Pointer)),
        ["enter"] = x => Send<IPointerEnterHandler>(x, true, h => h.OnPointerEnter(Pointer)),
        ["down"] = x => Send<IPointerDownHandler>(x, true, h => h.OnPointerDown(Pointer)),
        ["begindrag"] = x => Send<IBeginDragHandler>(x, true, h => h.OnBeginDrag(Pointer)),
        // These go to the object that took the enter, press or drag, as Unity sends them.
        ["exit"] = x => Send<IPointerExitHandler>(x, false, h => h.OnPointerExit(Pointer)),
        ["up"] = x => Send<IPointerUpHandler>(x, false, h => h.OnPointerUp(Pointer)),
        ["drag"] = x => Send<IDragHandler>(x, false, h => h.OnDrag(Pointer)),
        ["enddrag"] = x => Send<IEndDragHandler>(x, false, h => h.OnEndDrag(Pointer)),
    };

    /// <summary>
    /// Takes an optional integer seed as the first argument (int.Parse throws on anything else);
    /// without one the seed is Environment.TickCount, so runs differ. Commands run until standard
    /// input ends.
    /// </summary>
    public static void Main(string[] args)
    {
        // Show formats floats with patterns like 0.##, so the invariant culture keeps a dot as the
        // decimal sign on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Load(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        string line;
        while ((line = Console.ReadLine()) != null)
            Execute(line, Console.Out);
    }

    /// <summary>Seeds Random, loads the scene and runs its first frame.</summary>
    public static void Load(int seed)
    {
        // Seeding first means the random draws made while the scene builds and runs repeat for the
        // same seed and command lines.
        Random.InitState(seed);
        // The time scale is static and survives a reload, so each Load starts back at normal
        // speed.
        Time.timeScale = 1f;
        // Mapping the name to Build means every load of this name rebuilds the scene from scratch.
        SceneManager.Scenes[SceneName] = Build;
        SceneManager.LoadScene(SceneName);
        // One frame, so the new behaviours get Awake and Start before the first command arrives.
        Engine.Frame();
    }

    /// <summary>
    /// Throws KeyNotFoundException when the name was never made, and gives null when the object has
    /// no component of type T.
    /// </summary>
    public static T Get<T>(string name) => Named[name].GetComponent<T>();

    public static void Execute(string line, TextWriter output)
    {
        // Words are split on spaces with repeats ignored; the first word names the command, and a
        // blank line does nothing.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        float x = 0, y = 0;
        // True when the second word parses and either a third parses too or the command is wait
        // with no third word. Examples: "wait 0.5" gives true with y = 0, "mouse 3" false, "mouse
        // 3 4" true, "wait 1 x" false.
        bool numbers = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) &&
                       (words.Length > 2 ? float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y) : words[0] == "wait");
        // Only wait and pointer commands advance time: "wait 0.5" runs round(0.5 × 60) = 30
        // frames, while "wait 0.005" rounds to 0 and runs none, as does a negative time. Mouse
        // only sets the pointer position and sends nothing. For pointer commands the null test
        // uses UnityEngine.Object's comparison, so a destroyed target counts as an unknown name.
        if (words[0] == "show")
            Show(output);
        else if (words[0] == "wait" && numbers)
            for (int frames = (int)Math.Round(x * Engine.FramesPerSecond); frames > 0; frames--)
                Engine.Frame();
        else if (words[0] == "mouse" && numbers)
            Input.mousePosition = new Vector3(x, y, 0);
        else if (words[0] == "wait" || words[0] == "mouse")
            output.WriteLine($"{words[0]} takes numbers: {line}");
        else if (!PointerCommands.TryGetValue(words[0], out var command))
            output.WriteLine($"unknown command: {words[0]}");
        else if (words.Length < 2 || !Named.TryGetValue(words[1], out var target) || target == null)
            output.WriteLine($"unknown name: {(words.Length < 2 ? "(none)" : words[1])}");
        else
        {
            // The frame after the handler lets its effects (Update, started coroutines, pending
            // Destroys) happen before the next command is read.
            command(target);
            Engine.Frame();
        }
    }

    /// <summary>
    /// Only the first component of type T on the target itself gets the event; its parents are not
    /// searched.
    /// </summary>
    private static void Send<T>(GameObject target, bool raycast, Action<T> handle)
    {
        var handler = target.GetComponent<T>();
        if (handler != null && (!raycast || EventSystem.RaycastHits(target)))
            handle(handler);
    }

    /// <summary>
    /// Only reads state and prints it; it runs no frame, so calling it between commands changes
    /// nothing.
    /// </summary>
    private static void Show(TextWriter output)
    {
        var workshop = Container.Resolve<CoreStateMachine.WorkshopState>();
        // The first line gives the current state, the time scale and every view whose own active
        // flag is set, so several views or none can appear.
        output.WriteLine($"state {Get<CoreStateMachine>("coreStateMachine").CurrentState}, time scale {Time.timeScale}, view " +
                         string.Join(" ", Views.Where(x => Named[x].activeSelf)));
        // Alpha prints with up to two decimals, and "locked" marks a panel that is not
        // interactable; mid fade this reads, for instance, "workshopPanel 0.5 locked".
        output.WriteLine("panels: " + string.Join(", ", Panels.Select(x =>
            $"{x} {Get<CanvasGroup>(x).alpha:0.##}{(Get<CanvasGroup>(x).interactable ? "" : " locked")}")));
        // "hidden" reads the button's own active flag, not its parents', so a button in a panel at
        // alpha 0 still reads "on".
        output.WriteLine("buttons: " + string.Join(", ", Buttons.Select(x =>
            $"{x} {(Get<Button>(x).interactable ? "on" : "off")}{(Named[x].activeSelf ? "" : " hidden")}")));
        output.WriteLine($"finish message: {Get<Text>("finishText").text}");
        for (int i = 0; i < 3; i++)
        {
            var item = Get<ShopItem>("shopItem" + i);
            // A slot with no data prints "empty"; the alpha is the slot Image's, and "highlighted"
            // means the Image on its parent highlight object is enabled.
            output.WriteLine($"shopItem{i}: {item.Data?.Type.ToString() ?? "empty"}, alpha {Get<Image>("shopItem" + i).color.a:0.##}" +
                             (item.IsBought ? ", bought" : "") + (Get<Image>("highlight" + i).enabled ? ", highlighted" : ""));
        }
        var drag = Named["dragImage"];
        // A missing sprite prints an empty name after the colon.
        output.WriteLine(drag.activeSelf ? $"dragImage: {drag.GetComponent<Image>().sprite?.name} at {Position(drag)}" : "dragImage: hidden");
        // The held part shows only while LockUI is set; a set lock with no selected part prints
        // nothing after "held:".
        output.WriteLine($"held: {(workshop.LockUI ? workshop.SelectedPart?.Type.ToString() : "nothing")}, over valid tonk: {(workshop.OverValidTonk == null ? "none" : workshop.OverValidTonk.gameObject.name)}");
        foreach (var name in Tonks)
        {
            var tonk = Get<Tonk>(name);
            var bar = Named[name + "Bar"];
            // A destroyed tonk compares equal to null and prints "gone"; hit parts are listed in
            // part order, and marks are the part types whose named mark object is active.
            output.WriteLine(tonk == null ? $"{name}: gone" : $"{name}: {(tonk.ToDie ? "to die" : "standing")}, " +
                $"alpha {Get<SpriteRenderer>(name).color.a:0.##}, hit [{string.Join(" ", tonk.Parts.Where(x => x.IsHit).Select(x => x.Data.Type))}], " +
                $"marks [{string.Join(" ", tonk.Parts.Select(x => x.Data.Type).Where(x => Named[name + x + "Mark"].activeSelf))}]");
            // Erase lists the indices 0 to 3 whose erase image objects are active.
            output.WriteLine(bar == null ? $"{name}Bar: gone" : $"{name}Bar: at {Position(bar)}, erase " +
                $"[{string.Join(" ", Enumerable.Range(0, 4).Where(x => Named[name + "Erase" + x].activeSelf))}]");
        }
    }

    /// <summary>
    /// Gives x and y only, each to one decimal.
    /// </summary>
    private static string Position(GameObject gameObject) =>
        $"({gameObject.transform.position.x:0.#}, {gameObject.transform.position.y:0.#})";

    /// <summary>
    /// The parent is set before the active flag, and the object is registered under its name, so
    /// names must be unique or Named keeps only the later object.
    /// </summary>
    private static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.SetActive(active);
        Named[name] = gameObject;
        return gameObject;
    }

    /// <summary>
    /// Every panel starts invisible and lets no clicks through, so nothing shows until the UI
    /// manager shows a panel.
    /// </summary>
    private static CanvasGroup MakePanel(string name, Transform parent)
    {
        var panel = Make(name, parent).AddComponent<CanvasGroup>();
        panel.alpha = 0;
        panel.interactable = panel.blocksRaycasts = false;
        return panel;
    }

    /// <summary>
    /// Binds the button under its own name as the injection id, which is how Shop gets
    /// "rerollButton".
    /// </summary>
    private static void MakeButton(string name, Component panel) =>
        Container.BindInstance(Make(name, panel.transform).AddComponent<Button>()).WithId(name);

    private static void Build()
    {
        // Clears the names from the previous load, so none of them points at an old object.
        Named.Clear();
        Make("camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var sceneContext = Make("sceneContext").AddComponent<SceneContext>();
        // Taken before the installers are added, so MakeButton and the bindings below use this
        // container.
        Container = sceneContext.Container;

        // One PartData per PartType in enum order, each with a sprite named after its type, such
        // as "EngineIcon"; the shop stock and every tonk share these same objects.
        var parts = Enum.GetValues<PartType>()
            .Select(x => new PartData { Type = x, Icon = new Sprite { name = x + "Icon" } }).ToList();
        var core = ScriptableObject.CreateInstance<CoreSettingsInstaller>();
        // Each settings section is left at its defaults; only the fade duration is set, to 0.3
        // seconds.
        core.Core = new CoreStateMachine.Settings();
        core.CoreMainMenu = new CoreStateMachine.MainMenuState.Settings();
        core.CoreWorkshop = new CoreStateMachine.WorkshopState.Settings();
        core.CoreArena = new CoreStateMachine.ArenaState.Settings();
        core.CoreVictory = new CoreStateMachine.VictoryState.Settings();
        core.CoreDefeat = new CoreStateMachine.DefeatState.Settings();
        var design = ScriptableObject.CreateInstance<DesignSettings>();
        design.ShopDesignSettings = new Shop.Settings.Design { Parts = parts };
        var animation = ScriptableObject.CreateInstance<AnimationSettings>();
        animation.UIManagerAnimationSettings = new UIManager.Settings.Animation { FadeDuration = 0.3f };
        sceneContext.Installers.AddRange(new IInstaller[]
        {
            sceneContext.gameObject.AddComponent<CoreInstaller>(), sceneContext.gameObject.AddComponent<MainInstaller>(), core,
            design, animation, ScriptableObject.CreateInstance<AudioSettings>(), ScriptableObject.CreateInstance<ControlSettings>()
        });

        var machine = Make("coreStateMachine");
        // The view switcher sits on the same object as the state machine, and only the intro view
        // starts active.
        var views = machine.AddComponent<OBillMeAfineiNaGrapswKwdika>();
        views.IntroView = Make("introView");
        views.WorkshopView = Make("workshopView", null, false);
        views.GameView = Make("gameView", null, false);
        Container.BindInstance(machine.AddComponent<CoreStateMachine>());
        Container.BindInstance(Make("pewPewManager").AddComponent<PewPewManager>());

        var canvas = Make("canvas").transform;
        var ui = canvas.gameObject.AddComponent<UIManager>();
        Container.BindInstance(ui);
        ui.MainMenuPanel = MakePanel("mainMenuPanel", canvas);
        MakeButton("pewPewButton", ui.MainMenuPanel);
        ui.InitialWorkshopPanel = MakePanel("initialWorkshopPanel", canvas);
        MakeButton("initialPewPewButton", ui.InitialWorkshopPanel);
        ui.WorkshopPanel = MakePanel("workshopPanel", canvas);
        MakeButton("workshopPewPewButton", ui.WorkshopPanel);
        // The shop sits inside the workshop panel, so it goes when the workshop does.
        ui.ShopPanel = MakePanel("shopPanel", ui.WorkshopPanel.transform);
        // Shop asks for the reroll button by id, which is bound a line later; this works because
        // injection happens in sceneContext.Run, after every binding is made.
        Container.BindInstance(ui.ShopPanel.gameObject.AddComponent<Shop>());
        MakeButton("rerollButton", ui.ShopPanel);
        // One drag image is shared by the Drag components of all three slots.
        var dragImage = Make("dragImage", ui.ShopPanel.transform).AddComponent<Image>();
        for (int i = 0; i < 3; i++)
        {
            // Each slot is a child of its highlight, which sits under the shop panel, so shopItem0
            // has highlight0 as its parent.
            var slot = Make("shopItem" + i, Make("highlight" + i, ui.ShopPanel.transform).AddComponent<Image>().transform);
            slot.AddComponent<Image>();
            slot.AddComponent<ShopItem>();
            slot.AddComponent<Drag>().DragImage = dragImage;
        }
        ui.ArenaPanel = MakePanel("arenaPanel", canvas);
        foreach (var speed in new[] { "speed1Button", "speed2Button", "speed4Button" })
            MakeButton(speed, ui.ArenaPanel);
        ui.FinishPanel = MakePanel("finishPanel", canvas);
        ui.FinishText = Make("finishText", ui.FinishPanel.transform).AddComponent<Text>();
        MakeButton("pewPewAgainButton", ui.FinishPanel);

        // Each side's parent transform is bound with an id such as "friendlyTonksParent".
        foreach (var side in new[] { "friendly", "enemy" })
        {
            var parent = Make(side + "Tonks").transform;
            Container.BindInstance(parent).WithId(side + "TonksParent");
            // Tonks stand at y = -1: friendly0 and friendly1 at x = -4 and -2, enemy0 and enemy1
            // at 2 and 4.
            for (int i = 0; i < 2; i++)
                MakeTonk(side + i, parent, side == "friendly" ? -4 + 2 * i : 2 + 2 * i, parts, canvas);
        }
        // Installers and injection run only now, after every object and binding exists.
        sceneContext.Run();
    }

    private static void MakeTonk(string name, Transform parent, float x, List<PartData> parts, Transform canvas)
    {
        var gameObject = Make(name, parent);
        gameObject.transform.position = new Vector3(x, -1, 0);
        gameObject.AddComponent<SpriteRenderer>();
        var tonk = gameObject.AddComponent<Tonk>();
        // Each tonk gets its own Part objects, so hit state is kept per tonk while the PartData is
        // shared.
        tonk.Parts = parts.Select(data => new Part { Data = data }).ToList();
        // Marks start hidden, one per part type in PartType order, so a type's number indexes its
        // mark: Optics is 2 and picks "friendly0OpticsMark".
        gameObject.AddComponent<TonkUiManager>().DamageMarks =
            parts.Select(data => Make(name + data.Type + "Mark", gameObject.transform, false)).ToArray();

        // The bar hangs under the canvas, not under the tonk; HealthBarPositioning is handed the
        // tonk's transform to follow.
        var bar = Make(name + "Bar", canvas);
        var context = bar.AddComponent<GameObjectContext>();
        // The erase images and the slider bind in the bar's own GameObjectContext under fixed ids,
        // so each bar's bindings stay apart from the other bars'; the erase images start hidden.
        for (int i = 0; i < 4; i++)
            context.Container.BindInstance(Make(name + "Erase" + i, bar.transform, false).AddComponent<Image>()).WithId("erase" + i);
        context.Container.BindInstance(Make(name + "XpSlider", bar.transform).AddComponent<Slider>()).WithId("xpSlider");
        tonk.HealtHearthBarSad = bar.AddComponent<HearthBarSad>();
        bar.AddComponent<HealthBarPositioning>().TonkToFollow = gameObject.transform;
    }
}
