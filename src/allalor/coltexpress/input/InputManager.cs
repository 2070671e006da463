/*
 * Tracks touch input frame by frame and dispatches it to listeners, and routes the Escape key to
 * back-button handlers. In LateUpdate, each Unity touch gets a TouchInfo keyed by finger id. The
 * touch is raycast against UI cameras, the main camera and the HUD camera.
 * GetHigherSelectionOrderObjects then ranks the hit objects by selection order. Global events,
 * per-order trigger delegates and ClickDetector callbacks fire from the resulting phase flags.
 * Released touches move to a separate map so the same finger id can later detect a double tap.
 * Init must run before the first LateUpdate because it fills every trigger dictionary with one
 * null slot per enum value, and the dispatch and attach code indexes those slots directly.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace allalor.coltexpress.input
{
    public class InputManager : BelmeZa.MonoSingleton<InputManager>
    {
        /// <summary>
        /// A new touch is a double tap when it begins within this many seconds of the same finger
        /// id's previous tap-down, e.g. previous at 10.00 and new at 10.20 gives 0.20 &lt;= 0.25,
        /// so true.
        /// </summary>
        private const float DoubleClickDetectionDelay = 0.25f;
        /// <summary>
        /// A touch counts as held only after its accumulated m_TimeTouch exceeds this, and only
        /// while it has travelled under 90 screen pixels in total.
        /// </summary>
        private const float HeldTouchDetectionDelay = 0.5f;

        /// <summary>
        /// Mask for the main-camera and HUD-camera raycasts whose hits feed selection ranking and
        /// m_ObjectHit.
        /// </summary>
        public LayerMask m_InteractiveObjectLayer;
        /// <summary>
        /// Mask for physics raycasts from UI cameras and for filtering the top EventSystem result
        /// by its layer.
        /// </summary>
        public LayerMask m_UILayer;
        /// <summary>
        /// Resolved from the layer named "UI" in Init, then compared with camera and collider
        /// layers to decide what counts as UI.
        /// </summary>
        private int m_UILayerIndex;

        /// <summary>
        /// Added to the origin of every ray built in this class; Reset (and so Activate) puts it
        /// back to zero.
        /// </summary>
        public Vector3 m_RaycastOffset = Vector3.zero;

        /// <summary>
        /// These four events fire for every tracked touch, whatever its selection order, and before
        /// the per-order trigger slots.
        /// </summary>
        public event Action<TouchInfo> OnDown;
        public event Action<TouchInfo> OnUp;
        public event Action<TouchInfo> OnMove;
        public event Action<TouchInfo> OnHeld;

        /// <summary>
        /// Set only during an active update, so it keeps its last value while the manager is
        /// inactive.
        /// </summary>
        private bool                                m_TouchingScreen = false;
        /// <summary>
        /// Restarted only when it has run out, and counted down at the end of every LateUpdate,
        /// even while inactive.
        /// </summary>
        private float                               m_DoubleClickTimer = 0;
        private bool                                m_Active;

        /// <summary>
        /// Live touches keyed by finger id; an entry stays here for one extra frame after its
        /// finger lifts, flagged m_Released, before LateUpdate moves it out.
        /// </summary>
        private Dictionary<int, TouchInfo>             m_TouchById = new Dictionary<int, TouchInfo>();
        /// <summary>
        /// Last released TouchInfo per finger id, read when that id reappears to carry over its
        /// last tap-down time and hit object.
        /// </summary>
        private Dictionary<int, TouchInfo>             m_ReleasedTouchInfo = new Dictionary<int, TouchInfo>();

        /// <summary>
        /// Each trigger dictionary holds one delegate slot per selection order. Up and Move call
        /// every slot. Down calls only the slot of the touch's highest order. The All variants are
        /// called once per ClickDetector hit whose order matches the key.
        /// </summary>
        private Dictionary<EInputSelectionOrder, Action<TouchInfo>> OnTouchUpTriggers;
        private Dictionary<EInputSelectionOrder, Action<TouchInfo, ClickDetector>> OnTouchUpAllTriggers;
        private Dictionary<EInputSelectionOrder, Action<TouchInfo>> OnTouchMoveTriggers;
        private Dictionary<EInputSelectionOrder, Action<TouchInfo, ClickDetector>> OnTouchMoveAllTriggers;
        private Dictionary<EInputSelectionOrder, Action<TouchInfo>> OnTouchDownTriggers;
        private Dictionary<EInputSelectionOrder, Action<TouchInfo, ClickDetector>> OnTouchDownAllTriggers;

        /// <summary>
        /// Scratch lists reused by each GetHigherSelectionOrderObjects call; the results are copied
        /// out before the next touch reuses them.
        /// </summary>
        private List<GameObject>                    mHighestOrderObjects = new List<GameObject>();
        private List<ClickDetector>                 mFoundClickDetectors = new List<ClickDetector>();

        /// <summary>
        /// Orders skipped when picking the highest order, though their detectors still reach the
        /// All triggers.
        /// </summary>
        private List<EInputSelectionOrder>			mBlockedSelectionOrders = new List<EInputSelectionOrder>();
        /// <summary>
        /// Enum names and values in the same order, so an index means the same entry in both; that
        /// index is the rank, and a larger index wins.
        /// </summary>
        private List<string>						mInputSelectionOrderNames = new List<string>();
        private List<EInputSelectionOrder>		    mInputSelectionOrderTypes = new List<EInputSelectionOrder>();

        /// <summary>
        /// The front handler gets the Escape key first; adding and bringing-first both put a
        /// handler at the front.
        /// </summary>
        private LinkedList<BackButtonHandler> m_BackButtonHandlers = new LinkedList<BackButtonHandler>();

        /// <summary>
        /// Reset() runs here with its default, so the manager starts active. The Up, Move and Down
        /// trigger maps use EnumComparer for keys, while the All maps use the default comparer.
        /// Every map gets a null entry per enum value so later indexers never miss a key, and += on
        /// a null delegate simply stores the callback.
        /// </summary>
        protected override void Init()
        {
            BlockMultitouch();
            Reset();

            mInputSelectionOrderNames = new List<string>(Enum.GetNames(typeof(EInputSelectionOrder)));
            mInputSelectionOrderTypes = Enum.GetValues(typeof(EInputSelectionOrder)).OfType<EInputSelectionOrder>().ToList();

            m_TouchById = new Dictionary<int, TouchInfo>();
            mHighestOrderObjects = new List<GameObject>();
            mFoundClickDetectors = new List<ClickDetector>();
            mBlockedSelectionOrders = new List<EInputSelectionOrder>();

            m_UILayerIndex = LayerMask.NameToLayer("UI");

            OnTouchUpTriggers = new Dictionary<EInputSelectionOrder, Action<TouchInfo>>(EnumComparer.InputOrderEnumComparer);
            OnTouchMoveTriggers = new Dictionary<EInputSelectionOrder, Action<TouchInfo>>(EnumComparer.InputOrderEnumComparer);
            OnTouchDownTriggers = new Dictionary<EInputSelectionOrder, Action<TouchInfo>>(EnumComparer.InputOrderEnumComparer);

            OnTouchUpAllTriggers = new Dictionary<EInputSelectionOrder, Action<TouchInfo, ClickDetector>>();
            OnTouchMoveAllTriggers = new Dictionary<EInputSelectionOrder, Action<TouchInfo, ClickDetector>>();
            OnTouchDownAllTriggers = new Dictionary<EInputSelectionOrder, Action<TouchInfo, ClickDetector>>();
            Enum.GetValues(typeof(EInputSelectionOrder)).Cast<EInputSelectionOrder>().ToList().ForEach((order) =>
                {
                    OnTouchUpTriggers.Add(order, null);
                    OnTouchMoveTriggers.Add(order, null);
                    OnTouchDownTriggers.Add(order, null);

                    OnTouchUpAllTriggers.Add(order, null);
                    OnTouchMoveAllTriggers.Add(order, null);
                    OnTouchDownAllTriggers.Add(order, null);
                });
        }

        /// <summary>
        /// Goes through Reset, so switching either way also clears the touching flag, the
        /// double-click timer and the raycast offset; tracked TouchInfo entries stay as they are.
        /// </summary>
        public void Activate(bool aActivate = true)
        {
            Reset(aActivate);
        }

        /// <summary>
        /// Coroutine wrapper: activates at once, then yields a single frame.
        /// </summary>
        public System.Collections.IEnumerator InitManager()
        {
            Activate(true);

            yield return null;
        }

        /// <summary>
        /// Coroutine wrapper: deactivates at once, then yields a single frame.
        /// </summary>
        public System.Collections.IEnumerator UnloadManager()
        {
            Activate(false);

            yield return null;
        }

        /// <summary>
        /// Clears only flags, the timer and the offset; the touch maps, listeners and blocked
        /// orders are left untouched.
        /// </summary>
        public void            Reset(bool aActivate = true)
        {
            m_Active = aActivate;
            m_TouchingScreen = false;
            m_DoubleClickTimer = 0;
            m_RaycastOffset = Vector3.zero;
        }

        public void AddBackButtonHandler(BackButtonHandler aBackButtonHandler)
        {
            m_BackButtonHandlers.AddFirst(aBackButtonHandler);
        }

        public void RemoveBackButtonHandler(BackButtonHandler aBackButtonHandler)
        {
            m_BackButtonHandlers.Remove(aBackButtonHandler);
        }

        /// <summary>
        /// Removing a handler that is not in the list does nothing, so this also inserts a new
        /// handler at the front.
        /// </summary>
        public void BringFirstBackButtonHandler(BackButtonHandler aBackButtonHandler)
        {
            RemoveBackButtonHandler(aBackButtonHandler);
            AddBackButtonHandler(aBackButtonHandler);
        }

        /// <summary>
        /// True only when the list is non-empty and its front entry equals the argument.
        /// </summary>
        public bool IsFirst(BackButtonHandler aBackButtonHandler)
        {
            if (m_BackButtonHandlers.Count > 0 && m_BackButtonHandlers.First.Value == aBackButtonHandler)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Escape handling runs first and ignores m_Active. Touch tracking follows in two passes:
        /// one refreshes each current touch, and one derives phases, dispatches and archives
        /// released touches.
        /// </summary>
        void LateUpdate()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                // Escape is routed only when nothing is on top of the "Transition" layer, or when
                // the top screen there is the pause menu.
                BelmeZa.UIScreen topScreen = BelmeZa.ScreenManager.Instance.GetTopScreenOnLayer("Transition");
                if (topScreen == null || topScreen is com.garrarel.coltexpress.Screen_PauseMenu)
                {
                    // Walks from the front and stops at the first handler that is enabled and
                    // active, whose button is absent or interactable, whose CanvasGroup is absent
                    // or interactable, and whose OnBackButtonPressed returns true.
                    // Short-circuiting means OnBackButtonPressed is called only on handlers that
                    // pass the earlier checks.
                    foreach (BackButtonHandler currentbackButtonHandler in m_BackButtonHandlers)
                    {

                        bool interactableScreen = true;
                        CanvasGroup screenCanvasGroup = currentbackButtonHandler.gameObject.GetComponent<CanvasGroup>();
                        if (screenCanvasGroup != null)
                        {
                            interactableScreen = screenCanvasGroup.interactable;
                        }

                        if (currentbackButtonHandler.isActiveAndEnabled && (currentbackButtonHandler.m_Button == null || currentbackButtonHandler.m_Button.interactable) && interactableScreen && currentbackButtonHandler.OnBackButtonPressed())
                        {
                            break;
                        }
                    }
                }
            }

            if (m_Active)
            {
                // Without a main camera the whole update returns here, so the double-click
                // countdown at the end is skipped for that frame too.
                if (Camera.main == null)
                {
                    return;
                }

                int touchCount = 0;
                if (Input.touchCount > 0)
                {
                    touchCount = Input.touchCount;
                    m_TouchingScreen = true;
                }
                else
                {
                    m_TouchingScreen = false;
                }

                //we have to check all touches
                for (int touchIndex = 0; touchIndex < touchCount; ++touchIndex)
                {
                    int lFingerId = 0;
                    bool lIsNewTouch = false;

                    lFingerId = Input.GetTouch(touchIndex).fingerId;

                    // The first frame a finger id is seen, a fresh TouchInfo is made; any archived
                    // one for that id supplies the previous tap time used by the double-tap test
                    // below.
                    if( ! m_TouchById.ContainsKey(lFingerId))
                    {
                        //It's a new finger - TouchBegan        
                        m_TouchById[lFingerId] = new TouchInfo(lFingerId);
                        lIsNewTouch = true;

                        if (m_ReleasedTouchInfo.ContainsKey(lFingerId))
                        {
                            m_TouchById[lFingerId].m_LastTapDownRecorded = m_ReleasedTouchInfo[lFingerId].m_LastTapDownRecorded;                            
                            // m_ObjectHit is a RaycastHit, whose transform is null when the
                            // earlier ray hit nothing, so m_LastObjectHit becomes null in that
                            // case.
                            m_TouchById[lFingerId].m_LastObjectHit = m_ReleasedTouchInfo[lFingerId].m_ObjectHit.transform == null ? null : m_ReleasedTouchInfo[lFingerId].m_ObjectHit.transform.gameObject;
                        }
                    }

                    TouchInfo individualTouchInfo = m_TouchById[lFingerId];

                    // A finger id that returns while its entry is still flagged released (the
                    // frame before removal) reuses that entry as a new touch.
                    if (individualTouchInfo.m_Released)
                    {
                        lIsNewTouch = true;
                    }

                    if (lIsNewTouch)
                    {
                        // New touches restart position, time and distance from the current
                        // position, so the first frame's delta is zero and cannot count as a move.
                        individualTouchInfo.m_IsOverGUI = false;

                        individualTouchInfo.m_ScreenPosStart = GetTouchPos(touchIndex);
                        individualTouchInfo.m_ScreenPosLast = individualTouchInfo.m_ScreenPosStart;
                        individualTouchInfo.m_ScreenPosCur = individualTouchInfo.m_ScreenPosStart;
                        individualTouchInfo.m_NGUIUnderInput = GetUIUnderInputPosition(individualTouchInfo.m_ScreenPosCur);
                        individualTouchInfo.m_ScreenPosDelta = Vector3.zero;
                        individualTouchInfo.m_TimeTouch = 0.0f;
                        individualTouchInfo.m_ScreenDistanceTraveled = 0f;
                        individualTouchInfo.m_Released = false;
                        // Compares with the stored tap-down time before overwriting it; a fresh
                        // TouchInfo with nothing archived relies on its own default for
                        // m_LastTapDownRecorded.
                        individualTouchInfo.m_DoubleTap = Time.time - individualTouchInfo.m_LastTapDownRecorded <= DoubleClickDetectionDelay;
                        individualTouchInfo.m_LastTapDownRecorded = Time.time;
                                               
                        if (m_DoubleClickTimer <= 0f)
                        {
                            m_DoubleClickTimer = DoubleClickDetectionDelay; //give the player time to click again
                        }
                    }
                    else
                    {
                        //Finger has already been identified
                        individualTouchInfo.m_IsOverGUI = false;
                        // E.g. last (100,200) and current (103,204) give delta (3,4), and 5 pixels
                        // are added to the distance travelled.
                        individualTouchInfo.m_ScreenPosLast = individualTouchInfo.m_ScreenPosCur;
                        individualTouchInfo.m_ScreenPosCur = GetTouchPos(touchIndex);
                        individualTouchInfo.m_ScreenPosDelta = individualTouchInfo.m_ScreenPosCur - individualTouchInfo.m_ScreenPosLast;
                        individualTouchInfo.m_TimeTouch += Time.deltaTime;
                        individualTouchInfo.m_ScreenDistanceTraveled += individualTouchInfo.m_ScreenPosDelta.magnitude;
                        individualTouchInfo.m_NGUIUnderInput = GetUIUnderInputPosition(individualTouchInfo.m_ScreenPosCur);
                    }

                    // Checks only cameras on the UI layer. The first camera that reports UI under
                    // the touch sets m_IsOverGUI and ends the loop. m_UIHit is written only when a
                    // UI object is found and is not cleared here.
                    foreach (Camera screencamera in Camera.allCameras)
                    {
                        if (screencamera.gameObject.layer != m_UILayerIndex)
                        {
                            continue;
                        }

                        Ray uiRay = screencamera.ScreenPointToRay(individualTouchInfo.m_ScreenPosCur);
                        uiRay.origin += m_RaycastOffset;
                        bool overUI = false;
                        RaycastHit uiHit = new RaycastHit();
                        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                        {
                            UnityEngine.EventSystems.PointerEventData ped = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                            ped.position = Input.mousePosition;
                            List<UnityEngine.EventSystems.RaycastResult> rrList = new List<UnityEngine.EventSystems.RaycastResult>();
                            UnityEngine.EventSystems.EventSystem.current.RaycastAll(ped, rrList);
                            if (rrList.Count > 0)
                            {
                                // The mask contains the layer when OR-ing its bit leaves the mask
                                // unchanged, e.g. mask 32 with layer 5 gives 32 | (1 << 5) = 32,
                                // so it matches.
                                if (m_UILayer == (m_UILayer | (1 << rrList[0].gameObject.layer)))
                                {
                                    individualTouchInfo.m_UIHit = rrList[0].gameObject;
                                }
                            }
                            overUI = true;
                        }
                        else if (Physics.Raycast(uiRay, out uiHit, 10000, m_UILayer) && uiHit.collider.gameObject.layer == m_UILayerIndex)
                        {
                            if (uiHit.transform.gameObject.tag != "IgnoreOverUI")
                            {
                                individualTouchInfo.m_UIHit = uiHit.transform.gameObject;
                                overUI = true;
                            }
                        }

                        if (overUI)
                        {
                            if (lIsNewTouch)
                            {
                                // Set only on the touch's first frame and never cleared in this
                                // class, so it reflects where the touch began.
                                individualTouchInfo.m_HasStartedOverGUI = true;
                            }

                            individualTouchInfo.m_IsOverGUI = true;
                            break;
                        }
                    }

                    // The interactive raycast runs even when the touch is over UI, so m_IsOverGUI
                    // and the object hits can both be set.
                    Ray lNewRay = Camera.main.ScreenPointToRay(individualTouchInfo.m_ScreenPosCur);
                    lNewRay.origin += m_RaycastOffset;
                    individualTouchInfo.m_ObjectsHitCount = Physics.RaycastNonAlloc(lNewRay, individualTouchInfo.m_ObjectsHit, 10000, m_InteractiveObjectLayer);
                    // HUD hits from the screen's first camera are appended after the main-camera
                    // hits, e.g. 2 main hits and 3 HUD hits fill indices 2..4 and give a count of
                    // 5.
                    BelmeZa.UIScreen gameHUDScreeen = BelmeZa.ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.GameHudScreen].m_Screen);
                    if (gameHUDScreeen != null)
                    {
                        Camera gameHUDCamera = gameHUDScreeen.m_ScreenCameras[0];
                        if (gameHUDCamera != null)
                        {
                            lNewRay = gameHUDCamera.ScreenPointToRay(individualTouchInfo.m_ScreenPosCur);
                            lNewRay.origin += m_RaycastOffset;
                            RaycastHit[] hits = new RaycastHit[TouchInfo.MAX_HIT_COUNT];
                            int hitCount = Physics.RaycastNonAlloc(lNewRay, hits, 10000, m_InteractiveObjectLayer);

                            if (hitCount > 0)
                            {
                                for( int i = hitCount - 1; i >= 0; i--)
                                {
                                    individualTouchInfo.m_ObjectsHit[individualTouchInfo.m_ObjectsHitCount + i] = hits[i];
                                }
                                individualTouchInfo.m_ObjectsHitCount += hitCount;
                            }
                        }
                    }

                    // m_ObjectHit takes the first stored hit. With no hits it keeps its old value,
                    // and only the flag is cleared.
                    if (individualTouchInfo.m_ObjectsHitCount > 0)
                    {
                       
                        individualTouchInfo.m_ObjectHit = individualTouchInfo.m_ObjectsHit[0];
                        individualTouchInfo.m_TouchingInteractiveObject = true;

                        if (lIsNewTouch)
                        {
                            // m_StartedOn is captured only on the touch's first frame, so it names
                            // the object the touch began on.
                            individualTouchInfo.m_StartedOn = individualTouchInfo.m_ObjectHit.transform.gameObject;
                        }                
                    }
                    else
                    {
                        individualTouchInfo.m_TouchingInteractiveObject = false;
                    }
                }

                //if m_TouchById.count is not zero (i.e., there are touches on the screen)
                if (m_TouchById.Count > 0)
                {
                    // First checks any touch released and removes it
                    m_TouchById.Keys.AsEnumerable().ToList().CreateListNonNull((key) =>
                    {
                        TouchInfo tI = m_TouchById[key];
                        // Release takes two frames: the first frame without the finger flags the
                        // touch, and the next frame returns its key for removal.
                        if (tI.m_Released)
                        {
                            return key;
                        }

                        if (!IsTouchingScreen(tI.m_TouchID))
                        {
                            tI.m_Released = true;
                        }

                        // m_IsHeldDown follows the current frame, but m_WasHeldDown latches true
                        // and is never reset here.
                        bool current_wasHeldDown = GetIsHeldDown(tI);

                        tI.m_IsHeldDown = current_wasHeldDown;
                        if (current_wasHeldDown)
                        {
                            tI.m_WasHeldDown = current_wasHeldDown;
                        }

                        // The phases come from Unity's phase for this finger id; a flagged touch
                        // whose finger is gone gets all three false.
                        tI.m_IsDown = GetIsDown(tI);
                        tI.m_IsUp = GetIsUp(tI);
                        tI.m_IsMove = GetIsMove(tI);

                        // Must run after the phase flags, which it reads to pick a ClickDetector
                        // callback. It must also run before dispatch, which reads
                        // HighestSelectionOrder and ClickDetectorObjects.
                        GetHigherSelectionOrderObjects(tI);

                        // Dispatch order within a frame is held, then up, then down, then move.
                        if (tI.m_IsHeldDown && OnHeld != null)
                        {
                            OnHeld(tI);
                        }

                        if (tI.m_IsUp)
                        {
                            if(OnUp != null)
                                OnUp(tI);

                            foreach (KeyValuePair<EInputSelectionOrder, Action<TouchInfo>> pair in OnTouchUpTriggers)
                            {
                                if(pair.Value != null)
                                    pair.Value(tI);
                            }

                            // ClickDetectorObjects includes detectors from blocked orders, so All
                            // triggers still fire for them.
                            for (int i = 0; i < tI.ClickDetectorObjects.Count; i++)
                            {
                                if (OnTouchUpAllTriggers.ContainsKey(tI.ClickDetectorObjects[i].SelectionOrder) && OnTouchUpAllTriggers[tI.ClickDetectorObjects[i].SelectionOrder] != null)
                                {
                                    OnTouchUpAllTriggers[tI.ClickDetectorObjects[i].SelectionOrder](tI, tI.ClickDetectorObjects[i]);
                                }
                            }
                        }

                        if (tI.m_IsDown)
                        {
                            if(OnDown != null)
                                OnDown(tI);

                            // Indexed without ContainsKey because Init filled every enum value;
                            // only the highest-order slot fires on down.
                            if (OnTouchDownTriggers[tI.HighestSelectionOrder] != null)
                            {
                                OnTouchDownTriggers[tI.HighestSelectionOrder](tI);
                            }

                            for (int i = 0; i < tI.ClickDetectorObjects.Count; i++)
                            {
                                if (OnTouchDownAllTriggers.ContainsKey(tI.ClickDetectorObjects[i].SelectionOrder) && OnTouchDownAllTriggers[tI.ClickDetectorObjects[i].SelectionOrder] != null)
                                {
                                    OnTouchDownAllTriggers[tI.ClickDetectorObjects[i].SelectionOrder](tI, tI.ClickDetectorObjects[i]);
                                }
                            }
                        }

                        if (tI.m_IsMove)
                        {
                            if(OnMove != null)
                                OnMove(tI);
                                                       
                            foreach (KeyValuePair<EInputSelectionOrder, Action<TouchInfo>> pair in OnTouchMoveTriggers)
                            {
                                if(pair.Value != null)
                                    pair.Value(tI);
                            }

                            for (int i = 0; i < tI.ClickDetectorObjects.Count; i++)
                            {
                                if (OnTouchMoveAllTriggers.ContainsKey(tI.ClickDetectorObjects[i].SelectionOrder) && OnTouchMoveAllTriggers[tI.ClickDetectorObjects[i].SelectionOrder] != null)
                                {
                                    OnTouchMoveAllTriggers[tI.ClickDetectorObjects[i].SelectionOrder](tI, tI.ClickDetectorObjects[i]);
                                }
                            }
                        }

                        return (int?)null;
                    }).ForEach((key) =>
                    {
                        //Remove the touch
                        if (m_ReleasedTouchInfo.ContainsKey(key))
                        {
                            m_ReleasedTouchInfo[key] = m_TouchById[key];
                        }
                        else
                        {
                            m_ReleasedTouchInfo.Add(key, m_TouchById[key]);
                        }

                        m_TouchById.Remove(key);
                    });
                }
            }

            
            // Runs even when inactive, since it is outside the m_Active block.
            if (m_DoubleClickTimer > 0.0f)
            {
                m_DoubleClickTimer -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Ranks each hit with a collider. The rank is the index of its ClickDetector's
        /// SelectionOrder, or, without a detector, the index of its tag among the enum names; an
        /// unknown tag gives 0. Unblocked hits with the largest rank are kept, with ties collected.
        /// E.g. ranks 1, 2, 2 keep the two rank-2 objects. Ties use the detector's TargetObject
        /// when set, but the hit that first raises the rank always adds its collider's object.
        /// </summary>
        private void GetHigherSelectionOrderObjects( TouchInfo touchInfo)
        {
            // Starting at 0 means rank-0 hits tie and are collected. With no hits, or all hits
            // blocked, the result is the first enum value with an empty list.
            int higherSelectionOrder = 0;
            mHighestOrderObjects.Clear();
            mFoundClickDetectors.Clear();
            // A new list each call, so lists stored on earlier frames or touches are not changed.
            touchInfo.ClickDetectorObjects = new List<ClickDetector>(); 

            for ( int i = 0; i < touchInfo.m_ObjectsHitCount; i++ )
            {
                ClickDetector hitObjClick = null;
                if (touchInfo.m_ObjectsHit[i].collider)
                {
                    hitObjClick = touchInfo.m_ObjectsHit[i].collider.gameObject.GetComponent<ClickDetector>();
                    int tmpOrder = hitObjClick ? mInputSelectionOrderTypes.IndexOf(hitObjClick.SelectionOrder) : mInputSelectionOrderNames.IndexOf(touchInfo.m_ObjectsHit[i].collider.gameObject.tag);
                    tmpOrder = tmpOrder == -1 ? 0 : tmpOrder;

                    if (hitObjClick != null)
                    {
                        touchInfo.ClickDetectorObjects.Add(hitObjClick);
                    }

                    // The block check comes after the detector is recorded, so blocking affects
                    // only ranking and the ClickDetector callback below.
                    if (mBlockedSelectionOrders.Contains(mInputSelectionOrderTypes[tmpOrder]))
                    {
                        continue;
                    }
                    
                    if ( tmpOrder > higherSelectionOrder )
                    {
                        higherSelectionOrder = tmpOrder;
                        mHighestOrderObjects.Clear();
                        mFoundClickDetectors.Clear();
                        mHighestOrderObjects.Add(touchInfo.m_ObjectsHit[i].collider.gameObject);
                        if (hitObjClick)
                        {
                            mFoundClickDetectors.Add(hitObjClick);
                        }
                    }
                    else if ( tmpOrder == higherSelectionOrder )
                    {
                        higherSelectionOrder = tmpOrder;
                        mHighestOrderObjects.Add((hitObjClick && hitObjClick.TargetObject != null) ? hitObjClick.TargetObject : touchInfo.m_ObjectsHit[i].collider.gameObject);
                        if (hitObjClick)
                        {
                            mFoundClickDetectors.Add(hitObjClick);
                        }
                    }
                }
            }

            touchInfo.HighestSelectionOrder = mInputSelectionOrderTypes[higherSelectionOrder];
            // Copied because mHighestOrderObjects is cleared on the next call.
            touchInfo.HighestSelectionOrderObjects = new List<GameObject>(mHighestOrderObjects);

            // At most one detector callback per touch per frame: the first top-order detector
            // accepting a current phase gets it, with down tried before up and before move. E.g. a
            // detector accepting only OnUp is skipped on a down frame, and the next detector is
            // tried.
            int loopCount = mFoundClickDetectors.Count;
            for (int i = 0; i < loopCount; ++i)
            {
                ClickDetector targetClick = mFoundClickDetectors[i];

                if ( touchInfo.m_IsDown && (targetClick.SelectionTriggers & ESelectionTriggerType.OnDown) == ESelectionTriggerType.OnDown)
                {
                    targetClick.OnTouchDown(touchInfo);
                    break;
                }
                else if ( touchInfo.m_IsUp && (targetClick.SelectionTriggers & ESelectionTriggerType.OnUp) == ESelectionTriggerType.OnUp)
                {
                    targetClick.OnTouchUp(touchInfo);
                    break;
                }
                else if (touchInfo.m_IsMove && (targetClick.SelectionTriggers & ESelectionTriggerType.OnMove) == ESelectionTriggerType.OnMove)
                {
                    targetClick.OnTouchMove(touchInfo);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the object hit by the first enabled camera, in Camera.allCameras order, whose
        /// ray meets a collider in m_UILayer; returns null when none does.
        /// </summary>
        private GameObject GetUIUnderInputPosition( Vector3 aPosition)
        {
            foreach (Camera camera in Camera.allCameras)
            {
                if (!camera.enabled)
                    continue;

                Ray ray = camera.ScreenPointToRay(aPosition);
                ray.origin += m_RaycastOffset;
                RaycastHit hit;

                if(Physics.Raycast(ray, out hit, 10000000, m_UILayer))
                {
                    return hit.transform.gameObject;
                }
            }  
        
            return null;
        }

        private bool GetIsDown(TouchInfo touchInfo)
        {
            // m_TouchID is matched against the finger ids of Input touches here, and the method
            // returns false when no touch has that finger id.
            Touch touch;
            if (TryGetTouchByFingerId(touchInfo.m_TouchID, out touch))
                return touch.phase == TouchPhase.Began;

            return false;
        }

        /// <summary>
        /// E.g. 0.6 s pressed and 40 px travelled gives true; 120 px travelled gives false however
        /// long the press.
        /// </summary>
        private bool GetIsHeldDown(TouchInfo touchInfo)
        {
            Touch touch;
            if (TryGetTouchByFingerId(touchInfo.m_TouchID, out touch))
            {
                return (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved) && touchInfo.m_TimeTouch > HeldTouchDetectionDelay && touchInfo.m_ScreenDistanceTraveled < 90;
            }

            return false;
        }

        /// <summary>
        /// True only on the frame Unity reports Ended for this finger id.
        /// </summary>
        private bool GetIsUp(TouchInfo touchInfo)
        {
            Touch touch;
            if (TryGetTouchByFingerId(touchInfo.m_TouchID, out touch))
                return touch.phase == TouchPhase.Ended;

            return false;
        }

        /// <summary>
        /// Needs the Moved phase and a non-zero delta, so a touch's first frame, whose delta is
        /// reset to zero, never counts.
        /// </summary>
        private bool GetIsMove(TouchInfo touchInfo)
        {
            Touch touch;
            if (TryGetTouchByFingerId(touchInfo.m_TouchID, out touch))
                return touch.phase == TouchPhase.Moved && touchInfo.m_ScreenPosDelta != Vector3.zero;

            return false;
        }

        /// <summary>
        /// Linear search of the current touches by finger id; when the id is absent, it outputs a
        /// default Touch and returns false.
        /// </summary>
        private bool TryGetTouchByFingerId(int aFingerId, out Touch aTouch)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch candidate = Input.GetTouch(i);
                if (candidate.fingerId == aFingerId)
                {
                    aTouch = candidate;
                    return true;
                }
            }

            aTouch = default(Touch);
            return false;
        }

        /// <summary>
        /// The argument is an index into Input's touch list, not a finger id; out of range, it logs
        /// an error and returns zero. LateUpdate passes its loop index, which is always in range.
        /// </summary>
        public Vector3 GetTouchPos( int aTouchID = 0 )
        {
            if (Input.touchCount > aTouchID)
                return Input.GetTouch(aTouchID).position;

          
            Debug.LogError("Inputmanager::GetTouchPos(" + aTouchID + ") - Invalid TouchID.");
            return Vector3.zero;
        }

        /// <summary>
        /// Looks up by finger id; released touches are absent once archived, and then this logs and
        /// returns null.
        /// </summary>
        public TouchInfo GetTouchInfo(int aTouchID = 0)
        {
            if (m_TouchById.ContainsKey(aTouchID))
            {
                return m_TouchById[aTouchID];
            }

            Debug.LogError("Inputmanager::GetTouchPos(" + aTouchID + ") - Invalid TouchID.");
            
            return null;
        }

        /// <summary>
        /// True for any phase, including Ended, while Unity still lists the finger id.
        /// </summary>
        public bool IsTouchingScreen(int aTouchID)
        {
            Touch touch;
            return TryGetTouchByFingerId(aTouchID, out touch);
        }
        
        /// <summary>
        /// Cached from the last active LateUpdate, not read live from Input.
        /// </summary>
        public bool IsTouchingScreen()
        {
            return m_TouchingScreen;
        }
        
        /// <summary>
        /// Only the three single trigger values are handled; any other value, such as a combined
        /// flag, is ignored.
        /// </summary>
        public void AttachListener(EInputSelectionOrder orderType, ESelectionTriggerType touchType, Action<TouchInfo> eventCallback)
        {
            switch (touchType)
            {
                case ESelectionTriggerType.OnUp:
                    OnTouchUpTriggers[orderType] += eventCallback;
                    break;
                case ESelectionTriggerType.OnDown:
                    OnTouchDownTriggers[orderType] += eventCallback;
                    break;
                case ESelectionTriggerType.OnMove:
                    OnTouchMoveTriggers[orderType] += eventCallback;
                    break;
            }
        }

        public void AttachTriggerAllListener(EInputSelectionOrder orderType, ESelectionTriggerType touchType, Action<TouchInfo, ClickDetector> eventCallback)
        {
            switch (touchType)
            {
                case ESelectionTriggerType.OnUp:
                    OnTouchUpAllTriggers[orderType] += eventCallback;
                    break;
                case ESelectionTriggerType.OnDown:
                    OnTouchDownAllTriggers[orderType] += eventCallback;
                    break;
                case ESelectionTriggerType.OnMove:
                    OnTouchMoveAllTriggers[orderType] += eventCallback;
                    break;
            }
        }
        
        /// <summary>
        /// Removing a callback that was never attached leaves the slot unchanged.
        /// </summary>
        public void DetachListener(EInputSelectionOrder orderType, ESelectionTriggerType touchType, Action<TouchInfo> eventCallbackToRemove)
        {
            switch (touchType)
            {
                case ESelectionTriggerType.OnUp:
                    OnTouchUpTriggers[orderType] -= eventCallbackToRemove;
                    break;
                case ESelectionTriggerType.OnDown:
                    OnTouchDownTriggers[orderType] -= eventCallbackToRemove;
                    break;
                case ESelectionTriggerType.OnMove:
                    OnTouchMoveTriggers[orderType] -= eventCallbackToRemove;
                    break;
            }
        }

        public void DetachAllTriggerListener(EInputSelectionOrder orderType, ESelectionTriggerType touchType, Action<TouchInfo, ClickDetector> eventCallbackToRemove)
        {
            switch (touchType)
            {
                case ESelectionTriggerType.OnUp:
                    OnTouchUpAllTriggers[orderType] -= eventCallbackToRemove;
                    break;
                case ESelectionTriggerType.OnDown:
                    OnTouchDownAllTriggers[orderType] -= eventCallbackToRemove;
                    break;
                case ESelectionTriggerType.OnMove:
                    OnTouchMoveAllTriggers[orderType] -= eventCallbackToRemove;
                    break;
            }
        }

        /// <summary>
        /// Blocked orders are skipped when picking the highest order, so their objects neither win
        /// nor receive ClickDetector callbacks.
        /// </summary>
        public void BlockClickDetectionOrder(EInputSelectionOrder aSelectionOrderToBlock)
        {
            mBlockedSelectionOrders.AddUnique(aSelectionOrderToBlock);
        }

        public void BlockClickDetectionOrders(List<EInputSelectionOrder> aSelectionOrdersToBlock)
        {
            mBlockedSelectionOrders.AddRangeUnique(aSelectionOrdersToBlock);
        }
        
        public void BlockAllClickDetectionOrders()
        {
            mBlockedSelectionOrders.AddRangeUnique(Enum.GetValues(typeof(EInputSelectionOrder)).Cast<EInputSelectionOrder>().ToList());
        }

        /// <summary>
        /// Removes one occurrence and does nothing when the order is not blocked.
        /// </summary>
        public void UnblockClickDetectionOrder(EInputSelectionOrder aSelectionOrderToUnblock)
        {
            mBlockedSelectionOrders.Remove(aSelectionOrderToUnblock);
        }

        public void UnblockClickDetectionOrders(List<EInputSelectionOrder> aSelectionOrdersToUnblock)
        {
            mBlockedSelectionOrders.RemoveRange(aSelectionOrdersToUnblock);
        }
        
        public void UnblockAllClickDetectionOrders()
        {
            mBlockedSelectionOrders.Clear();
        }

        /// <summary>
        /// Init calls this, so multitouch is off until UnblockMultitouch is called.
        /// </summary>
        public void BlockMultitouch()
        {
            Input.multiTouchEnabled = false;
        }

        public void UnblockMultitouch()
        {
            Input.multiTouchEnabled = true;
        }

        /// <summary>
        /// Raises only the OnUp event, with a TouchInfo for id -2. It skips the trigger maps and
        /// ClickDetectors and does not add the touch to m_TouchById.
        /// </summary>
        public void FakeUp()
        {
            if(OnUp != null)
                OnUp(new TouchInfo(-2));
        }
    }
}
