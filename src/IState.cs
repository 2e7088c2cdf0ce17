/// <summary>
/// State of a StateMachine. Every step is optional, so a state declares only what it needs.
/// </summary>
public interface IState
{
    public void Enter() { }
    public void Exit() { }
    public void Tick() { }
}
