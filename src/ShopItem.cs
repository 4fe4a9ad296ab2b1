/*
 * Makes a shop entry the source of a repair: hovering highlights it and sets friendly tonks
 * transparent or opaque by whether their part of this type is hit, pressing stores the part in the
 * shared WorkshopState, and releasing repairs WorkshopState.OverValidTonk when one is set. A
 * completed repair marks the item bought and dims it until Initialize resets it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class ShopItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public PartData Data { get; private set; }
    public bool IsBought { get; private set; }

    private Image _image;
    private CoreStateMachine _coreStateMachine;
    private CoreStateMachine.WorkshopState _workshopState;
    private Image _highlight;
    private Shop _shop;
    
    [Serializable]
    public class Settings
    {
    }

    [Inject]
    private void Construct(CoreStateMachine coreStateMachine, CoreStateMachine.WorkshopState workshopState, Shop shop)
    {
        _coreStateMachine = coreStateMachine;
        _workshopState = workshopState;
        // The highlight is the parent's Image, so each item must sit under a parent that carries
        // one.
        _highlight = transform.parent.GetComponent<Image>();
        _shop = shop;

    }

    private void Start()
    {
        _highlight.enabled = false;
    }

    public void ResetData(PartData data)
    {
        Data = data;
        _image.sprite = data.Icon;
    }

    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!_workshopState.LockUI)
        {
            _highlight.enabled = true;
            foreach (var tonk in _coreStateMachine.FriendlyTonks)
            {
                // Only the first part matching this item's type decides: hit keeps the tonk
                // opaque, unhit makes it transparent, so tonks needing the repair stand out; tonks
                // without such a part are left as they were.
                foreach (var part in tonk.Parts)
                {
                    if (part.Data.Type == Data.Type)
                    {
                        if (part.IsHit)
                        {
                            tonk.TonkUiManager.MakeOpaque();
                        }
                        else
                        {
                            tonk.TonkUiManager.MakeTransparent();
                        }
                        break;
                    }
                }

            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!_workshopState.LockUI)
        {
            _highlight.enabled = false;
            foreach (var tonk in _coreStateMachine.FriendlyTonks)
            {
                // Tonks flagged ToDie are skipped and keep their current look.
                if(!tonk.ToDie)
                    tonk.TonkUiManager.MakeOpaque();
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Because WorkshopState is a shared singleton, LockUI stops hover handling on every item
        // while this one is held.
        _workshopState.LockUI = true;
        _workshopState.SelectedPart = Data;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _workshopState.LockUI = false;
        if (!_workshopState.LockUI)
        {
            _highlight.enabled = false;
            foreach (var tonk in _coreStateMachine.FriendlyTonks)
            {
                if(!tonk.ToDie)
                    tonk.TonkUiManager.MakeOpaque();
            }

            Tonk overTonk = _workshopState.OverValidTonk;
            
            if (overTonk != null)
            {
                // Expects the tonk to have a part of the selected type.
                overTonk.Parts.Find(x => x.Data.Type == _workshopState.SelectedPart.Type).Repair();

                switch (_workshopState.SelectedPart.Type)
                {
                    case PartType.Engine:
                        overTonk.TonkUiManager.RepairEngine();
                        break;
                    case PartType.Track:
                        overTonk.TonkUiManager.RepairTracks();
                        break;
                    case PartType.Optics:
                        overTonk.TonkUiManager.RepairOptics();
                        break; 
                    case PartType.Hull:
                        overTonk.TonkUiManager.RepairHull();
                        break;
                }
                overTonk.CalculateDamage();
                // Health becomes the count of unhit parts; e.g. four parts with one still hit
                // gives 3.
                overTonk.HealtHearthBarSad.SetHealth(overTonk.Parts.FindAll((x)=>!x.IsHit).Count);
                
                // No longer a raycast target, so it cannot be pressed or dragged again until
                // Initialize.
                _image.raycastTarget = false;
                
                _image.color = new Color(1f, 1f,1f, 0.5f);
                
                _shop.HideReroll();
                IsBought = true;

                // Cleared so a later release without a new target does nothing.
                _workshopState.OverValidTonk = null;
            }
        }
    }

    /// <summary>
    /// Undoes the bought state: clickable again, full white colour, IsBought false.
    /// </summary>
    public void Initialize()
    {
        _image.raycastTarget = true;
        _image.color = Color.white;
        IsBought = false;
    }
}
