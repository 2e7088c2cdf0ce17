/*
 * Sends a fleeing enemy back to its spawn transform and raises Performed once the path has
 * resolved and the remaining distance is within _stopDistance.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class RunToSpawnFleeingAlienState : IFleeingAlienState
{
    public event Action Performed;

    private float _stopDistance;
    private NavMeshAgent _navMeshAgent;
    private Transform _spawnPoint;

    public RunToSpawnFleeingAlienState(NavMeshAgent navMeshAgent, Transform spawnPoint)
    {
        _navMeshAgent = navMeshAgent;
        _spawnPoint = spawnPoint;
    }
    public void Enter()
    {
        _navMeshAgent.updateRotation = true;
        _navMeshAgent.isStopped = false;
        // The position is read on entry, so later moves of the spawn transform are not followed.
        _navMeshAgent.SetDestination(_spawnPoint.position);
    }

    public void Tick()
    {
        if (!_navMeshAgent.pathPending && _navMeshAgent.remainingDistance <= _stopDistance)
        {
            Performed?.Invoke();
        }
    }

    public void Exit()
    {
        // Stops the agent so whatever follows starts from rest.
        _navMeshAgent.isStopped = true;
    }
}
