/*
 * One slice of the radial menu: it holds a list of tool types, remembers which one is current and
 * shows only tools the player owns, with an icon from the config and a count for mutagens and
 * grenades. The parent menu calls Show on open, Select and Deselect as the pointer moves,
 * SwitchNext and SwitchPrevious from the wheel, SetToolText for the label and ApplyTool on close.
 * Index moves wrap around the list and skip tools the player lacks.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ToolsRadialMenuElement : MonoBehaviour
{
    [SerializeField] private Image _icon;
    [SerializeField] private Sprite _selectedSprite;
    [SerializeField] private Sprite _normalSprite;

    [SerializeField] private Image _toolImage;
    /// <summary>
    /// Minimum gap in real seconds between wheel switches; real time is used because the menu slows
    /// Time.timeScale.
    /// </summary>
    [SerializeField] private float _secondsToSwitch;
    [SerializeField] private List<ToolType> _tools;
    [SerializeField] private TMP_Text _toolName;
    [SerializeField] private TMP_Text _toolCounts;
    [SerializeField] private TMP_Text _count;
    [SerializeField] private GameObject _scroll;

    private PlayerTools _playerTools;
    private PlayerMutagens _playerMutagens;
    private PlayerGrenades _playerGrenades;
    private List<SerializedPair<ToolType, Sprite>> _toolSprites;
    private List<SerializedPair<ToolType, string>> _toolNames;

    /// <summary>
    /// Index into _tools; it persists between openings, so the menu reopens on the last chosen tool
    /// when it is still owned.
    /// </summary>
    private int _currentTool;
    private float _lastSwitchTime;

    [Inject]
    private void Initialize(PlayerTools playerTools, GameConfig config, PlayerMutagens playerMutagens, PlayerGrenades playerGrenades)
    {
        _playerTools = playerTools;
        _playerMutagens = playerMutagens;
        _playerGrenades = playerGrenades;
        _toolSprites = config.ToolSprites;
        _toolNames = config.ToolNames;
    }

    private void Awake()
    {
        if (_icon == null)
            _icon = GetComponent<Image>();
    }

    public void Show()
    {
        if (_tools.Count == 0)
        {
            _toolImage.gameObject.SetActive(false);
            return;
        }

        _count?.gameObject.SetActive(true);

        int tool = _currentTool;

        int count = 0;

        // Searches forward from the current index for an owned tool; the guard ends the search
        // after more than one lap, so with none owned the check below hides the image.
        while (!_playerTools.Contains(_tools[tool]))
        {
            tool = (tool + 1) % _tools.Count;

            if (count > _tools.Count)
            {
                _currentTool = tool;
                break;
            }

            count++;
        }

        _currentTool = tool;

        if (_playerTools.Contains(_tools[_currentTool]) == false)
        {
            _toolImage.gameObject.SetActive(false);
            _count?.gameObject.SetActive(false);

            return;
        }

        _toolImage.gameObject.SetActive(_playerTools.Contains(_tools[_currentTool]));
        _toolImage.sprite = _toolSprites.Find(x => x.Key == _tools[_currentTool]).Value;

        switch (_tools[_currentTool])
        {
            case ToolType.Mutagen:
                // Tomato and garnet grenades show per-type counts. Other tools clear the count
                // text. _count is allowed to be null in every case.
                if (_count != null)
                    _count.text = _playerMutagens.Count.ToString();
                break;
            case ToolType.TomatoGrenade:
                if (_count != null)
                    _count.text = _playerGrenades.Count(_tools[_currentTool]).ToString();
                break;
            case ToolType.GarnetGrenade:
                if (_count != null)
                    _count.text = _playerGrenades.Count(_tools[_currentTool]).ToString();
                break;
            default:
                if (_count != null)
                    _count.text = "";
                break;
        }
    }

    public void SwitchNext()
    {
        // Any attempt past the cooldown restarts it, even one that then finds no tool.
        if (Time.realtimeSinceStartup - _lastSwitchTime < _secondsToSwitch)
            return;

        _lastSwitchTime = Time.realtimeSinceStartup;

        if (_tools.Count == 0)
            return;

        // Starts one past the current index; with tools A, B, C, current C and only A owned, (2 +
        // 1) % 3 = 0 selects A. If only the current tool is owned, the lap comes back to it.
        int tool = (_currentTool + 1) % _tools.Count;

        int count = 0;

        while (!_playerTools.Contains(_tools[tool]))
        {
            tool = (tool + 1) % _tools.Count;

            count++;

            // With nothing owned the index stays unchanged.
            if (count > _tools.Count)
                return;
        }

        _currentTool = tool;
        _toolImage.sprite = _toolSprites.Find(x => x.Key == _tools[tool]).Value;

        // Show refreshes the image visibility and count text for the new tool.
        Show();
    }

    public void SwitchPrevious()
    {
        if (Time.realtimeSinceStartup - _lastSwitchTime < _secondsToSwitch)
            return;

        _lastSwitchTime = Time.realtimeSinceStartup;

        if (_tools.Count == 0)
            return;

        int tool = _currentTool;

        // Index 0 wraps to Count so the decrement lands on the last tool: with 3 tools, 0 becomes
        // 3 and (3 - 1) % 3 = 2.
        if (tool <= 0)
            tool = _tools.Count;

        tool = (tool - 1) % _tools.Count;

        int count = 0;

        while (!_playerTools.Contains(_tools[tool]))
        {
            if (tool <= 0)
                tool = _tools.Count;

            tool = (tool - 1) % _tools.Count;

            count++;

            if (count > _tools.Count)
                return;
        }

        _currentTool = tool;
        _toolImage.sprite = _toolSprites.Find(x => x.Key == _tools[tool]).Value;

        Show();
    }

    public void Select()
    {
        _icon.sprite = _selectedSprite;
    }

    public void Deselect()
    {
        _icon.sprite = _normalSprite;
    }

    public bool SetToolText()
    {
        if (_tools.Count == 0)
            return false;

        if (_playerTools.Contains(_tools[_currentTool]) == false)
            return false;

        _toolName.text = _toolNames.Find(x => x.Key == _tools[_currentTool]).Value;

        // currentToolIndex ends as the 1-based position of the current tool among owned tools:
        // tools A, B, C with A and C owned and C current give 2/2.
        int toolsOfType = 0;
        int currentToolIndex = 0;

        foreach (var tool in _tools)
        {
            if (_playerTools.Contains(tool))
                toolsOfType++;

            if (tool == _tools[_currentTool])
                currentToolIndex = toolsOfType;
        }

        // With one owned tool or fewer there is nothing to scroll through, so the counter and
        // scroll hint are hidden.
        if (toolsOfType <= 1)
        {
            _toolCounts.text = "";
            _scroll.gameObject.SetActive(false);
        }
        else
        {
            _toolCounts.text = $"{currentToolIndex}/{toolsOfType}";
            _scroll.gameObject.SetActive(true);
        }

        return true;
    }

    public void ApplyTool()
    {
        if (_tools.Count == 0)
            return;

        // Mutagen, tomato and garnet grenades are not applied when their count is zero.
        if (_tools[_currentTool] == ToolType.Mutagen && _playerMutagens.Count == 0)
            return;

        if (_tools[_currentTool] == ToolType.TomatoGrenade && _playerGrenades.Count(ToolType.TomatoGrenade) == 0)
            return;

        if (_tools[_currentTool] == ToolType.GarnetGrenade && _playerGrenades.Count(ToolType.GarnetGrenade) == 0)
            return;

        // Choosing the tool already in hand puts it away; any other tool is taken.
        if (_playerTools.Tool == _tools[_currentTool])
            _playerTools.PutOff();
        else
            _playerTools.Take(_tools[_currentTool]);
    }
}
