/*
 * Contract for a bed stage; by default a stage needs no tool, ignores interaction and refuses
 * every tool.
 */
using Cysharp.Threading.Tasks;
using System;

public interface IBedState : IState
{
    bool IsInteractable { get; }
    bool IsUsable { get; }
    event Action Performed;
    public ToolType UseTool { get => ToolType.None; }
    public UniTask Interact() => UniTask.CompletedTask;
    public UniTask<bool> Use(ToolType tool) => UniTask.FromResult(false);
}
