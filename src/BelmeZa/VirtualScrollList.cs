using System;
using System.Collections.Generic;
using BelmeZa.Extension.Dotnet;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// A vertical list that lays its entries out one under the other in the content and gives an
    /// item (an instance of the entry's RData prefab) only to the entries in view under the mask:
    /// an item scrolled out is pooled and reused for the next entry of the same prefab scrolled in.
    /// The content's local position is the scroll offset: at zero the first entry's top meets the
    /// mask's top, and a higher y shows the entries further down. It is the configuration, the
    /// scroller, the scroll, clamp and positioning behaviours that its drag behaviour (on the same
    /// object, set up in Awake) works with.
    /// </summary>
    public class VirtualScrollList : UnityBehaviour, IVirtualScrollListConfig, IVirtualScrollListController,
        IVirtualScrollListItemContainer, IVirtualScrollerController, IScrollBehaviour, IClampBehaviour, IPositioningBehaviour
    {
        #region Constants

        private const float DRAG_OUT_OF_BOUNDS = 100f;

        #endregion

        #region Fields

        public RectTransform m_Mask;
        public RectTransform m_Content;
        public Vector2 m_ScrollMultiplier = Vector2.one;
        public Vector2 m_ScrollSpeedScaler = new Vector2(0f, 1f);

        private readonly List<VirtualScrollItemMetaData> m_MetaData = new List<VirtualScrollItemMetaData>();
        private readonly Dictionary<RData, Stack<IVirtualScrollItem>> m_Pool = new Dictionary<RData, Stack<IVirtualScrollItem>>();

        #endregion

        #region Events

        public event Action<GameObject> RendererInstanciated;
        public event Action StopMovingRequested;

        #endregion

        #region Properties

        public RectTransform Mask
        {
            get { return m_Mask; }
        }

        public Vector2 ScrollMultiplier
        {
            get { return m_ScrollMultiplier; }
        }

        public Vector2 ScrollSpeedScaler
        {
            get { return m_ScrollSpeedScaler; }
        }

        public Vector3 LocalPosition
        {
            get { return m_Content.localPosition; }
        }

        public Vector2 LowClampBounds
        {
            get { return Vector2.zero; }
        }

        public Vector2 HighClampBounds
        {
            get
            {
                float xHeight = m_MetaData.Count == 0 ? 0f : -m_MetaData[m_MetaData.Count - 1].Bottom;
                return new Vector2(0f, Mathf.Max(0f, xHeight - m_Mask.rect.height));
            }
        }

        #endregion

        #region Lifecycle

        private void Awake()
        {
            foreach (AbstractScrolllistBehaviour xBehaviour in GetComponents<AbstractScrolllistBehaviour>())
            {
                xBehaviour.Init(this);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Lays out the entries, each as tall as its prefab, and shows the top of the list.
        /// </summary>
        public void SetEntries(IList<IVirtualScrollEntry> aEntries)
        {
            foreach (VirtualScrollItemMetaData xMetaData in m_MetaData)
            {
                Hide(xMetaData);
            }
            m_MetaData.Clear();
            float xTop = 0f;
            for (int i = 0; i < aEntries.Count; i++)
            {
                VirtualScrollItemMetaData xMetaData = new VirtualScrollItemMetaData();
                xMetaData.Init(((RectTransform)((GameObject)aEntries[i].RData.target).transform).sizeDelta, aEntries[i], i);
                xMetaData.SetPosition(0f, xTop - xMetaData.HalfHeight);
                xTop -= xMetaData.Height;
                m_MetaData.Add(xMetaData);
            }
            ScrollTo(Vector3.zero);
        }

        public T ScrollList<T>() where T : class
        {
            return this as T;
        }

        public T ItemContainer<T>() where T : class
        {
            return this as T;
        }

        public T Scroller<T>() where T : class
        {
            return this as T;
        }

        public T GetBehaviour<T>() where T : class
        {
            return this as T;
        }

        public void StopMoving()
        {
            if (StopMovingRequested != null)
            {
                StopMovingRequested();
            }
        }

        public void ScrollTo(Vector3 aPosition)
        {
            m_Content.localPosition = aPosition;
            foreach (VirtualScrollItemMetaData xMetaData in m_MetaData)
            {
                if (xMetaData.Bottom < -aPosition.y && xMetaData.Top > -aPosition.y - m_Mask.rect.height)
                {
                    Show(xMetaData);
                }
                else
                {
                    Hide(xMetaData);
                }
            }
        }

        public void ScrollTo(bool aIsDragging, Vector3 aPosition)
        {
            ScrollTo(Clamp(aPosition, aIsDragging ? DRAG_OUT_OF_BOUNDS : 0f));
        }

        public Vector3 Clamp(Vector3 aPosition)
        {
            return Clamp(aPosition, 0f);
        }

        /// <summary>
        /// The entry position taken from the mask's centre, whose negation is the content position
        /// that centres the entry in the mask: the one of the entry centred nearest to aPosition.
        /// </summary>
        public Vector2 ItemPositionCloserTo(Vector2 aPosition)
        {
            Vector2 xCloser = aPosition * -1f;
            float xBest = float.MaxValue;
            foreach (VirtualScrollItemMetaData xMetaData in m_MetaData)
            {
                Vector2 xPosition = xMetaData.Position + new Vector2(0f, m_Mask.rect.height * 0.5f);
                if ((xPosition + aPosition).sqrMagnitude < xBest)
                {
                    xBest = (xPosition + aPosition).sqrMagnitude;
                    xCloser = xPosition;
                }
            }
            return xCloser;
        }

        #endregion

        #region Private methods

        private Vector3 Clamp(Vector3 aPosition, float aTolerance)
        {
            aPosition.x = Mathf.Clamp(aPosition.x, LowClampBounds.x - aTolerance, HighClampBounds.x + aTolerance);
            aPosition.y = Mathf.Clamp(aPosition.y, LowClampBounds.y - aTolerance, HighClampBounds.y + aTolerance);
            return aPosition;
        }

        private void Show(VirtualScrollItemMetaData aMetaData)
        {
            if (aMetaData.Target.IsNullExt())
            {
                Stack<IVirtualScrollItem> xPool;
                IVirtualScrollItem xItem;
                if (m_Pool.TryGetValue(aMetaData.Entry.RData, out xPool) && xPool.Count > 0)
                {
                    xItem = xPool.Pop();
                    ((Component)xItem).gameObject.SetActive(true);
                }
                else
                {
                    GameObject xObject = (GameObject)Instantiate(aMetaData.Entry.RData.target);
                    xItem = (IVirtualScrollItem)xObject.GetComponent(typeof(IVirtualScrollItem));
                    xItem.SetParent(m_Content);
                    if (RendererInstanciated != null)
                    {
                        RendererInstanciated(xObject);
                    }
                }
                aMetaData.SetTarget(xItem);
                xItem.UpdatePosition(aMetaData.Position);
            }
            aMetaData.ChangeState(VirtualScrollListEnum.EScrollItemInfoState.Visible);
        }

        private void Hide(VirtualScrollItemMetaData aMetaData)
        {
            IVirtualScrollItem xItem = aMetaData.Target;
            if (xItem.IsNotNullExt())
            {
                xItem.Pool();
                ((Component)xItem).gameObject.SetActive(false);
                if (!m_Pool.ContainsKey(aMetaData.Entry.RData))
                {
                    m_Pool[aMetaData.Entry.RData] = new Stack<IVirtualScrollItem>();
                }
                m_Pool[aMetaData.Entry.RData].Push(xItem);
                aMetaData.SetTarget(null);
            }
            aMetaData.ChangeState(VirtualScrollListEnum.EScrollItemInfoState.Hidden);
        }

        #endregion
    }
}
