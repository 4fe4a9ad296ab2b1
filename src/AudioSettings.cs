/*
 * Installer asset, made from the Installers menu, that binds nothing into the container.
 */
using Zenject;
using UnityEngine;

[CreateAssetMenu(fileName = "AudioSettings", menuName = "Installers/AudioSettings")]
public class AudioSettings : ScriptableObjectInstaller<AudioSettings>
{
    public override void InstallBindings()
    {
    }
}
