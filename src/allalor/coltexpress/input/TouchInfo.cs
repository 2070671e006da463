/*
 * Holds the state of one touch for input handling: its ID, raycast hits, GUI status, timing,
 * screen positions and per-frame phase flags. All fields are public and are filled in by other
 * code; only the ID and the hit buffer are set here.
 */
extern alias FrimaToolsAlias;
using BelmeZa;
using FrimaToolsAlias::FrimaTools;
using System.Collections.Generic;
using UnityEngine;

namespace allalor.coltexpress.input
{
    public class TouchInfo
    {
        public int m_TouchID;
        public RaycastHit m_ObjectHit;
        public const int MAX_HIT_COUNT = 32;
        /// <summary>
        /// Fixed buffer of MAX_HIT_COUNT entries, allocated once in the constructor; only the first
        /// m_ObjectsHitCount entries are valid.
        /// </summary>
        public RaycastHit[] m_ObjectsHit;
        public int m_ObjectsHitCount;
        public EInputSelectionOrder HighestSelectionOrder;
        public List<GameObject> HighestSelectionOrderObjects;
        public List<ClickDetector> ClickDetectorObjects = new List<ClickDetector>();
        public bool m_TouchingInteractiveObject = false;
        public bool m_HasStartedOverGUI;
        public bool m_IsOverGUI;
        public GameObject m_UIHit;
        public GameObject m_NGUIUnderInput;
        public bool m_Released;
        public bool m_DoubleTap;
        public float m_LastTapDownRecorded;
        public float m_TimeTouch;
        public float m_ScreenDistanceTraveled;
        public Vector3 m_ScreenPosStart;
        public Vector3 m_ScreenPosCur;
        public Vector3 m_ScreenPosDelta;
        public Vector3 m_ScreenPosLast;
        public GameObject m_StartedOn;
        public GameObject m_LastObjectHit;
        public bool m_WasHeldDown;
        public bool m_IsClick;
        public bool m_IsDown;
        public bool m_IsUp;
        public bool m_IsMove;
        public bool m_IsHeldDown;

        public TouchInfo( int aTouchId )
        {
            m_TouchID = aTouchId;
            m_ObjectsHit = new RaycastHit[MAX_HIT_COUNT];
        }

        /// <summary>
        /// Straight-line screen distance between the start and current positions; for example,
        /// (0,0,0) to (3,4,0) gives 5.
        /// </summary>
        public float DistanceFromStartPos
        {
            get
            {
                return Vector3.Distance( m_ScreenPosStart, m_ScreenPosCur );
            }
        }

        /// <summary>
        /// HighestSelectionOrderObjects is not created here, so it must be assigned before this is
        /// called, or the call throws.
        /// </summary>
        public bool IsHighestOrderObject( GameObject targetObj )
        {
            return HighestSelectionOrderObjects.Contains( targetObj );
        }
    }
}
