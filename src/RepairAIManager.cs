using System.Collections.Generic;
using UnityEngine;
using Zenject;

/// <summary>
/// The enemy's repairs: each standing enemy tonk gets one of its hit parts, at random, repaired.
/// </summary>
public class RepairAIManager
{
    private CoreStateMachine _coreStateMachine;

    [Inject]
    public RepairAIManager(CoreStateMachine coreStateMachine)
    {
        _coreStateMachine = coreStateMachine;
    }

    public void RepairSequence()
    {
        foreach (var tonk in _coreStateMachine.EnemyTonks)
        {
            List<Part> hitParts = tonk.Parts.FindAll(x => x.IsHit);
            if (hitParts.Count == 0)
                continue;

            Part part = hitParts[Random.Range(0, hitParts.Count)];
            part.Repair();
            tonk.TonkUiManager.SetDamage(part.Data.Type, false);
            tonk.CalculateDamage();
            tonk.HealtHearthBarSad.SetHealth(tonk.Parts.FindAll(x => !x.IsHit).Count);
        }
    }
}
