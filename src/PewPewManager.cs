using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

/// <summary>
/// Runs a round: the sides take turns, each standing tonk firing once at a random standing enemy
/// and hitting one of its intact parts, until a side falls or nobody has a shot left.
/// </summary>
public class PewPewManager : MonoBehaviour
{
    public UnityEvent RoundComplete = new UnityEvent();
    public UnityEvent FriendlyVictory = new UnityEvent();
    public UnityEvent EnemyVictory = new UnityEvent();

    // Seconds of scaled time between shots, so the speed buttons shorten a round.
    public float PewPewPause = 0.5f;

    private CoreStateMachine _coreStateMachine;
    private bool _friendlyFirst;

    [Inject]
    private void Construct(CoreStateMachine coreStateMachine)
    {
        _coreStateMachine = coreStateMachine;
    }

    public void CoinToss()
    {
        _friendlyFirst = Random.Range(0, 2) == 0;
    }

    public IEnumerator Round()
    {
        bool friendlyTurn = _friendlyFirst;
        while (true)
        {
            List<Tonk> shooters = friendlyTurn ? _coreStateMachine.FriendlyTonks : _coreStateMachine.EnemyTonks;
            List<Tonk> targets = friendlyTurn ? _coreStateMachine.EnemyTonks : _coreStateMachine.FriendlyTonks;
            Tonk shooter = shooters.Find(x => !x.ToDie && x.HasPewPew);
            if (shooter == null)
            {
                if (!targets.Exists(x => !x.ToDie && x.HasPewPew))
                {
                    RoundComplete.Invoke();
                    yield break;
                }
                friendlyTurn = !friendlyTurn;
                continue;
            }

            yield return new WaitForSeconds(PewPewPause);

            shooter.HasPewPew = false;
            List<Tonk> standing = targets.FindAll(x => !x.ToDie);
            Tonk target = standing[Random.Range(0, standing.Count)];
            List<Part> intact = target.Parts.FindAll(x => !x.IsHit);
            Part part = intact[Random.Range(0, intact.Count)];
            part.Hit();
            target.TonkUiManager.SetDamage(part.Data.Type, true);
            target.CalculateDamage();
            target.HealtHearthBarSad.SetHealth(intact.Count - 1);

            if (!targets.Exists(x => !x.ToDie))
            {
                (friendlyTurn ? FriendlyVictory : EnemyVictory).Invoke();
                yield break;
            }
            friendlyTurn = !friendlyTurn;
        }
    }
}
