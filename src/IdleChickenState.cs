/*
 * A chicken state: Enter resets a three-second timer and plays the idle animation. Performed then
 * fires on every Tick past the limit until the machine switches away.
 */
using System;
using UnityEngine;

/// <summary>
/// Stands still for a few seconds, then raises Performed.
/// </summary>
public class IdleChickenState : IChickenState
{
    public event Action Performed;

    private readonly float _duration = 3f;
    private readonly Animator _animator;
    private float _time;

    public IdleChickenState(Animator animator)
    {
        _animator = animator;
    }

    public void Enter()
    {
        _time = 0f;
        _animator.SetTrigger("Idle");
    }

    public void Tick()
    {
        _time += Time.deltaTime;

        if (_time >= _duration)
            Performed?.Invoke();
    }
}
