/*
 * Serializable wrapper holding one Unity Material reference for inspector data.
 */
using System;
using BelmeZa;
using UnityEngine;

[Serializable]
public class MaterialCharacter
{
	public Material Material;
}
