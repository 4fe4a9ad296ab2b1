using System;
using UnityEngine;

public enum PartType
{
    Engine,
    Track,
    Optics,
    Hull
}

/// <summary>
/// What a part is: its type and the icon the shop shows for it.
/// </summary>
[Serializable]
public class PartData
{
    public PartType Type;
    public Sprite Icon;
}

/// <summary>
/// One part of a tonk, intact until a pew-pew hits it.
/// </summary>
[Serializable]
public class Part
{
    public PartData Data;
    public bool IsHit { get; private set; }

    public void Hit()
    {
        IsHit = true;
    }

    public void Repair()
    {
        IsHit = false;
    }
}
