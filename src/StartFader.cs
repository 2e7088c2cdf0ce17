/*
 * Fades the canvas group in, then out, two seconds each, then destroys this object;
 * SetUpdate(true) runs it regardless of Time.timeScale.
 */
using DG.Tweening;
using UnityEngine;

public class StartFader : MonoBehaviour
{
    [SerializeField] private CanvasGroup _canvasGroup;

    private void Start()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.Append(_canvasGroup.DOFade(1, 2f));
        sequence.Append(_canvasGroup.DOFade(0, 2f).OnComplete(() => Destroy(gameObject)));
        sequence.SetUpdate(true);
        sequence.Play();
    }
}
