/*
 * Serializable container for one RData value, so Unity can save and edit it.
 */
using System;
using UnityEngine;
using BelmeZa;

[Serializable]
public class CharacterData
{
    public RData ControllerPrefab;
}
