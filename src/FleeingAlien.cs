/*
 * Ground enemy that runs to a random planted bed and digs it. When no bed is left or attacks are
 * off, it runs back to its spawn point and removes itself. AddStates builds the state machine
 * starting in Idle, and Subscribe wires each state's events to the next transition: Idle picks a
 * bed or the spawn, reaching the bed leads to Digging, finishing Digging returns to Idle, and
 * finishing RunToSpawn destroys the object. Update plays a scripted arc over off-mesh links,
 * pausing state ticks during the jump.
 */
using System.Collections;
using R3;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

public class FleeingAlien : Alien<IFleeingAlienState>
{
    [SerializeField] private AudioClip _runSound;
    [SerializeField] private AudioClip _digingSound;
    
    public override AlienType Type => AlienType.Fleeing;
    
    private bool _isJumping = false;

    private BedService _bedService;

    [Inject]
    private void Init(BedService bedService)
    {
        _bedService = bedService;
    }
    
    private void Update()
    {
        // The _isJumping check keeps a second jump coroutine from starting while the agent is
        // still on the link.
        if (_navMeshAgent.isOnOffMeshLink && !_isJumping)
        {
            StartCoroutine(JumpOverNavMeshLink());
        }
        if (!_isJumping)
        {
            _stateMachine.Tick();
        }
    }

    private IEnumerator JumpOverNavMeshLink()
    {
        // Each crossing flips IsOnGarden, so the first jump sets it true and the next sets it
        // false.
        if (_isOnGarden.Value)
        {
            _isOnGarden.Value = false;
        }
        else
        {
            _isOnGarden.Value = true;
        }
        _isJumping = true;

        _navMeshAgent.isStopped = true;
        var link = _navMeshAgent.currentOffMeshLinkData;

        Vector3 startPos = link.startPos;
        Vector3 endPos = link.endPos;

        // The arc lasts 0.8 seconds and peaks 1.5 units above the straight line at t = 0.5, where
        // sin(pi * 0.5) = 1.
        float jumpHeight = 1.5f;
        float duration = 0.8f;
        float elapsed = 0f;

        while (elapsed < duration)
        {
            float t = elapsed / duration;
            float yOffset = Mathf.Sin(t * Mathf.PI);
            Vector3 pos = Vector3.Lerp(startPos, endPos, t);
            pos.y += yOffset * jumpHeight;
            transform.position = pos;

            Vector3 direction = (endPos - startPos).normalized;
            if (direction != Vector3.zero)
            {
                Quaternion targetRot = Quaternion.LookRotation(direction);
                transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, Time.deltaTime * 10f);
            }

            elapsed += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact end, because the last loop pass leaves t below 1.
        transform.position = endPos;

        // Hands the agent back to normal pathing only after the manual move.
        _navMeshAgent.CompleteOffMeshLink();
        _navMeshAgent.isStopped = false;
        _isJumping = false;
    }
    protected override void AddStates()
    {
        _audio.clip = _runSound;
        _audio.Play();
        _stateMachine = new StateMachine<IFleeingAlienState>
        (
            new IdleFleeingAlienState(_bedService)
        );
        _stateMachine.AddState
        (
            new RunToBedFleeingAlienState(_navMeshAgent, _bedService)
        );
        _stateMachine.AddState
        (
            new DiggingBedFleeingAlienState(_bedService, _animator, transform)
        );
        _stateMachine.AddState
        (
            new RunToSpawnFleeingAlienState(_navMeshAgent, _spawnPoint)
        );
    }

    protected override void Subscribe()
    {
        _stateMachine.GetState<IdleFleeingAlienState>().BedSelected += (bed) =>
        {
            _animator.SetTrigger("Run");
            _stateMachine.GetState<RunToBedFleeingAlienState>().SetBed(bed);
            _stateMachine.SetState<RunToBedFleeingAlienState>();
        };

        _stateMachine.GetState<IdleFleeingAlienState>().BedNotSelected += () =>
        {
            _animator.SetTrigger("Run");
            _stateMachine.SetState<RunToSpawnFleeingAlienState>();
        };
        
        _stateMachine.GetState<RunToBedFleeingAlienState>().Performed += (bed) =>
        {
            // The agent is stopped and its rotation released so Digging can turn the body itself.
            _navMeshAgent.isStopped = true;
            _navMeshAgent.updateRotation = false;
            _audio.clip = _digingSound;
            _audio.Play();
            _stateMachine.GetState<DiggingBedFleeingAlienState>().SetBed(bed);
            _stateMachine.SetState<DiggingBedFleeingAlienState>();
        };
        
        // Returning to Idle picks another planted bed, or the spawn, on the next tick.
        _stateMachine.GetState<DiggingBedFleeingAlienState>().Performed += () =>
        {
            _audio.clip = _runSound;
            _audio.Play();
            _stateMachine.SetState<IdleFleeingAlienState>();
        };

        _stateMachine.GetState<RunToSpawnFleeingAlienState>().Performed += () =>
        {
            _animator.SetTrigger("Run");
            Destroy(gameObject);
        };
    }
    
    /// <summary>
    /// Releases the crop if the enemy dies mid-dig.
    /// </summary>
    protected override void OnDie()
    {
        if (_stateMachine.CurrentState is DiggingBedFleeingAlienState digging)
        {
            digging.StopHitting();
        }
    }

    public class Factory : PlaceholderFactory<FleeingAlien>
    {

    }
}
