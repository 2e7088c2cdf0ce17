using UnityEngine;
using UnityEngine.AI;
using Zenject;

/// <summary>
/// Base for chickens: idles and wanders by day, with states built in Start so a subclass's Awake
/// runs first.
/// </summary>
public abstract class ChickenBase : MonoBehaviour
{
    [SerializeField] protected NavMeshAgent _navMeshAgent;
    [SerializeField] protected Animator _animator;
    [SerializeField] protected AudioSource _audio;
    [SerializeField] protected float _wanderRadius = 5f;
    [SerializeField] protected float _peckDuration = 2f;

    protected StateMachine<IChickenState> _stateMachine;
    [Inject] protected DayCycleService _dayCycleService;

    protected abstract void AddStates();
    protected abstract void Subscribe();
    protected abstract void OnDayStart();
    protected abstract void OnDayEnd();

    protected void Start()
    {
        AddStates();
        Subscribe();
        _dayCycleService.DayStarted += OnDayStart;
        _dayCycleService.NightStarted += OnDayEnd;

        if (_dayCycleService.IsDay)
            OnDayStart();
        else
            OnDayEnd();
    }

    protected void Walk()
    {
        _stateMachine.SetState<WanderChickenState>();
    }

    /// <summary>
    /// A chicken that has reached its wander point pecks there.
    /// </summary>
    protected void PeckCheck()
    {
        if (_stateMachine.CurrentState is WanderChickenState wander && wander.Arrived)
            _stateMachine.SetState<PeckChickenState>();
    }

    protected virtual void OnDestroy()
    {
        _dayCycleService.DayStarted -= OnDayStart;
        _dayCycleService.NightStarted -= OnDayEnd;
    }
}
