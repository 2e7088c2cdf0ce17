using System;
using System.Collections.Generic;

/// <summary>
/// Holds one state per type. The first state is current and entered from the start; switching
/// exits the current state before entering the new one.
/// </summary>
public class StateMachine<TState> where TState : IState
{
    private readonly Dictionary<Type, TState> _states = new();

    public TState CurrentState { get; private set; }

    public StateMachine(TState firstState)
    {
        AddState(firstState);
        CurrentState = firstState;
        CurrentState.Enter();
    }

    public void AddState(TState state) => _states[state.GetType()] = state;

    public T GetState<T>() where T : TState => (T)_states[typeof(T)];

    public void SetState<T>() where T : TState
    {
        CurrentState.Exit();
        CurrentState = _states[typeof(T)];
        CurrentState.Enter();
    }

    public void Tick() => CurrentState.Tick();
}
