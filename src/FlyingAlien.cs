/*
 * Air enemy that flies to a point, wanders, and chases and shoots the player. AddStates builds
 * five states with FlyToPoint first, and Subscribe links them. Reaching the point marks IsOnGarden
 * and starts wandering. A trigger contact on the Player layer switches to chase, finishing the
 * chase switches to attack, PlayerTooFar from the attack returns to chase, and losing the player
 * goes back to wandering. When CanAttackBeds becomes false, FlyToSpawn sends the enemy home, and
 * arriving there destroys the object.
 */
using System;
using Cysharp.Threading.Tasks;
using R3;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

public class FlyingAlien : Alien<IFlyingAlienState>
{
    [SerializeField] private GameObject _projectilePrefab;
    [SerializeField] private Transform _projectileSpawnPoint;
    [SerializeField] float _fireRate = 3f;
    [SerializeField] float _projectileSpeed = 3f;
    [SerializeField] private float _minShootDistance = 8f;
    
    [SerializeField] private AudioClip _flySound;
    [SerializeField] private AudioClip _attack1Sound;
    [SerializeField] private AudioClip _attack2Sound;
    [SerializeField] private AudioClip _attack3Sound;

    public event Action PlayerDetected;
    public event Action PlayerLost;
    
    [Inject] private BedService _bedService;

    public override AlienType Type => AlienType.Flying;
    
    /// <summary>
    /// Keeps PlayerDetected and PlayerLost from firing twice on repeated enter or exit callbacks.
    /// </summary>
    private bool _playerInRange;
    private Transform _playerTransform;
    private int _playerLayer;
    /// <summary>
    /// Set once the enemy heads home; both trigger handlers then ignore the player.
    /// </summary>
    private bool _flyToSpawn = false;
    
    protected override void AddStates()
    {
        _audio.clip = _flySound;
        _audio.Play();
        _playerLayer = LayerMask.NameToLayer("Player");
        _animator.SetTrigger("Fly");
        _stateMachine = new StateMachine<IFlyingAlienState>
        (
            new FlyToPointFlyingAlienState
            (
                _bedService, 
                _navMeshAgent
            )
        );
        _stateMachine.AddState
        (
            new WanderFlyingAlienState
            (
                _navMeshAgent
            )
        );
        _stateMachine.AddState
        (
            new AttackFlyingAlienState
            (
                _navMeshAgent, 
                _projectilePrefab, 
                _projectileSpawnPoint, 
                _animator,
                _fireRate,
                _projectileSpeed,
                _minShootDistance,
                _audio,
                _attack1Sound,
                _attack2Sound,
                _attack3Sound
            )
        );
        _stateMachine.AddState
        (
            new FlyToSpawnFlyingAlienState
            (
                _spawnPoint, 
                _navMeshAgent
            )
        );
        _stateMachine.AddState
        (
            new ChasePlayerFlyingAlienState(_navMeshAgent, _minShootDistance)
        );
        // Subscribed after the states exist, because FlyToSpawn switches state straight away if
        // the current value is already false; released when the enemy is destroyed.
        _bedService.CanAttackBeds.Subscribe(FlyToSpawn).RegisterTo(this.GetCancellationTokenOnDestroy());
    }

    protected override void Subscribe()
    {
        ChasePlayerFlyingAlienState chaseState = _stateMachine.GetState<ChasePlayerFlyingAlienState>();
        AttackFlyingAlienState attackState = _stateMachine.GetState<AttackFlyingAlienState>();
        _stateMachine.GetState<FlyToPointFlyingAlienState>().Performed += () =>
        {
            _isOnGarden.Value = true;
            _animator.SetTrigger("Fly");
            _stateMachine.SetState<WanderFlyingAlienState>();
        };
        
        _stateMachine.GetState<FlyToSpawnFlyingAlienState>().Performed += () =>
        {
            Destroy(gameObject);
        };
        
        // The same _playerTransform is handed to whichever state takes over.
        attackState.PlayerTooFar += () =>
        {
            chaseState.SetPlayer(_playerTransform);
            _animator.SetTrigger("Fly");
            _stateMachine.SetState<ChasePlayerFlyingAlienState>();
        };
        
        chaseState.Performed += () =>
        {
            attackState.SetPlayer(_playerTransform);
            _stateMachine.SetState<AttackFlyingAlienState>();
        };
        
        PlayerDetected += () =>
        {
            chaseState.SetPlayer(_playerTransform);
            _animator.SetTrigger("Fly");
            _stateMachine.SetState<ChasePlayerFlyingAlienState>();
        };

        PlayerLost += () =>
        {
            _animator.SetTrigger("Fly");
            _stateMachine.SetState<WanderFlyingAlienState>();
        };
    }

    private void OnTriggerEnter(Collider other)
    {
        // Once heading home, detection is ignored so the player cannot pull the enemy out of
        // FlyToSpawn.
        if (_flyToSpawn)
        {
            return;
        }
        if (other.gameObject.layer != _playerLayer || _playerInRange)
        {
            return;
        }
        _playerInRange = true;
        _playerTransform = other.transform;
        PlayerDetected?.Invoke();
    }

    private void OnTriggerExit(Collider other)
    {
        if (_flyToSpawn)
        {
            return;
        }
        if (other.gameObject.layer != _playerLayer || !_playerInRange)
        {
            return;
        }
        _playerInRange = false;
        _playerTransform = null;
        PlayerLost?.Invoke();
    }

    private void FlyToSpawn(bool value)
    {
        // True values are ignored; only a change to false sends the enemy home.
        if (value)
        {
            return;
        }
        _animator.SetTrigger("Fly");
        _stateMachine.SetState<FlyToSpawnFlyingAlienState>();
        _flyToSpawn = true;
    }
    
    public class Factory : PlaceholderFactory<FlyingAlien>
    {

    }
}
