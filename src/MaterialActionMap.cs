/*
 * Serializable inspector data that pairs each action type with a material resource, grouped into
 * per-character lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

[Serializable]
public class MaterialAction
{
	public List<CharatereAction> Actions;
}

[Serializable]
public class CharatereAction
{
	public EActionType ActionId;
	public RData  ActionMaterial;
}
