/*
 * Lets a shop item be dragged by showing a separate DragImage that copies the item's sprite and
 * follows the mouse, while the item itself fades to half opacity over 0.2 seconds. Ending the drag
 * hides and recentres the copy and restores full opacity unless the ShopItem on the same object
 * reports it bought, so a bought item keeps its dimmed look.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UIElements;
using Image = UnityEngine.UI.Image;

public class Drag : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    private Image _initialImage;

    public Image DragImage;
    private ShopItem _shopItem;

    private void Awake()
    {
        _initialImage = GetComponent<Image>();
        _shopItem = GetComponent<ShopItem>();
    }

    private void Start()
    {
        DragImage.gameObject.SetActive(false);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        DragImage.sprite = _initialImage.sprite;
        DragImage.gameObject.SetActive(true);
        _initialImage.DOFade(0.5f, 0.2f);
    }

    public void OnDrag(PointerEventData eventData)
    {
        DragImage.GetComponent<RectTransform>().position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        DragImage.gameObject.SetActive(false);
        DragImage.transform.localPosition = Vector3.zero;
        if (!_shopItem.IsBought)
        {
            _initialImage.DOFade(1f, 0.2f);
        }
        
    }
}
