/*
 * Installer asset, made from the Installers menu, whose binding step adds nothing to the
 * container.
 */
using Zenject;
using UnityEngine;

[CreateAssetMenu(fileName = "ControlSettings", menuName = "Installers/ControlSettings")]
public class ControlSettings : ScriptableObjectInstaller<ControlSettings>
{
    public override void InstallBindings()
    {
    }
}
