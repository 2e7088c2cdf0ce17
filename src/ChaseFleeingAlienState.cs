/*
 * Drives the chicken's fight against the aliens listed on it. Each Tick picks the nearest alien
 * and either walks toward it or stops, faces it and starts a random attack animation. AttackEnd,
 * called later from that animation, applies the damage. Performed is raised when no alien is left,
 * and Exit stops the agent.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Runs to the nearest listed alien and, in range, starts a random attack once per interval; the
/// blow lands in AttackEnd, called by the attack animation's event.
/// </summary>
public class ChaseFleeingAlienState : IChickenState
{
    public event Action Performed;

    private readonly MutatedChicken _chicken;
    private readonly NavMeshAgent _navMeshAgent;
    private readonly float _range;
    private readonly float _interval;
    private readonly Animator _animator;
    private readonly float[] _damages;
    private readonly float _jumpRadius;
    private readonly AudioSource _audio;
    private readonly AudioClip[] _sounds;
    /// <summary>
    /// Index order 0 fist, 1 beak, 2 jump, which _damages and _sounds also follow.
    /// </summary>
    private readonly string[] _triggers = { "AttackFist", "AttackBeak", "AttackJump" };

    private AlienBase _target;
    /// <summary>
    /// Starts at 0, so the first tick in range attacks at once.
    /// </summary>
    private float _nextAttackTime;

    public ChaseFleeingAlienState(MutatedChicken chicken, NavMeshAgent navMeshAgent, float range, float interval,
        Animator animator, float fistDamage, float beakDamage, float jumpDamage, float jumpRadius,
        AudioSource audio, AudioClip fistSound, AudioClip beakSound, AudioClip jumpSound)
    {
        _chicken = chicken;
        _navMeshAgent = navMeshAgent;
        _range = range;
        _interval = interval;
        _animator = animator;
        _damages = new[] { fistDamage, beakDamage, jumpDamage };
        _jumpRadius = jumpRadius;
        _audio = audio;
        _sounds = new[] { fistSound, beakSound, jumpSound };
    }

    public void Enter()
    {
        _navMeshAgent.isStopped = false;
        _animator.SetTrigger("Walk");
    }

    public void Tick()
    {
        // Re-chosen every tick, so the chicken switches to whichever alien is closest now.
        _target = FindNearest();

        if (_target == null)
        {
            Performed?.Invoke();
            return;
        }

        Vector3 position = _target.transform.position;

        if (Distance(_target) > _range)
        {
            _navMeshAgent.isStopped = false;
            _navMeshAgent.SetDestination(position);
            return;
        }

        _navMeshAgent.isStopped = true;
        Vector3 direction = position - _chicken.transform.position;
        // Flattened so the chicken turns only around the vertical axis; a zero vector is skipped
        // because LookRotation needs a direction.
        direction.y = 0f;
        if (direction != Vector3.zero)
            _chicken.transform.rotation = Quaternion.LookRotation(direction);

        if (Time.time < _nextAttackTime)
            return;

        // With an interval of 1.2, an attack at time 10 blocks the next attack until 11.2.
        _nextAttackTime = Time.time + _interval;
        // The integer overload excludes 3, so this gives 0, 1 or 2.
        int attack = UnityEngine.Random.Range(0, 3);
        _animator.SetTrigger(_triggers[attack]);
        _audio.PlayOneShot(_sounds[attack]);
    }

    public void Exit()
    {
        _navMeshAgent.isStopped = true;
    }

    /// <summary>
    /// 0 fist and 1 beak hit the target if it is still in range; 2 jump hits every listed alien
    /// within the jump radius.
    /// </summary>
    public void AttackEnd(float numberAttack)
    {
        // Rounds the event value to an index; 2 selects the jump, lower values a single-target
        // hit.
        int attack = Mathf.RoundToInt(numberAttack);

        if (attack < 2)
        {
            // Uses the target picked on the last Tick and hits only if it is still within _range.
            if (_target != null && Distance(_target) <= _range)
                _target.TakeDamage(_damages[attack], _target.transform.position);
            return;
        }

        // Iterates over a copy, so the list can change while damage is dealt.
        foreach (var alien in _chicken.Aliens.ToArray())
        {
            if (alien != null && Distance(alien) <= _jumpRadius)
                alien.TakeDamage(_damages[2], alien.transform.position);
        }
    }

    private AlienBase FindNearest()
    {
        AlienBase nearest = null;

        foreach (var alien in _chicken.Aliens)
        {
            // Skips null entries; on equal distance the earlier entry is kept.
            if (alien != null && (nearest == null || Distance(alien) < Distance(nearest)))
                nearest = alien;
        }

        return nearest;
    }

    private float Distance(AlienBase alien) =>
        Vector3.Distance(_chicken.transform.position, alien.transform.position);
}
