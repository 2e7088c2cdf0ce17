using Cysharp.Threading.Tasks;

/// <summary>
/// Object the player can interact with, or use a tool on. By default no tool is needed and using
/// one does nothing.
/// </summary>
public interface IInteractable
{
    bool IsInteractable { get; }
    bool IsUsable { get; }
    UniTask Interact();
    public ToolType UseTool => ToolType.None;
    public UniTask<bool> Use(ToolType tool) => UniTask.FromResult(false);
}
