/*
 * Sends the flying alien to a randomly chosen planted bed and raises Performed on arrival. If no
 * bed is planted, it raises Performed immediately in Enter.
 */
using UnityEngine.AI;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FlyToPointFlyingAlienState : IFlyingAlienState
{
    public event Action Performed;

    private readonly float _stopDistance = 1.5f;

    private readonly BedService _bedService;
    private readonly NavMeshAgent _navMeshAgent;

    public FlyToPointFlyingAlienState(BedService bedService, NavMeshAgent navMeshAgent)
    {
        _bedService = bedService;
        _navMeshAgent = navMeshAgent;
    }

    public void Enter()
    {
        _navMeshAgent.updateRotation = true;

        _navMeshAgent.isStopped = false;

        if (TrySelectRandomBed(out Bed targetBed))
        { 
            _navMeshAgent.SetDestination(targetBed.transform.position);
        }
        else
        {
            Performed?.Invoke();
        }
    }

    public void Tick()
    {
        // Arrival means being within 1.5 units along the path, checked only after the path has
        // been computed.
        if (!_navMeshAgent.pathPending && _navMeshAgent.remainingDistance <= _stopDistance)
        {
            Performed?.Invoke();
        }
    }

    private bool TrySelectRandomBed(out Bed targetBed)
    {
        targetBed = null;

        List<Bed> targetedBeds = _bedService.GetBedsByState<PlantedBedState>();

        if (targetedBeds.Count > 0)
        {
            // Random.Range with integer bounds excludes the upper one, so the index stays within
            // the list.
            targetBed = targetedBeds[UnityEngine.Random.Range(0, targetedBeds.Count)];

            return true;
        }

        return false;
    }
}
