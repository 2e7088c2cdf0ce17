/*
 * Tracks which tools the player has unlocked and which one is held, and raises events so the views
 * and weapons react. Add unlocks each tool once, Take equips only unlocked tools, and PutOff
 * empties the hand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class PlayerTools
{
    private readonly List<ToolType> _tools = new List<ToolType>();
    private ToolType? _currentTool;
    private PlayerMutagens _playerMutagens;
    private PlayerGrenades _playerGrenades;

    public event Action ToolUnlocked;
    public event Action<ToolType?> ToolChanged;

    public IReadOnlyCollection<ToolType> Tools => _tools;
    public ToolType? Tool => _currentTool;

    public PlayerTools(PlayerMutagens playerMutagens, PlayerGrenades playerGrenades)
    {
        _playerMutagens = playerMutagens;
        _playerGrenades = playerGrenades;
        
        _playerMutagens.Used += (count) =>
        {
            // When a count reaches zero the hand is emptied, whichever tool is held at that
            // moment.
            if (count == 0)
                PutOff();
        };

        _playerGrenades.Used += (type, count) =>
        {
            if (count == 0)
                PutOff();
        };
    }
    
    public bool Take(ToolType toolType)
    {
        // A locked tool returns false and leaves the hand unchanged; taking the tool already held
        // still raises ToolChanged.
        if (_tools.Contains(toolType) == false)
            return false;

        _currentTool = toolType;

        ToolChanged?.Invoke(_currentTool);

        Logger.Log(this, $"Tool changed to: {_currentTool}");
        return true;
    }

    public bool Contains(ToolType toolType) =>
        _tools.Contains(toolType);

    public void PutOff()
    {
        _currentTool = null;

        Logger.Log(this, "Tool put off");
        ToolChanged?.Invoke(_currentTool);
    }

    public bool Add(ToolType toolType)
    {
        // Duplicates are rejected, so ToolUnlocked fires at most once per tool type.
        if (_tools.Contains(toolType))
            return false;

        _tools.Add(toolType);
        ToolUnlocked?.Invoke();
        
        Logger.Log(this, $"Tool added: {toolType}");
        return true;
    }
}
