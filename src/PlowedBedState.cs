using Cysharp.Threading.Tasks;
using System;
using UnityEngine;

/// <summary>
/// Plowed bed: interacting opens the culture menu, and a chosen culture plants the bed.
/// </summary>
public class PlowedBedState : IBedState
{
    private readonly GameObject _visualState;
    private readonly CulturesSelection _culturesSelection;

    public event Action Performed;
    public bool IsInteractable => true;
    public bool IsUsable => false;

    /// <summary>
    /// The culture chosen by the last Interact, null if none was chosen.
    /// </summary>
    public Culture Culture { get; private set; }

    public PlowedBedState(GameObject visualState, CulturesSelection culturesSelection)
    {
        _visualState = visualState;
        _culturesSelection = culturesSelection;
    }

    /// <summary>
    /// Waits until the menu closes; Selected comes before the token is cancelled.
    /// </summary>
    public async UniTask Interact()
    {
        Culture = null;
        _culturesSelection.Selected += OnSelected;
        _culturesSelection.Show();

        await UniTask.WaitUntilCanceled(_culturesSelection.CancellationToken).SuppressCancellationThrow();

        _culturesSelection.Selected -= OnSelected;

        if (Culture != null)
            Performed?.Invoke();
    }

    private void OnSelected(Culture culture) => Culture = culture;

    public void Enter() => _visualState.SetActive(true);

    public void Exit() => _visualState.SetActive(false);
}
