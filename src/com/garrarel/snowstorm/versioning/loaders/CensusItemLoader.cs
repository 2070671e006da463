/*
 * Runs a queue of census items through an IJSONLoader with a cap on loads in flight. Load starts
 * loads up to the cap, and each load that finishes hands its result to the item callback, then
 * starts the next queued item or, once nothing is queued or running, completes. A single
 * LoadingState, shared by every callback, holds the queue, the running count and the cancel flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garrarel.snowstorm.versioning.census;

namespace com.garrarel.snowstorm.versioning.loaders
{
	/// <summary>
	/// Loads census items through an IJSONLoader, at most Parallelism at a time, and turns each
	/// one into a T.
	/// </summary>
	public abstract class CensusItemLoader<T> where T : class
	{
		/// <summary>
		/// Handle returned by Load, through which the caller can cancel or check for completion.
		/// </summary>
		public interface ILoadingState
		{
			bool IsCancelled { get; }

			bool IsCompleted { get; }

			void Cancel();
		}

		private class LoadingState : ILoadingState
		{
			public Queue<CensusItem> Pending;
			/// <summary>
			/// Number of loads started whose callback has not yet run.
			/// </summary>
			public int Running;

			public bool IsCancelled { get; private set; }

			public bool IsCompleted { get; set; }

			public void Cancel()
			{
				IsCancelled = true;
			}
		}

		private readonly ushort m_Parallelism;

		protected CensusItemLoader(ushort aParallelism)
		{
			// A parallelism of zero is raised to one, so Load always starts at least one item.
			m_Parallelism = Math.Max((ushort)1, aParallelism);
		}

		public ILoadingState Load(IEnumerable<CensusItem> aItems, IJSONLoader aLoader, Action<ILoadingState> aOnComplete, Action<CensusItem, T> aOnItemLoaded)
		{
			var state = new LoadingState { Pending = new Queue<CensusItem>(aItems) };
			// With no items, completion runs synchronously before Load returns.
			if (state.Pending.Count == 0)
			{
				Complete(state, aOnComplete);
				return state;
			}

			// If the loader calls back synchronously, a finished load can already start the next
			// item from inside LoadNext, so each pass checks the queue count again before
			// dequeuing.
			while (state.Running < m_Parallelism && state.Pending.Count > 0 && !state.IsCancelled)
			{
				LoadNext(state, aLoader, aOnComplete, aOnItemLoaded);
			}
			return state;
		}

		protected abstract T Create(CensusItem aItem, string aJson);

		private void LoadNext(LoadingState aState, IJSONLoader aLoader, Action<ILoadingState> aOnComplete, Action<CensusItem, T> aOnItemLoaded)
		{
			var item = aState.Pending.Dequeue();
			aState.Running++;
			aLoader.Load(item.Path, item.Version, aJson =>
			{
				// The count drops before the cancel check, so Running stays accurate for cancelled
				// loads too.
				aState.Running--;
				// After Cancel, results are dropped, and neither the item callback nor completion
				// runs, so IsCompleted stays false.
				if (aState.IsCancelled)
				{
					return;
				}

				// A null text skips Create and reports null; Create can also return null, as
				// TemplateLoader does for an unknown type.
				aOnItemLoaded(item, aJson == null ? null : Create(item, aJson));

				// The item callback may have called Cancel, so the flag is checked again before
				// going on.
				if (aState.IsCancelled)
				{
					return;
				}
				// Each finished load starts at most one new load, which keeps the cap. With a cap
				// of 2 and 3 items, the first finish starts item 3, the second finish sees Running
				// 1 and waits, and the third finish sees Running 0 and completes.
				if (aState.Pending.Count > 0)
				{
					LoadNext(aState, aLoader, aOnComplete, aOnItemLoaded);
				}
				else if (aState.Running == 0)
				{
					Complete(aState, aOnComplete);
				}
			});
		}

		private static void Complete(LoadingState aState, Action<ILoadingState> aOnComplete)
		{
			aState.IsCompleted = true;
			if (aOnComplete != null)
			{
				aOnComplete(aState);
			}
		}
	}
}
