using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Full-screen fade with a caption, on unscaled time. A new fade replaces the running one, so a
/// fade asked from inside another's callback starts from the dark screen and still runs.
/// </summary>
public class TimeFadeService : MonoBehaviour
{
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private TMP_Text _text;
    [SerializeField] private float _fadeInDuration = 1f;
    [SerializeField] private float _fadeOutDuration = 1f;

    private Sequence _sequence;

    public void Fade(string text, Action onFaded)
    {
        _sequence?.Kill();
        _text.text = text;
        _sequence = DOTween.Sequence();
        _sequence.Append(_canvasGroup.DOFade(1, _fadeInDuration));
        _sequence.AppendCallback(() => onFaded?.Invoke());
        _sequence.Append(_canvasGroup.DOFade(0, _fadeOutDuration));
        _sequence.OnComplete(() => _sequence = null);
        _sequence.SetUpdate(true);
        _sequence.Play();
    }

    private void OnDestroy()
    {
        _sequence?.Kill();
    }
}
