/*
 * Installer asset, created from the Installers menu, that binds the UI manager animation settings
 * set in the inspector into the Zenject container.
 */
using Zenject;
using UnityEngine;
using static UIManager.Settings;

[CreateAssetMenu(fileName = "AnimationSettings", menuName = "Installers/AnimationSettings")]
public class AnimationSettings : ScriptableObjectInstaller<AnimationSettings>
{
    public UIManager.Settings.Animation UIManagerAnimationSettings;

    public override void InstallBindings()
    {
        Container.BindInstance(UIManagerAnimationSettings);
    }
}
