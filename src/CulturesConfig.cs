/*
 * Serializable lookup lists pairing culture types with their sprites and display names, edited in
 * the Inspector; both lists start empty, never null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CulturesConfig
{
    [field: SerializeField] public List<SerializedPair<CultureType, Sprite>> Sprites { get; private set; } = new List<SerializedPair<CultureType, Sprite>>();
    [field: SerializeField] public List<SerializedPair<CultureType, string>> Names { get; private set; } = new List<SerializedPair<CultureType, string>>();
}
