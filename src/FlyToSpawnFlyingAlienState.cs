/*
 * Sends the flying alien back to its spawn point. It raises Performed on each Tick once the
 * computed path has 1 unit or less left, with no check while the path is pending.
 */
using UnityEngine.AI;
using System;
using UnityEngine;

public class FlyToSpawnFlyingAlienState : IFlyingAlienState
{
    public event Action Performed;

    private readonly float _stopDistance = 1f;

    private readonly Transform _spawnPoint;
    private readonly NavMeshAgent _navMeshAgent;

    public FlyToSpawnFlyingAlienState(Transform spawnPoint, NavMeshAgent navMeshAgent)
    {
        _spawnPoint = spawnPoint;
        _navMeshAgent = navMeshAgent;
    }

    public void Enter()
    {
        _navMeshAgent.updateRotation = true;
        _navMeshAgent.isStopped = false;
        _navMeshAgent.SetDestination(_spawnPoint.position);
    }

    public void Tick()
    {
        if (!_navMeshAgent.pathPending && _navMeshAgent.remainingDistance <= _stopDistance)
        {
            Performed?.Invoke();
        }
    }
}
