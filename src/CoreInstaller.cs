/*
 * Registers each of the six core state classes with the container as one shared instance, so the
 * state machine and other consumers such as ShopItem receive the same state object.
 */
using Zenject;

public class CoreInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        InstallStates();
    }

    private void InstallStates()
    {
        Container.Bind<CoreStateMachine.MainMenuState>().AsSingle();
        Container.Bind<CoreStateMachine.WorkshopState>().AsSingle();
        Container.Bind<CoreStateMachine.ArenaState>().AsSingle();
        Container.Bind<CoreStateMachine.VictoryState>().AsSingle();
        Container.Bind<CoreStateMachine.DefeatState>().AsSingle();
        Container.Bind<CoreStateMachine.InitialScreenState>().AsSingle();
    }
}
