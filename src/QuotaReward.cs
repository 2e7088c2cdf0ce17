/*
 * Pairs an optional extra-reward asset with ingredient amounts. Initialize injects the extra
 * reward's dependencies and must come before GetReward; with no extra reward assigned, both calls
 * do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

[Serializable]
public class QuotaReward
{
    [SerializeField] private QuotaExtraReward _extraReward;
    [field: SerializeField] public List<SerializedPair<ResourceType, int>> Ingredients { get; private set; } = new();

    public QuotaExtraReward ExtraReward => _extraReward;

    public void GetReward()
    {
        _extraReward?.GetReward();
    }

    public void Initialize(DiContainer container)
    {
        if (_extraReward != null)
            container.Inject(_extraReward);
    }
}
