/*
 * One part of a quota: the Inspector list of expected amounts per culture, a reward, and runtime
 * counters. Refresh builds one zero counter per expected culture, Fill adds deliveries and reports
 * how much was accepted, and once every counter meets its expectation, Reached fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

[Serializable]
public class QuotaElement
{
    [field: SerializeField] public List<SerializedPair<CultureType, int>> Expected { get; private set; } = new List<SerializedPair<CultureType, int>>();
    [field: SerializeField] public QuotaReward Reward { get; private set; } = new QuotaReward();

    private Dictionary<CultureType, int> _cultures;

    public event Action<CultureType, int> Added;
    public event Action Reached;

    public bool IsReached { get; private set; }
    public Quota.Element Element { get; private set; }
    public IReadOnlyDictionary<CultureType, int> Actual => _cultures;

    public QuotaElement(Quota.Element element)
    {
        Element = element;
    }

    public void Initialize(DiContainer container)
    {
        Reward.Initialize(container);
    }

    public void Refresh()
    {
        _cultures = new Dictionary<CultureType, int>();
        
        foreach (var pair in Expected)
            _cultures.TryAdd(pair.Key, 0);
    }

    /// <summary>
    /// The extra reward fires first, then each ingredient amount is added to the player's
    /// resources.
    /// </summary>
    public void ApplyReward(PlayerResources playerIngredients)
    {
        Reward.GetReward();

        foreach (var ingredient in Reward.Ingredients)
            playerIngredients.Add(ingredient.Key, ingredient.Value);
    }

    /// <summary>
    /// Returns how much was accepted. Example: expected 10, already 8, deliver 5: stored 13,
    /// residue 3, returns 2. Excess is still stored; a part already over its amount accepts 0.
    /// </summary>
    public int Fill(CultureType culture, int value)
    {
        if (Actual.ContainsKey(culture) == false)
            return 0;

        _cultures[culture] += value;

        int residue = 0;

        // The residue is the overshoot, capped at this delivery so earlier excess isn't charged
        // twice: expected 10, already 12, deliver 3 gives min(3, 5) = 3 and returns 0.
        if (_cultures[culture] > Expected.Find(x => x.Key == culture).Value)
            residue = Math.Min(value, _cultures[culture] - Expected.Find(x => x.Key == culture).Value);

        Added?.Invoke(culture, _cultures[culture]);
        DetermineReached();

        Logger.Log(this, $"Quota {Element} added for culture {culture} with value {value}");
        return value - residue;
    }

    public bool IsEmpty => Expected.Count == 0;

    public override string ToString()
    {
        string data = "{";

        foreach (var pair in Expected)
            data += $"{pair.Key}: {pair.Value};";

        data += "}";

        return data;
    }

    /// <summary>
    /// This runs on every Fill, so once all counters are met, each further Fill raises Reached
    /// again; IsReached is never set back to false.
    /// </summary>
    private void DetermineReached()
    {
        foreach (var pair in Expected)
            if (Actual[pair.Key] < pair.Value)
                return;

        IsReached = true;

        Reached?.Invoke();
    }
}
