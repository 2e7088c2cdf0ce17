/*
 * Shows a reward icon with its amount. A count of zero or less leaves the text blank, so only the
 * icon shows.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;
using DG.Tweening;

public class RewardElement : MonoBehaviour
{
    [SerializeField] private Image _icon;
    [SerializeField] private TMP_Text _count;

    public void Initialize(Sprite icon, int count)
    {
        _icon.sprite = icon;

        if (count > 0)
        {
            _count.text = count.ToString();
        }
        else
        {
            _count.text = "";
        }
    }
}
