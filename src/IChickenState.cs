/// <summary>
/// Marks a state of the mutated chicken's state machine.
/// </summary>
public interface IChickenState : IState
{
}
