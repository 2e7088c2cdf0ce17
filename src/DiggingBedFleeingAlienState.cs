/*
 * State in which a fleeing enemy turns toward a bed and then damages its planted crop each frame.
 * Enter computes a facing a quarter turn off the direction to the bed. Tick slerps toward that
 * facing and, once within 3 degrees, triggers the dig animation and calls StartHitting on the
 * crop. After that it calls Hit with the frame time until the bed stops being planted, then raises
 * Performed.
 */
using System;
using Cysharp.Threading.Tasks;
using R3;
using UnityEngine;

public class DiggingBedFleeingAlienState : IFleeingAlienState
{
    public event Action Performed;
    private Bed _bed;
    private BedService _bedService;
    private readonly Animator _animator;
    private readonly Transform _alienTransform;
    /// <summary>
    /// False while turning toward the bed; true once digging.
    /// </summary>
    private bool _hasStartedDigging = false;
    private Quaternion _targetRotation; 
    
    public DiggingBedFleeingAlienState(BedService bedService, Animator animator, Transform alienTransform)
    {
        _bedService = bedService;
        _animator = animator;
        _alienTransform = alienTransform;
        // Turning off bed attacks ends digging through Performed, from whatever state the enemy is
        // in, for as long as the enemy exists.
        _bedService.CanAttackBeds.Subscribe(OnCanAttackChanged).RegisterTo(alienTransform.GetCancellationTokenOnDestroy());
    }

    public void SetBed(Bed bed)
    {
        _bed = bed;
    }

    /// <summary>
    /// Releases the crop only if the bed still holds one; FleeingAlien.OnDie also calls this.
    /// </summary>
    public void StopHitting()
    {
        if (IsPlantedBed(_bed.CurrentState, out var plantedBedState))
        {
            plantedBedState.Culture.StopHitting();
        }
    }

    /// <summary>
    /// Leaving the bed, also when attacks are turned off, releases a crop that is still planted.
    /// </summary>
    public void Exit() => StopHitting();

    public void Enter()
    {
        _hasStartedDigging = false;
        var direction = _bed.transform.position - _alienTransform.position;
        direction.y = 0;
        
        // Turning is skipped when the enemy stands on the bed's position, because LookRotation
        // needs a non-zero direction; digging is then marked as started without the trigger or
        // StartHitting.
        if (direction.sqrMagnitude > 0.0001f)
        {
            var lookRotation = Quaternion.LookRotation(direction);
            // Rotated -90 degrees about Y, so the enemy ends up side-on to the bed.
            _targetRotation = lookRotation * Quaternion.Euler(0f, -90f, 0f); 
        }
        else
        {
            _targetRotation = _alienTransform.rotation;
            _hasStartedDigging = true;
        }
    }

    public void Tick()
    {
        if (!_hasStartedDigging)
        {
            // The rate of 12 per second is scaled by frame time; at 60 fps each frame closes about
            // a fifth of the remaining angle.
            _alienTransform.rotation = Quaternion.Slerp(_alienTransform.rotation, _targetRotation, Time.deltaTime * 12f);
            
            if (Quaternion.Angle(_alienTransform.rotation, _targetRotation) < 3f)
            {
                _hasStartedDigging = true;
                _animator.SetTrigger("Digging");
                
                if (IsPlantedBed(_bed.CurrentState, out var plantedBedState))
                {
                    plantedBedState.Culture.StartHitting();
                }
            }
            return;
        }
        if (IsPlantedBed(_bed.CurrentState, out var plantedBedState2))
        {
            plantedBedState2.Culture.Hit(Time.deltaTime);
            return;
        }
        // The bed is no longer planted, so digging is finished.
        Performed?.Invoke();
    }

    private bool IsPlantedBed(IBedState bedState, out PlantedBedState plantedBedState)
    {
        if (bedState is PlantedBedState)
        {
            plantedBedState = (PlantedBedState) bedState;
            return true;
        }
        plantedBedState = null;
        return false;
    }

    private void OnCanAttackChanged(bool CanAttack)
    {
        if (!CanAttack)
        {
            Performed?.Invoke();
        }
    }
}
