using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

/// <summary>
/// A tonk made of parts: it dies once every part is hit, fires one pew-pew a round, and while a shop
/// item is held over it, offers itself for repair when its part of that type is hit.
/// </summary>
public class Tonk : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public List<Part> Parts;
    public HearthBarSad HealtHearthBarSad;
    public TonkUiManager TonkUiManager { get; private set; }
    public bool ToDie { get; private set; }
    public bool HasPewPew = true;

    private CoreStateMachine _coreStateMachine;
    private CoreStateMachine.WorkshopState _workshopState;

    [Inject]
    private void Construct(CoreStateMachine coreStateMachine, CoreStateMachine.WorkshopState workshopState)
    {
        _coreStateMachine = coreStateMachine;
        _workshopState = workshopState;
    }

    private void Awake()
    {
        TonkUiManager = GetComponent<TonkUiManager>();
    }

    public void CalculateDamage()
    {
        ToDie = Parts.TrueForAll(x => x.IsHit);
        if (ToDie)
            TonkUiManager.MakeTransparent();
    }

    public void NewPewPewTurn()
    {
        HasPewPew = true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_workshopState.LockUI && _coreStateMachine.FriendlyTonks.Contains(this) &&
            Parts.Exists(x => x.IsHit && x.Data.Type == _workshopState.SelectedPart.Type))
            _workshopState.OverValidTonk = this;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_workshopState.OverValidTonk == this)
            _workshopState.OverValidTonk = null;
    }
}
