using System;
using System.Collections.Generic;

namespace RentaBex.Common.Plugin.Manager.Event
{
	/// <summary>
	/// Hands listeners over to the main loop: the connection raises its notifications on whatever
	/// thread reads the socket, and the listeners run later, in order, when ProcessEvents is called
	/// from the main loop.
	/// </summary>
	public class EventManager
	{
		private static EventManager s_Instance;

		private readonly Queue<Action> m_Queue = new Queue<Action>();

		public static EventManager Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = new EventManager();
				}
				return s_Instance;
			}
		}

		public void QueueEvent(Action aEvent)
		{
			Enqueue(aEvent);
		}

		public void QueueEvent<T>(Action<T> aEvent, T aArg)
		{
			Enqueue(() => aEvent(aArg));
		}

		public void QueueEvent<T1, T2>(Action<T1, T2> aEvent, T1 aArg1, T2 aArg2)
		{
			Enqueue(() => aEvent(aArg1, aArg2));
		}

		public void ProcessEvents()
		{
			while (true)
			{
				Action next;
				lock (m_Queue)
				{
					if (m_Queue.Count == 0)
					{
						return;
					}
					next = m_Queue.Dequeue();
				}
				next();
			}
		}

		private void Enqueue(Action aAction)
		{
			if (aAction == null)
			{
				return;
			}
			lock (m_Queue)
			{
				m_Queue.Enqueue(aAction);
			}
		}
	}
}
