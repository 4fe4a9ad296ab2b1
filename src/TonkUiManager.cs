using UnityEngine;

/// <summary>
/// Draws a tonk opaque or transparent and shows a damage mark for each of its hit parts.
/// </summary>
public class TonkUiManager : MonoBehaviour
{
    // One mark per part type, in PartType order.
    public GameObject[] DamageMarks;

    private SpriteRenderer _spriteRenderer;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void MakeOpaque()
    {
        _spriteRenderer.color = Color.white;
    }

    public void MakeTransparent()
    {
        _spriteRenderer.color = new Color(1f, 1f, 1f, 0.5f);
    }

    public void SetDamage(PartType type, bool damaged)
    {
        DamageMarks[(int)type].SetActive(damaged);
    }

    public void RepairEngine()
    {
        SetDamage(PartType.Engine, false);
    }

    public void RepairTracks()
    {
        SetDamage(PartType.Track, false);
    }

    public void RepairOptics()
    {
        SetDamage(PartType.Optics, false);
    }

    public void RepairHull()
    {
        SetDamage(PartType.Hull, false);
    }
}
