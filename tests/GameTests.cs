using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scene with the same commands a player types.</summary>
public class GameTests
{
    /// <summary>
    /// HitFriendly and PlayToEnd search these in this order, so friendly0 is picked when both tonks
    /// qualify.
    /// </summary>
    private static readonly string[] Friendlies = { "friendly0", "friendly1" };
    private static readonly string[] Enemies = { "enemy0", "enemy1" };

    /// <summary>
    /// Runs the lines in order against one shared writer and returns all their output joined;
    /// StartsInMainMenu expects one newline-ended message for each unknown name or command.
    /// </summary>
    private static string Do(params string[] lines)
    {
        var output = new StringWriter();
        foreach (var line in lines)
            Game.Execute(line, output);
        return output.ToString();
    }

    private static CoreStateMachine Machine => Game.Get<CoreStateMachine>("coreStateMachine");
    /// <summary>
    /// The state objects come from Game.Container rather than by name; the LastState and
    /// OverValidTonk asserts read them there.
    /// </summary>
    private static CoreStateMachine.WorkshopState Workshop => Game.Container.Resolve<CoreStateMachine.WorkshopState>();
    private static Tonk Tonk(string name) => Game.Get<Tonk>(name);
    private static int Hits(string name) => Tonk(name).Parts.Count(x => x.IsHit);
    private static float Alpha(string panel) => Game.Get<CanvasGroup>(panel).alpha;
    private static bool Shown(string name) => Game.Named[name].activeSelf;
    /// <summary>
    /// Counts active objects named tonk + kind + index for indices 0 to count - 1; for example
    /// Shown("enemy0", "Erase", 4) checks enemy0Erase0 to enemy0Erase3.
    /// </summary>
    private static int Shown(string tonk, string kind, int count) => Enumerable.Range(0, count).Count(x => Shown(tonk + kind + x));
    /// <summary>
    /// Counts parts whose object named tonk + part type + "Mark" is active; the asserts compare
    /// this total with Hits.
    /// </summary>
    private static int Marks(string tonk) => Tonk(tonk).Parts.Count(x => Shown(tonk + x.Data.Type + "Mark"));
    private static PartType Slot(int slot) => Game.Get<ShopItem>("shopItem" + slot).Data.Type;

    /// <summary>
    /// Both clicks run with no wait between them; InitialPewPewButtonGoesToArena waits 0.3 more
    /// before it checks the panels.
    /// </summary>
    private static void ToArena(int seed)
    {
        Game.Load(seed);
        Do("click pewPewButton", "click initialPewPewButton");
    }

    private static void ToWorkshop(int seed)
    {
        ToArena(seed);
        // The first round is expected to be over within this wait, as
        // RoundEndsInWorkshopWithoutTheDead asserts right after it.
        Do("wait 3");
    }

    /// <summary>
    /// Gives the first friendly name whose tonk still exists and has a hit part of the given type,
    /// or null; a tonk that Tonk returns as null is skipped before its parts are read.
    /// </summary>
    private static string HitFriendly(PartType type) =>
        Friendlies.FirstOrDefault(x => Tonk(x) != null && Tonk(x).Parts.Exists(p => p.IsHit && p.Data.Type == type));

    /// <summary>Drags each slot that fits onto a friendly tonk with that part hit, if asked, then plays the next round.</summary>
    private static void PlayToEnd(bool repair)
    {
        // Stops on any state but Workshop, which is Victory or Defeat in the tests that call this.
        while (Machine.CurrentState == CoreStates.Workshop)
        {
            // With repair false no slot is tried; otherwise slots 0 to 2 are dragged in the same
            // down, begindrag, enter, up, enddrag, exit order that
            // ReleaseOverAValidTonkRepairsAndOverNothingDoesNot uses.
            for (int slot = 0; repair && slot < 3; slot++)
                if (HitFriendly(Slot(slot)) is string tonk)
                    Do($"down shopItem{slot}", $"begindrag shopItem{slot}", $"enter {tonk}", $"up shopItem{slot}", $"enddrag shopItem{slot}", $"exit {tonk}");
            Do("click workshopPewPewButton", "wait 3");
        }
    }

    [Fact]
    public void StartsInMainMenu()
    {
        Game.Load(1);
        Assert.Equal(CoreStates.MainMenu, Machine.CurrentState);
        // Six panel alphas and three views, in Game's order; in the main menu only the first of
        // each is visible.
        Assert.Equal(new[] { 1f, 0, 0, 0, 0, 0 }, Game.Panels.Select(Alpha));
        Assert.Equal(new[] { true, false, false }, Game.Views.Select(Shown));
        Assert.Equal("unknown name: nothingHere\nunknown command: fly\n", Do("click nothingHere", "fly"));
    }

    [Fact]
    public void PewPewButtonFadesToInitialScreen()
    {
        Game.Load(1);
        // After 0.1 both panels are partway through their cross-fade; by 0.3 in all it has
        // finished and the menu panel takes no more input.
        Do("click pewPewButton", "wait 0.1");
        Assert.Equal(CoreStates.InitialScreen, Machine.CurrentState);
        Assert.InRange(Alpha("mainMenuPanel"), 0.1f, 0.9f);
        Assert.InRange(Alpha("initialWorkshopPanel"), 0.1f, 0.9f);
        Do("wait 0.2");
        Assert.Equal(new[] { 0, 1f, 0, 0, 0, 0 }, Game.Panels.Select(Alpha));
        Assert.False(Game.Get<CanvasGroup>("mainMenuPanel").interactable);
    }

    [Fact]
    public void InitialPewPewButtonGoesToArena()
    {
        ToArena(1);
        Do("wait 0.3");
        Assert.Equal(CoreStates.Arena, Machine.CurrentState);
        Assert.Equal(new[] { false, false, true }, Game.Views.Select(Shown));
        Assert.Equal(new[] { 0, 0, 0, 0, 1f, 0 }, Game.Panels.Select(Alpha));
        // The button of the current speed is locked: at arena start that is speed 1, and after
        // speed4 below only speed4Button is.
        Assert.False(Game.Get<Button>("speed1Button").interactable);
    }

    [Fact]
    public void RoundEndsInWorkshopWithoutTheDead()
    {
        ToWorkshop(1);
        Assert.Equal(CoreStates.Workshop, Machine.CurrentState);
        Assert.Equal(new[] { false, true, false }, Game.Views.Select(Shown));
        Assert.True(Friendlies.Sum(Hits) > 0);
        // Plays rounds until some tonk of Game.Tonks is gone, checking each round that marks and
        // shown Erase overlays match the hit count.
        while (Game.Tonks.All(x => Tonk(x) != null))
        {
            foreach (var tonk in Game.Tonks)
            {
                Assert.Equal(Hits(tonk), Marks(tonk));
                Assert.Equal(Hits(tonk), Shown(tonk, "Erase", 4));
            }
            Do("click workshopPewPewButton", "wait 3");
        }
        Assert.Equal(CoreStates.Workshop, Machine.CurrentState);
        // The health bar named after the tonk that is gone has gone with it, and the machine's
        // tonk lists keep no null entries.
        Assert.True(Game.Named[Game.Tonks.Single(x => Tonk(x) == null) + "Bar"] == null);
        Assert.DoesNotContain(Machine.FriendlyTonks.Concat(Machine.EnemyTonks), x => x == null);
    }

    [Fact]
    public void RepairingPlayerWins()
    {
        // The test expects seed 38 to end in victory when every possible repair is made, while
        // seed 1 below ends in defeat when none are.
        ToWorkshop(38);
        PlayToEnd(true);
        // Lets the finish panel reach full alpha before it is checked.
        Do("wait 0.3");
        Assert.Equal(CoreStates.Victory, Machine.CurrentState);
        Assert.Equal("you win :*", Game.Get<Text>("finishText").text);
        Assert.Equal(1f, Alpha("finishPanel"));
    }

    [Fact]
    public void IdlePlayerLosesThenPewPewAgainReloads()
    {
        ToWorkshop(1);
        PlayToEnd(false);
        Assert.Equal(CoreStates.Defeat, Machine.CurrentState);
        Assert.Equal("you lose :(", Game.Get<Text>("finishText").text);
        Assert.True(Friendlies.All(x => Tonk(x) == null));
        Do("click pewPewAgainButton");
        Assert.Equal(CoreStates.MainMenu, Machine.CurrentState);
        Assert.Equal(1f, Alpha("mainMenuPanel"));
        // Reloading brings back every tonk with no hit parts.
        Assert.True(Game.Tonks.All(x => Tonk(x) != null && Hits(x) == 0));
    }

    [Fact]
    public void SpeedButtonsShortenTheRound()
    {
        ToArena(1);
        Do("click speed2Button");
        // The speed button sets the global time scale, which is back at 1 once the round reaches
        // the workshop.
        Assert.Equal(2f, Time.timeScale);
        Do("click speed4Button", "wait 0.4");
        Assert.Equal(CoreStates.Arena, Machine.CurrentState);
        Assert.Equal(new[] { true, true, false }, new[] { "speed1Button", "speed2Button", "speed4Button" }.Select(x => Game.Get<Button>(x).interactable));
        Do("wait 0.2");
        Assert.Equal(CoreStates.Workshop, Machine.CurrentState);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void WorkshopRestocksAndRerolls()
    {
        ToWorkshop(2);
        var stock = Enumerable.Range(0, 3).Select(Slot).ToList();
        Assert.True(Shown("rerollButton"));
        Do("click rerollButton");
        Assert.NotEqual(stock, Enumerable.Range(0, 3).Select(Slot));
    }

    [Fact]
    public void HoverHighlightsTonksWithThatPartHit()
    {
        ToWorkshop(1);
        var type = Slot(0);
        Do("enter shopItem0");
        Assert.True(Game.Get<Image>("highlight0").enabled);
        foreach (var tonk in Friendlies)
            Assert.Equal(Tonk(tonk).Parts.Exists(x => x.IsHit && x.Data.Type == type) ? 1f : 0.5f, Game.Get<SpriteRenderer>(tonk).color.a);
        Do("exit shopItem0");
        Assert.False(Game.Get<Image>("highlight0").enabled);
        Assert.True(Friendlies.All(x => Game.Get<SpriteRenderer>(x).color.a == 1f));
    }

    [Fact]
    public void DragImageFollowsTheMouseAndSlotFades()
    {
        ToWorkshop(1);
        // The mouse command moves the pointer to (300, 400) before the drag, and the drag image
        // takes exactly that position.
        Do("down shopItem1", "begindrag shopItem1", "mouse 300 400", "drag shopItem1", "wait 0.3");
        Assert.True(Shown("dragImage"));
        Assert.Same(Game.Get<Image>("shopItem1").sprite, Game.Get<Image>("dragImage").sprite);
        Assert.Equal(300f, Game.Named["dragImage"].transform.position.x);
        Assert.Equal(400f, Game.Named["dragImage"].transform.position.y);
        Assert.Equal(0.5f, Game.Get<Image>("shopItem1").color.a);
    }

    [Fact]
    public void ReleaseOverAValidTonkRepairsAndOverNothingDoesNot()
    {
        ToWorkshop(1);
        int slot = Enumerable.Range(0, 3).First(x => HitFriendly(Slot(x)) != null);
        // (slot + 1) % 3 picks the next slot, wrapping 2 to 0; it is dropped over no tonk, so it
        // stays unbought and fully opaque.
        int other = (slot + 1) % 3;
        Do($"down shopItem{other}", $"begindrag shopItem{other}", $"up shopItem{other}", $"enddrag shopItem{other}", "wait 0.3");
        Assert.False(Game.Get<ShopItem>("shopItem" + other).IsBought);
        Assert.Equal(1f, Game.Get<Image>("shopItem" + other).color.a);

        var tonk = HitFriendly(Slot(slot));
        var intact = Friendlies.First(x => !Tonk(x).Parts.Exists(p => p.IsHit && p.Data.Type == Slot(slot)));
        int hits = Hits(tonk);
        // Entering a tonk with no drag going on gives no valid target.
        Do($"enter {tonk}");
        Assert.Null(Workshop.OverValidTonk);
        Do($"exit {tonk}", $"down shopItem{slot}", $"begindrag shopItem{slot}", $"enter {intact}");
        // A tonk without a hit part of the dragged type is not a valid target either.
        Assert.Null(Workshop.OverValidTonk);
        Do($"exit {intact}", $"enter {tonk}");
        Assert.Same(Tonk(tonk), Workshop.OverValidTonk);
        Do($"up shopItem{slot}", $"enddrag shopItem{slot}", "wait 0.3");
        // Releasing over the valid tonk repairs exactly one hit, and marks and overlays follow the
        // new count.
        Assert.Equal(hits - 1, Hits(tonk));
        Assert.Equal(Hits(tonk), Marks(tonk));
        Assert.Equal(Hits(tonk), Shown(tonk, "Erase", 4));
        Assert.True(Game.Get<ShopItem>("shopItem" + slot).IsBought);
        Assert.Equal(0.5f, Game.Get<Image>("shopItem" + slot).color.a);
        // After a purchase the reroll button is hidden and the bought slot stays faded at 0.5.
        Assert.False(Shown("rerollButton"));
        Do($"down shopItem{slot}");
        // Pressing an already bought slot does not lock the workshop's UI.
        Assert.False(Workshop.LockUI);
    }

    [Fact]
    public void EnemyRepairsOneHitPartPerTonk()
    {
        Game.Load(1);
        Do("click pewPewButton");
        int[] before = null;
        // The listener records enemy hits when the round completes, before the enemy's repair that
        // the asserts below measure.
        Game.Get<PewPewManager>("pewPewManager").RoundComplete.AddListener(() => before = Enemies.Select(Hits).ToArray());
        Do("click initialPewPewButton", "wait 3");
        Assert.True(before.Sum() > 0);
        // Each enemy tonk repairs at most one hit: for example hits {2, 0} before become {1, 0}
        // after.
        Assert.Equal(before.Select(x => System.Math.Max(0, x - 1)), Enemies.Select(Hits));
        Assert.Equal(Enemies.Select(Hits), Enemies.Select(Marks));
        Assert.Equal(Enemies.Select(Hits), Enemies.Select(x => Shown(x, "Erase", 4)));
    }

    [Fact]
    public void HealthBarFollowsItsTonkAndGoesWithIt()
    {
        Game.Load(1);
        Assert.Equal(528f, Game.Named["friendly0Bar"].transform.position.x);
        // x 528 is 960 - 4 × 108, so friendly0 starts 4 units left of the camera; y is 540 - 54,
        // half a unit below centre, plus 0.12 of the 1080 height (129.6), giving 615.6.
        Assert.Equal(540 - 54 + 1080 * 0.12f, Game.Named["friendly0Bar"].transform.position.y, 3);
        Tonk("friendly0").transform.position = new Vector3(0, 0, 0);
        Do("wait 0.1");
        // With the tonk moved to the origin, the bar is at the centre x, 960, after the next wait,
        // so the bar follows its tonk while time runs.
        Assert.Equal(960f, Game.Named["friendly0Bar"].transform.position.x);
        Game.Named["friendly0"].SetActive(false);
        Do("wait 0.1");
        // Deactivating the tonk removes its bar within one wait.
        Assert.True(Game.Named["friendly0Bar"] == null);
    }

    [Fact]
    public void HealthOverlaysShowForMissingParts()
    {
        Game.Load(1);
        var bar = Tonk("enemy0").HealtHearthBarSad;
        bar.SetHealth(1);
        // Overlay i is shown when i is at least the health: health 1 hides only Erase0, health 0
        // shows all four and health 4 shows none.
        Assert.Equal(new[] { false, true, true, true }, Enumerable.Range(0, 4).Select(x => Shown("enemy0Erase" + x)));
        bar.SetHealth(0);
        Assert.Equal(4, Shown("enemy0", "Erase", 4));
        bar.SetHealth(4);
        Assert.Equal(0, Shown("enemy0", "Erase", 4));
    }

    [Fact]
    public void ToTheCurrentStateDoesNothingAndToHandsOnTheLastState()
    {
        Game.Load(1);
        // Going to the state already current starts no fade, so the menu panel is still at full
        // alpha after 0.5.
        Machine.To(CoreStates.MainMenu);
        Do("wait 0.5");
        Assert.Equal(1f, Alpha("mainMenuPanel"));
        ToWorkshop(1);
        Assert.Equal(CoreStates.Arena, Workshop.LastState);
        // LastState holds the state each one was entered from: the workshop from the arena, the
        // arena from the initial screen.
        Assert.Equal(CoreStates.InitialScreen, Game.Container.Resolve<CoreStateMachine.ArenaState>().LastState);
    }

    [Fact]
    public void ClicksMissLockedButtonsAndHiddenPanels()
    {
        ToWorkshop(1);
        Game.Get<Button>("workshopPewPewButton").interactable = false;
        // A button that is not interactable ignores the click, so the round does not start.
        Do("click workshopPewPewButton");
        Assert.Equal(CoreStates.Workshop, Machine.CurrentState);
        Game.Get<Button>("workshopPewPewButton").interactable = true;
        Do("click workshopPewPewButton");
        var stock = Enumerable.Range(0, 3).Select(Slot).ToList();
        // The workshop panel is hidden during the arena round, so the reroll click misses and the
        // stock stays the same.
        Do("click rerollButton");
        Assert.Equal(CoreStates.Arena, Machine.CurrentState);
        Assert.Equal(stock, Enumerable.Range(0, 3).Select(Slot));
    }
}
