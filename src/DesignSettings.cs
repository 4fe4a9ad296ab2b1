/*
 * Installer asset that binds the shop design settings edited in the inspector as an instance, so
 * classes injected with that type get this object.
 */
using Zenject;
using static Shop.Settings;
using UnityEngine;

[CreateAssetMenu(fileName = "DesignSettings", menuName = "Installers/DesignSettings")]
public class DesignSettings : ScriptableObjectInstaller<DesignSettings>
{
    public Design ShopDesignSettings;

    public override void InstallBindings()
    {
        Container.BindInstance(ShopDesignSettings);
    }
}
