/*
 * Drives a flying alien that stands still, turns toward the player and fires projectiles on a
 * timer. Enter halts the agent and hands rotation over to Tick. Each Tick turns the body, checks
 * whether to report PlayerTooFar, starts an attack animation when the fire timer allows, and
 * launches the projectile once the animation delay has passed. SetPlayer must be called before
 * Tick.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class AttackFlyingAlienState : IFlyingAlienState
{
    public event Action Performed;
    public event Action PlayerTooFar;

    /// <summary>
    /// Seconds between the Attack trigger and the projectile spawn. No new attack starts while a
    /// shot is pending, so attacks are never closer together than this, even if _fireRate is
    /// smaller.
    /// </summary>
    private readonly float _shotDelay = 0.79f;

    private readonly NavMeshAgent _navMeshAgent;
    private readonly GameObject _projectilePrefab;
    private readonly Transform _projectileSpawnPoint;
    private readonly float _fireRate;
    private readonly float _projectileSpeed;
    private readonly float _minShootDistance;
    private int _countShot;
    private Transform _player;
    private float _nextFireTime;
    /// <summary>
    /// A negative value means no shot is pending; -1 is the idle marker that Tick checks for.
    /// </summary>
    private float _shotScheduledTime = -1f;
    private Animator _animator;
    private AudioSource _audioSource;
    private AudioClip _attack1Sound;
    private AudioClip _attack2Sound;
    private AudioClip _attack3Sound;

    public AttackFlyingAlienState(NavMeshAgent navMeshAgent,
        GameObject projectilePrefab,
        Transform projectileSpawnPoint,
        Animator animator,
        float fireRate,
        float projectileSpeed,
        float minShootDistance,
        AudioSource audioSource,
        AudioClip attack1Sound,
        AudioClip attack2Sound,
        AudioClip attack3Sound)
    {
        _animator = animator;
        _navMeshAgent = navMeshAgent;
        _projectilePrefab = projectilePrefab;
        _projectileSpawnPoint = projectileSpawnPoint;
        _fireRate = fireRate;
        _projectileSpeed = projectileSpeed;
        _minShootDistance = minShootDistance;
        _audioSource = audioSource;
        _attack1Sound = attack1Sound;
        _attack2Sound = attack2Sound;
        _attack3Sound = attack3Sound;
    }

    public void SetPlayer(Transform player)
    {
        _player = player;
    }

    public void Enter()
    {
        // Neither timer is reset here, so re-entering less than _fireRate after the last attack
        // waits out the remainder.
        _countShot = 0;
        _navMeshAgent.isStopped = true;
        // Agent rotation is turned off so that the manual Slerp in Tick alone controls facing.
        _navMeshAgent.updateRotation = false;
    }

    public void Tick()
    {
        float distanceToPlayer = Vector3.Distance(_navMeshAgent.transform.position, _player.position);
        Vector3 directionToPlayer = (_player.position - _navMeshAgent.transform.position).normalized;

        if (directionToPlayer != Vector3.zero)
        {
            Quaternion targetRotation = Quaternion.LookRotation(directionToPlayer);

            // At 60 frames per second each frame covers about 13% (0.0167 × 8) of the remaining
            // turn.
            _navMeshAgent.transform.rotation = Quaternion.Slerp(_navMeshAgent.transform.rotation, targetRotation, Time.deltaTime * 8f);
        }

        // At least two shots must have been fired before the alien may report the player as too
        // far.
        if (_countShot > 1 && distanceToPlayer > _minShootDistance)
        {
            PlayerTooFar?.Invoke();
            return;
        }

        // Example with _fireRate 2: an attack at time 10 schedules the projectile for 10.79 and
        // the next attack for 12.
        if (Time.time >= _nextFireTime && _shotScheduledTime < 0f)
        {
            _animator.SetTrigger("Attack");
            _shotScheduledTime = Time.time + _shotDelay;
            _nextFireTime = Time.time + _fireRate;
        }

        if (_shotScheduledTime > 0f && Time.time >= _shotScheduledTime)
        {
            Shoot();
            _shotScheduledTime = -1f;
        }
    }

    private void Shoot()
    {
        _countShot++;
        Vector3 projectileSpawnPosition = _projectileSpawnPoint.position;
        Vector3 shootDirection = (_player.position - projectileSpawnPosition).normalized;
        // An extra -90° turn about the local Y axis is applied on top of facing the player.
        Quaternion rotation = Quaternion.LookRotation(shootDirection) * Quaternion.Euler(0f, -90f, 0f);

        PlayAttackAudio();

        // The projectile is launched only if the spawned prefab carries a Projectile component.
        if (UnityEngine.Object.Instantiate(_projectilePrefab, projectileSpawnPosition, rotation).TryGetComponent(out Projectile projectile))
            projectile.Launch(shootDirection, _projectileSpeed, 0f);
    }

    private void PlayAttackAudio()
    {
        // _countShot is incremented before this runs, so the first shot plays the second clip, the
        // second shot the third clip, the third shot the first clip, and the cycle repeats.
        switch (_countShot % 3)
        {
            case 0:
            {
                _audioSource.PlayOneShot(_attack1Sound);
                break;
            }
            case 1:
            {
                _audioSource.PlayOneShot(_attack2Sound);
                break;
            }
            case 2:
            {
                _audioSource.PlayOneShot(_attack3Sound);
                break;
            }
        }
    }
}
