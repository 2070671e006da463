using System;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using com.garrarel.coltexpress;
using com.garrarel.coltexpress.templates.Loot;
using UnityEngine;

/// <summary>
/// What the round events share: who stands where on the train, the camera framing, loot handed
/// to or taken from the characters, and the guard that ends an event only once.
/// </summary>
public static class RoundEventHelper
{
	public static GameLogic Logic
	{
		get { return MonoSingleton<Game>.Instance.Logic; }
	}

	/// <summary>
	/// The desperados standing in a wagon (riders and characters off the train have no place).
	/// </summary>
	public static List<DesperadoController> DesperadosOnTrain()
	{
		return Logic.Desperados.Values.Where(d => d != null && d.Player != null && d.Position != null && !d.Position.IsOnHorse
			&& Logic.Train.WagonIndexIsOnTrain(d.Position.WagonIndex)).ToList();
	}

	public static List<DesperadoController> DesperadosAt(int aWagonIndex, EWagonHeightLayer aFloor)
	{
		return DesperadosOnTrain().FindAll(d => d.Position.WagonIndex == aWagonIndex && d.Position.Floor == aFloor);
	}

	public static List<DesperadoController> DesperadosOnFloor(EWagonHeightLayer aFloor)
	{
		return DesperadosOnTrain().FindAll(d => d.Position.Floor == aFloor);
	}

	/// <summary>
	/// Frames the wagons and gives how long to wait for the camera: nothing when it is already
	/// there.
	/// </summary>
	public static float ShowWagons(IEnumerable<int> aWagons, bool aOnTop)
	{
		List<int> lWagons = aWagons.Distinct().ToList();
		if (lWagons.Count == 0 || CameraUtils.GameplayCamera == null)
		{
			return 0f;
		}
		return CameraUtils.GameplayCamera.ShowWagonsOnScreen(lWagons, aOnTop, lWagons.Count <= 1 ? 1 : 0) ? 0f : 1f;
	}

	/// <summary>
	/// The wagon a template names, or a random wagon other than the locomotive (that the filter
	/// accepts) when the template says -1; -1 when there is none.
	/// </summary>
	public static int ResolveWagon(CharacterPosition aPosition, Func<Wagon, bool> aFilter = null)
	{
		Train lTrain = Logic.Train;
		if (aPosition != null && lTrain.WagonIndexIsOnTrain(aPosition.WagonIndex))
		{
			return aPosition.WagonIndex;
		}
		List<int> lCandidates = new List<int>();
		for (int i = 1; i < lTrain.Wagons.Count; i++)
		{
			if (aFilter == null || aFilter(lTrain.Wagons[i]))
			{
				lCandidates.Add(i);
			}
		}
		return lCandidates.Count == 0 ? -1 : lCandidates[RandomUtils.NextInt(0, lCandidates.Count)];
	}

	/// <summary>
	/// A new loot of that type worth the least its templates give (a ransom, a dropped strongbox).
	/// </summary>
	public static LootData CreateLowestLoot(ELootType aType, EWagonHeightLayer aFloor)
	{
		List<TLoot> lTemplates = MonoSingleton<TemplateManager>.Instance.GetTemplateListByType<TLoot>().FindAll(t => t.lootType == (int)aType);
		int lValue = lTemplates.Count > 0 ? lTemplates.Min(t => t.value) : 0;
		return new LootData(aType, lValue, aFloor);
	}

	/// <summary>
	/// The character pockets the loot: the player owns it and the loot object rides hidden on it.
	/// </summary>
	public static void GiveLoot(DesperadoController aDesperado, LootData aLoot, Loot aLootObject = null)
	{
		aDesperado.Player.AddLoot(aLoot);
		aDesperado.AttachLoot(aLootObject != null ? aLootObject : Loot.CreateNewLootObject(aLoot));
		Debug.Log("Round event: " + aDesperado.Character + " gains " + aLoot.LootType + " (" + aLoot.LootValue + ")");
	}

	/// <summary>
	/// The character drops the loot on the floor it stands on.
	/// </summary>
	public static void DropLoot(DesperadoController aDesperado, LootData aLoot)
	{
		Loot lLoot = aDesperado.GetLootObject(aLoot);
		aDesperado.Player.RemoveLoot(aLoot);
		if (lLoot == null)
		{
			lLoot = Loot.CreateNewLootObject(aLoot);
		}
		aLoot.Location = aDesperado.Position.Floor;
		lLoot.gameObject.SetActive(true);
		Logic.Train.Wagons[aDesperado.Position.WagonIndex].AddLoot(lLoot, aDesperado.transform.position);
		Debug.Log("Round event: " + aDesperado.Character + " drops " + aLoot.LootType + " (" + aLoot.LootValue + ") in wagon " + aDesperado.Position.WagonIndex);
	}

	/// <summary>
	/// The last wagon still hooked to the locomotive.
	/// </summary>
	public static int LastHookedWagonIndex()
	{
		List<Wagon> lWagons = Logic.Train.Wagons;
		int lIndex = 0;
		while (lIndex + 1 < lWagons.Count && !lWagons[lIndex + 1].IsDetached)
		{
			lIndex++;
		}
		return lIndex;
	}

	/// <summary>
	/// The wagon where a roof walk from aFrom by aStep wagons stops: before a roofless wagon or
	/// the other side of an unhooked coupling.
	/// </summary>
	public static int RoofWalkTarget(int aFrom, int aStep, int aMaxSteps)
	{
		List<Wagon> lWagons = Logic.Train.Wagons;
		int lIndex = aFrom;
		for (int i = 0; i < aMaxSteps; i++)
		{
			int lNext = lIndex + aStep;
			if (lNext < 0 || lNext >= lWagons.Count || !lWagons[lNext].HasRoof || lWagons[lNext].IsDetached != lWagons[aFrom].IsDetached)
			{
				break;
			}
			lIndex = lNext;
		}
		return lIndex;
	}

	/// <summary>
	/// Where each desperado on a roof ends a walk of aStep wagons at a time, at most aMaxSteps
	/// times; those who cannot move are left out.
	/// </summary>
	public static Dictionary<DesperadoController, int> RoofWalkMoves(int aStep, int aMaxSteps)
	{
		Dictionary<DesperadoController, int> lMoves = new Dictionary<DesperadoController, int>();
		foreach (DesperadoController lDesperado in DesperadosOnFloor(EWagonHeightLayer.Roof))
		{
			int lTarget = RoofWalkTarget(lDesperado.Position.WagonIndex, aStep, aMaxSteps);
			if (lTarget != lDesperado.Position.WagonIndex)
			{
				lMoves[lDesperado] = lTarget;
			}
		}
		return lMoves;
	}

	/// <summary>
	/// Shows the wagons and walks the desperados on the roof to their new wagons, all at once,
	/// then runs aDone (at once when nobody moves).
	/// </summary>
	public static void PlayRoofWalk(Dictionary<DesperadoController, int> aMoves, Action aDone)
	{
		if (aMoves.Count == 0)
		{
			aDone();
			return;
		}
		CharacterActionSequence lSequence = new CharacterActionSequence(aDone);
		lSequence.Append(new WaitCharacterAction(ShowWagons(aMoves.Keys.Select(d => d.Position.WagonIndex).Concat(aMoves.Values), true)));
		CharacterActionSequence lWalks = new CharacterActionSequence();
		foreach (KeyValuePair<DesperadoController, int> lMove in aMoves)
		{
			DesperadoController lDesperado = lMove.Key;
			bool lLeft = lMove.Value < lDesperado.Position.WagonIndex;
			Debug.Log("Round event: " + lDesperado.Character + " is carried on the roof from wagon " + lDesperado.Position.WagonIndex + " to wagon " + lMove.Value);
			CharacterActionSequence lWalk = new CharacterActionSequence();
			lWalk.Append(lDesperado.GetRotationCharacterAction(lLeft ? ECharacterTransformationType.RotateLeft : ECharacterTransformationType.RotateRight));
			lWalk.Append(lDesperado.GetMovementCharacterAction(lMove.Value));
			lWalks.Join(lWalk);
		}
		lSequence.Append(lWalks);
		lSequence.Execute();
	}

	/// <summary>
	/// Charms (or frees) the desperados, then runs aDone.
	/// </summary>
	public static void Charm(List<DesperadoController> aTargets, bool aCharm, string aEventName, Action aDone)
	{
		if (aTargets.Count == 0)
		{
			Debug.Log("Round event " + aEventName + ": nobody to " + (aCharm ? "charm" : "free"));
			aDone();
			return;
		}
		CharacterActionSequence lSequence = new CharacterActionSequence(aDone);
		lSequence.Append(new WaitCharacterAction(ShowWagons(aTargets.Select(d => d.Position.WagonIndex), false)));
		foreach (DesperadoController lDesperado in aTargets)
		{
			lSequence.Join(lDesperado.GetAlertAction(() =>
			{
				if (aCharm)
				{
					lDesperado.AttributeSystem.AddAttribute(ECharacterAttribute.Charmed);
					lDesperado.ActivateCharmed();
				}
				else
				{
					lDesperado.AttributeSystem.RemoveAttribute(ECharacterAttribute.Charmed);
					lDesperado.DeactivateCharmed();
				}
				Debug.Log("Round event " + aEventName + ": " + lDesperado.Character + (aCharm ? " is charmed" : " is no longer charmed"));
			}));
		}
		lSequence.Append(new WaitCharacterAction(1f));
		lSequence.Execute();
	}

	/// <summary>
	/// Unhooks aWagonIndex and every wagon behind it, then runs aDone once they have stopped.
	/// </summary>
	public static void Detach(int aWagonIndex, string aEventName, Action aDone)
	{
		Train lTrain = Logic.Train;
		List<int> lStaying = lTrain.Wagons.Select((w, i) => i).Where(i => i >= aWagonIndex && lTrain.Wagons[i].IsDetached == false).ToList();
		CharacterActionSequence lSequence = new CharacterActionSequence(() =>
		{
			lTrain.DetachWagon(aWagonIndex, lTrain.m_UnhookDist, aDone);
			string lLeft = string.Join(", ", DesperadosOnTrain().FindAll(d => lStaying.Contains(d.Position.WagonIndex)).Select(d => d.Character.ToString()).ToArray());
			Debug.Log("Round event " + aEventName + ": wagon " + aWagonIndex + " is unhooked" + (lLeft.Length > 0 ? " with " + lLeft + " aboard" : ""));
		});
		lSequence.Append(new WaitCharacterAction(ShowWagons(new List<int>() { aWagonIndex - 1, aWagonIndex }, false)));
		lSequence.Execute();
	}
}
