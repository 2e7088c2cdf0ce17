using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

/// <summary>
/// Delivery point for one quota element: interacting hands over every culture the player holds
/// and takes back from the player what the quota accepted.
/// </summary>
public class QuotaBox : MonoBehaviour, IInteractable
{
    [SerializeField] private Quota.Element _element;

    private QuotaService _quotaService;
    private PlayerCultures _playerCultures;
    private DayCycleService _dayCycleService;

    public bool IsInteractable => _dayCycleService.IsDay && _quotaService.CurrentQuota != null;
    public bool IsUsable => false;

    [Inject]
    private void Init(QuotaService quotaService, PlayerCultures playerCultures, DayCycleService dayCycleService)
    {
        _quotaService = quotaService;
        _playerCultures = playerCultures;
        _dayCycleService = dayCycleService;
    }

    public UniTask Interact()
    {
        // A copy, as removing cultures changes the player's dictionary.
        foreach (var pair in new Dictionary<CultureType, int>(_playerCultures.Cultures))
        {
            // The last quota reached leaves none to deliver to.
            if (_quotaService.CurrentQuota == null)
                break;

            int taken = _quotaService.AddCulture(_element, pair.Key, pair.Value);

            if (taken > 0)
                _playerCultures.Remove(pair.Key, taken);
        }

        return UniTask.CompletedTask;
    }
}
