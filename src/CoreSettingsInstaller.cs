/*
 * Stores the settings objects for the state machine and five of its states in a ScriptableObject
 * asset made from the Installers menu, and binds each instance into the container so the matching
 * state constructors can receive it. InitialScreenState takes no settings, so it has no field
 * here.
 */
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "CoreSettingsInstaller", menuName = "Installers/CoreSettingsInstaller")]
public class CoreSettingsInstaller : ScriptableObjectInstaller<CoreSettingsInstaller>
{
    public CoreStateMachine.Settings Core;

    public CoreStateMachine.MainMenuState.Settings CoreMainMenu;
    public CoreStateMachine.WorkshopState.Settings CoreWorkshop;
    public CoreStateMachine.ArenaState.Settings CoreArena;
    public CoreStateMachine.VictoryState.Settings CoreVictory;
    public CoreStateMachine.DefeatState.Settings CoreDefeat;

    public override void InstallBindings()
    {
        Container.BindInstance(Core);
        Container.BindInstance(CoreMainMenu);
        Container.BindInstance(CoreWorkshop);
        Container.BindInstance(CoreArena);
        Container.BindInstance(CoreVictory);
        Container.BindInstance(CoreDefeat);
    }
}
