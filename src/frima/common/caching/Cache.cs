using System;
using System.Collections.Generic;

namespace frima.common.caching
{
	/// <summary>
	/// Items indexed by a key taken from each item, with optional secondary keys that group the
	/// items sharing a value.
	/// </summary>
	public class Cache<TItem, TKey>
	{
		/// <summary>
		/// The items grouped by another key; it follows every item added to the cache.
		/// </summary>
		public class SecondaryKey<TSecondaryKey>
		{
			private readonly Func<TItem, TSecondaryKey> m_KeySelector;
			private readonly Dictionary<TSecondaryKey, List<TItem>> m_Groups = new Dictionary<TSecondaryKey, List<TItem>>();
			private readonly List<TItem> m_NullKeyGroup = new List<TItem>();

			internal SecondaryKey(Func<TItem, TSecondaryKey> aKeySelector)
			{
				m_KeySelector = aKeySelector;
			}

			internal void Add(TItem aItem)
			{
				TSecondaryKey xKey = m_KeySelector(aItem);
				if (xKey == null)
				{
					m_NullKeyGroup.Add(aItem);
					return;
				}
				List<TItem> xGroup;
				if (!m_Groups.TryGetValue(xKey, out xGroup))
				{
					xGroup = new List<TItem>();
					m_Groups.Add(xKey, xGroup);
				}
				xGroup.Add(aItem);
			}

			internal void Remove(TItem aItem)
			{
				TSecondaryKey xKey = m_KeySelector(aItem);
				List<TItem> xGroup;
				if (xKey == null)
				{
					m_NullKeyGroup.Remove(aItem);
				}
				else if (m_Groups.TryGetValue(xKey, out xGroup))
				{
					xGroup.Remove(aItem);
				}
			}

			/// <summary>
			/// The items with that key, in the order they were added; empty when there is none.
			/// </summary>
			public List<TItem> Get(TSecondaryKey aKey)
			{
				List<TItem> xGroup;
				if (aKey == null)
				{
					return new List<TItem>(m_NullKeyGroup);
				}
				return m_Groups.TryGetValue(aKey, out xGroup) ? new List<TItem>(xGroup) : new List<TItem>();
			}
		}

		private readonly Func<TItem, TKey> m_KeySelector;
		private readonly Dictionary<TKey, TItem> m_Items = new Dictionary<TKey, TItem>();
		private readonly List<Action<TItem>> m_OnAdd = new List<Action<TItem>>();
		private readonly List<Action<TItem>> m_OnRemove = new List<Action<TItem>>();

		public Cache(Func<TItem, TKey> aKeySelector)
		{
			m_KeySelector = aKeySelector;
		}

		public ICollection<TItem> Values
		{
			get { return m_Items.Values; }
		}

		/// <summary>
		/// An item with the key of one already cached replaces it.
		/// </summary>
		public void Add(TItem aItem)
		{
			TKey xKey = m_KeySelector(aItem);
			TItem xPrevious;
			if (m_Items.TryGetValue(xKey, out xPrevious))
			{
				m_OnRemove.ForEach(aRemove => aRemove(xPrevious));
			}
			m_Items[xKey] = aItem;
			m_OnAdd.ForEach(aAdd => aAdd(aItem));
		}

		/// <summary>
		/// The default value (null for a class) for an unknown key.
		/// </summary>
		public TItem Get(TKey aKey)
		{
			TItem xItem;
			m_Items.TryGetValue(aKey, out xItem);
			return xItem;
		}

		/// <summary>
		/// The new key indexes the items already cached as well as the ones added later.
		/// </summary>
		public SecondaryKey<TSecondaryKey> AddSecondaryKey<TSecondaryKey>(Func<TItem, TSecondaryKey> aKeySelector)
		{
			SecondaryKey<TSecondaryKey> xSecondaryKey = new SecondaryKey<TSecondaryKey>(aKeySelector);
			foreach (TItem xItem in m_Items.Values)
			{
				xSecondaryKey.Add(xItem);
			}
			m_OnAdd.Add(xSecondaryKey.Add);
			m_OnRemove.Add(xSecondaryKey.Remove);
			return xSecondaryKey;
		}
	}
}
