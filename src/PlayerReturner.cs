/*
 * Holds a fixed safe spot and broadcasts it on Return; PlayerMovement listens and teleports there.
 */
using System;
using UnityEngine;

public class PlayerReturner
{
    private Vector3 _safePosition;
    public event Action<Vector3> ReturnOnSafe;

    public PlayerReturner(Vector3 safePosition)
    {
        _safePosition = safePosition;
    }
    
    public void Return()
    {
        ReturnOnSafe?.Invoke(_safePosition);
    }
}
