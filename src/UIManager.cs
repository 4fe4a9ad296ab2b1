/*
 * Keeps the six panels and the finish text, and shows or hides a panel in one of two ways: a
 * DOTween fade of the CanvasGroup's alpha over the injected fade duration, or an immediate switch.
 * Callers choose per panel; the shop panel only switches at once, and the main menu can do either.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Shows and hides the panels: a fade over the animation settings' duration, or at once.
/// </summary>
public class UIManager : MonoBehaviour
{
    public CanvasGroup MainMenuPanel;
    public CanvasGroup InitialWorkshopPanel;
    public CanvasGroup WorkshopPanel;
    public CanvasGroup ShopPanel;
    public CanvasGroup ArenaPanel;
    public CanvasGroup FinishPanel;
    public Text FinishText;

    private Settings.Animation _animationSettings;

    [Inject]
    private void Construct(Settings.Animation animationSettings)
    {
        _animationSettings = animationSettings;
    }

    public void SetMainMenuVisibility(bool visible, bool interactable)
    {
        SetVisibility(MainMenuPanel, visible, interactable);
    }

    public void SetMainMenuVisibilityImmediate(bool visible)
    {
        SetVisibilityImmediate(MainMenuPanel, visible);
    }

    public void SetInitialWorkshopVisibility(bool visible, bool interactable)
    {
        SetVisibility(InitialWorkshopPanel, visible, interactable);
    }

    public void SetWorkshopVisibility(bool visible, bool interactable)
    {
        SetVisibility(WorkshopPanel, visible, interactable);
    }

    public void SetShopVisibilityImmediate(bool visible)
    {
        SetVisibilityImmediate(ShopPanel, visible);
    }

    public void SetArenaVisibility(bool visible, bool interactable)
    {
        SetVisibility(ArenaPanel, visible, interactable);
    }

    public void SetFinishVisibility(bool visible, bool interactable)
    {
        SetVisibility(FinishPanel, visible, interactable);
    }

    public void SetFinishMessage(string message)
    {
        FinishText.text = message;
    }

    private void SetVisibility(CanvasGroup panel, bool visible, bool interactable)
    {
        // The fade runs over later frames while interactable and blocksRaycasts change now, so a
        // panel hidden with interactable false stops taking clicks at once even while it still
        // fades out.
        panel.DOFade(visible ? 1f : 0f, _animationSettings.FadeDuration);
        panel.interactable = interactable;
        panel.blocksRaycasts = interactable;
    }

    private void SetVisibilityImmediate(CanvasGroup panel, bool visible)
    {
        // Here input follows visibility, whereas the fading version takes it as a separate
        // argument, so a panel can be visible yet locked.
        panel.alpha = visible ? 1f : 0f;
        panel.interactable = visible;
        panel.blocksRaycasts = visible;
    }

    public class Settings
    {
        [Serializable]
        public class Animation
        {
            public float FadeDuration = 0.3f;
        }
    }
}
