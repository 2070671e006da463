/*
 * Manages one train car in the scene: its loot, the characters placed in it, its lighting, doors,
 * fire and explosion effects, gatling gun and sliding movement. One of the two Initialize
 * overloads must run first, because BaseInit builds the per-floor loot dictionaries, cluster
 * objects and disposition workers that the loot and character methods index into. Loot goes in
 * through AddLoot and out through RemoveLoot, and both keep Loots, the LootCluster children and
 * Data.Loots in step. Move stores start and end positions and a duration, and Update then runs the
 * slide frame by frame and fires the callback once at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using com.garrarel.coltexpress.templates.Loot;
using com.garrarel.coltexpress.templates.Train;
using DG.Tweening;
using UnityEngine;
using System.Linq;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Scene component for one car. Most transforms below are scene anchors that BaseInit and the
	/// placement methods read, so they must be assigned before Initialize runs.
	/// </summary>
	public class Wagon : MonoBehaviour 
	{
		public const float DOOR_OPEN_DURATION = 1f;

		public GameObject TunnelLight;

		public GameObject firstRendererGO;
		public GameObject secondRendererGO;

        //garland hooks
        public Transform FrontHook;
        public Transform BackHook;

		//if you update this no need to change expanded view camera constraints (see CameraConfiguration prefab), we use the wagon position, not those positions
		public Transform TopLeftExtreme; //wagon corners (extremities)
		public Transform TopRightExtreme;
		public Transform BottomLeftExtreme;
		public Transform BottomRightExtreme;

		//if you update this no need to change expanded view camera constraints (see CameraConfiguration prefab), we use the wagon position, not those positions
		public Transform FocusPoint; //used to set current focus point of the camera
		public Transform PositionLeftExtreme;

		public Transform PositionRightExtreme;

		public Transform TopIconPosition;
		public Transform LeftIconPosition;
		public Transform RightIconPosition;
		public Transform BottomIconPosition;

		//for quick find
		public GameObject BaseLootContainer;
		public GameObject RoofLootContainer;

		//for locomotive only
		public Transform LootDepth;

		//for normal wagons only
		public Transform FrontCharacterDepth;
		public Transform BackCharacterDepth;
		public Transform HostageDepth;
		public Transform WagonRoofHeight;
		public Transform WagonBaseHeight;
		public Transform WagonClimbLeft;
		public Transform WagonClimbRight;
		public Transform HorseClimbPosition;
		public Transform GatlingGunPositionLeft;
		public Transform GatlingGunPositionRight;
		public GatlinGun GatlingGun;

		public GameObject ObjectiveMarkerContainer;

		public Transform UnderPosition;

		public Transform SheriffPosition;

		/// <summary>
		/// Shown for two seconds by the ExplosionFX coroutine.
		/// </summary>
		public GameObject m_ExplosionFX; // on pressure plate detonation
		public GameObject m_NightTimeRoofFX;
		public GameObject m_NightTimeInsideFX;
		/// <summary>
		/// m_FireFX's active state is IsOnFire. The two extinguish effects are chosen by side in
		/// SetOnFire.
		/// </summary>
		public Transform m_PunchPos; // /!\Do not modify X at runtime /!\ you have to adjust Y,Z. 
		public GameObject m_FireFX; 
		public GameObject m_ExtinguishFireLeftFX;
		public GameObject m_ExtinguishFireRightFX;
		/// <summary>
		/// Indexed by the ESide value cast to int in OpenDoor and CloseDoor, so the list order must
		/// follow the enum order.
		/// </summary>
		public List<Animation> m_Door;

		public WagonData Data { get; private set;}
		public TWagon WagonTemplate 
		{ 
			get { return m_WagonTemplate; } 
		}

		/// <summary>
		/// Stays null when Initialize gets no template or WagonData has an empty TemplateID. Most
		/// template readers below rely on it being set.
		/// </summary>
		private com.garrarel.coltexpress.templates.Train.TWagon m_WagonTemplate;
		/// <summary>
		/// Floor, then loot type, then the loot objects there. BaseInit fills it with an empty list
		/// for every type except None, so lookups by type never miss a key after initialization.
		/// </summary>
		public Dictionary<EWagonHeightLayer, Dictionary<ELootType, List<Loot>>> Loots { get; private set;}

		public bool HasRoof 
		{
			get { return m_HasRoof; }
		}

		public bool IsOnFire 
		{
			get { return m_FireFX.activeInHierarchy; }
		}

		public bool HasGatlingGun 
		{
			get { return m_hasGatlingGun; }
		}

		public ESide GatlingGunDirection 
		{
			get { return m_gatlingGunDirection; }
		}

		/// <summary>
		/// State of the slide that Move sets up and Update plays.
		/// </summary>
		private Vector3 					m_StartMovePos;
		private Vector3 					m_EndMovePos;
		/// <summary>
		/// Starting above the default duration of zero makes IsDetatching false and keeps Update
		/// idle (1 &gt; 0) until Move resets the elapsed time.
		/// </summary>
		private float 						m_MoveTimeElapsed = DOOR_OPEN_DURATION;
		private float 						m_MoveDuration;
		private Action 						m_Callback;
		private AnimationCurve 				m_DetachCurve;
		/// <summary>
		/// A single flag shared by all doors, so while any door is open OpenDoor does nothing, and
		/// CloseDoor runs only while one is open.
		/// </summary>
		private bool						m_IsDoorOpen;
		private bool						m_hasGatlingGun;
		private ESide						m_gatlingGunDirection;
		private bool						m_HasRoof = true;
		/// <summary>
		/// Records, for each door, which way it last opened, so CloseDoor can play the matching
		/// "DoorClose" clip.
		/// </summary>
		private Dictionary<ESide, ESide> 	m_LastOpenSide = new Dictionary<ESide, ESide>();

		/// <summary>
		/// True from the moment Move resets the elapsed time until Update pushes it past the
		/// duration.
		/// </summary>
		public bool IsDetatching
		{
			get { return m_MoveTimeElapsed <= m_MoveDuration; }
		}

		public bool IsDetached { get; set; }

		/// <summary>
		/// One LootCluster per floor and loot type. These are the objects that
		/// RepositionAllLootContainers spreads across the car.
		/// </summary>
		private Dictionary<EWagonHeightLayer, Dictionary<ELootType, LootCluster>> mLootContainers = new Dictionary<EWagonHeightLayer, Dictionary<ELootType, LootCluster>>();
		private Dictionary<EWagonHeightLayer, GameObject> mLootContainerParents = new Dictionary<EWagonHeightLayer, GameObject>();

		/// <summary>
		/// Places characters at Front and Back depth on each of the Inside and Roof floors. That
		/// makes four workers.
		/// </summary>
		private Dictionary<EWagonHeightLayer, Dictionary<EWagonDepthLayer, DispositionWorker>> mDispositionWorkers = new Dictionary<EWagonHeightLayer, Dictionary<EWagonDepthLayer, DispositionWorker>>();
		private Dictionary<EWagonDepthLayer, Transform> mWagonDepths = new Dictionary<EWagonDepthLayer, Transform>();

		private static Color m_NightEmissiveColor		= new Color(1, 0.9f, 0.5f, 1);
		private static Color m_NormalEmissiveColor 		= new Color(0, 0, 0, 1);
		private static Color m_TunnelEmissiveColor	= new Color(255/255f, 230/255f, 128/255f, 1);

		/// <summary>
		/// X is halfway between the bottom corners, Y halfway between bottom-left and top-left, and
		/// Z is bottom-left's. For example, corners at x 0 and 10 with y 0 and 4 give (5, 2, z).
		/// </summary>
		public Vector3 MiddlePosition
		{
			get { return new Vector3((BottomLeftExtreme.position.x + BottomRightExtreme.position.x) / 2f, (BottomLeftExtreme.position.y + TopLeftExtreme.position.y) / 2f, BottomLeftExtreme.position.z); }
		}

		/// <summary>
		/// Returns the loot types present on a floor, sorted left to right by the x of each type's
		/// first loot object. Only the seven listed types count. A type with no loot is left out,
		/// and so is a floor with none of these types, which gives an empty list.
		/// </summary>
		public List<ELootType> GetOrderedLootType(EWagonHeightLayer aHeight)
		{
			var lLootTypes = new List<ELootType>();
			var lTempXPosition = new List<float>();

			var lTempX = 0f;

			foreach (var lLoots in Loots[aHeight])
			{
				if (lLoots.Key == ELootType.Gem
					|| lLoots.Key == ELootType.Pouch
					|| lLoots.Key == ELootType.Briefcase
					|| lLoots.Key == ELootType.VolleyGun
					|| lLoots.Key == ELootType.Dynamite
					|| lLoots.Key == ELootType.Amulet
					|| lLoots.Key == ELootType.DocStoryBriefcase)
				{
					// Insertion sort: walk past every stored x that is smaller, then insert both
					// the x and the type at that index. For example, stored x values [1, 5] and a
					// new x of 3 give index 1, so the list becomes [1, 3, 5].
					if (lLoots.Value.Count > 0 && !lLootTypes.Contains(lLoots.Key))
					{
						lTempX = lLoots.Value[0].transform.position.x;

						var lAt = 0;
						while (lAt < lTempXPosition.Count)
						{
							if (lTempXPosition[lAt] < lTempX)
							{
								++lAt;
								continue;
							}

							break;
						}

						lTempXPosition.Insert(lAt, lTempX);
						lLootTypes.Insert(lAt, lLoots.Key);
						continue;
					}
				}
			}

			return lLootTypes;
		}

		/// <summary>
		/// Drops the dictionary references. The objects stay as children of this wagon.
		/// </summary>
		private void OnDestroy()
		{
			mLootContainers.Clear();
			mLootContainerParents.Clear();
			mDispositionWorkers.Clear();
		}

		/// <summary>
		/// Builds a wagon from a template, or from nothing when given null. In that case no loot is
		/// created, CreateGatlingGunFromTemplate logs an error and the method returns before any
		/// roof or lighting setup.
		/// </summary>
		public void Initialize(TWagon aWagonTemplate = null)
		{
			// Enlarges the marker container by a factor of 1.5 on every axis.
			ObjectiveMarkerContainer.transform.localScale = Vector3.one * 1.5f;

			m_WagonTemplate = aWagonTemplate;
			Data = new WagonData();
			if (aWagonTemplate != null) Data.TemplateID = m_WagonTemplate.Id;

			// Must come before CreateInitialLoot, because AddLoot indexes the dictionaries and
			// containers that BaseInit creates.
			BaseInit();

			CreateInitialLoot();
			CreateGatlingGunFromTemplate();

			if (m_WagonTemplate == null) return;

			m_HasRoof = m_WagonTemplate.hasRoof;

			// Dynamically generate roof lighting
			if (!m_WagonTemplate.isLocomotive && m_WagonTemplate.hasRoof)
			{
				// The template's material is placed into slot 0 of the first renderer and slot 1
				// of the second. Its emissive colour is set for night or day according to the
				// three night environments.
				var wagonMaterial = (Material)BelmeZa.RData.FromPath(aWagonTemplate.texturePath, typeof(Material)).target;

				Renderer wagonRenderer = firstRendererGO.GetComponent<Renderer>();
				// Renderer.materials returns an array, so the changed array has to be assigned
				// back for the slot swap to take effect.
				Material[] materials = wagonRenderer.materials;
				if (Game.Instance.Setup.CurrentGameEnvironment == EEnvironment.NightClearSky ||
					Game.Instance.Setup.CurrentGameEnvironment == EEnvironment.NightRainy ||
					Game.Instance.Setup.CurrentGameEnvironment == EEnvironment.NightThunder)
				{
					wagonMaterial.SetColor("_EmissiveColor", m_NightEmissiveColor);
				}
				else
				{
					wagonMaterial.SetColor("_EmissiveColor", m_NormalEmissiveColor);
				}
				materials[0] = wagonMaterial;
				wagonRenderer.materials = materials;

				Renderer wagonRenderer2 = secondRendererGO.GetComponent<Renderer>();
				materials = wagonRenderer2.materials;
				if (Game.Instance.Setup.CurrentGameEnvironment == EEnvironment.NightClearSky ||
					Game.Instance.Setup.CurrentGameEnvironment == EEnvironment.NightRainy ||
					Game.Instance.Setup.CurrentGameEnvironment == EEnvironment.NightThunder)
				{
					wagonMaterial.SetColor("_EmissiveColor", m_NightEmissiveColor);
				}
				else
				{
					wagonMaterial.SetColor("_EmissiveColor", m_NormalEmissiveColor);
				}
				materials[1] = wagonMaterial;
				wagonRenderer2.materials = materials;
			}
		}

		/// <summary>
		/// Gives the existing roofed-car materials the tunnel emissive colour and turns on
		/// TunnelLight if it is assigned. The template is read without a null check, so this
		/// requires a wagon built with one.
		/// </summary>
		public void SetTunnelLighting()
		{
			// Dynamically generate roof lighting
			if (!m_WagonTemplate.isLocomotive && m_WagonTemplate.hasRoof)
			{
				Renderer wagonRenderer = firstRendererGO.GetComponent<Renderer>();
				Material[] materials = wagonRenderer.materials;
				materials[0].SetColor("_EmissiveColor", m_TunnelEmissiveColor);
				wagonRenderer.materials = materials;

				Renderer wagonRenderer2 = secondRendererGO.GetComponent<Renderer>();
				materials = wagonRenderer2.materials;
				materials[1].SetColor("_EmissiveColor", m_TunnelEmissiveColor);
			}

			if (TunnelLight != null)
			{
				TunnelLight.SetActive(true);
			}
		}

		/// <summary>
		/// Undoes SetTunnelLighting. It gives the existing materials the night or day emissive
		/// colour, using the same three-environment night test as Initialize, and turns TunnelLight
		/// off.
		/// </summary>
		public void SetEnvironmentLighting()
		{
			// Dynamically generate roof lighting
			if (!m_WagonTemplate.isLocomotive && m_WagonTemplate.hasRoof)
			{
				Renderer wagonRenderer = firstRendererGO.GetComponent<Renderer>();
				Material[] materials = wagonRenderer.materials;
				if (Game.Instance.Setup.CurrentGameEnvironment == EEnvironment.NightClearSky ||
					Game.Instance.Setup.CurrentGameEnvironment == EEnvironment.NightRainy ||
					Game.Instance.Setup.CurrentGameEnvironment == EEnvironment.NightThunder)
				{
					materials[0].SetColor("_EmissiveColor", m_NightEmissiveColor);
				}
				else
				{
					materials[0].SetColor("_EmissiveColor", m_NormalEmissiveColor);
				}
				wagonRenderer.materials = materials;

				Renderer wagonRenderer2 = secondRendererGO.GetComponent<Renderer>();
				materials = wagonRenderer2.materials;
				if (Game.Instance.Setup.CurrentGameEnvironment == EEnvironment.NightClearSky ||
					Game.Instance.Setup.CurrentGameEnvironment == EEnvironment.NightRainy ||
					Game.Instance.Setup.CurrentGameEnvironment == EEnvironment.NightThunder)
				{
					materials[1].SetColor("_EmissiveColor", m_NightEmissiveColor);
				}
				else
				{
					materials[1].SetColor("_EmissiveColor", m_NormalEmissiveColor);
				}
			}

			if (TunnelLight != null)
			{
				TunnelLight.SetActive(false);
			}
		}

		/// <summary>
		/// Rebuilds a wagon from saved data. The template is looked up by ID through
		/// TemplateManager, and every saved loot is recreated. Roof lighting is not applied here.
		/// </summary>
		public void Initialize(WagonData data)
		{
			Data = new WagonData();
			Data.TemplateID = data.TemplateID;
			if (!string.IsNullOrEmpty(Data.TemplateID)) m_WagonTemplate = BelmeZa.MonoSingleton<TemplateManager>.Instance.GetTemplate<TWagon>(Data.TemplateID);

			BaseInit();
	
			// Each saved entry is copied into a new LootData. AddLoot then adds these copies to
			// the fresh Data.Loots, not the entries of the passed data.
			CreateInitialLoot(data.Loots);
			CreateGatlingGunFromTemplate();
		}

		/// <summary>
		/// Recreates all loot, cluster, depth and worker dictionaries. Each call therefore starts
		/// from empty collections.
		/// </summary>
		private void BaseInit()
		{
			// Initialize dictionaries
			Loots = new Dictionary<EWagonHeightLayer, Dictionary<ELootType, List<Loot>>>()
			{
				{ EWagonHeightLayer.Inside, new Dictionary<ELootType, List<Loot>>() },
				{ EWagonHeightLayer.Roof, new Dictionary<ELootType, List<Loot>>() }
			};
			mLootContainers = new Dictionary<EWagonHeightLayer, Dictionary<ELootType, LootCluster>>()
			{
				{ EWagonHeightLayer.Inside, new Dictionary<ELootType, LootCluster>() },
				{ EWagonHeightLayer.Roof, new Dictionary<ELootType, LootCluster>() }
			};
			mWagonDepths = new Dictionary<EWagonDepthLayer, Transform>()
			{
				{ EWagonDepthLayer.Loot, LootDepth },
				{ EWagonDepthLayer.Front, FrontCharacterDepth },
				{ EWagonDepthLayer.Back, BackCharacterDepth },
				{ EWagonDepthLayer.Hostage, HostageDepth }
			};
			mLootContainerParents = new Dictionary<EWagonHeightLayer, GameObject>()
			{
				{ EWagonHeightLayer.Inside, BaseLootContainer },
				{ EWagonHeightLayer.Roof, RoofLootContainer }
			};
			// Both floor containers sit halfway between the two position extremes in x, at loot
			// depth in z, and at base or roof height. For example, extremes at x 2 and 8 put them
			// at x 5.
			mLootContainerParents[EWagonHeightLayer.Inside].transform.position = new Vector3((PositionLeftExtreme.position.x + PositionRightExtreme.position.x) / 2f, WagonBaseHeight.position.y, LootDepth.position.z);
			mLootContainerParents[EWagonHeightLayer.Roof].transform.position = new Vector3((PositionLeftExtreme.position.x + PositionRightExtreme.position.x) / 2f, WagonRoofHeight.position.y, LootDepth.position.z);
			// Each of the four workers spans the same left and right extremes and differs only in
			// depth and floor height.
			mDispositionWorkers = new Dictionary<EWagonHeightLayer, Dictionary<EWagonDepthLayer, DispositionWorker>>()
			{
				{ EWagonHeightLayer.Inside, new Dictionary<EWagonDepthLayer, DispositionWorker>() { { EWagonDepthLayer.Front, new DispositionWorker() }, { EWagonDepthLayer.Back, new DispositionWorker() } } },
				{ EWagonHeightLayer.Roof, new Dictionary<EWagonDepthLayer, DispositionWorker>() { { EWagonDepthLayer.Front, new DispositionWorker() }, { EWagonDepthLayer.Back, new DispositionWorker() } } }
			};
			mDispositionWorkers[EWagonHeightLayer.Inside][EWagonDepthLayer.Front].Initialize(PositionLeftExtreme, PositionRightExtreme, mWagonDepths[EWagonDepthLayer.Front], WagonBaseHeight);
			mDispositionWorkers[EWagonHeightLayer.Inside][EWagonDepthLayer.Back].Initialize(PositionLeftExtreme, PositionRightExtreme, mWagonDepths[EWagonDepthLayer.Back], WagonBaseHeight);
			mDispositionWorkers[EWagonHeightLayer.Roof][EWagonDepthLayer.Front].Initialize(PositionLeftExtreme, PositionRightExtreme, mWagonDepths[EWagonDepthLayer.Front], WagonRoofHeight);
			mDispositionWorkers[EWagonHeightLayer.Roof][EWagonDepthLayer.Back].Initialize(PositionLeftExtreme, PositionRightExtreme, mWagonDepths[EWagonDepthLayer.Back], WagonRoofHeight);

			// Create a container for each Loot type per height
			foreach (EWagonHeightLayer height in new[] { EWagonHeightLayer.Inside, EWagonHeightLayer.Roof })
			{
				if (height == EWagonHeightLayer.Character || height == EWagonHeightLayer.Under) continue;

				// Every loot type except None gets an empty list and a new child object named
				// after the type plus " container", which carries a LootCluster. The object is
				// parented under its floor's container and keeps its world position.
				foreach (ELootType lootType in System.Enum.GetValues(typeof(ELootType)))
				{
					if (lootType == ELootType.None) continue;

					Loots[height].Add(lootType, new List<Loot>());
					mLootContainers[height].Add(lootType, new GameObject(lootType + " container").AddComponent<LootCluster>());
					mLootContainers[height][lootType].transform.SetParent(mLootContainerParents[height].transform, true);
				}
			}
		}

		/// <summary>
		/// Returns false if the wagon already has a gun or the prefab lacks a GatlinGun component.
		/// The flag and direction are set before the prefab is instantiated.
		/// </summary>
		public bool SpawnGatlingGun(ESide direction)
		{
			if (HasGatlingGun)
				return false;
			m_hasGatlingGun = true;
			m_gatlingGunDirection = direction;
			BelmeZa.RData gatlingPrefabRdata = BelmeZa.RData.FromPath(m_WagonTemplate.gatlingGunPrefabPath, typeof (GameObject));
			GatlingGun = (Instantiate(gatlingPrefabRdata.target) as GameObject).GetComponent<GatlinGun>();
			if (GatlingGun == null)
				return false;
			// Zeroed local position and rotation make the gun take the exact pose of the left or
			// right slot.
			GatlingGun.transform.SetParent(m_gatlingGunDirection == ESide.Left ? GatlingGunPositionLeft : GatlingGunPositionRight);
			GatlingGun.transform.localPosition = Vector3.zero;
			GatlingGun.transform.localEulerAngles = Vector3.zero;
			return true;
		}

		/// <summary>
		/// Clears the gun flag first, so SpawnGatlingGun's early return does not block a template
		/// gun.
		/// </summary>
		private void CreateGatlingGunFromTemplate()
		{
			if (m_WagonTemplate == null)
			{
				Debug.LogError("Wagon template is null. Cannot create gatling gun");
				return;
			}
			m_hasGatlingGun = false;
			if (!m_WagonTemplate.hasGatlingGun)
				return;
			// Transform to ESide
			ESide gatlingGunSide = m_WagonTemplate.isGatlingGunAimingLeft ? ESide.Left : ESide.Right;
			SpawnGatlingGun(gatlingGunSide);
		}

		/// <summary>
		/// Adds the template's bottom loot inside and its top loot on the roof.
		/// </summary>
		private void CreateInitialLoot()
		{
			if (m_WagonTemplate != null)
			{
				AddTemplateLootBundle(m_WagonTemplate.bottomLoots, EWagonHeightLayer.Inside);
				AddTemplateLootBundle(m_WagonTemplate.topLoots, EWagonHeightLayer.Roof);
			}
		}

		/// <summary>
		/// Each bundle entry creates numbLoots loot objects of its type on the given floor. A count
		/// of zero or less creates none.
		/// </summary>
		private void AddTemplateLootBundle(List<LootBundle> bundle, EWagonHeightLayer layer)
		{
			foreach (LootBundle bundleLoot in bundle)
			{
				for (int i = 0; i < bundleLoot.numbLoots; i++)
				{
					AddLoot(Loot.CreateNewLootObject(new LootData((ELootType)bundleLoot.lootType, layer)), Vector3.zero);
				}
			}
		}

		private void CreateInitialLoot(List<LootData> loots)
		{
			if (loots != null)
			{
				foreach (LootData loot in loots)
				{
					AddLoot(Loot.CreateNewLootObject(new LootData(loot.LootType, loot.LootValue, loot.Location)), Vector3.zero);
				}
			}
		}

		/// <summary>
		/// Snap mode moves clusters instantly instead of tweening them.
		/// </summary>
		public void SetUpLoot(LootData[] aLoots)
		{
			int n = aLoots.Length;
			for (int i = 0; i < n; i++)
			{
				var lLoot = Loot.CreateNewLootObject(aLoots[i]); 
				AddLoot(lLoot, Vector3.zero, true);
			}
		}

		/// <summary>
		/// The loot's own LootData decides its floor and type. A loot already in that list is
		/// ignored, so adding it twice does not double the data.
		/// </summary>
		public void AddLoot(Loot loot, Vector3 aJumpFromPos, bool snapLootAnimation = false)
		{
			if (!Loots[loot.LootData.Location][loot.LootData.LootType].Contains(loot))
			{
				loot.gameObject.transform.SetParent(mLootContainers[loot.LootData.Location][loot.LootData.LootType].transform);
				// Repositioning runs before the loot joins the list. The new type is excluded by
				// key inside RepositionAllLootContainers either way.
				if (Loots[loot.LootData.Location][loot.LootData.LootType].Count == 0)
				{
					// Reposition containers of other type when adding first required type
					RepositionAllLootContainers(loot.LootData.LootType, loot.LootData.Location, aJumpFromPos, snapLootAnimation);
				}
				Loots[loot.LootData.Location][loot.LootData.LootType].Add(loot);
				mLootContainers[loot.LootData.Location][loot.LootData.LootType].AddClusterObject(loot.gameObject, snapLootAnimation);
				// Keeps the serializable data in step with the scene lists. RemoveLoot removes the
				// same entry.
				Data.Loots.Add(loot.LootData);
			}
		}

		//Necessary for Marshal action
		public Loot FindFirstLootType(ELootType aLootType, EWagonHeightLayer aHeight = EWagonHeightLayer.Inside)
		{
			// Returns the oldest loot of that type on the floor, or null when there is none.
			if (Loots[aHeight].ContainsKey(aLootType) == false)
				return null;

			var lLootList = Loots[aHeight][aLootType];
			return lLootList.Count == 0 ? null : lLootList[0];
		}

		/// <summary>
		/// Returns the removed loot, or null if it was not in this wagon.
		/// </summary>
		public Loot RemoveLoot(Loot loot)
		{
			if (Loots[loot.LootData.Location][loot.LootData.LootType].Contains(loot))
			{
				// The loot leaves the list before the count check, so removing the last of a type
				// repacks the remaining clusters.
				Loots[loot.LootData.Location][loot.LootData.LootType].Remove(loot);
				mLootContainers[loot.LootData.Location][loot.LootData.LootType].ReleaseClusterObject(loot.gameObject);
				if (Loots[loot.LootData.Location][loot.LootData.LootType].Count == 0)
				{
					// Reposition containers of other type when removing last of a type
					RepositionAllLootContainers(ELootType.None, loot.LootData.Location, Vector3.zero);
				}
				Data.Loots.Remove(loot.LootData);
				return loot;
			}
			return null;
		}

		/// <summary>
		/// The loots are copied out first because RemoveLoot changes the very lists being walked,
		/// and changing a List during foreach throws. Returns every loot that was present.
		/// </summary>
		public List<Loot> RemoveAllLoots()
		{
			List<Loot> listLoot = new List<Loot>();
			foreach (var lootPerWagon in Loots.Values)
			{
				foreach (var loots in lootPerWagon.Values)
				{
					listLoot.AddRange(loots);
				}
			}

			for (int i = 0; i < listLoot.Count; i++)
			{
				RemoveLoot(listLoot[i]);
			}

			return listLoot;
		}

		public Loot RemoveLoot(LootData data)
		{
			// Matches by type, floor and value only, so the first loot of equal value is removed;
			// a miss returns null.
			Loot loot = Loots[data.Location][data.LootType].Find(delegate (Loot x) { return x.LootData.LootValue == data.LootValue; });
			return loot == null ? null : RemoveLoot(loot);
		}

		/// <summary>
		/// Same value-based match as RemoveLoot(LootData), but nothing is removed.
		/// </summary>
		public Loot GetLoot(LootData data)
		{
			Loot loot = Loots[data.Location][data.LootType].Find(delegate (Loot x) { return x.LootData.LootValue == data.LootValue; });
			return loot;
		}

		//Shouldn't use this on loot, but use AddLoot instead, this is only use for Marshal
		public void SetLootParent(Loot aLoot, EWagonHeightLayer aHeight)
		{
			// Only reparents. Loots and Data.Loots are not updated.
			aLoot.transform.SetParent(mLootContainers[aHeight][aLoot.LootData.LootType].transform);
		}

		/// <summary>
		/// Calls RemoveObject on all four workers, so the character is removed wherever it was
		/// placed.
		/// </summary>
		public void CompletelyRemoveDesperadoFromWagon(GameObject aCharacterToRemove)
		{
			foreach (var levelDispositionWorkers in mDispositionWorkers)
			{
				foreach (var dispositionWorkers in levelDispositionWorkers.Value)
				{
					dispositionWorkers.Value.RemoveObject(aCharacterToRemove, false, true);
				}
			}
		}

		/// <summary>
		/// Does nothing for floors other than Inside and Roof.
		/// </summary>
		public void AddDesperadoToWagon(GameObject aCharacterToAdd, EWagonHeightLayer aHeight, EWagonDepthLayer aDepth, float aTime, bool aTeleportCharacter = false, Action aCallback = null)
		{
			if (aHeight == EWagonHeightLayer.Inside || aHeight == EWagonHeightLayer.Roof)
            {
                // A teleported character is placed at the worker's middle position and added with
                // zero time.
                if (aTeleportCharacter)
                {
                    aCharacterToAdd.transform.position = mDispositionWorkers[aHeight][aDepth].MiddlePosition;
                }
                mDispositionWorkers[aHeight][aDepth].AddObject(aCharacterToAdd, (aTeleportCharacter ? 0 : aTime), aCallback, false);
				// The character is parented under the wagon with its world position kept, then
				// given unit scale.
				aCharacterToAdd.transform.SetParent(transform, true);
				aCharacterToAdd.transform.localScale = Vector3.one;
            }
		}

		/// <summary>
		/// Removes the character from its worker, then forces it to the given index. Snap mode uses
		/// zero time.
		/// </summary>
		public void RepositionDesperado(GameObject aCharacterToMove, EWagonHeightLayer aHeight, EWagonDepthLayer aDepth, int newPosition, float aTime, Action aCallback = null, bool aSnapAnimation = false,
		                                     bool aRepositionAllObject = true)
		{
			if (aHeight == EWagonHeightLayer.Inside || aHeight == EWagonHeightLayer.Roof)
			{
				RemoveDesperadoFromWagon(aCharacterToMove, aHeight, aDepth, aSnapAnimation, aRepositionAllObject);
				mDispositionWorkers[aHeight][aDepth].ForceObjectAtIndex(aCharacterToMove, newPosition, (aSnapAnimation ? 0 : aTime), aCallback);
			}
		}

		/// <summary>
		/// Returns the worker's result, or -1 for any floor other than Inside and Roof.
		/// </summary>
		public int RemoveDesperadoFromWagon(GameObject aCharacterToRemove, EWagonHeightLayer aHeight, EWagonDepthLayer aDepth, bool aSnapAnimation = false, bool aRepositionAllObject = true)
		{
			if (aHeight == EWagonHeightLayer.Inside || aHeight == EWagonHeightLayer.Roof)
			{
				return mDispositionWorkers[aHeight][aDepth].RemoveObject(aCharacterToRemove.gameObject, aSnapAnimation, aRepositionAllObject);
			}
			return -1;
		}

        public bool HasLootOnFloor(EWagonHeightLayer aFloor)
        {
			if (aFloor == EWagonHeightLayer.Inside || aFloor == EWagonHeightLayer.Roof)
            {
                // Only briefcases, gems, pouches and whiskey count here, unlike
                // GetOrderedLootType.
                return Loots[aFloor][ELootType.Briefcase].Count > 0 || Loots[aFloor][ELootType.Gem].Count > 0 || Loots[aFloor][ELootType.Pouch].Count > 0 || Loots[aFloor][ELootType.Whiskey].Count > 0;
            }
            return false;
        }

		/// <summary>
		/// Spreads the non-empty clusters of one floor evenly between the position extremes.
		/// aNewContainer is the type being added, or None after a removal.
		/// </summary>
		private void RepositionAllLootContainers(ELootType aNewContainer, EWagonHeightLayer aFloor, Vector3 aJumpFromPos, bool snapLootAnimation = false)
		{
			foreach (var floorLootCluster in mLootContainers)
			{
				if (floorLootCluster.Key != aFloor)
					continue;

				// Retrieve active clusters
				var lLootClusterList = new List<GameObject>();
				// The new type is skipped here, so it can be placed on its own below.
				foreach (var loots in Loots[floorLootCluster.Key])
				{
					if (loots.Key == aNewContainer)
						continue;

					if (loots.Value.Count > 0)
						lLootClusterList.Add(floorLootCluster.Value[loots.Key].gameObject);
				}

				// With no other active cluster, the new one is centred. After a removal that
				// empties the floor, every cluster snaps back to the floor container. Otherwise
				// the active clusters are sorted by x and the new one is inserted at Count / 2.
				// For example, two active clusters put it at index 1, in the middle.
				if (lLootClusterList.Count == 0)
				{
					// No active clusters , center on new loot cluster
					if (aNewContainer != ELootType.None)
						lLootClusterList.Add(floorLootCluster.Value[aNewContainer].gameObject);
					else
					{
						foreach (var value in floorLootCluster.Value)
						{
							value.Value.transform.position = mLootContainerParents[floorLootCluster.Key].transform.position;
						}
						continue;
					}

				}
				else
				{
					// Sort active clusters on their x position (left to right)
					lLootClusterList = lLootClusterList.OrderBy(container => container.transform.position.x).ToList();

					// Insert new cluster position between active ones
					if (aNewContainer != ELootType.None)
						lLootClusterList.Insert(lLootClusterList.Count / 2, floorLootCluster.Value[aNewContainer].gameObject);
				}

				// Calculate new position of each cluster
				float xIncrement = Vector3.Distance(PositionLeftExtreme.position, PositionRightExtreme.position) / (lLootClusterList.Count + 1);

				// Set new position of each cluster
				for (int i = 1; i <= lLootClusterList.Count; i++)
				{
					// Spacing: the distance between extremes is split into Count + 1 gaps. For
					// example, a distance of 6 with 3 clusters gives 1.5, so they land 1.5, 3 and
					// 4.5 right of the left extreme. The type lookup is reached only when
					// aJumpFromPos is non-zero, and removals pass zero, so None is never looked
					// up.
					if (aJumpFromPos != Vector3.zero && floorLootCluster.Value[aNewContainer].gameObject == lLootClusterList[i - 1])
					{
						// Make the newly spawn loot jump from given position
						lLootClusterList[i - 1].transform.position = aJumpFromPos;
						// The new cluster starts at aJumpFromPos and does one DOTween jump of
						// power 0.5 over 1.5 seconds to its slot.
						lLootClusterList[i - 1].transform.DOJump(new Vector3(PositionLeftExtreme.position.x + i * xIncrement, mLootContainerParents[floorLootCluster.Key].transform.position.y, mLootContainerParents[floorLootCluster.Key].transform.position.z), 0.5f, 1, 1.5f);
						continue;
					}

					// Snap kills any running tween so it cannot pull the cluster away from the
					// slot it is set to.
					if (snapLootAnimation)
					{
						lLootClusterList[i - 1].transform.DOKill();
						lLootClusterList[i - 1].transform.position = new Vector3(PositionLeftExtreme.position.x + i * xIncrement, mLootContainerParents[floorLootCluster.Key].transform.position.y, mLootContainerParents[floorLootCluster.Key].transform.position.z);
						continue;
					}

					// Move the loot cluster towards reposition
					lLootClusterList[i - 1].transform.DOMove(new Vector3(PositionLeftExtreme.position.x + i * xIncrement, mLootContainerParents[floorLootCluster.Key].transform.position.y, mLootContainerParents[floorLootCluster.Key].transform.position.z), 1f);
				}
			}
		}

		private IEnumerator ExplosionFX()
		{
			m_ExplosionFX.SetActive(true);

			yield return new WaitForSeconds(2f);

			m_ExplosionFX.SetActive(false);
		}

		/// <summary>
		/// Runs as a coroutine on this component, so the effect is hidden after two seconds unless
		/// the wagon is disabled first.
		/// </summary>
		public void PlayExplosionFX()
		{
			StartCoroutine(ExplosionFX());
		}

		/// <summary>
		/// Turning the effect off and on again restarts it even if it is already playing.
		/// </summary>
		public void PlayNightTimeFX(bool aOnTop)
		{
			GameObject lParticles = aOnTop ? m_NightTimeRoofFX : m_NightTimeInsideFX;
			lParticles.SetActive(false);
			lParticles.SetActive(true);
		}

		/// <summary>
		/// Putting out fire does nothing if no fire is showing. Setting fire does nothing while the
		/// Marshal stands in this wagon.
		/// </summary>
		public void SetOnFire(bool aOnFire, ESide aSide = ESide.Left)
		{
			// This wagon's index in the train, compared with the Marshal's wagon index below.
			int lFlyingWagonIndex = Game.Instance.Logic.Train.Wagons.IndexOf(this);

			if(aOnFire == false)
			{
				// Reset fx if the wagon is already on fire
				if (m_FireFX.activeInHierarchy == false)
					return;

				StartCoroutine(ExtinguishFire());
				
				// Turning the effect on the chosen side off and on again restarts it.
				var lParticles = aSide == ESide.Left ? m_ExtinguishFireLeftFX : m_ExtinguishFireRightFX;
				lParticles.SetActive(false);
				lParticles.SetActive(true);
			}
			else
			{
				//don't put on fire the active wagon
				if(Game.Instance.Logic.Marshal != null 
					&& Game.Instance.Logic.Marshal.Position.WagonIndex == lFlyingWagonIndex)
				{
					return;
				}

				m_FireFX.SetActive(true);
				SoundManager.Instance.PlaySound("AMB_Story_Doc_Flames", gameObject);
			}
		}

		/// <summary>
		/// The flame sound stops at once, but the fire effect stays visible, and IsOnFire stays
		/// true, for another half second.
		/// </summary>
		private IEnumerator ExtinguishFire()
		{
			SoundManager.Instance.StopSound("AMB_Story_Doc_Flames", gameObject);

			yield return new WaitForSeconds(0.5f);
			
			m_FireFX.SetActive(false);
		}

		/// <summary>
		/// Marks the wagon detached, then starts the same slide as Reattach.
		/// </summary>
		public void Detach(float aDistance, float aSpeed, AnimationCurve aCurve, Action aCallback)
		{
			IsDetached = true;
			Move(aDistance, aSpeed, aCurve, aCallback);
		}

		public void Reattach(float aDistance, float aSpeed, AnimationCurve aCurve, Action aCallback)
		{
			IsDetached = false;
			Move(aDistance, aSpeed, aCurve, aCallback);
		}

		/// <summary>
		/// Sets up the slide that Update plays. A positive distance moves the wagon toward negative
		/// x. The duration is the absolute distance divided by speed: for example, 4 units at speed
		/// 2 take 2 seconds. Calling it again during a slide restarts from the current position.
		/// </summary>
		public void Move(float aDistance, float aSpeed, AnimationCurve aCurve, Action aCallback)
		{
			m_StartMovePos = transform.position;
			m_EndMovePos = m_StartMovePos - new Vector3(aDistance, 0, 0);
			m_MoveDuration = Mathf.Abs(aDistance)/aSpeed;
			m_MoveTimeElapsed = 0;
			m_DetachCurve = aCurve;
			m_Callback = aCallback;
		}

		/// <summary>
		/// Plays the clip named "DoorOpen" followed by the side name, on the door at the aDoorSide
		/// index. Nothing happens if the wagon has no doors or a door is already open.
		/// </summary>
		public void OpenDoor(ESide aDoorSide, ESide aOpenSide)
		{
			if (m_Door.Count == 0 || m_IsDoorOpen)
			{
				return;
			}

			SoundManager.Instance.PlaySound("SFX_Action_door_open");
			m_Door[(int)aDoorSide].Play("DoorOpen" + aOpenSide);
			m_LastOpenSide[aDoorSide] = aOpenSide;
			m_IsDoorOpen = true;
		}

		/// <summary>
		/// Plays the close clip for the side this door last opened toward.
		/// </summary>
		public void CloseDoor(ESide aDoorSide)
		{
			if (m_Door.Count == 0 || !m_IsDoorOpen)
			{
				return;
			}

			SoundManager.Instance.PlaySound("SFX_Action_door_close");
			m_Door[(int)aDoorSide].Play("DoorClose" + m_LastOpenSide[aDoorSide]);
			m_IsDoorOpen = false;
		}

		/// <summary>
		/// Builds two joined door actions for moving between wagons. If the destination index is
		/// higher, the start wagon's Left door and the destination's Right door open toward Left.
		/// Otherwise the sides are reversed. The two actions pass 0.05 and 0.2 as their last
		/// argument.
		/// </summary>
		public static CharacterActionSequence GetMoveCharOpenDoorSequence(int aStartWagonIndex, int aDestWagonIndex)
		{
			CharacterActionSequence lAction = new CharacterActionSequence();

			ESide lOpenDoor = aStartWagonIndex < aDestWagonIndex ? ESide.Left : ESide.Right;
			lAction.Append(new WagonDoorAction(Game.Instance.Logic.Train.Wagons[aStartWagonIndex], lOpenDoor, lOpenDoor, 0.05f));

			ESide lStartDoorSide = lOpenDoor == ESide.Left ? ESide.Right : ESide.Left;
			lAction.Join(new WagonDoorAction(Game.Instance.Logic.Train.Wagons[aDestWagonIndex], lStartDoorSide, lOpenDoor, 0.2f), string.Empty);

			return lAction;
		}

		/// <summary>
		/// A single action on the Left door of the given wagon.
		/// </summary>
		public static CharacterActionSequence GetAngryMarshalOpenFirstDoorSequence(int aWagonIndex)
		{
			CharacterActionSequence lAction = new CharacterActionSequence();

			ESide lOpenDoor = ESide.Left;
			lAction.Append(new WagonDoorAction(Game.Instance.Logic.Train.Wagons[aWagonIndex], lOpenDoor, lOpenDoor, 0.2f));

			return lAction;
		}

		/// <summary>
		/// Only the start wagon's door, with its side chosen by direction as in
		/// GetMoveCharOpenDoorSequence.
		/// </summary>
		public static CharacterActionSequence GetMarshalOpenFirstDoorSequence(int aStartWagonIndex, int aDestWagonIndex)
		{
			CharacterActionSequence lAction = new CharacterActionSequence();

			ESide lOpenDoor = aStartWagonIndex < aDestWagonIndex ? ESide.Left : ESide.Right;
			lAction.Append(new WagonDoorAction(Game.Instance.Logic.Train.Wagons[aStartWagonIndex], lOpenDoor, lOpenDoor, 0.2f));

			return lAction;
		}

		/// <summary>
		/// Opens the Left door toward Left, with 0 as the last argument.
		/// </summary>
		public static CharacterActionSequence GetClimbUpOpenDoorSequence(int aWagonIndex)
		{
			CharacterActionSequence lAction = new CharacterActionSequence();

			lAction.Append(new WagonDoorAction(Game.Instance.Logic.Train.Wagons[aWagonIndex], ESide.Left, ESide.Left, 0));

			return lAction;
		}

		/// <summary>
		/// Opens the Left door toward Right, with 0.75 as the last argument.
		/// </summary>
		public static CharacterActionSequence GetClimbDownOpenDoorSequence(int aWagonIndex)
		{
			CharacterActionSequence lAction = new CharacterActionSequence();

			lAction.Append(new WagonDoorAction(Game.Instance.Logic.Train.Wagons[aWagonIndex], ESide.Left, ESide.Right, 0.75f));

			return lAction;
		}

		/// <summary>
		/// Idle once elapsed time passes the duration. Each frame it adds deltaTime and places the
		/// wagon along the curve. The curve input is clamped so the last frame evaluates exactly at
		/// 1.
		/// </summary>
		void Update()
		{
			if (m_MoveTimeElapsed > m_MoveDuration)
			{
				return;
			}

			m_MoveTimeElapsed += Time.deltaTime;
			transform.position = Vector3.Lerp(m_StartMovePos, m_EndMovePos, m_DetachCurve.Evaluate(Mathf.Clamp(m_MoveTimeElapsed, 0, m_MoveDuration) / m_MoveDuration));

			// This is true only on the frame that crosses the duration, because the early return
			// blocks later frames. The camera middle point is reset before the callback runs.
			if (m_MoveTimeElapsed > m_MoveDuration && m_Callback != null)
			{
				CameraUtils.GameplayCamera.FocusTarget.ResetMiddlePoint();
				m_Callback();
			}
		}
	}
}
