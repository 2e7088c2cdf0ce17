using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Walks to a random navmesh point within the radius of where the chicken started.
/// </summary>
public class WanderChickenState : IChickenState
{
    private readonly Vector3 _center;
    private readonly NavMeshAgent _navMeshAgent;
    private readonly Animator _animator;
    private readonly float _radius;

    public bool Arrived => !_navMeshAgent.pathPending && _navMeshAgent.remainingDistance <= _navMeshAgent.stoppingDistance;

    public WanderChickenState(Transform transform, NavMeshAgent navMeshAgent, float radius)
    {
        _center = transform.position;
        _navMeshAgent = navMeshAgent;
        _animator = navMeshAgent.gameObject.GetComponentInChildren<Animator>();
        _radius = radius;
    }

    public void Enter()
    {
        _navMeshAgent.isStopped = false;
        _animator.SetTrigger("Walk");

        // On a miss the agent keeps its old destination and counts as arrived.
        Vector2 offset = Random.insideUnitCircle * _radius;
        if (NavMesh.SamplePosition(_center + new Vector3(offset.x, 0f, offset.y), out NavMeshHit hit, _radius, NavMesh.AllAreas))
            _navMeshAgent.SetDestination(hit.position);
    }

    public void Exit()
    {
        _navMeshAgent.isStopped = true;
    }
}
