/*
 * Drives a bed that holds a culture. SetCulture must come before Enter, which parents the culture
 * under the bed's visual and subscribes to its growth and destruction. Watering through Use and
 * harvesting through Interact are relayed as events. Exit destroys any culture still held.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;

/// <summary>
/// Planted bed: watered with its tool, the culture grows at the next day start and is then
/// harvested by interacting. A harvest or a culture dug to nothing raises Performed.
/// </summary>
public class PlantedBedState : IBedState
{
    private readonly GameObject _visualState;
    private readonly GameObject _poured;

    public event Action Performed;
    public event Action Watered;
    public event Action Grown;
    public event Action Collected;

    public Culture Culture { get; private set; }
    public bool IsInteractable => Culture != null && Culture.IsGrown;
    public bool IsUsable => Culture != null && Culture.IsWatered == false;
    public ToolType UseTool => ToolType.WateringCan;

    public PlantedBedState(GameObject visualState, GameObject poured)
    {
        _visualState = visualState;
        _poured = poured;
    }

    /// <summary>
    /// Must be called before Enter; a culture set after Enter is neither parented nor subscribed
    /// to.
    /// </summary>
    public void SetCulture(Culture culture) => Culture = culture;

    public void Enter()
    {
        _visualState.SetActive(true);
        _poured.SetActive(false);

        if (Culture == null)
            return;

        // Passing false keeps the culture's local values instead of its world position, and the
        // zeroed position then puts it at the visual's origin.
        Culture.transform.SetParent(_visualState.transform, false);
        Culture.transform.localPosition = Vector3.zero;
        Culture.Grown += OnGrown;
        Culture.Destroyed += OnDestroyed;
    }

    public UniTask<bool> Use(ToolType tool)
    {
        if (tool != UseTool || IsUsable == false)
            return UniTask.FromResult(false);

        _poured.SetActive(true);
        Culture.Water();
        Watered?.Invoke();
        return UniTask.FromResult(true);
    }

    public UniTask Interact()
    {
        if (IsInteractable)
        {
            Culture.Collect();
            Collected?.Invoke();
            Performed?.Invoke();
        }

        return UniTask.CompletedTask;
    }

    public void Exit()
    {
        _visualState.SetActive(false);
        _poured.SetActive(false);

        if (Culture == null)
            return;

        Release();
        UnityEngine.Object.Destroy(Culture.gameObject);
        Culture = null;
    }

    private void OnGrown() => Grown?.Invoke();

    private void OnDestroyed()
    {
        // The culture has already destroyed its own object, so only the handlers are dropped here.
        // Clearing Culture makes both IsInteractable and IsUsable false.
        Release();
        Culture = null;
        Performed?.Invoke();
    }

    private void Release()
    {
        Culture.Grown -= OnGrown;
        Culture.Destroyed -= OnDestroyed;
    }
}
