/*
 * The first bed state. It cannot be interacted with; the configured tool raises Performed and
 * returns true, while any other tool is refused with false. Since it keeps no progress, it can be
 * plowed again whenever it is current.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;

/// <summary>
/// Unplowed bed that is plowed by using its tool on it, raising Performed.
/// </summary>
public class RawBedState : IBedState
{
    private readonly ToolType _toolType;
    private readonly GameObject _visualState;

    public event Action Performed;
    public bool IsInteractable => false;
    public bool IsUsable => true;
    public ToolType UseTool => _toolType;

    public RawBedState(ToolType toolType, GameObject visualState)
    {
        _toolType = toolType;
        _visualState = visualState;
    }

    public UniTask<bool> Use(ToolType tool)
    {
        if (tool != _toolType)
            return UniTask.FromResult(false);

        Performed?.Invoke();
        return UniTask.FromResult(true);
    }

    public void Enter() => _visualState.SetActive(true);

    public void Exit() => _visualState.SetActive(false);
}
