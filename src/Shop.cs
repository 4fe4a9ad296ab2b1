using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Random = UnityEngine.Random;

/// <summary>
/// The workshop shop: stocks each ShopItem under it with a random part from the design settings,
/// and restocks on the reroll button until something is bought.
/// </summary>
public class Shop : MonoBehaviour
{
    private Settings.Design _design;
    private Button _rerollButton;

    [Inject]
    private void Construct(Settings.Design design, [Inject(Id = "rerollButton")] Button rerollButton)
    {
        _design = design;
        _rerollButton = rerollButton;
        _rerollButton.onClick.AddListener(Restock);
    }

    public void Initialize()
    {
        Restock();
        _rerollButton.gameObject.SetActive(true);
    }

    public void HideReroll()
    {
        _rerollButton.gameObject.SetActive(false);
    }

    private void Restock()
    {
        foreach (var shopItem in GetComponentsInChildren<ShopItem>())
        {
            shopItem.ResetData(_design.Parts[Random.Range(0, _design.Parts.Count)]);
            shopItem.Initialize();
        }
    }

    public class Settings
    {
        [Serializable]
        public class Design
        {
            public List<PartData> Parts;
        }
    }
}
