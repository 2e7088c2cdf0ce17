/*
 * Floating "+N" notice with an icon. Its canvas group fades to fully visible over 3 seconds, then
 * fades out over 1 second, and the object destroys itself when the fade-out ends. Initialize is
 * called by the creator right after instantiation, before Start begins the animation.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class PlusNotification : MonoBehaviour
{
    [SerializeField] private TMP_Text _countText;
    [SerializeField] private Image _icon;
    [SerializeField] private CanvasGroup _canvasGroup;

    public void Initialize(Sprite sprite, int count)
    {
        _countText.text = $"+{count}";
        _icon.sprite = sprite;
    }

    public void Start()
    {
        Sequence sequence = DOTween.Sequence();

        sequence.Append(_canvasGroup.DOFade(1, 3));
        sequence.Append(_canvasGroup.DOFade(0, 1).OnComplete(() => { Destroy(gameObject); }));

        sequence.Play();
    }
}
