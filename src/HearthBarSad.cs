/*
 * Drives a health and XP display: Zenject fills four overlay images and a slider by id, SetXP
 * rescales the slider, and SetHealth shows more overlays as the healthy-part count drops.
 * Construct must run before either setter, since both read the fields it sets.
 */
using Zenject;
using UnityEngine;
using UnityEngine.UI;

public class HearthBarSad : MonoBehaviour
{
    private Image _erase0;
    private Image _erase1;
    private Image _erase2;
    private Image _erase3;
    private Slider _slider;

    /// <summary>
    /// Each id picks which bound Image or Slider fills the matching field.
    /// </summary>
    [Inject]
    private void Construct([Inject(Id = "erase0")] Image erase0, [Inject(Id = "erase1")] Image erase1, [Inject(Id = "erase2")] Image erase2,
        [Inject(Id = "erase3")] Image erase3, [Inject(Id = "xpSlider")] Slider xpSlider)
    {
        _erase0 = erase0;
        _erase1 = erase1;
        _erase2 = erase2;
        _erase3 = erase3;
        _slider = xpSlider;
    }
    /// <summary>
    /// The minimum is fixed at 0, and Unity's Slider clamps value into its range, so a currentValue
    /// above maxValue shows as full.
    /// </summary>
    public void SetXP(float maxValue, float currentValue)
    {
        _slider.minValue = 0;
        _slider.maxValue = maxValue;
        _slider.value = currentValue;
    }

    /// <summary>
    /// Overlay erase i is shown when i is at least the healthy count: 2 hides erase0 and erase1 and
    /// shows erase2 and erase3; 0 or less shows all four, 4 or more hides all.
    /// </summary>
    public void SetHealth(int healthyPartsCount)
    {
        if(healthyPartsCount <= 0)
        {
            _erase3.gameObject.SetActive(true);
            _erase2.gameObject.SetActive(true);
            _erase1.gameObject.SetActive(true);
            _erase0.gameObject.SetActive(true);
        }
        else if(healthyPartsCount == 1)
        {
            _erase3.gameObject.SetActive(true);
            _erase2.gameObject.SetActive(true);
            _erase1.gameObject.SetActive(true);
            _erase0.gameObject.SetActive(false);
        }
        else if(healthyPartsCount == 2)
        {
            _erase3.gameObject.SetActive(true);
            _erase2.gameObject.SetActive(true);
            _erase1.gameObject.SetActive(false);
            _erase0.gameObject.SetActive(false);
        }
        else if(healthyPartsCount == 3)
        {
            _erase3.gameObject.SetActive(true);
            _erase2.gameObject.SetActive(false);
            _erase1.gameObject.SetActive(false);
            _erase0.gameObject.SetActive(false);
        }
        else if(healthyPartsCount >= 4)
        {
            _erase3.gameObject.SetActive(false);
            _erase2.gameObject.SetActive(false);
            _erase1.gameObject.SetActive(false);
            _erase0.gameObject.SetActive(false);
        }
    }
}
