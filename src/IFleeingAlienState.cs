/// <summary>
/// Marks a state of the ground enemy's state machine.
/// </summary>
public interface IFleeingAlienState : IState
{
}
