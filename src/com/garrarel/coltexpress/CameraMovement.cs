/*
 * Drives the gameplay camera over a train of wagons by keeping it at an offset from a
 * CameraFocusTarget, with the offset, look-at height and field of view read from tables keyed by
 * depth, an int equal to how many wagons beyond one must fit on screen. Initialize is a coroutine
 * that builds those tables, measuring each depth by stepping the camera back until the needed
 * wagons fit, then subscribes to input and round events and sets mIsInitialized. A pinch either
 * drives the offset directly (TwoTouch) or, on release, queues one zoom step that ZoomInputUpdate
 * applies on the next Update. LateUpdate then eases position, look-at and FOV toward the current
 * depth, while callers pick views through ShowWagonsOnScreen, ForceCameraFocus and the
 * ForceChangeDepth overloads.
 */
using com.garrarel.coltexpress;
using BelmeZa;
using allalor.coltexpress.input;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using System.Collections;

namespace com.garrarel.coltexpress
{
  public class CameraMovement : MonoBehaviour, IContentInitializer
  {
    #region Events

    /// <summary>
    /// Raised by the CurrentDepthLayer setter with the new depth index, and only when the value
    /// actually changes.
    /// </summary>
    public System.Action<int> OnCameraDepthChanged;
    /// <summary>
    /// Raised once, at the end of the Initialize coroutine, just before mIsInitialized is set.
    /// </summary>
    public System.Action OnInitialized;
    public System.Action OnTapHoldStart;
    public System.Action OnTapHoldEnd;

    private void RaiseOnInitialized()
    {
      if (OnInitialized != null)
        OnInitialized();
    }

    #endregion

    #region Fields

    public CameraFocusTarget FocusTarget;

    public float ZoomSpeed;
    /// <summary>
    /// World heights for the camera at the close, mid and far depths; Initialize turns them into
    /// offsets relative to the focus target's y.
    /// </summary>
    public float LowHeight = 1f;
    public float MidHeight = 3f;
    public float HighHeight = 5f;

    public float CloseFOV = 15f;
    public float MidFOV = 30f;
    public float FarFOV = 45f;

    /// <summary>
    /// Look-at heights per depth; Initialize also stores them relative to the focus target's y.
    /// </summary>
    public float CloseFocusTargetY = 2.9f;
    public float MidFocusTargetY = 2.9f;
    public float FarFocusTargetY = 2.9f;

    /// <summary>
    /// Minimum summed travel of the two fingers, as reported by TouchInfo.DistanceFromStartPos, for
    /// a released pinch to count as a zoom step in OnInputUp.
    /// </summary>
    public float ZoomCameraThreshold = 50f;

    public Camera Camera;
    [SerializeField]
    public bool m_IsActive = false;
    bool m_FingerIsHeld = false;
    public Camera ActionButtonCamera;

    /// <summary>
    /// These four tables share one key space: depth indexes from 0 up to the wagon count minus one.
    /// The Z table is filled by the measuring loop in Initialize, and the other three from the
    /// inspector values.
    /// </summary>
    private Dictionary<int, float> mPositionLayerZValues;
    private Dictionary<int, float> mPositionLayerYValues;
    private Dictionary<int, float> mCameraFocusLookAtPositions;
    private Dictionary<int, float> mFOVValues;
    /// <summary>
    /// Depth index currently shown; 2 matches the Mid entry that Initialize puts in
    /// CameraDepthIndexes.
    /// </summary>
    private int mCurrentDepthLayer = 2;
    private float mLastTouchDistance = 0f;
    /// <summary>
    /// The target is what the camera eases toward in Default mode; the current offset is what
    /// LateUpdate actually adds to the focus target's position.
    /// </summary>
    private Vector3 mTargetOffset;
    private Vector3 mCurrentOffset;
    private float m_CurrentLookAt;
    /// <summary>
    /// Tutorial flag checked by ZoomInputUpdate and OnInputUp, and separate from m_BlockCameraZoom,
    /// which BlockAllCameraInput sets.
    /// </summary>
    private bool m_TUTORIAL_BlockCameraZoom = false;
    private bool m_BlockCameraZoom = false;
    private bool mIsInitialized = false;

    // Finger Zoom Support
    float m_InitialFingerDistance = 0f;
    /// <summary>
    /// Current distance in screen pixels between the two touches; OnInputMove clamps it so the
    /// TwoTouch interpolation factor in LateUpdate stays within 0 to 1.
    /// </summary>
    float m_CurrentFingerDistance = 0f;

    ECameraDepthLayer mPreviousCameraDepthBeforeZoomOut = ECameraDepthLayer.Mid;
    /// <summary>
    /// Screen point where the last pinch started, used by ZoomInputUpdate to pick the wagon nearest
    /// the pinch when zooming in.
    /// </summary>
    Vector3 m_ZoomFingerPosition = Vector3.zero;
    /// <summary>
    /// Half the screen diagonal, set in Awake; the far end of the spread-fingers range when zooming
    /// in from Far.
    /// </summary>
    float m_MaxFingerDistance = 1f;

    /// <summary>
    /// Set to +1 or -1 when a pinch ends and read once by GetScrollDirection, which then clears it.
    /// </summary>
    private float mMobileZoomSpeedDirection;//Since we can't use the GetAxis with the mouse wheel on mobile platforms

    /// <summary>
    /// The last ShowWagonsOnScreen request, used to tell repeated requests apart and to replay the
    /// view on zoom in; Update clears it during the scheming phase.
    /// </summary>
    private ShowWagonsObj m_LastObjPosition = null;
    private ECameraZoomType m_ZoomType = ECameraZoomType.Default;

    #region Public Properties

    public int SchemingPhaseView
    {
      get;
      private set;
    }

    public int CurrentDepthLayer
    {
      get { return mCurrentDepthLayer; }
      // Assigning the same value again does nothing, so OnCameraDepthChanged fires only on a real
      // change.
      private set
      {
        if (value != mCurrentDepthLayer)
        {
          mCurrentDepthLayer = value;
          if (OnCameraDepthChanged != null)
            OnCameraDepthChanged(value);
        }
      }
    }

    /// <summary>
    /// Replaced in Initialize, which maps Close to 0, Mid to 2 and Far to the last wagon index; any
    /// lookup before that throws because the dictionary is empty.
    /// </summary>
    public Dictionary<ECameraDepthLayer, int> CameraDepthIndexes = new Dictionary<ECameraDepthLayer, int>();

    public bool IsActive
    {
      get
      {
        return m_IsActive;
      }
      
      set
      {
        m_IsActive = value;
      }
    }
    #endregion Public Properties

    #endregion Fields

    #region Unity Init Functions

    void Awake()
    {
      if (!Camera)
        Camera = GetComponent<Camera>();

      // Registers this camera under the Gameplay category, which is how ZoomInputUpdate later
      // reaches it through CameraUtils.GameplayCamera; OnDestroy undoes this.
      CameraUtils.RegisterCamera(ECameraCategoryType.Gameplay, Camera, false);
      m_ZoomType = ECameraZoomType.Default;
      // Half the screen in each axis, as a vector length. For a 1920x1080 screen that is (960,
      // 540), about 1101 pixels.
      m_MaxFingerDistance = new Vector2(Screen.width / 2, Screen.height / 2).magnitude;
    }

    #endregion Unity Init Functions

    #region Unity Loop Functions

    void Start()
    {
      mCurrentOffset = mTargetOffset = Vector3.zero;
      // Keeps the camera at the focus target's x and z at LowHeight until Initialize has built the
      // depth tables.
      transform.position = new Vector3(FocusTarget.transform.position.x, LowHeight, FocusTarget.transform.position.z);
      mIsInitialized = false;
      m_IsActive = false;
    }

    void Update()
    {
      if (!mIsInitialized)
        return;

      if (m_IsActive == false)
        return; 

      // Zoom input and the scheming-phase reset run only once initialization is done, the camera
      // is active and the game is running.
      if (MonoSingleton<Game>.Instance.GameIsRunning == false)
        return;

      ZoomInputUpdate();

      // Check if we should be switching back to Scheming mode
      if (MonoSingleton<Game>.IsInstantiated)
      {
        if (MonoSingleton<Game>.Instance.Logic != null && ((MonoSingleton<Game>.Instance.Logic.CurrentRound != null) &&
            (MonoSingleton<Game>.Instance.Logic.CurrentRound.CurrentPhase == ERoundPhase.Scheming)))
        {
          // Forgets the last shown-wagon request each frame in scheming, so the next
          // ShowWagonsOnScreen after scheming always reports a new request.
          m_LastObjPosition = null;
        }
      }
    }

    void OnDestroy()
    {
      CameraUtils.UnregisterCamera(ECameraCategoryType.Gameplay);
      Camera = null;

      // Removes the handlers that Initialize added, and only when the input manager still exists.
      if (MonoSingleton<InputManager>.IsInstantiated)
      {
        MonoSingleton<InputManager>.Instance.OnUp -= OnInputUp;
        MonoSingleton<InputManager>.Instance.OnMove -= OnInputMove;
        MonoSingleton<InputManager>.Instance.OnDown -= OnInputDown;
      }
    }
    #endregion Unity Loop Functions

    #region Update Dependent Functions
    /// <summary>
    /// Snapshot of one ShowWagonsOnScreen request: the wagon indexes (deduplicated and sorted),
    /// whether the roof was focused, and the extra depth.
    /// </summary>
    private class ShowWagonsObj
    {
      public List<int> WagonsToShow = new List<int>();
      public bool FocusRoof;
      public int ExtraWagonsToShow;

      public ShowWagonsObj(List<int> aWagonsToShow, bool aFocusRoof, int aExtraWagonsToShow)
      {
        WagonsToShow = aWagonsToShow;
        FocusRoof = aFocusRoof;
        ExtraWagonsToShow = aExtraWagonsToShow;
      }
    }

    /// <summary>
    /// Default eases toward the table values for the current depth, while TwoTouch sets the offset
    /// straight from finger distance.
    /// </summary>
    private enum ECameraZoomType
    {
      Default = 0,
      TwoTouch = 1,
    }

    // Update is called once per frame
    void LateUpdate()
    {
      // Returns early only when the camera is neither initialized nor active; LateUpdate reads the
      // depth tables, which exist only after Initialize has built them.
      if (!mIsInitialized && !m_IsActive)
        return;

      if (FocusTarget)
      {
        // The focus target is updated first so the camera offset below is applied to its position
        // for this frame.
        FocusTarget.ControlledLateUpdate();

        switch (m_ZoomType)
        {
          case ECameraZoomType.Default:
            {
              mTargetOffset.y = mPositionLayerYValues[CurrentDepthLayer];
              mTargetOffset.z = mPositionLayerZValues[CurrentDepthLayer];

              // Eases a fraction ZoomSpeed*deltaTime of the remaining gap each frame; for example
              // ZoomSpeed 5 at 0.02 s per frame closes 10% of the gap.
              mCurrentOffset = Vector3.Lerp(mCurrentOffset, mTargetOffset, ZoomSpeed * Time.deltaTime);

            }
            break;
          case ECameraZoomType.TwoTouch:
            {

              // Only Mid and Far respond to a pinch, and both current and target offsets are set
              // outright, with no easing. At Mid, moving fingers together zooms out: start 400 px,
              // now 100 px gives t = 0.75 of the way from Mid to Far.
              if (CurrentDepthLayer == CameraDepthIndexes[ECameraDepthLayer.Mid])
              {
                var t = (m_InitialFingerDistance - m_CurrentFingerDistance) / (m_InitialFingerDistance);
                mCurrentOffset.y = mTargetOffset.y = Mathf.Lerp(mPositionLayerYValues[CameraDepthIndexes[ECameraDepthLayer.Mid]], mPositionLayerYValues[CameraDepthIndexes[ECameraDepthLayer.Far]], t);
                mCurrentOffset.z = mTargetOffset.z = Mathf.Lerp(mPositionLayerZValues[CameraDepthIndexes[ECameraDepthLayer.Mid]], mPositionLayerZValues[CameraDepthIndexes[ECameraDepthLayer.Far]], t);
              }
              else if (CurrentDepthLayer == CameraDepthIndexes[ECameraDepthLayer.Far])
              {
                // At Far, spreading the fingers zooms in: start 300 px, now 700 px and a maximum
                // of 1101 px give t = 400/801, about 0.5 of the way back toward Mid.
                var t = (m_CurrentFingerDistance - m_InitialFingerDistance) / (m_MaxFingerDistance - m_InitialFingerDistance);
                mCurrentOffset.y = mTargetOffset.y = Mathf.Lerp(mPositionLayerYValues[CameraDepthIndexes[ECameraDepthLayer.Far]], mPositionLayerYValues[CameraDepthIndexes[ECameraDepthLayer.Mid]], t);
                mCurrentOffset.z = mTargetOffset.z = Mathf.Lerp(mPositionLayerZValues[CameraDepthIndexes[ECameraDepthLayer.Far]], mPositionLayerZValues[CameraDepthIndexes[ECameraDepthLayer.Mid]], t);
              }
            }
            break;
        }


        // The camera never offsets sideways, so the focus target alone sets the horizontal
        // position.
        mCurrentOffset.x = mTargetOffset.x = 0;
        // FOV

        Camera.fieldOfView = Mathf.Lerp(Camera.fieldOfView, mFOVValues[CurrentDepthLayer], ZoomSpeed * Time.deltaTime);
        // The action-button camera copies the gameplay FOV so both cameras keep the same framing.
        ActionButtonCamera.fieldOfView = Camera.fieldOfView; //Update the orthographic size

        transform.position = FocusTarget.transform.position + mCurrentOffset;

        m_CurrentLookAt = Mathf.Lerp(m_CurrentLookAt, mCameraFocusLookAtPositions[CurrentDepthLayer], ZoomSpeed * Time.deltaTime);

        // Looks at a point straight ahead in x, at the focus target's z, with a height that is
        // eased separately so tilt changes smoothly between depths.
        transform.LookAt(new Vector3(transform.position.x, m_CurrentLookAt + FocusTarget.transform.position.y, FocusTarget.transform.position.z));
      }
    }

    /// <summary>
    /// Coroutine to run once FocusTarget and the game's train exist. It builds the per-depth
    /// tables, measures the distance needed to fit each number of wagons, then hooks up input and
    /// round events. The dictionary initializers need the keys 0, 2 and the last wagon index to
    /// differ, which holds when the train has at least four wagons.
    /// </summary>
    public IEnumerator Initialize()
    {
      mPositionLayerZValues = new Dictionary<int, float>();
      CameraDepthIndexes = new Dictionary<ECameraDepthLayer, int>()
      {
        {ECameraDepthLayer.Close, 0},
        {ECameraDepthLayer.Mid, 2},
        {ECameraDepthLayer.Far, Game.Instance.Logic.Train.Wagons.Count - 1}
      };

      SchemingPhaseView = CameraDepthIndexes[ECameraDepthLayer.Mid];

      mFOVValues = new Dictionary<int, float>()
      {
        {0, CloseFOV},
        {2, MidFOV},
        {Game.Instance.Logic.Train.Wagons.Count - 1, FarFOV}
      };

      // Depth 1 gets the midpoint of the Close and Mid FOVs: with the defaults, (15 + 30) / 2 =
      // 22.5.
      mFOVValues.Add(1, (mFOVValues[0] + mFOVValues[2]) / 2f);

      ECameraDepthLayer[] positionLayers = Enum.GetValues(typeof(ECameraDepthLayer)).OfType<ECameraDepthLayer>().ToArray();

      WaitForEndOfFrame coroutineWait = new WaitForEndOfFrame();

      Vector3 bottomLeftViewportPoint = Vector3.zero;
      Vector3 bottomRightViewportPoint = Vector3.zero;
      Vector3 topLeftViewportPoint = Vector3.zero;
      Vector3 topRightViewportPoint = Vector3.zero;

      // Waits one end of frame before FocusTarget.Initialize, so the focus position it sets is the
      // one the height tables are measured against.
      yield return coroutineWait;

      FocusTarget.Initialize(this);

      // Heights and look-at values are stored relative to the focus target, because LateUpdate
      // adds the focus target's position back on; depth 1 shares the Mid values.
      mPositionLayerYValues = new Dictionary<int, float>()
      {
        {0, LowHeight - FocusTarget.transform.position.y},
        {1, MidHeight - FocusTarget.transform.position.y},
        {2, MidHeight - FocusTarget.transform.position.y},
        {Game.Instance.Logic.Train.Wagons.Count - 1, HighHeight - FocusTarget.transform.position.y }
      };

      mCameraFocusLookAtPositions = new Dictionary<int, float>()
      {
        {0, CloseFocusTargetY - FocusTarget.transform.position.y},
        {1, MidFocusTargetY - FocusTarget.transform.position.y },
        {2, MidFocusTargetY - FocusTarget.transform.position.y},
        {Game.Instance.Logic.Train.Wagons.Count - 1, FarFocusTargetY - FocusTarget.transform.position.y }
      };

      // Fills the depths between Mid and Far, which exist only when the train has more than four
      // wagons.
      for (int i = 3; i < Game.Instance.Logic.Train.Wagons.Count - 1; i++)
      {

        var percentage = (i - 2) / (Game.Instance.Logic.Train.Wagons.Count - 3);
        mPositionLayerYValues.Add(i, (percentage * ((mPositionLayerYValues[2] + mPositionLayerYValues[Game.Instance.Logic.Train.Wagons.Count-1]) / 2f))+ mPositionLayerYValues[2]);
        mCameraFocusLookAtPositions.Add(i, (percentage * ((mCameraFocusLookAtPositions[2] + mCameraFocusLookAtPositions[Game.Instance.Logic.Train.Wagons.Count - 1]) / 2f)) + mCameraFocusLookAtPositions[2]);
        mFOVValues.Add(i, percentage * ((mFOVValues[2] + mPositionLayerYValues[Game.Instance.Logic.Train.Wagons.Count - 1]) / 2f) + mFOVValues[2]);
        
      }

      //We set the camera initial position based on the first and last wagon
      var wagons = Game.Instance.Logic.Train.Wagons;
      this.gameObject.transform.position = FocusTarget.transform.position;
      
      var train = Game.Instance.Logic.Train;
      var numbWagons = train.Wagons.Count;

      int index = 0;
      // For each depth index, centres the camera between the last wagon and the wagon index steps
      // before it, then steps it back one unit per pass until all four outer corners of those two
      // wagons project inside the viewport and in front of the camera.
      while (index < wagons.Count)
      {
        int maxWagonIndex = numbWagons - 1;
        int minWagonIndex = maxWagonIndex - index;

        var leftWagon = train.Wagons[maxWagonIndex];
        var rightWagon = train.Wagons[minWagonIndex];

        // The FOV is set to the value for this depth so that the distance measured matches what
        // LateUpdate will later use.
        Camera.fieldOfView = mFOVValues[index];


        this.gameObject.transform.position = new Vector3(((train.Wagons[maxWagonIndex].BottomLeftExtreme.position.x + train.Wagons[minWagonIndex].BottomRightExtreme.position.x) / 2f),
                                                         mPositionLayerYValues[index] + FocusTarget.transform.position.y,
                                                         this.gameObject.transform.position.z);
        
        // Aims at CloseFocusTargetY in world height for every depth during measuring.
        this.transform.LookAt(new Vector3(this.gameObject.transform.position.x, CloseFocusTargetY, FocusTarget.transform.position.z));
        
        // Waits to the end of the frame after moving the camera, before projecting the wagon
        // corners.
        yield return coroutineWait;
        bottomLeftViewportPoint = Camera.WorldToViewportPoint(leftWagon.BottomLeftExtreme.position);
        bottomRightViewportPoint = Camera.WorldToViewportPoint(rightWagon.BottomRightExtreme.position);
        topLeftViewportPoint = Camera.WorldToViewportPoint(leftWagon.TopLeftExtreme.position);
        topRightViewportPoint = Camera.WorldToViewportPoint(rightWagon.TopRightExtreme.position);

        if (bottomLeftViewportPoint.x >= 0 && bottomLeftViewportPoint.x <= 1 && 
            bottomLeftViewportPoint.y >= 0 && bottomLeftViewportPoint.y <= 1 && 
            bottomLeftViewportPoint.z > 0 &&  

            bottomRightViewportPoint.x >= 0 && bottomRightViewportPoint.x <= 1 &&
            bottomRightViewportPoint.y >= 0 && bottomRightViewportPoint.y <= 1 &&
            bottomRightViewportPoint.z > 0 &&
            
            topLeftViewportPoint.x >= 0 && topLeftViewportPoint.x <= 1 &&
            topLeftViewportPoint.y >= 0 && topLeftViewportPoint.y <= 1 &&
            topLeftViewportPoint.z > 0 &&
            
            topRightViewportPoint.x >= 0 && topRightViewportPoint.x <= 1 &&
            topRightViewportPoint.y >= 0 && topRightViewportPoint.y <= 1 &&
            topRightViewportPoint.z > 0
            )
        {
          //all the corners are visible, store the depth for this number of wagons and go on with the next one
          mPositionLayerZValues.Add(index, this.gameObject.transform.position.z - FocusTarget.transform.position.z);
          // After a depth is stored, the camera returns to the focus target and the step below
          // still runs, so each new depth starts one unit behind it.
          this.gameObject.transform.position = FocusTarget.transform.position;
          index++;
        }

        this.gameObject.transform.position -= Vector3.forward; //Move back until the wagons fit on screen
        
        yield return coroutineWait;

      }


      CreateCheats();
      
      // Starts the target offset at the Far depth and HighHeight; LateUpdate zeroes x before use.
      mTargetOffset = new Vector3(FocusTarget.transform.position.x, HighHeight - FocusTarget.transform.position.y, mPositionLayerZValues[CameraDepthIndexes[ECameraDepthLayer.Far]]);      
      m_CurrentLookAt = mCameraFocusLookAtPositions[CurrentDepthLayer];

      MonoSingleton<InputManager>.Instance.OnUp += OnInputUp;
      MonoSingleton<InputManager>.Instance.OnMove += OnInputMove;
      MonoSingleton<InputManager>.Instance.OnDown += OnInputDown;

      RaiseOnInitialized();

      mIsInitialized = true;
      // Each round start refocuses the camera on the selected character through
      // OnRoundStartedHandler.
      Game.Instance.Logic.RoundStarted += OnRoundStartedHandler;
    }

    private void OnRoundStartedHandler(Round aRound)
    {
      // Input is unblocked first; ForceCameraFocus does nothing while the zoom block is set or the
      // camera is at Far.
      UnblockAllCameraInput();

      CharacterPosition lPosition = Game.Instance.Logic.Desperados[Game.Instance.Setup.SelectedCharacter].Position;
      // Falls back to the last wagon when the selected character has no position.
      int lWagonIndex = Game.Instance.Logic.Train.LastWagonIndex;
      if (lPosition != null)
        lWagonIndex = lPosition.WagonIndex;
      ForceCameraFocus(lWagonIndex, ECameraDepthLayer.Mid);
    }

    // this is needed when entering the wagon floor directly and not through the Wagon push, because no depth change is triggered in this situation.
    public void SaveSchemingCurrentView()
    {
      SchemingPhaseView = CurrentDepthLayer;
    }

    public void BlockAllCameraInput()
    {
      m_BlockCameraZoom = true;
      FocusTarget.BlockAllInputs();
      // Also leaves pinch mode, so LateUpdate goes back to easing toward the table values.
      m_ZoomType = ECameraZoomType.Default;
    }

    public void UnblockAllCameraInput()
    {
      m_BlockCameraZoom = false;
      FocusTarget.UnblockAllInputs();
    }

    public void ForceChangeDepth(ECameraDepthLayer aNewDepth)
    {
      // Goes through the property setter, so OnCameraDepthChanged fires if the depth changes.
      CurrentDepthLayer = CameraDepthIndexes[aNewDepth];
    }

    /*
     *  Shows all the wagons on screen, usefull after the scheming phase
     *  
     *  returns true if the same wagons were already requested last time
     */
    public bool ShowAllWagonsOnScreen()
    {
      // Builds the indexes 0 up to the wagon count minus one, which gives the Far depth in
      // ShowWagonsOnScreen.
      var lRange = new List<int>();
      for (int i = 0; i < MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count; i++)
      {
        lRange.Add(i);
      }

      return ShowWagonsOnScreen(lRange);
    }

    /*
     *  Shows the given wagons on screen 
     *  
     *  returns true if the same wagons were already requested last time
     */
    public bool ShowWagonsOnScreen(List<int> aWagonsToShowOnScreen, bool aShowTop = false, int aExtra = 0)
    {
      bool lObjIsSame = false;

      // An empty request returns false and leaves the stored last request unchanged.
      if (aWagonsToShowOnScreen.Count == 0)
        return lObjIsSame;

      // Normalizing before comparing makes {3,1,1} and {1,3} count as the same request.
      aWagonsToShowOnScreen = aWagonsToShowOnScreen.Distinct().ToList();
      aWagonsToShowOnScreen.Sort();

      if (m_LastObjPosition != null)
      {
        lObjIsSame = (m_LastObjPosition.FocusRoof == aShowTop && m_LastObjPosition.ExtraWagonsToShow == aExtra && m_LastObjPosition.WagonsToShow.SequenceEqual(aWagonsToShowOnScreen));
      }
      
      // The new request is stored even when the camera will not move, so a later zoom in can
      // replay it.
      m_LastObjPosition = new ShowWagonsObj(aWagonsToShowOnScreen, aShowTop, aExtra);
      if (m_FingerIsHeld)
        return lObjIsSame;
      int lFirstWagon = aWagonsToShowOnScreen[0];
      int lLastWagon = aWagonsToShowOnScreen[aWagonsToShowOnScreen.Count - 1];
      if (lFirstWagon == lLastWagon )
      {
        SetCameraFocus(aExtra, lFirstWagon, aShowTop);
      }
      else
      {

        // Several wagons: the depth is their span plus aExtra, and the focus is the midpoint. For
        // wagons 1 and 3 with aExtra 0, the depth is 2 and the focus is wagon 2.0.
        var averagePosition = (float)(lLastWagon + lFirstWagon) / 2;
        SetCameraFocus(lLastWagon - lFirstWagon + aExtra, averagePosition, aShowTop);
      }
      return lObjIsSame;
    }

    public void ForceChangeDepth(int aNewDepth)
    {
      // Clamps to the valid depth range, 0 to the wagon count minus one, before setting the
      // property.
      if (aNewDepth < 0)
        aNewDepth = 0;
      else if (aNewDepth > Game.Instance.Logic.Train.Wagons.Count - 1)
        aNewDepth = Game.Instance.Logic.Train.Wagons.Count - 1;

      CurrentDepthLayer = aNewDepth;
    }

    /// <summary>
    /// aTargetWagon may be fractional (a midpoint between wagons) and is clamped to the train
    /// before the depth, height layer and focus are applied in that order.
    /// </summary>
    public void SetCameraFocus(int aNumberOfWagonsToShow, float aTargetWagon, bool aFocusTop = false)
    {
      // Clamp the camera
      if (aTargetWagon > Game.Instance.Logic.Train.LastWagonIndex)
        aTargetWagon = Game.Instance.Logic.Train.LastWagonIndex;
      if (aTargetWagon < 0)
        aTargetWagon = 0;

      ForceChangeDepth(aNumberOfWagonsToShow);

      if (aFocusTop)
        FocusTarget.SetCurrentCameraHeight(EWagonHeightLayer.Roof);
      else
        FocusTarget.SetCurrentCameraHeight(EWagonHeightLayer.Inside);

      FocusTarget.SetCameraFocus(aTargetWagon);
    }

    public void ForceCameraFocus(int aWagonIndex, ECameraDepthLayer aCameraDepth = ECameraDepthLayer.Mid, EWagonHeightLayer aCameraHeight = EWagonHeightLayer.None)
    {
      Debug.Log("CameraMovement::ForceCameraFocus()");

      // Block the camera if we are in action
      if (m_BlockCameraZoom || CameraDepthIndexes[ECameraDepthLayer.Far] == CurrentDepthLayer)
        return;

      // Set the height if necessary
      if (aCameraHeight != EWagonHeightLayer.None)
        FocusTarget.SetCurrentCameraHeight(aCameraHeight);

      FocusTarget.SetCameraFocus(aWagonIndex);
      
      // Always set the depth last
      if (CameraDepthIndexes[aCameraDepth] != CurrentDepthLayer)
        ForceChangeDepth(aCameraDepth);
    }

    public void ForceCameraFarFocus()
    {
      if (CameraDepthIndexes[ECameraDepthLayer.Far] != CurrentDepthLayer)
        ForceChangeDepth(CameraDepthIndexes[ECameraDepthLayer.Far]);
    }

    #endregion Update Dependent Functions

    public void SetTutorialCameraZoomActive(bool aBlockCameraZoom)
    {
      m_TUTORIAL_BlockCameraZoom = aBlockCameraZoom;
    }

    public void SetTutorialCameraHorizontalTranslationActive(bool aHorizontalActive)
    {
      FocusTarget.SetTutorialCameraHorizontalTranslationActive(aHorizontalActive);
    }

    public void SetTutorialCameraVerticalTranslationActive(bool aVerticalActive)
    {
      FocusTarget.SetTutorialCameraVerticalTranslationActive(aVerticalActive);
    }

    #region Helper Functions

    private void ZoomInputUpdate()
    {
      if (m_TUTORIAL_BlockCameraZoom)
        return;

      // Consumes the queued pinch direction: positive zooms in toward Mid, negative zooms out to
      // Far.
      float lScrollDirection = GetScrollDirection();

      if (lScrollDirection.ApproximatesTo(0f, 0f))
        return;

      m_ZoomType = ECameraZoomType.Default;

      if (lScrollDirection > 0)
      {
        // Zooming in only acts when the camera is deeper than Mid.
        if (CurrentDepthLayer > CameraDepthIndexes[ECameraDepthLayer.Mid])
        {
          // Check if we are in scheming phase to zoom near to a point on the screen
          if (MonoSingleton<Game>.Instance.Logic.CurrentRound.CurrentPhase == ERoundPhase.Scheming || m_LastObjPosition == null)
          {
            // Picks the wagon whose middle point on screen lies nearest the pinch midpoint, then
            // focuses it at Mid.
            int lIndex = 0;
            float lMinDist = 1e+11f;
            Train iTrain = MonoSingleton<Game>.Instance.Logic.Train;
            for (int i = 0; i < iTrain.Wagons.Count; i++)
            {
              Vector3 lMiddlePointScreen = CameraUtils.GameplayCamera.Camera.WorldToScreenPoint(iTrain.Wagons[i].MiddlePosition);
              float lDist = Vector3.Distance(m_ZoomFingerPosition, lMiddlePointScreen);
              if (lDist < lMinDist)
              {
                lMinDist = lDist;
                lIndex = i;
              }
            }

            FocusTarget.SetCameraFocus(lIndex);
            CurrentDepthLayer = CameraDepthIndexes[ECameraDepthLayer.Mid];
          }
          else
          {
            // Outside scheming, with a stored request, replays it so the camera returns to the
            // view last asked for.
            ShowWagonsOnScreen(m_LastObjPosition.WagonsToShow, m_LastObjPosition.FocusRoof, m_LastObjPosition.ExtraWagonsToShow);
          }
        }
      }
      else
      {
        if (CurrentDepthLayer < CameraDepthIndexes[ECameraDepthLayer.Far])
        {
          // Outside scheming, zooming out is allowed only in the action phase while the current
          // action belongs to the player's selected character.
          if (MonoSingleton<Game>.Instance.Logic.CurrentRound.CurrentPhase != ERoundPhase.Scheming)
          {
            if (MonoSingleton<Game>.Instance.Logic.CurrentRound.CurrentPhase == ERoundPhase.Action
              && (MonoSingleton<Game>.Instance.Logic.CurrentRound.ActionPhase.CurrentAction.Data.Owner == Game.Instance.Setup.SelectedCharacter)
)
            {
              CurrentDepthLayer = CameraDepthIndexes[ECameraDepthLayer.Far];
              FocusTarget.OnCameraDepthChange(CurrentDepthLayer);
            }
          }
          else
          {
            CurrentDepthLayer = CameraDepthIndexes[ECameraDepthLayer.Far];
            FocusTarget.OnCameraDepthChange(CurrentDepthLayer);
          }
        }
      }
    }

    /// <summary>
    /// Will return and revert to zero the mobile zoom speed value.
    /// </summary>
    private float GetScrollDirection()
    {
      // Read-and-clear, so one released pinch produces exactly one zoom step.
      float lDirection = mMobileZoomSpeedDirection;
      if (mMobileZoomSpeedDirection != 0)
      {
        mMobileZoomSpeedDirection = 0;
      }

      return lDirection;
    }
    #endregion Helper Functions

    #region Finger Input Functions

    private void OnInputUp(TouchInfo info)
    {
      if (IsActive == false)
        return;

      // A pinch is judged when a touch lifts while two are still counted; with fewer touches the
      // release is ignored.
      if (Input.touchCount < 2)
        return;
      TouchInfo lFinger1 = MonoSingleton<InputManager>.Instance.GetTouchInfo(0);
      TouchInfo lFinger2 = MonoSingleton<InputManager>.Instance.GetTouchInfo(1);

      if (lFinger1 == null || lFinger2 == null)
        return;
      
      var distance = lFinger1.DistanceFromStartPos + lFinger2.DistanceFromStartPos;

      // A small pinch only leaves pinch mode and queues no zoom step.
      if(Mathf.Abs(distance) < ZoomCameraThreshold)
      {
        m_ZoomType = ECameraZoomType.Default;
        return;
      }

      if (!m_TUTORIAL_BlockCameraZoom)
      {
        m_ZoomFingerPosition = (lFinger1.m_ScreenPosStart + lFinger2.m_ScreenPosStart) / 2f;
      }

      //Too use in case of the mobile zoom.
      mMobileZoomSpeedDirection = Vector3.Distance(lFinger1.m_ScreenPosStart, lFinger2.m_ScreenPosStart) < Vector3.Distance(lFinger1.m_ScreenPosCur, lFinger2.m_ScreenPosCur) ? 1 : -1;
    }

    private void OnInputMove(TouchInfo info)
    {
      // While pinching, tracks the live finger distance, clamped so Mid can only move toward Far
      // and Far only toward Mid.
      if (Input.touchCount >= 2)
      {
        if (m_ZoomType == ECameraZoomType.TwoTouch)
        {
          TouchInfo lFinger1 = MonoSingleton<InputManager>.Instance.GetTouchInfo(0);
          TouchInfo lFinger2 = MonoSingleton<InputManager>.Instance.GetTouchInfo(1);
          m_CurrentFingerDistance = Vector3.Distance(lFinger1.m_ScreenPosCur, lFinger2.m_ScreenPosCur);
          Debug.Log("Finger distance 1: " + m_CurrentFingerDistance);

          if (CurrentDepthLayer == CameraDepthIndexes[ECameraDepthLayer.Mid])
          {
            if (m_CurrentFingerDistance > m_InitialFingerDistance)
              m_CurrentFingerDistance = m_InitialFingerDistance;

            if (m_CurrentFingerDistance < 0)
              m_CurrentFingerDistance = 0;
          }
          else if (CurrentDepthLayer == CameraDepthIndexes[ECameraDepthLayer.Far])
          {
            if (m_CurrentFingerDistance < m_InitialFingerDistance)
              m_CurrentFingerDistance = m_InitialFingerDistance;

            if (m_CurrentFingerDistance > m_MaxFingerDistance)
              m_CurrentFingerDistance = m_MaxFingerDistance;
          }

          Debug.Log("Finger distance 2: " + m_CurrentFingerDistance);
        }
      }
    }

    void OnInputDown(TouchInfo info)
    {
      // A second touch starts pinch mode unless the camera is inactive or zoom is blocked.
      if ((IsActive == false) || (m_BlockCameraZoom))
        return;

      if (Input.touchCount >= 2)
      {
        TouchInfo lFinger1 = MonoSingleton<InputManager>.Instance.GetTouchInfo(0);
        TouchInfo lFinger2 = MonoSingleton<InputManager>.Instance.GetTouchInfo(1);
        m_CurrentFingerDistance = Vector3.Distance(lFinger1.m_ScreenPosCur, lFinger2.m_ScreenPosCur);

        // The starting distance is captured only when pinch mode begins, so later down events in
        // the same pinch keep the original reference.
        if (m_ZoomType != ECameraZoomType.TwoTouch)
        {
          m_InitialFingerDistance = m_CurrentFingerDistance;
        }

        m_ZoomType = ECameraZoomType.TwoTouch;
      }
    }

    #endregion Finger Input Functions

    #region Private Cheat Functions

    private void CreateCheats()
    {
    }
    #endregion Private Cheat Functions

    #region Public Methods

    /// <summary>
    /// Turns on or off the Camera component on this GameObject, which is not necessarily the one
    /// held in the Camera field.
    /// </summary>
    public void SetCamera(bool aEnabled)
    {
      var lCamera = GetComponent<Camera>();
      if (lCamera != null)
        lCamera.enabled = aEnabled;
    }
    #endregion Public Methods
  }
}
