/*
 * Scene installer that registers NameGenerator and RepairAIManager as single shared instances; its
 * factory step binds nothing.
 */
using Zenject;

public class MainInstaller : MonoInstaller
{
    [Inject]
    void Construct(

        )
    {

    }

    public override void InstallBindings()
    {
        InstallSingletons();
        InstallFactories();
    }
        
    private void InstallSingletons()
    {
        Container.Bind<NameGenerator>().AsSingle();
        Container.Bind<RepairAIManager>().AsSingle();
    }

    private void InstallFactories()
    {
    }
}
