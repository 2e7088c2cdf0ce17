using System;
using UnityEngine;

[Serializable]
public class Range
{
    [SerializeField] private int _min;
    [SerializeField] private int _max;

    public int Min => _min;
    public int Max => _max;

    /// <summary>
    /// Raises max to min when they are reversed. Nothing calls this method.
    /// </summary>
    private void Validate()
    {
        if (_min > _max)
            _max = _min;
    }
}
