using System;
using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// Dispatch hub between the online code and the screens. A report tells every registered
/// listener that something happened; a command asks the one handler set for its id to do
/// something, and that handler usually answers with a report of the same id.
/// </summary>
public class CDCore : MonoSingleton<CDCore>
{
	private readonly List<ICDReportListener> m_Listeners = new List<ICDReportListener>();
	private readonly Dictionary<CDDispatchId, Action<CDDispatch>> m_CommandHandlers = new Dictionary<CDDispatchId, Action<CDDispatch>>();

	public void Register(ICDReportListener aListener)
	{
		if (!m_Listeners.Contains(aListener))
		{
			m_Listeners.Add(aListener);
		}
	}

	public void Unregister(ICDReportListener aListener)
	{
		m_Listeners.Remove(aListener);
	}

	public void SetCommandHandler(CDDispatchId aDispatchID, Action<CDDispatch> aHandler)
	{
		m_CommandHandlers[aDispatchID] = aHandler;
	}

	/// <summary>
	/// Listeners may register or unregister while being told, so a copy of the list is walked.
	/// </summary>
	public void BroadcastReport(CDDispatchId aDispatchID, params object[] aParams)
	{
		CDDispatch dispatch = new CDDispatch(aDispatchID, aParams);
		foreach (ICDReportListener listener in m_Listeners.ToArray())
		{
			listener.OnReport(dispatch);
		}
	}

	public void BroadcastCommand(CDDispatchId aDispatchID, params object[] aParams)
	{
		Action<CDDispatch> handler;
		if (m_CommandHandlers.TryGetValue(aDispatchID, out handler))
		{
			handler(new CDDispatch(aDispatchID, aParams));
		}
	}
}
