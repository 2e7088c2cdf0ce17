/*
 * Runs a chicken that idles, wanders and pecks by day and at night chases Fleeing aliens entering
 * its trigger collider. Aliens inside the trigger are kept in a list and reported through the
 * AlienDetected and AlienLost events. The agent's speed switches between a serialized day value
 * and the speed it had at Awake, which serves as the night speed. The state machine ticks every
 * frame, while pecking is checked only during the day.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class MutatedChicken : ChickenBase
{
    [SerializeField] 
    private float _attackInterval = 1.2f;
    [SerializeField]
    private float _daySpeed;
    [SerializeField] 
    private float _attackRange = 2.5f;
    [Header("Night attack")]
    [SerializeField]
    private float _attackFistDamage;
    [SerializeField]
    private float _attackBeakDamage;
    [SerializeField]
    private float _attackJumpDamage;
    [SerializeField] 
    private float _jumpAoERadius = 3.5f;
    [Header("Audio")]
    [SerializeField]
    private AudioClip _fistAttackSound;
    [SerializeField]
    private AudioClip _beackAttackSound;
    [SerializeField]
    private AudioClip _jumpAttackSound;
    
    private List<AlienBase> _aliens = new List<AlienBase>();
    private int _alienLayer;
    /// <summary>
    /// Captured in Awake from the agent's configured speed, before any day start lowers it, and
    /// restored at each day end.
    /// </summary>
    private float _nightSpeed;
    
    public List<AlienBase> Aliens => _aliens;

    public event Action AlienDetected;
    public event Action AlienLost;
    
    private void Awake()
    {
        // NameToLayer returns -1 when no layer has that name, and no collider's layer ever equals
        // -1, so no alien would match.
        _alienLayer = LayerMask.NameToLayer("Enemies");
        _nightSpeed = _navMeshAgent.speed;
    }

    protected override void OnDayStart()
    {
        _stateMachine.SetState<IdleChickenState>();
        _navMeshAgent.speed = _daySpeed;
    }

    protected override void OnDayEnd()
    {
        Walk();
        _navMeshAgent.speed = _nightSpeed;
    }

    protected override void AddStates()
    {
        _stateMachine = new StateMachine<IChickenState>(new IdleChickenState(_animator));
        _stateMachine.AddState(new WanderChickenState(transform, _navMeshAgent, _wanderRadius));
        _stateMachine.AddState(new PeckChickenState(_navMeshAgent, _peckDuration));
        // The chase state gets this chicken itself along with all the night attack values and
        // sounds.
        _stateMachine.AddState(new ChaseFleeingAlienState(this, _navMeshAgent, _attackRange, _attackInterval, _animator, _attackFistDamage, _attackBeakDamage, _attackJumpDamage, _jumpAoERadius, _audio, _fistAttackSound, _beackAttackSound, _jumpAttackSound));
    }

    protected override void Subscribe()
    {
        // When any of these three states raises Performed, control returns to Walk.
        _stateMachine.GetState<IdleChickenState>().Performed += Walk;
        _stateMachine.GetState<PeckChickenState>().Performed += Walk;
        _stateMachine.GetState<ChaseFleeingAlienState>().Performed += Walk;
    }

    protected void Update()
    {
        _stateMachine.Tick();
        
        // At night the state machine still ticks, but pecking is skipped.
        if(_dayCycleService.IsDay == false)
            return;
        
        PeckCheck();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == _alienLayer)
        {
            if (!other.gameObject.TryGetComponent(out AlienBase alien)) 
                return;
            if(alien.Type != AlienType.Fleeing) 
                return;
            
            // The chase state is entered on every qualifying entry, even when aliens are already
            // listed; only Fleeing aliens on the "Enemies" layer count.
            _stateMachine.SetState<ChaseFleeingAlienState>();
            _aliens.Add(alien);
            // Death and trigger exit both route to RemoveAlien, which drops the alien and unhooks
            // this handler, so an alien that leaves and later dies elsewhere is not heard of again.
            alien.Death += RemoveAlien;
            AlienDetected?.Invoke();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == _alienLayer)
        {
            if (!other.gameObject.TryGetComponent(out AlienBase alien)) 
                return;
            if(alien.Type != AlienType.Fleeing) 
                return;
            
            RemoveAlien(alien);
        }
    }
    
    /// <summary>
    /// Passes the attack number on to the chase state, which is reached through the state machine
    /// rather than a stored field.
    /// </summary>
    private void OnAttack(float numberAttack)
    {
        _stateMachine.GetState<ChaseFleeingAlienState>().AttackEnd(numberAttack);
    }
    
    /// <summary>
    /// Walk runs only once the list becomes empty. For example, with two aliens listed, the first
    /// removal leaves one and the chase goes on; the second removal calls Walk.
    /// </summary>
    private void RemoveAlien(AlienBase alienBase)
    {
        alienBase.Death -= RemoveAlien;
        _aliens.Remove(alienBase);
        AlienLost?.Invoke();
        
        if(_aliens.Count != 0)
            return;
        
        Walk();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Death handlers are removed from every alien still listed, so an alien that dies after
        // this chicken is gone does not call back into it.
        var aliens = _aliens.ToArray();

        foreach (var alien in aliens)
        {
            if (alien != null)
                alien.Death -= RemoveAlien;
        }
        
        _aliens.Clear();
    }
    
    /// <summary>
    /// Zenject factory used to create chickens with their dependencies injected.
    /// </summary>
    public class Factory : PlaceholderFactory<MutatedChicken>
    {
    }
}
