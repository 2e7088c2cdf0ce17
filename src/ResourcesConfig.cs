/*
 * Marked Serializable so it shows inside GameConfig's inspector. Both lists start empty, and each
 * entry pairs a resource type with its icon or display name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-resource icon and display name lookups.
/// </summary>
[Serializable]
public class ResourcesConfig
{
    [field: SerializeField] public List<SerializedPair<ResourceType, Sprite>> Sprites { get; private set; } = new List<SerializedPair<ResourceType, Sprite>>();
    [field: SerializeField] public List<SerializedPair<ResourceType, string>> Names { get; private set; } = new List<SerializedPair<ResourceType, string>>();
}
