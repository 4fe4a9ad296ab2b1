/*
 * Runs the game's top-level flow as a state machine on a MonoBehaviour: six injected state objects
 * share the AnyState base, and To exits the current one, hands the next its arguments, then enters
 * it. Unity's Update, FixedUpdate and LateUpdate go to the active state, with CheckTransitions run
 * after LateUpdate each frame. States reach back into the machine for the UI manager, the tonk
 * lists and the component fetched in Construct, and move on by calling To themselves, usually from
 * button listeners they add on entry, most of which they remove on exit. The flow starts at
 * MainMenu; the arena leads to the workshop after a completed round and to victory or defeat when
 * a side wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using Zenject.SpaceFighter;

/// <summary>
/// Contract for every state; To calls StateArguments just before OnStateEnter, and a state
/// overrides the To...State methods only for the transitions it allows, since AnyState leaves them
/// empty.
/// </summary>
public interface ICoreState
{
    void StateArguments(object[] arguments);
    void OnStateEnter();
    void Update();
    void FixedUpdate();
    void LateUpdate();
    void CheckTransitions();
    void OnStateExit();
    void ToMainMenuState(params object[] arguments);
    void ToWorkshopState(params object[] arguments);
    void ToArenaState(params object[] arguments);
    void ToVictoryState(params object[] arguments);
    void ToDefeatState(params object[] arguments);
    void ToInitialScreenState(params object[] arguments);
}

public class CoreStateMachine : MonoBehaviour
{
    //State
    public CoreStates CurrentState { get; private set; }
    /// <summary>
    /// Null until the first To call in Start; Unity runs Start before the first Update, so the
    /// forwarding methods below always have a handler.
    /// </summary>
    private ICoreState _currentStateHandler;
    /// <summary>
    /// To indexes this list with the integer value of a CoreStates member, so the order filled in
    /// Construct decides which state each enum value selects.
    /// </summary>
    private List<ICoreState> _states;

    //Tonks
    public List<Tonk> FriendlyTonks { get; private set; }
    /// <summary>
    /// Both lists are snapshots rebuilt by UpdateTonkLists, not live views; code that reparents or
    /// kills tonks must call it to keep them current.
    /// </summary>
    public List<Tonk> EnemyTonks { get; private set; }
    
    //TransformParents
    private Transform _friendlyTonksParent;
    /// <summary>
    /// Root whose children are scanned when the enemy list is rebuilt.
    /// </summary>
    private Transform _enemyTonksParent;
    
    //Managers
    private UIManager _uiManager;
    private AudioSource _audioSource;

    /// <summary>
    /// Fetched from this same GameObject in Construct; states call its CloseIntro and SwapTo
    /// methods during transitions.
    /// </summary>
    private OBillMeAfineiNaGrapswKwdika _oBillMeAfineiNaGrapswKwdika;

    /// <summary>
    /// Zenject method injection: receives the singleton states, the two tonk parents bound by id,
    /// and the UI manager.
    /// </summary>
    [Inject]
    private void Construct(MainMenuState mainMenu, WorkshopState workshop, ArenaState arena, VictoryState victory,
                           DefeatState defeat, InitialScreenState initialScreen,
                           [Inject(Id = "friendlyTonksParent")] Transform friendlyTonksParent,
                           [Inject(Id = "enemyTonksParent")] Transform enemyTonksParent, UIManager uiManager)
    {
        // Each position here must match the CoreStates value used in To: mainMenu at 0, workshop
        // 1, arena 2, victory 3, defeat 4, initialScreen 5.
        _states = new List<ICoreState>
        {
            mainMenu,
            workshop,
            arena,
            victory,
            defeat,
            initialScreen
        };

        _friendlyTonksParent = friendlyTonksParent;
        _enemyTonksParent = enemyTonksParent;
        // Needs both parents assigned above; running it here means the lists exist before any
        // state reads them.
        UpdateTonkLists();

        _uiManager = uiManager;

        // The component must sit on the same GameObject, since several states call through this
        // reference.
        _oBillMeAfineiNaGrapswKwdika = GetComponent<OBillMeAfineiNaGrapswKwdika>();
    }
    /// <summary>
    /// Rebuilds both lists from the children currently under each parent, so a tonk only counts
    /// while it is parented there and not ToDie.
    /// </summary>
    public void UpdateTonkLists()
    {
        FriendlyTonks = _friendlyTonksParent.GetComponentsInChildren<Tonk>().Where(x => !x.ToDie).ToList();
        EnemyTonks = _enemyTonksParent.GetComponentsInChildren<Tonk>().Where(x => !x.ToDie).ToList();
    }

    private void Awake()
    {
        // None marks that no state has been entered; the first To call stores it as the new
        // state's LastState.
        CurrentState = CoreStates.None;
    }

    private void Start()
    {
        // Start is the flow's entry point, so MainMenu is the first state entered.
        To(CoreStates.MainMenu);
    }

    private void Update()
    {
        _currentStateHandler.Update();
    }

    private void FixedUpdate()
    {
        _currentStateHandler.FixedUpdate();
    }

    private void LateUpdate()
    {
        _currentStateHandler.LateUpdate();
        // Transitions are checked after the state's own LateUpdate, so a To made here happens once
        // that frame's work is done, and the next Update goes to the new state.
        _currentStateHandler.CheckTransitions();
    }

    /// <summary>
    /// Returns at once if targetState is already current; otherwise prepends the current state to
    /// the arguments, exits the old handler, then sets, feeds and enters the new one. Example:
    /// To(Arena, x) from Workshop hands the arena [Workshop, x], and its LastState reads Workshop.
    /// </summary>
    public void To(CoreStates targetState, params object[] arguments)
    {
        // Re-entering the current state is ignored, so no exit and enter pair runs and listeners
        // are not added twice.
        if (CurrentState == targetState)
            return;

        // A new array one slot longer than the caller's, so slot 0 carries the outgoing state
        // while the caller's params array stays untouched.
        object[] arrayClone = new object[arguments.Length + 1];
        arrayClone[0] = CurrentState;
        for (int i = 0; i < arguments.Length; i++)
        {
            arrayClone[i + 1] = arguments[i];
        }

        // Null only on the first transition, when nothing has been entered yet.
        _currentStateHandler?.OnStateExit();
        // CurrentState changes before the new handler is entered, so code in OnStateEnter already
        // sees the new value.
        CurrentState = targetState;
        _currentStateHandler = _states[(int)targetState];
        // Arguments arrive before OnStateEnter, so LastState is valid during entry.
        _currentStateHandler.StateArguments(arrayClone);
        _currentStateHandler.OnStateEnter();
    }

    #region States

    /// <summary>
    /// Common base: keeps the machine and the argument array from To, and gives every ICoreState
    /// member an empty body so each state overrides only what it uses.
    /// </summary>
    public class AnyState : ICoreState
    {
        protected object[] _arguments;
        protected CoreStateMachine _stateMachine;
        /// <summary>
        /// Valid only after To has passed arguments; index 0 is always the state being left.
        /// </summary>
        public CoreStates LastState => (CoreStates)_arguments[0]; //Last Core State which may be used in common transitions.

        /// <summary>
        /// Protected, so only subclasses construct it, each passing the injected machine.
        /// </summary>
        protected AnyState(CoreStateMachine stateMachine)
        {
            _stateMachine = stateMachine;
        }

        public void StateArguments(object[] arguments)
        {
            _arguments = arguments;
        }

        public virtual void OnStateEnter()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void FixedUpdate()
        {
        }

        public virtual void LateUpdate()
        {
        }

        public virtual void CheckTransitions()
        {
        }

        public virtual void OnStateExit()
        {
        }

        public virtual void ToMainMenuState(params object[] arguments)
        {
        }

        public virtual void ToWorkshopState(params object[] arguments)
        {
        }

        public virtual void ToArenaState(params object[] arguments)
        {
        }

        public virtual void ToVictoryState(params object[] arguments)
        {
        }

        public virtual void ToDefeatState(params object[] arguments)
        {
        }

        public virtual void ToInitialScreenState(params object[] arguments)
        {
        }
    }

    //InitialScreen
    
    public class InitialScreenState : AnyState
    {
        
        //Input
        private Button _pewPewButton;

        /// <summary>
        /// Receives the id-bound button that starts the first battle.
        /// </summary>
        [Inject]
        protected InitialScreenState(CoreStateMachine stateMachine, [Inject(Id = "initialPewPewButton")] Button pewPewButton) : base(stateMachine)
        {
            _pewPewButton = pewPewButton;
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();

            // Shows the initial workshop UI on entry; exit hides it with the same call set to
            // false.
            _stateMachine._uiManager.SetInitialWorkshopVisibility(true, true);

            // Added on each entry and removed on exit, so repeat visits do not stack handlers.
            _pewPewButton.onClick.AddListener(OnPewPewButtonClick);
        }

        public override void OnStateExit()
        {
            base.OnStateEnter();
            
            _stateMachine._uiManager.SetInitialWorkshopVisibility(false, false);
            
            _pewPewButton.onClick.RemoveListener(OnPewPewButtonClick);
        }

        private void OnPewPewButtonClick()
        {
            // Goes through the override below rather than calling To directly, so the intro is
            // closed first.
            ToArenaState();
        }

        public override void ToArenaState(params object[] arguments)
        {
            base.ToArenaState(arguments);
            
            // Closed before the switch, so the arena's entry work runs after the intro is shut.
            _stateMachine._oBillMeAfineiNaGrapswKwdika.CloseIntro();
            
            _stateMachine.To(CoreStates.Arena);
        }
    }
    
    //MainMenu

    [Serializable]
    public class Settings
    {
    }

    /// <summary>
    /// Starting state: shows the main menu at once and waits for its button to move on to the
    /// initial screen.
    /// </summary>
    public class MainMenuState : AnyState
    {
        //Settings
        private Settings _settings;
        
        //Input
        private Button _pewPewButton;

        [Inject]
        public MainMenuState(CoreStateMachine manager, Settings settings, [Inject(Id = "pewPewButton")] Button pewPewButton) : base(
            manager)
        {
            _settings = settings;
            _pewPewButton = pewPewButton;
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();

            // Listener added on each entry to this state.
            _pewPewButton.onClick.AddListener(OnPewPewButtonClick);

            _stateMachine._uiManager.SetMainMenuVisibilityImmediate(true);
        }

        public override void ToInitialScreenState(params object[] arguments)
        {
            base.ToInitialScreenState(arguments);
            
            _stateMachine.To(CoreStates.InitialScreen);
        }

        private void OnPewPewButtonClick()
        {
            ToInitialScreenState();
        }

        public override void OnStateExit()
        {
            base.OnStateExit();
            _stateMachine._uiManager.SetMainMenuVisibility(false, false);
        }

        /// <summary>
        /// Empty serializable settings, bound by the settings installer asset.
        /// </summary>
        [Serializable]
        public class Settings
        {
        }
    }

    //Workshop

    public class WorkshopState : AnyState
    {
        //Settings
        private Settings _settings;
        
        //Input
        private Button _pewPewButton;

        /// <summary>
        /// The shop is refreshed on entries that do not come from the main menu.
        /// </summary>
        private Shop _shop;
        private RepairAIManager _repairAiManager;

        
        
        /// <summary>
        /// True while a shop item is held down; ShopItem skips its hover highlighting while it is
        /// set.
        /// </summary>
        public bool LockUI; //для магазина
        /// <summary>
        /// Part chosen by the last press on a shop item; read on release to pick which tonk part to
        /// repair.
        /// </summary>
        public PartData SelectedPart;
        /// <summary>
        /// Target tonk for a pending purchase; ShopItem repairs it on release when it is non-null
        /// and then sets it back to null.
        /// </summary>
        public Tonk OverValidTonk;//null to default
        

        [Inject]
        public WorkshopState(CoreStateMachine manager, Settings settings,
                             [Inject(Id = "workshopPewPewButton")] Button pewPewButton, Shop shop, RepairAIManager repairAiManager) : 
            base(manager)
        {
            _settings = settings;
            _pewPewButton = pewPewButton;
            _shop = shop;
            _repairAiManager = repairAiManager;
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();
            
            _stateMachine._oBillMeAfineiNaGrapswKwdika.SwapToWorkshop();

            _pewPewButton.onClick.AddListener(OnPewPewButtonClick);

            _stateMachine._uiManager.SetWorkshopVisibility(true, true);

            // Coming from MainMenu hides the shop; any other previous state, such as Arena after a
            // round, shows it and refreshes its items through Initialize.
            if (this.LastState == CoreStates.MainMenu)
                _stateMachine._uiManager.SetShopVisibilityImmediate(false);
            else
            {
                _stateMachine._uiManager.SetShopVisibilityImmediate(true);
                _shop.Initialize();
            }
            
            // Runs on every entry, whatever the previous state.
            _repairAiManager.RepairSequence();
            
        }

        public override void ToArenaState(params object[] arguments)
        {
            base.ToArenaState(arguments);
            _stateMachine.To(CoreStates.Arena);
        }


        private void OnPewPewButtonClick()
        {
            ToArenaState();
        }

        public override void OnStateExit()
        {
            base.OnStateExit();
            _stateMachine._uiManager.SetWorkshopVisibility(false, false);
            // Removing the listener keeps a later entry from adding a second one.
            _pewPewButton.onClick.RemoveListener(OnPewPewButtonClick);
        }

        [Serializable]
        public class Settings
        {
        }
    }
    //Arena
    public class ArenaState : AnyState
    {
        //Settings
        private Settings _settings;
        private PewPewManager _pewPewManager;
        /// <summary>
        /// Same object as the base's _stateMachine; both hold the injected machine.
        /// </summary>
        private CoreStateMachine _manager;
        
        //Input
        private Button _speed1Button;
        private Button _speed2Button;
        private Button _speed4Button;

        [Inject]
        public ArenaState(CoreStateMachine manager, Settings settings, PewPewManager pewpewManager,
                          [Inject(Id = "speed1Button")] Button speed1Button, [Inject(Id = "speed2Button")] Button speed2Button, [Inject(Id = "speed4Button")] Button speed4Button) 
            : base(manager)
        {
            _settings = settings;
            _pewPewManager = pewpewManager;
            _manager = manager;
            _speed1Button = speed1Button;
            _speed2Button = speed2Button;
            _speed4Button = speed4Button;
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();

            _stateMachine._oBillMeAfineiNaGrapswKwdika.SwapToGame();
            
            _manager._uiManager.SetArenaVisibility(true, true);
                
            // Each of the three PewPewManager events leads out of the arena: a completed round to
            // the workshop, a friendly win to victory, an enemy win to defeat.
            _pewPewManager.RoundComplete.AddListener(ToWorkshopStateOnRoundComplete);
            _pewPewManager.FriendlyVictory.AddListener(ToVictoryOnFriendly);
            _pewPewManager.EnemyVictory.AddListener(ToVictoryOnEnemy);
            
            _speed1Button.onClick.AddListener(Speed1);
            _speed2Button.onClick.AddListener(Speed2);
            _speed4Button.onClick.AddListener(Speed4);

            _pewPewManager.CoinToss();
            // The round runs as a coroutine hosted on PewPewManager, so it goes on across frames
            // after this method returns, and its outcome arrives through the events subscribed
            // above.
            _pewPewManager.StartCoroutine(_pewPewManager.Round());
            
            // Each entry resets to normal speed with the 1x button disabled, whatever speed the
            // previous round ended at.
            Speed1();
        }

        /// <summary>
        /// Each speed method disables its own button and enables the other two, so the chosen speed
        /// shows as current; a timeScale of 1 runs scaled time at the real-time rate.
        /// </summary>
        private void Speed1()
        {
            _speed1Button.interactable = false;
            _speed2Button.interactable = true;
            _speed4Button.interactable = true;

            Time.timeScale = 1f;
        }
        
        private void Speed2()
        {
            _speed1Button.interactable = true;
            _speed2Button.interactable = false;
            _speed4Button.interactable = true;

            // At 2, each real second advances scaled game time by two seconds.
            Time.timeScale = 2f;
        }
        
        private void Speed4()
        {
            _speed1Button.interactable = true;
            _speed2Button.interactable = true;
            _speed4Button.interactable = false;

            // At 4, half a real second covers two seconds of scaled time.
            Time.timeScale = 4f;
        }

        public override void OnStateExit()
        {
            base.OnStateExit();

            // Restored so the states after the arena never run sped up.
            Time.timeScale = 1f;

            _manager._uiManager.SetArenaVisibility(false, false);

            _pewPewManager.RoundComplete.RemoveListener(ToWorkshopStateOnRoundComplete);
            _pewPewManager.FriendlyVictory.RemoveListener(ToVictoryOnFriendly);
            _pewPewManager.EnemyVictory.RemoveListener(ToVictoryOnEnemy);

            // RemoveAllListeners clears every handler on these buttons, not only the ones this
            // state added.
            _speed1Button.onClick.RemoveAllListeners();
            _speed2Button.onClick.RemoveAllListeners();
            _speed4Button.onClick.RemoveAllListeners();
            
        }

        /// <summary>
        /// Destroys tonks flagged ToDie and starts a new turn for survivors, then rebuilds the
        /// lists. It walks the lists from the last UpdateTonkLists, so it catches tonks flagged
        /// since that rebuild.
        /// </summary>
        private void ClearDeadTonks()
        {
            foreach (var friendlyTonk in _manager.FriendlyTonks)
            {
                if (friendlyTonk.ToDie)
                {
                    // Destroying the GameObject leaves the list being iterated unchanged, so the
                    // foreach stays valid.
                    Destroy(friendlyTonk.gameObject);
                }
                else
                {
                    friendlyTonk.NewPewPewTurn();
                }
            }

            foreach (var enemyTonk in _manager.EnemyTonks)
            {
                if (enemyTonk.ToDie)
                {
                    Destroy(enemyTonk.gameObject);
                }
                else
                {
                    enemyTonk.NewPewPewTurn();
                }
            }
            

            // Destroy takes effect at the end of the frame, so destroyed tonks can still be found
            // as children within the same frame; UpdateTonkLists leaves them out as ToDie.
            _manager.UpdateTonkLists();
        }
        
        private void ToWorkshopStateOnRoundComplete()
        {
            // Cleanup runs before the switch, so the workshop's entry sees the rebuilt lists.
            ClearDeadTonks();
            ToWorkshopState();
        }

        /// <summary>
        /// Victory and defeat differ only in the target state; both clean up the field first.
        /// </summary>
        private void ToVictoryOnFriendly()
        {
            ClearDeadTonks();
            _pewPewManager.RoundComplete.RemoveListener(OnStateExit);
            ToVictoryState();
        }
        
        private void ToVictoryOnEnemy()
        {
            ClearDeadTonks();
            _pewPewManager.RoundComplete.RemoveListener(OnStateExit);
            ToDefeatState();
        }

        /// <summary>
        /// Each override only forwards to To; the base call is an empty hook.
        /// </summary>
        public override void ToWorkshopState(params object[] arguments)
        {
            base.ToWorkshopState(arguments);
            _stateMachine.To(CoreStates.Workshop);
        }

        public override void ToVictoryState(params object[] arguments)
        {
            base.ToVictoryState(arguments);
            _stateMachine.To(CoreStates.Victory);
        }

        public override void ToDefeatState(params object[] arguments)
        {
            base.ToDefeatState(arguments);
            _stateMachine.To(CoreStates.Defeat);
        }

        [Serializable]
        public class Settings
        {
        }
    }

    //Victory
    public class VictoryState : AnyState
    {
        //Settings
        private Settings _settings;

        //Input
        private Button _pewPewAgainButton;

        /// <summary>
        /// Victory and defeat inject the same id-bound button; each attaches its own Reload on
        /// entry and detaches it on exit, so only the active state handles clicks.
        /// </summary>
        [Inject]
        public VictoryState(CoreStateMachine manager, Settings settings,
                            [Inject(Id = "pewPewAgainButton")] Button pewPewAgainButton) :
            base(manager)
        {
            _settings = settings;
            _pewPewAgainButton = pewPewAgainButton;
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();
            _stateMachine._uiManager.SetFinishVisibility(true, true);
            // The message text is the only difference from DefeatState's entry.
            _stateMachine._uiManager.SetFinishMessage("you win :*");
            
            _pewPewAgainButton.onClick.AddListener(Reload);
        }
        
        public override void OnStateExit()
        {
            base.OnStateEnter();
            _stateMachine._uiManager.SetFinishVisibility(false, false);
            
            _pewPewAgainButton.onClick.RemoveListener(Reload);
        }

        void Reload()
        {
            // Plays again by reloading the scene by name rather than calling To, so no state exit
            // or entry runs for this click.
            SceneManager.LoadScene("TonkWarsUI");
        }
        
        public override void ToMainMenuState(params object[] arguments)
        {
            base.ToMainMenuState(arguments);
            
            // Switches back to the intro before MainMenu is entered.
            _stateMachine._oBillMeAfineiNaGrapswKwdika.SwapToIntro();
            
            _stateMachine.To(CoreStates.MainMenu);
        }

        [Serializable]
        public class Settings
        {
        }
    }

    //Defeat
    public class DefeatState : AnyState
    {
        //Settings
        private Settings _settings;

        //Input
        private Button _pewPewAgainButton;

        /// <summary>
        /// Shares the id-bound button with VictoryState.
        /// </summary>
        [Inject]
        public DefeatState(CoreStateMachine manager, Settings settings,
                           [Inject(Id = "pewPewAgainButton")] Button pewPewAgainButton) :
            base(manager)
        {
            _settings = settings;
            _pewPewAgainButton = pewPewAgainButton;
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();
            _stateMachine._uiManager.SetFinishVisibility(true, true);
            _stateMachine._uiManager.SetFinishMessage("you lose :(");
            
            _pewPewAgainButton.onClick.AddListener(Reload);
        }
        
        public override void OnStateExit()
        {
            base.OnStateEnter();
            _stateMachine._uiManager.SetFinishVisibility(false, false);
            
            _pewPewAgainButton.onClick.RemoveListener(Reload);
        }

        void Reload()
        {
            SceneManager.LoadScene("TonkWarsUI");
        }
        
        public override void ToMainMenuState(params object[] arguments)
        {
            base.ToMainMenuState(arguments);
            
            _stateMachine._oBillMeAfineiNaGrapswKwdika.SwapToIntro();
            
            _stateMachine.To(CoreStates.MainMenu);
        }

        /// <summary>
        /// Empty serializable settings, bound by the settings installer asset.
        /// </summary>
        [Serializable]
        public class Settings
        {
        }
    }
    
    #endregion
}
