/*
 * Builds the train from the setup's wagon templates, one wagon per frame, and coordinates
 * whole-train effects on those wagons: sliding the train off screen, spreading fire, and detaching
 * or reattaching the rear wagons. Game timers are reset in Awake and advanced every Update. The
 * off-screen slide is driven from LateUpdate through the
 * m_StartMovePos/m_EndMovePos/m_MoveDuration fields that MoveTrainOffScreen fills in. A detach
 * records its distance and a count of pending wagons, and the listeners fire only after the last
 * wagon reports back. Officer and deputy lookups read positions from the shared game logic
 * singleton rather than from the wagons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PlayRealDTO;
using com.garrarel.coltexpress.templates.Train;
using BelmeZa;
using System;

namespace com.garrarel.coltexpress {

  public class Train : MonoBehaviour, IContentInitializer {
    public Wagon Locomotive { get; private set; }
    public List<Wagon> Wagons { get; private set; }

    public float TrainInstantiationProgress { get; private set; }

    private float m_LastDetachDist = 0;
    /// <summary>
    /// Number of wagons whose detach animation has not yet reported back; DetachWagon sets it and
    /// DetachWagonDone counts it down.
    /// </summary>
    private int m_PendingDetachCount = 0;

    /// <summary>
    /// Returns -1 for an empty train, so callers can test it before indexing Wagons.
    /// </summary>
    public int LastWagonIndex {
      get {
        if (Wagons.Count == 0) {
          return -1;
        }

        return Wagons.Count - 1;
      }

    }

    /// <summary>
    /// Curves and speed handed to each wagon's Detach/Reattach; TrainExitCurve shapes the
    /// off-screen slide.
    /// </summary>
    public AnimationCurve m_DetachCurve;
    public AnimationCurve m_ReattachCurve;
    public float m_SplitTrainSpeed = 5.0f;
    public float m_UnhookDist = 25.0f;
    public AnimationCurve TrainExitCurve;

    public bool IsInstantiated {
      get { return TrainInstantiationProgress >= 1.0f; }
    }
    // Event
    public System.Action<int> OnDetachWagon;
    public Action m_DetachWagonCallback;

    /// <summary>
    /// State for the off-screen slide. m_MoveTimeElapsed starts at 1 while m_MoveDuration defaults
    /// to 0, so LateUpdate does nothing until MoveTrainOffScreen starts a move.
    /// </summary>
    private Vector3 m_StartMovePos;
    private Vector3 m_EndMovePos;
    private float m_MoveDuration;
    private float m_MoveTimeElapsed = 1.0f;
    Action m_Callback;

    WaitForEndOfFrame CoroutineWaitEndOfFrame;

    private void Awake() {
      Wagons = new List<Wagon>();
      CoroutineWaitEndOfFrame = new WaitForEndOfFrame();
      // Both timers restart when the train is created; Update then adds unscaled time to the
      // active timer and scaled time to the gameplay timer.
      MonoSingleton<Game>.Instance.GameTimeActive           = 0.0f;
      MonoSingleton<Game>.Instance.GameTimeGameplay       = 0.0f;
    }

    private void Update() {
      MonoSingleton<Game>.Instance.GameTimeActive         += Time.unscaledDeltaTime;
      MonoSingleton<Game>.Instance.GameTimeGameplay        += Time.deltaTime;
      Cheats();
    }

    private void LateUpdate() {
      if (m_MoveTimeElapsed > m_MoveDuration) {
        return;
      }

      m_MoveTimeElapsed += Time.deltaTime;

      // Clamping keeps the curve input within 0..1, so the final frame lands exactly on
      // m_EndMovePos even when the elapsed time overshoots.
      transform.position = Vector3.Lerp(m_StartMovePos, m_EndMovePos, TrainExitCurve.Evaluate(
          Mathf.Clamp(m_MoveTimeElapsed, 0.0f, m_MoveDuration) / m_MoveDuration));

      // Once the elapsed time passes the duration, the next frame returns early, so the callback
      // runs on a single frame.
      if (m_MoveTimeElapsed > m_MoveDuration && m_Callback != null) {
        m_Callback();
      }
    }

    public void MoveTrainOffScreen(Action aCallback = null) {
      Debug.Log("Train.MoveTrainOffScreen()");
      m_StartMovePos = transform.position;
      // The slide distance is 1.5 times the span between the first and last front hooks. For
      // example, hooks at x=0 and x=-40 move the train +60 on x over 5 seconds. At least one wagon
      // is required.
      m_EndMovePos = m_StartMovePos + new Vector3(1.5f * Mathf.Abs(Wagons[0].FrontHook.position.x - Wagons[LastWagonIndex].FrontHook.position.x), 0, 0);
      m_MoveDuration = 5.0f;
      m_MoveTimeElapsed = 0.0f;
      m_Callback = aCallback;
    }

    public void SpawnGatlingGunOnWagon(int aWagonindex) {
      var wagon = MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagonindex];
      // Picks the gun side from the wagon's position in the game logic's train. With 5 wagons,
      // index 1 gives 4 > 1 and so Left, while index 3 gives 2 > 3, which is false, and so Right.
      var wagonTrainIndexFromEnd = MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count - aWagonindex;
      if (wagonTrainIndexFromEnd > aWagonindex) {
        wagon.SpawnGatlingGun(ESide.Left);
      } else {
        wagon.SpawnGatlingGun(ESide.Right);
      }
    }

    private void OnDestroy() {
      foreach (var wagon in Wagons) {
        Destroy(wagon);
      }
    }

    /// <summary>
    /// Coroutine that takes one frame per template. Each new wagon keeps its world position under
    /// this transform, and from the second wagon on its front hook is placed on the previous
    /// wagon's back hook. Locomotive stays null until the first wagon has been initialized after
    /// its end-of-frame wait.
    /// </summary>
    public IEnumerator Initialize() {
      Locomotive = null;
      for (int i = 0; i < MonoSingleton<Game>.Instance.Setup.TrainWagonTemplates.Count; i++) {
        var currentWagonTemplate = MonoSingleton<Game>.Instance.Setup.TrainWagonTemplates[i];
        var resource = RData.FromPath(currentWagonTemplate.prefabPath, typeof(GameObject));
        var currentWagon = (Instantiate(resource.target as GameObject) as GameObject).GetComponent<Wagon>();
        currentWagon.transform.SetParent(gameObject.transform, true);

        currentWagon.FrontHook.transform.position = (i == 0) ? currentWagon.FrontHook.transform.position : Wagons[Wagons.Count - 1].BackHook.transform.position;
        Wagons.Add(currentWagon);

        yield return CoroutineWaitEndOfFrame;
        currentWagon.Initialize(currentWagonTemplate);
        if (i == 0) {
          Locomotive = currentWagon;
        }
      }
    }

    /// <summary>
    /// Uses the extremes facing each other: the right extreme of the higher index and the left
    /// extreme of the lower. Equal indices give that wagon's bottom-left extreme, and any
    /// out-of-range index returns Vector3.zero.
    /// </summary>
    public Vector3 GetWagonsMiddlePoint(int wagonIndex1, int wagonIndex2) {
      if (wagonIndex1.IsBetweenInclusive(0, Wagons.Count - 1) && wagonIndex2.IsBetweenInclusive(0, Wagons.Count - 1)) {
        Vector3 extremePosition1 = (wagonIndex1 > wagonIndex2) ? Wagons[wagonIndex1].BottomRightExtreme.position : Wagons[wagonIndex1].BottomLeftExtreme.position;
        Vector3 extremePosition2 = (wagonIndex2 > wagonIndex1) ? Wagons[wagonIndex2].BottomRightExtreme.position : Wagons[wagonIndex2].BottomLeftExtreme.position;
        return (extremePosition1 + extremePosition2) / 2.0f;
      } else {
        return Vector3.zero;
      }
    }

    public int GetWagonWithDynamite() {
      // Index of the first wagon whose loot includes dynamite, or -1 when none does.
      return Wagons.FindIndex(w => w.Data.Loots.Find(l => l.LootType == ELootType.Dynamite) != null);
    }

    public bool WagonHasDeputy(int aWagonIndex) {
      // True when a deputy is either on the roof or inside the wagon; the marshal is not checked
      // here.
      return WagonHasDeputy(aWagonIndex, true) || WagonHasDeputy(aWagonIndex, false);
    }

    public void SetTunnelLightingOnWagons() {
      foreach (Wagon wagon in Wagons) {
        wagon.SetTunnelLighting();
      }
    }

    public void SetEnvironmentLightingOnWagons() {
      foreach (Wagon wagon in Wagons) {
        wagon.SetEnvironmentLighting();
      }
    }

    /// <summary>
    /// The marshal counts only for the Inside floor, while deputies must match both the wagon index
    /// and the floor.
    /// </summary>
    public List<BaseController> GetOfficer(int aWagonIndex, EWagonHeightLayer aFloor) {
      GameLogic logic = MonoSingleton<Game>.Instance.Logic;
      List<BaseController> result = new List<BaseController>();
      if (logic.Marshal != null) {
        if (logic.Marshal.Position.WagonIndex == aWagonIndex && aFloor == EWagonHeightLayer.Inside) {
          result.Add(MonoSingleton<Game>.Instance.Logic.Marshal as BaseController);
        }
      }
      for (int i = 0; i < logic.Deputies.Count; ++i) {
        if (logic.Deputies[i].Position.WagonIndex != aWagonIndex) {
          continue;
        }
        if (logic.Deputies[i].Position.Floor != aFloor) {
          continue;
        }
        result.Add(logic.Deputies[i] as BaseController);
      }
      return result;
    }

    public bool WagonHasDeputy(int aWagonIndex, bool aIsOnTop) {
      GameLogic logic = MonoSingleton<Game>.Instance.Logic;
      for (int i = 0; i < logic.Deputies.Count; ++i) {
        if (logic.Deputies[i].Position.WagonIndex != aWagonIndex) {
          continue;
        }
        if (logic.Deputies[i].Position.IsOnTop != aIsOnTop) {
          continue;
        }
        return true;
      }
      return false;
    }
        
    public bool WagonIndexIsOnTrain(int aWagonIndex) {
      return aWagonIndex >= 0 && aWagonIndex < Wagons.Count;
    }

    public void PlayNightTimeFX(CharacterPosition aController) {
      Wagons[aController.WagonIndex].PlayNightTimeFX(aController.IsOnTop);
    }

    /// <summary>
    /// Sets on fire the in-range neighbours (index ±1) of every burning wagon. With 5 wagons and 1
    /// and 2 burning, the targets are the distinct set {0, 2, 1, 3}. If there are no targets, the
    /// callback runs at once and no sequence is built.
    /// </summary>
    public void SpreadFire(Action aCallback) {
      int wagonCount = Wagons.Count;
      List<int> wagonsAlreadyOnFire = new List<int>();
      for (int i = 0; i < wagonCount; i++) {
        if (Wagons[i].IsOnFire == false) {
          continue;
        }
        wagonsAlreadyOnFire.Add(i);
      }

      List<int> wagonsToSetOnFire = new List<int>();
      for (int i = 0; i < wagonsAlreadyOnFire.Count; i++) {
        int[] indexes = new int[] {
          wagonsAlreadyOnFire[i] - 1,
          wagonsAlreadyOnFire[i] + 1,
        };

        foreach (int index in indexes) {
          if (index < 0 || index >= wagonCount) {
            continue;
          }
          wagonsToSetOnFire.Add(index);
        }
      }

      wagonsToSetOnFire = wagonsToSetOnFire.Distinct().ToList();
      if (wagonsToSetOnFire.Count == 0) {
        if (aCallback != null) {
          aCallback.Invoke();
        }
        return;
      }

      var sequence = new CharacterActionSequence(aCallback);

      // Burning wagons and targets are both passed to the camera; if ShowWagonsOnScreen returns
      // true, the ignition step gets zero wait instead of 1 second.
      List<int> sortedWagonIndexes = new List<int>();
      sortedWagonIndexes.AddRange(wagonsToSetOnFire);
      sortedWagonIndexes.AddRange(wagonsAlreadyOnFire);

      float actionDuration = 1.0f;
      if (CameraUtils.GameplayCamera.ShowWagonsOnScreen(sortedWagonIndexes, false, sortedWagonIndexes.Count <= 1 ? 1 : 0)) {
        actionDuration = 0.0f;
      }

      sequence.Append(new WaitCharacterAction(actionDuration, () => {
            foreach (int index in wagonsToSetOnFire) {
              MonoSingleton<Game>.Instance.Logic.Train.Wagons[index].SetOnFire(true, ESide.Left);
            }
          }, true));

      // Pause of 2 seconds after the fires are lit, before the sequence completes.
      sequence.Append(new WaitCharacterAction(2.0f, null, true));
      sequence.Execute();
    }

    public bool IsAnyWagonOnFire() {
      for (int i = 0, m = Wagons.Count; i < m; i++) {
        if (Wagons[i].IsOnFire == false) {
          continue;
        }
        return true;
      }
      return false;
    }

    public bool IsAnyWagonDetached() {
      for (int i = 0, m = Wagons.Count; i < m; i++) {
        if (Wagons[i].IsDetached == false) {
          continue;
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Detaches aWagonIndex and every wagon behind it. With 6 wagons and index 4, two wagons detach
    /// and the counter starts at 2. A new call replaces any stored callback and the distance that
    /// ReattachWagon will reuse.
    /// </summary>
    public void DetachWagon(int aWagonIndex, float aDistance, System.Action aCallBack = null) {
      m_DetachWagonCallback = aCallBack;
      m_PendingDetachCount = Wagons.Count - aWagonIndex;
      for (int i = aWagonIndex; i < Wagons.Count; ++i) {
        Wagons[i].Detach(aDistance, m_SplitTrainSpeed, m_DetachCurve, DetachWagonDone);
      }
      m_LastDetachDist = aDistance;
      MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Story_Doc_Unhook");
    }

    /// <summary>
    /// Runs once per wagon; only the final report fires OnDetachWagon for each detached index and
    /// then the stored callback.
    /// </summary>
    void DetachWagonDone() {
      if (--m_PendingDetachCount > 0) {
        return;
      }
      if (OnDetachWagon != null) { 
        for (int i = 0; i < Wagons.Count; ++i) {
          if (Wagons[i].IsDetached) {
            OnDetachWagon(i);
          }
        }
      }

      if (m_DetachWagonCallback != null) {
        m_DetachWagonCallback();
      }
    }

    /// <summary>
    /// Calls Reattach on wagons whose IsDetached is false, using the distance of the last detach.
    /// </summary>
    public void ReattachWagon() {
      for (int i = 0; i < Wagons.Count; ++i) {
        if (Wagons[i].IsDetached) {
          continue;
        }
        Wagons[i].Reattach(m_LastDetachDist, m_SplitTrainSpeed, m_ReattachCurve, ReattachWagonDone);
      }
    }

    /// <summary>
    /// Clears every IsDetached flag and plays the reattach sound each time any of those wagons
    /// reports back.
    /// </summary>
    void ReattachWagonDone() {
      for (int i = 0; i < Wagons.Count; ++i) {
        if (Wagons[i].IsDetached == false) {
          continue;
        }
        Wagons[i].IsDetached = false;
      }
      MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Story_Doc_Brake_reattach");
    }

    public bool IsWagonDetatching() {
      for (int i = 0, m = Wagons.Count; i < m; i++) {
        if (Wagons[i].IsDetatching == false) {
          continue;
        }
        return true;
      }
      return false;
    }

    void Cheats() {}
  }
}
