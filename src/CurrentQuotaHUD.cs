/*
 * Lists the cultures still needed for the current quota as rows showing "actual/required". It
 * follows the quota service's current quota, moving its subscriptions to the new quota each time
 * one is reached. Any progress or reached event from the Main, Sub1 or Sub2 elements rebuilds
 * every row from scratch. Requirements and progress are summed per culture over elements that are
 * neither empty nor reached, and cultures already met get no row.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CurrentQuotaHUD : MonoBehaviour
{
    [SerializeField] private Transform _rowsParent;
    [SerializeField] private QuotaCultureRow _rowPrefab;

    [Inject] private QuotaService _quotaService;
    [Inject] private GameConfig _config;

    private Quota _currentQuota;
    /// <summary>
    /// Rows currently shown, keyed by culture. The key is used only for bookkeeping, because every
    /// rebuild replaces all of them.
    /// </summary>
    private readonly Dictionary<CultureType, QuotaCultureRow> _activeRows = new();

    private void Start()
    {
        _quotaService.QuotaReached += RefreshCurrentQuota;
        RefreshCurrentQuota();
    }

    private void RefreshCurrentQuota()
    {
        // The old quota must be unsubscribed before the swap, or its events would keep rebuilding
        // the display after it is replaced.
        UnsubscribeFromQuota(_currentQuota);
        _currentQuota = _quotaService.CurrentQuota;
        SubscribeToQuota(_currentQuota);
        RebuildUI();
    }

    private void SubscribeToQuota(Quota quota)
    {
        if (quota == null)
        {
            return;
        }

        quota.Main.Added += OnCultureUpdated;
        quota.Main.Reached += OnElementReached;

        quota.Sub1.Added += OnCultureUpdated;
        quota.Sub1.Reached += OnElementReached;

        quota.Sub2.Added += OnCultureUpdated;
        quota.Sub2.Reached += OnElementReached;
    }

    private void UnsubscribeFromQuota(Quota quota)
    {
        if (quota == null)
        {
            return;
        }

        quota.Main.Added -= OnCultureUpdated;
        quota.Main.Reached -= OnElementReached;

        quota.Sub1.Added -= OnCultureUpdated;
        quota.Sub1.Reached -= OnElementReached;

        quota.Sub2.Added -= OnCultureUpdated;
        quota.Sub2.Reached -= OnElementReached;
    }

    private void OnCultureUpdated(CultureType type, int count)
    {
        RebuildUI();
    }

    private void OnElementReached()
    {
        RebuildUI();
    }

    private void RebuildUI()
    {
        // Destroy is deferred to the end of the frame, so the old rows stay visible until then and
        // are not reused.
        foreach (var row in _activeRows.Values)
        {
            Destroy(row.gameObject);
        }

        _activeRows.Clear();

        if (_currentQuota == null)
        {
            return;
        }

        var combinedRequirements = new Dictionary<CultureType, int>();
        var combinedActual = new Dictionary<CultureType, int>();

        CollectFromElement(_currentQuota.Main, combinedRequirements, combinedActual);
        CollectFromElement(_currentQuota.Sub1, combinedRequirements, combinedActual);
        CollectFromElement(_currentQuota.Sub2, combinedRequirements, combinedActual);

        foreach (var kvp in combinedRequirements)
        {
            CultureType culture = kvp.Key;
            int required = kvp.Value;
            int actual = combinedActual.GetValueOrDefault(culture, 0);

            // Cultures already met are hidden: with Main needing 5 carrots with 2 done and Sub1
            // needing 3 with 3 done, Sub1 is reached and skipped, and the row reads 2/5.
            if (actual < required)
            {
                var newRow = Instantiate(_rowPrefab, _rowsParent);
                // A culture with no sprite entry gets a null sprite rather than an error.
                var sprite = _config.Cultures.Sprites.Find(x => x.Key == culture)?.Value;

                newRow.SetData(sprite, actual, required);
                _activeRows[culture] = newRow;
            }
        }
    }

    private void CollectFromElement(QuotaElement element, Dictionary<CultureType, int> required,
        Dictionary<CultureType, int> actual)
    {
        // Reached elements are skipped, so their counts do not inflate the totals of elements
        // still in progress.
        if (element == null || element.IsEmpty || element.IsReached)
        {
            return;
        }

        foreach (var req in element.Expected)
        {
            if (required.ContainsKey(req.Key))
            {
                required[req.Key] += req.Value;
            }
            else
            {
                required[req.Key] = req.Value;
            }

            // A culture with no progress yet in this element counts as 0.
            int currentElementActual = element.Actual.TryGetValue(req.Key, out var value)
                ? value
                : 0;

            if (actual.ContainsKey(req.Key))
            {
                actual[req.Key] += currentElementActual;
            }
            else
            {
                actual[req.Key] = currentElementActual;
            }
        }
    }

    private void OnDestroy()
    {
        _quotaService.QuotaReached -= RefreshCurrentQuota;
        // Detaches from the quota still held so its events cannot reach this destroyed object.
        UnsubscribeFromQuota(_currentQuota);

        foreach (var row in _activeRows.Values)
        {
            Destroy(row.gameObject);
        }

        _activeRows.Clear();
    }
}
