/*
 * Steps the player through the configured quota list. Each quota is cloned from its asset, so
 * progress lives on the copy; its rewards are then injected and each part's Reached is watched.
 * AddCulture routes deliveries into a part. When every non-empty part is reached, the service
 * applies those parts' rewards and moves to a clone of the next quota.
 */
using System;
using UnityEngine;
using Zenject;

public class QuotaService
{
    private readonly DayService _dayService;

    private Quota _currentQuota;
    private PlayerResources _playerIngredients;
    private GameConfig _gameConfig;
    private int _currentQuotaNumber;
    private DiContainer _container;

    public event Action QuotaReached;
    public event Action<Quota.Element, CultureType, int> CultureAmountChanged;

    public Quota CurrentQuota => _currentQuota;

    public QuotaService(int quotaNumber, PlayerResources playerIngredients, GameConfig config, DiContainer container)
    {
        _container = container;
        _currentQuotaNumber = quotaNumber;
        _playerIngredients = playerIngredients;
        _gameConfig = config;

        SetCurrentQuota(_currentQuotaNumber);

        // Added in the constructor, this handler runs before outside subscribers, so they see the
        // next quota already current when QuotaReached fires.
        QuotaReached += OnQuotaReached;
    }

    public Quota GetNextQuotaInfo()
    {
        int nextNumber = _currentQuotaNumber + 1;

        // Indices are zero-based: with three quotas and current number 2, there is no next quota
        // and null is returned.
        if (nextNumber >= _gameConfig.Quotas.Quotas.Count)
            return null;

        return _gameConfig.Quotas.Quotas[nextNumber];
    }

    private void OnQuotaReached()
    {
        ApplyReward();

        _currentQuotaNumber++;

        SetCurrentQuota(_currentQuotaNumber);
    }

    private void ApplyReward()
    {
        if (_currentQuota.Main.IsEmpty == false)
            _currentQuota.Main.ApplyReward(_playerIngredients);

        if (_currentQuota.Sub1.IsEmpty == false)
            _currentQuota.Sub1.ApplyReward(_playerIngredients);

        if (_currentQuota.Sub2.IsEmpty == false)
            _currentQuota.Sub2.ApplyReward(_playerIngredients);
    }

    private void OnQuotaElementDone()
    {
        // Empty parts count as done; a quota whose parts are all empty never reaches here, because
        // no Fill can succeed to fire Reached.
        if (CurrentQuota.Main.IsEmpty || CurrentQuota.Main.IsReached)
            if (CurrentQuota.Sub1.IsEmpty || CurrentQuota.Sub1.IsReached)
                if (CurrentQuota.Sub2.IsEmpty || CurrentQuota.Sub2.IsReached)
                    QuotaReached?.Invoke();
    }

    public int AddCulture(Quota.Element element, CultureType cultureType, int value)
    {
        if (_currentQuota.TryGet(element, out var quota))
        {
            int result = quota.Fill(cultureType, value);

            // Only accepted amounts are announced; a delivery that is fully rejected returns 0
            // without an event.
            if (result > 0)
                CultureAmountChanged?.Invoke(element, cultureType, result);

            return result;
        }

        return 0;
    }

    private void SetCurrentQuota(int quotaNumber)
    {
        int configCount = _gameConfig.Quotas.Quotas.Count;

        // A number past the list end logs an error and leaves no current quota.
        if (configCount < quotaNumber + 1)
        {
            Logger.LogError(this, $"Quota for day {quotaNumber} not found");
            _currentQuota = null;
            return;
        }

        _currentQuota = UnityEngine.Object.Instantiate(_gameConfig.Quotas.Quotas[quotaNumber]);
        _currentQuota.Initialize(_container);
        _currentQuota.Main.Reached += OnQuotaElementDone;
        _currentQuota.Sub1.Reached += OnQuotaElementDone;
        _currentQuota.Sub2.Reached += OnQuotaElementDone;
        Logger.Log(this, $"Quota \"{quotaNumber}\": {_currentQuota}");
    }
}
