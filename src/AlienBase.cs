/*
 * Base behaviour for every enemy: it registers with AlienService on Awake, takes damage, plays a
 * short freeze-and-flash hit effect, and on death spawns a broken copy through the injected
 * factory before destroying itself. TakeDamage drives the flow: it subtracts health, plays audio
 * and a splash, applies the hit effect, and calls Die only once health reaches zero or below. Die
 * runs SpawnBroken, then the subclass hook OnDie, then Destroy. OnDestroy then raises Death, which
 * is how AlienService learns the enemy is gone, whether it died or was destroyed for another
 * reason.
 */
using System.Collections;
using R3;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

public abstract class AlienBase : MonoBehaviour, IDamageable
{
    /// <summary>
    /// Raised from OnDestroy, so it fires on any destruction, not only on a death by damage.
    /// </summary>
    public event System.Action<AlienBase> Death;
    
    [SerializeField] protected NavMeshAgent _navMeshAgent;
    [SerializeField] protected Animator _animator;
    [SerializeField] Renderer _meshRenderer;
    [SerializeField] private Material _hitMaterial;
    [SerializeField] private float _durationHit;
    [SerializeField] private GameObject _sfxSplashAlien;
    
    [Header("Audio")] 
    [SerializeField] protected AudioSource _audio;
    /// <summary>
    /// Assigned in SetSpawnPoint; FleeingAlien and FlyingAlien pass it to their return-to-spawn
    /// states.
    /// </summary>
    protected Transform _spawnPoint;

    [SerializeField] protected float _health = 50;
    /// <summary>
    /// Changed by subclasses as the enemy reaches or leaves the garden; outside code reads it
    /// through IsOnGarden.
    /// </summary>
    protected ReactiveProperty<bool> _isOnGarden = new();
    public ReadOnlyReactiveProperty<bool> IsOnGarden => _isOnGarden;

    private AlienService _alienService;
    
    /// <summary>
    /// Stops hits that arrive after the killing blow from running Die a second time, since Destroy
    /// only takes effect at the end of the frame.
    /// </summary>
    private bool _isDead;
    private PlaceholderFactory<AlienBroken> _brokenFactory;

    private Coroutine _hitEffectCoroutine;

    public abstract AlienType Type { get; }
    /// <summary>
    /// These three values are captured at the first hit of a chain so that RestoreAfterDelay can
    /// put them back.
    /// </summary>
    private float _originalAnimatorSpeed;
    private Material _originalMaterial;
    private float _originalAgentSpeed;

    [Inject]
    private void Init(AlienService alienService, AlienBroken.Factory brokenFactory)
    {
        _alienService = alienService;
        _brokenFactory = brokenFactory;
    }

    /// <summary>
    /// Uses _alienService, so Init must already have run.
    /// </summary>
    private void Awake()
    {
        _alienService.AddAlien(this);
        _isDead = false;
    }
    
    public void SetSpawnPoint(Transform spawnPoint)
    {
        // Warp places the agent on the navmesh at the spawn point before it is enabled, so it does
        // not path from wherever the prefab was created.
        transform.position = spawnPoint.position;
        _navMeshAgent.Warp(spawnPoint.position);
        _navMeshAgent.enabled = true;
        _spawnPoint = spawnPoint;
    }
    public void TakeDamage(float damage, Vector3 hitPoint, AudioClip audioClip = null)
    {
        if (_isDead)
        {
            return;
        }
        
        // With the default 50 health and 20 damage per hit, health goes to 30, then 10, then -10,
        // and the third hit kills.
        _health -= damage;
        
        if (audioClip != null)
        {
            _audio.PlayOneShot(audioClip);
        }
        SpawnSfx(hitPoint);
        ApplyHitEffect();

        if (_health > 0)
        {
            return;
        }
        _isDead = true;
        Die();
    }

    /// <summary>
    /// The splash is parented to the enemy so it follows it, and it is removed after two seconds; a
    /// null prefab skips it.
    /// </summary>
    private void SpawnSfx(Vector3 spawnPoint)
    {
        if (_sfxSplashAlien != null)
        {
            var obj = Instantiate(_sfxSplashAlien, spawnPoint, Quaternion.identity);
            obj.transform.SetParent(transform);
            Destroy(obj, 2f);
        }
    }
    /// <summary>
    /// SpawnBroken places the debris from the current transform, so it must run before Destroy;
    /// OnDie gives subclasses a chance to release what they hold.
    /// </summary>
    protected void Die()
    {
        SpawnBroken();
        OnDie();
        Destroy(gameObject);
    }
    protected virtual void OnDie()
    {
        
    }
    
    /// <summary>
    /// A repeated hit only restarts the timer and does not capture again, because a later capture
    /// would store the frozen values (speed 0 and the hit material) as the originals.
    /// </summary>
    private void ApplyHitEffect()
    {
        if (_hitEffectCoroutine != null)
        {
            StopCoroutine(_hitEffectCoroutine);
        }
        else
        {
            _originalAnimatorSpeed = _animator.speed;
            _originalMaterial = _meshRenderer.material;
            _originalAgentSpeed = _navMeshAgent.speed;
            
            _animator.speed = 0;
            _navMeshAgent.speed = 0;
            _navMeshAgent.velocity = Vector3.zero;
            _meshRenderer.material = _hitMaterial;
        }
        
        _hitEffectCoroutine = StartCoroutine(RestoreAfterDelay());
    }
    /// <summary>
    /// Clearing the handle ends the chain, so the next hit captures fresh originals.
    /// </summary>
    private IEnumerator RestoreAfterDelay()
    {
        yield return new WaitForSeconds(_durationHit);
        _animator.speed = _originalAnimatorSpeed;
        _meshRenderer.material = _originalMaterial;
        _navMeshAgent.speed = _originalAgentSpeed;
        
        _hitEffectCoroutine = null;
    }
    private void SpawnBroken()
    {
        var obj = _brokenFactory.Create();
        obj.transform.SetPositionAndRotation(transform.position, transform.rotation);
    }

    /// <summary>
    /// Death is raised here rather than in Die, so listeners also hear about enemies that destroy
    /// themselves on reaching their spawn.
    /// </summary>
    private void OnDestroy()
    {
        if (_hitEffectCoroutine != null)
        {
            StopCoroutine(_hitEffectCoroutine);
        }
        
        Death?.Invoke(this);
    }
}
