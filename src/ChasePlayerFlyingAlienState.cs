/*
 * Moves the flying alien along the nav mesh after the player, re-targeting every Tick. It raises
 * Performed once the remaining path is within shooting distance. SetPlayer must be called before
 * Enter.
 */
using UnityEngine.AI;
using System;
using UnityEngine;

public class ChasePlayerFlyingAlienState : IFlyingAlienState
{
    public event Action Performed;

    private readonly NavMeshAgent _navMeshAgent;
    private readonly float _minShootDistance;
    private Transform _player;

    public ChasePlayerFlyingAlienState(NavMeshAgent navMeshAgent, float minShootDistance)
    {
        _navMeshAgent = navMeshAgent;
        _minShootDistance = minShootDistance;
    }

    public void SetPlayer(Transform player)
    {
        _player = player;
    }

    public void Enter()
    {
        _navMeshAgent.updateRotation = true;

        _navMeshAgent.isStopped = false;
        _navMeshAgent.SetDestination(_player.position);
    }

    public void Tick()
    {
        _navMeshAgent.SetDestination(_player.position);

        // remainingDistance is ignored while a path is still being computed. Performed repeats on
        // each Tick until the owner switches state.
        if (!_navMeshAgent.pathPending && _navMeshAgent.remainingDistance <= _minShootDistance)
        {
            Performed?.Invoke();
        }
    }

    public void Exit()
    {
        _navMeshAgent.isStopped = true;
    }
}
