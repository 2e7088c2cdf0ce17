using System;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

/// <summary>
/// Makes a mutated chicken at its own position, e.g. as a quota reward.
/// </summary>
public class ChickenSpawner : MonoBehaviour
{
    private MutatedChicken.Factory _factory;

    public event Action Spawned;

    [Inject]
    private void Init(MutatedChicken.Factory factory)
    {
        _factory = factory;
    }

    public void Spawn()
    {
        var chicken = _factory.Create();
        chicken.transform.position = transform.position;
        chicken.GetComponent<NavMeshAgent>().Warp(transform.position);

        Logger.Log(this, "Chicken spawned");
        Spawned?.Invoke();
    }
}
