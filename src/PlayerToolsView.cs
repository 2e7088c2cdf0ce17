/*
 * Mirrors the held tool visually. On every ToolChanged it hides all tool models, then either shows
 * the matching model and fires its animator trigger, or fires the idle trigger when the hand is
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class PlayerToolsView : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    [SerializeField] private List<SerializedPair<ToolType, string>> _toolTriggerNames;
    [SerializeField] private List<SerializedPair<ToolType, GameObject>> _tools;
    [SerializeField] private string _idleTriggerName;

    private PlayerTools _playerTools;

    [Inject]
    private void Initialize(PlayerTools playerTools)
    {
        _playerTools = playerTools;
    }

    private void Start()
    {
        // Subscribing in Start means a tool change raised before this object starts is not shown.
        _playerTools.ToolChanged += OnToolChanged;
    }

    private void OnToolChanged(ToolType? tool)
    {
        DisableAll();

        if (tool == null)
        {
            _animator.SetTrigger(_idleTriggerName);
            return;
        }

        // If either list lacks an entry for the tool, the lookups can throw; the catch ends the
        // handler quietly, and the models stay hidden from DisableAll.
        try
        {
            string triggerName = _toolTriggerNames.Find(x => x.Key == tool.Value).Value;

            _tools.Find(x => x.Key == tool.Value).Value.SetActive(true);
            _animator.SetTrigger(triggerName);
        }
        catch
        {
            return;
        }
    }

    private void DisableAll()
    {
        foreach (var pair in _tools)
            pair.Value.SetActive(false);
    }

    private void OnDestroy() =>
        _playerTools.ToolChanged -= OnToolChanged;
}
