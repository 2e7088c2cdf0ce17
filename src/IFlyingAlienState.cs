/// <summary>
/// Marks a state of the flying enemy's state machine.
/// </summary>
public interface IFlyingAlienState : IState
{
}
