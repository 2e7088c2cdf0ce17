/*
 * Shows what the next quota will require, with one icon and count per culture summed over its
 * Main, Sub1 and Sub2 elements. It redraws on day start only after a quota has been reached since
 * the last redraw. Start allows the first draw. If no next quota exists, the icons are cleared and
 * a header message is shown.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Zenject;
using UnityEngine.UI;

public class NextQuotaStand : MonoBehaviour
{
    [SerializeField] private TMP_Text _headerText;
    [SerializeField] private Transform _iconsParent;

    [SerializeField] private GameObject _cultureIconPrefab;
        
    [Inject] private QuotaService _quotaService;
    [Inject] private DayCycleService _dayCycleService;
    [Inject] private GameConfig _config;

    /// <summary>
    /// This gate lets ShowNextQuota redraw at most once per reached quota. For example, a quota
    /// reached followed by two day starts redraws once.
    /// </summary>
    private bool _canUpdate;

    private void Start()
    {
        _quotaService.QuotaReached += OnQuotaReached;
        _dayCycleService.DayStarted += ShowNextQuota;    
        _canUpdate = true;
        ShowNextQuota();
    }
    
    private void OnQuotaReached()
    {
        _canUpdate = true;
    }

    private void ShowNextQuota()
    {
        if (!_canUpdate)
        {
            return;
        }

        _canUpdate = false;
        // Destroying while enumerating the children is fine because Destroy takes effect at the
        // end of the frame.
        foreach (Transform child in _iconsParent)
        {
            Destroy(child.gameObject);
        }

        Quota nextQuota = _quotaService.GetNextQuotaInfo();

        if (nextQuota == null)
        {
            _headerText.text = "НЕТ СЛЕДУЮЩЕЙ КВОТЫ";
            return;
        }

        _headerText.text = "СЛЕДУЮЩАЯ КВОТА ПОТРЕБУЕТ";

        var allRequirements = new Dictionary<CultureType, int>();

        CollectRequirements(nextQuota.Main, allRequirements);
        CollectRequirements(nextQuota.Sub1, allRequirements);
        CollectRequirements(nextQuota.Sub2, allRequirements);

        foreach (var req in allRequirements)
        {
            GameObject icon = Instantiate(_cultureIconPrefab, _iconsParent);

            // Fills the first text and the first image found in the icon prefab's hierarchy.
            icon.GetComponentInChildren<TMP_Text>().text = req.Value.ToString();
            icon.GetComponentInChildren<Image>().sprite = GetCultureSprite(req.Key);
        }
    }

    private void CollectRequirements(QuotaElement element,
        Dictionary<CultureType, int> result)
    {
        // Unlike the current quota display, reached elements are still counted here, and only null
        // or empty ones are skipped.
        if (element == null || element.IsEmpty)
        {
            return;
        }

        foreach (var req in element.Expected)
        {
            if (result.ContainsKey(req.Key))
            {
                result[req.Key] += req.Value;
            }
            else
            {
                result[req.Key] = req.Value;
            }
        }
    }

    private Sprite GetCultureSprite(CultureType type)
    {
        return _config.Cultures.Sprites.Find(x => x.Key == type).Value;
    }

    private void OnDestroy()
    {
        _quotaService.QuotaReached -= OnQuotaReached;
        _dayCycleService.DayStarted -= ShowNextQuota;
    }
}
