/*
 * Keeps a UI bar over a tonk: each frame it projects a point 0.5 world units above the target
 * through the main camera, then raises it by 12% of screen height, e.g. 129.6 pixels at 1080. The
 * bar destroys itself once the target is gone or inactive.
 */
using UnityEngine;

public class HealthBarPositioning : MonoBehaviour
{
    public Transform TonkToFollow;
    
    private RectTransform _rectTransform;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    private void Update()
    {
        if (TonkToFollow != null && TonkToFollow.gameObject.activeSelf)
        {
            Vector3 worldPosition = new Vector3(TonkToFollow.position.x, TonkToFollow.position.y + 0.5f, TonkToFollow.position.z);
            Vector3 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);
            _rectTransform.position = new Vector3(screenPosition.x,
                screenPosition.y + Screen.height * 0.12f, 0);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
