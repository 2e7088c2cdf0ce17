/*
 * Keeps the flying alien roaming. It picks a random reachable point within 12 units on the garden
 * area of the nav mesh, and chooses another each time it comes within half a unit of the current
 * one. Exit stops the agent.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class WanderFlyingAlienState : IFlyingAlienState
{
    public event Action Performed;

    private readonly float _stopDistance = 0.5f;
    private readonly float _wanderRadius = 12f;
    private readonly int _gardenAreaMask;

    private readonly NavMeshAgent _navMeshAgent;

    public WanderFlyingAlienState(NavMeshAgent navMeshAgent)
    {
        _navMeshAgent = navMeshAgent;

        int gardenAreaIndex = NavMesh.GetAreaFromName("Garden");

        // Converts the area index to a bit mask, so index 3 gives 8. A missing area gives -1,
        // which allows all areas.
        _gardenAreaMask = gardenAreaIndex >= 0 ? 1 << gardenAreaIndex : -1;
    }

    public void Enter()
    {
        _navMeshAgent.updateRotation = true;
        _navMeshAgent.isStopped = false;
        PickNewWanderPoint();
    }

    public void Tick()
    {
        if (!_navMeshAgent.pathPending && _navMeshAgent.remainingDistance <= _stopDistance)
        {
            PickNewWanderPoint();
        }
    }

    public void Exit()
    {
        _navMeshAgent.isStopped = true;
    }

    private void PickNewWanderPoint()
    {
        Vector3 center = _navMeshAgent.transform.position;

        // If no nav mesh point is found, the old destination stays, and Tick tries again on the
        // next frame while the agent is still near it.
        if (NavMesh.SamplePosition(center + UnityEngine.Random.insideUnitSphere * _wanderRadius, out NavMeshHit hit, _wanderRadius, _gardenAreaMask))
            _navMeshAgent.SetDestination(hit.position);
    }
}
