/*
 * A chicken state that stops its NavMesh agent and plays the peck animation for the given time.
 * Performed then fires on every Tick until the machine switches away. No Exit is defined, so the
 * agent stays stopped until a later state restarts it.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Stops and pecks for the given time, then raises Performed.
/// </summary>
public class PeckChickenState : IChickenState
{
    public event Action Performed;

    private readonly NavMeshAgent _navMeshAgent;
    private readonly Animator _animator;
    private readonly float _duration;
    private float _time;

    public PeckChickenState(NavMeshAgent navMeshAgent, float duration)
    {
        _navMeshAgent = navMeshAgent;
        _animator = navMeshAgent.gameObject.GetComponentInChildren<Animator>();
        _duration = duration;
    }

    public void Enter()
    {
        _time = 0f;
        _navMeshAgent.isStopped = true;
        _animator.SetTrigger("Peck");
    }

    public void Tick()
    {
        _time += Time.deltaTime;

        if (_time >= _duration)
            Performed?.Invoke();
    }
}
