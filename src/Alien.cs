/// <summary>
/// Enemy driven by a state machine. States are built in Start, after SetSpawnPoint, so they can
/// capture the spawn point; a subclass with its own Update replaces the ticking one here.
/// </summary>
public abstract class Alien<TState> : AlienBase where TState : IState
{
    protected StateMachine<TState> _stateMachine;

    protected abstract void AddStates();

    protected abstract void Subscribe();

    private void Start()
    {
        AddStates();
        Subscribe();
    }

    protected void Update()
    {
        _stateMachine.Tick();
    }
}
