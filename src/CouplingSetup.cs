/*
 * Tracks whether an enemy is attached to a boss spawner and raises onCouple or onDecouple whenever
 * that state is set. BossEnemySpawner assigns Source and CoupledSpawner before coupling;
 * TriggerDecouple hands the work to that spawner, whose DecoupleEnemy ends by clearing Coupled.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class DecoupleEvent : UnityEvent<CoupledSource> { }

public class CouplingSetup : MonoBehaviour
{
    public UnityEvent onCouple;
    public DecoupleEvent onDecouple;

    private bool coupled;
    public bool Coupled
    {
        get { return coupled; }
        set
        {
            coupled = value;
            if (coupled)
            {
                if (onCouple != null)
                {
                    onCouple.Invoke();
                }
            }
            else
            {
                // Cleared before onDecouple runs, so a TriggerDecouple from a listener returns
                // early. Each assignment fires its event, even an unchanged value.
                CoupledSpawner = null;
                if (onDecouple != null)
                {
                    onDecouple.Invoke(Source);
                }
            }
        }
    }

    public CoupledSource Source
    {
        get;
        set;
    }

    public BossEnemySpawner CoupledSpawner
    {
        get;
        set;
    }

    public void TriggerDecouple()
    {
        if (CoupledSpawner == null)
        {
            return;
        }
        CoupledSpawner.DecoupleEnemy();
    }
}
