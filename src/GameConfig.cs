/*
 * Holds the values set by hand that the installer and services read. The lists start empty, so an
 * asset with nothing set gives empty lookups rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game settings: starting cultures and tools, lookups for icons and names, capacity and quotas.
/// </summary>
[CreateAssetMenu(fileName = "GameConfig", menuName = "Configs/GameConfig")]
public class GameConfig : ScriptableObject
{
    /// <summary>
    /// GameInstaller hands each entry in UnlockedTools to PlayerTools when bindings are made, so
    /// this list decides the starting tools.
    /// </summary>
    [field: SerializeField] public List<CultureType> UnlockedCultures { get; private set; } = new List<CultureType>();
    [field: SerializeField] public List<ToolType> UnlockedTools { get; private set; } = new List<ToolType>();
    [field: SerializeField] public CulturesConfig Cultures { get; private set; } = new CulturesConfig();
    [field: SerializeField] public ResourcesConfig Resources { get; private set; } = new ResourcesConfig();
    [field: SerializeField] public int FoodCapacity { get; private set; }
    /// <summary>
    /// The lookups are lists of pairs, so a tool may appear more than once or not at all, and each
    /// reader decides how to handle that.
    /// </summary>
    [field: SerializeField] public List<SerializedPair<ToolType, Sprite>> ToolSprites { get; private set; } = new List<SerializedPair<ToolType, Sprite>>();
    [field: SerializeField] public List<SerializedPair<ToolType, string>> ToolNames { get; private set; } = new List<SerializedPair<ToolType, string>>();
    [field: SerializeField] public QuotasConfig Quotas { get; private set; }
}
