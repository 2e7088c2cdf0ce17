/*
 * Represents a locked bed that ignores interaction but accepts one tool. Using that tool raises
 * Performed, and Enter and Exit toggle the bed's closed visual.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using System;

public class ClosedBedState : IBedState
{
    private readonly ToolType _toolType;
    
    private GameObject _visualState;

    public event Action Performed;
    public bool IsInteractable => false;
    public bool IsUsable => true;
    public ToolType UseTool => _toolType;

    public ClosedBedState(ToolType toolType, GameObject visualState)
    {
        _toolType = toolType;
        _visualState = visualState;
    }

    public async UniTask<bool> Use(ToolType tool)
    {
        // Any other tool is refused without side effects.
        if (tool != _toolType)
            return false;

        if (await Affect() == false)
            return false;

        Performed?.Invoke();

        return true;
    }

    /// <summary>
    /// Always succeeds, so a matching tool always unlocks the bed.
    /// </summary>
    private async UniTask<bool> Affect()
    {
        return true;
    }

    public void Enter()
    {
        ActivateVisualState(true);
    }

    public void Exit()
    {
        ActivateVisualState(false);
    }

    private void ActivateVisualState(bool isActive)
    {
        _visualState.gameObject.SetActive(isActive);
    }
}
