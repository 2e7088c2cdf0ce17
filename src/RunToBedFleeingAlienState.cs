/*
 * Moves a fleeing enemy to a point 0.3 units from its target bed, snapped onto the navmesh. It
 * raises Performed with the bed once the path has resolved, the agent is within half a unit, and
 * the bed is still planted.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class RunToBedFleeingAlienState : IFleeingAlienState
{
    public event Action<Bed> Performed;
    public event Action RunSpawn;
    
    private Bed _bed;
    private NavMeshAgent _navMeshAgent;
    private readonly float _stopDistance = 0.5f;
    private BedService _bedService;

    public RunToBedFleeingAlienState(NavMeshAgent navMeshAgent, BedService bedService)
    {
        _navMeshAgent = navMeshAgent;
        _bedService = bedService;
    }
    
    public void SetBed(Bed bed)
    {
        _bed = bed;
    }

    public void Enter()
    {
        _navMeshAgent.updateRotation = true;
        _navMeshAgent.isStopped = false;
        Vector3 approachPoint = GetRandomApproachPoint();
        _navMeshAgent.SetDestination(approachPoint);
    }
    public void Tick()
    {
        
        // pathPending is checked first because remainingDistance does not reflect a path that is
        // still being computed.
        if (!_navMeshAgent.pathPending && _navMeshAgent.remainingDistance <= _stopDistance && _bed.CurrentState is PlantedBedState)
        {
            Performed?.Invoke(_bed);
        }
    }
    public void Exit()
    {
        // Stops the agent so the next state starts from rest.
        _navMeshAgent.isStopped = true;
    }

    private void RunToSpawn(bool CanAttack)
    {
        if (!CanAttack)
        {
            RunSpawn?.Invoke();
        }
    }
    
    private Vector3 GetRandomApproachPoint()
    {
        Vector3 bedPosition = _bed.transform.position;
        // Normalizing puts the point on the circle's edge, exactly the radius from the bed rather
        // than inside it.
        Vector2 randomCircle = UnityEngine.Random.insideUnitCircle.normalized;
        float radius = 0.3f;  

        Vector3 offset = new Vector3(randomCircle.x, 0, randomCircle.y) * radius;
        Vector3 targetPoint = bedPosition + offset;

        // Snaps to the nearest navmesh point within 3 units; if none is found, the raw point is
        // used.
        if (NavMesh.SamplePosition(targetPoint, out NavMeshHit hit, 3f, NavMesh.AllAreas))
        {
            return hit.position;
        }

        return targetPoint;
    }
}
