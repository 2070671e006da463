/*
 * LogEvent turns an event and its optional parameters into one log line; LogTutoEvent fills the
 * two tutorial flags and goes through it.
 */
using System.Collections.Generic;
using System.Text;
using BelmeZa;
using com.garrarel.coltexpress;

/// <summary>
/// Analytics of the game. Nothing leaves the machine: each event is written to the log.
/// </summary>
public class AmplitudeManager : MonoSingleton<AmplitudeManager>
{
	public List<EScreen> m_ExcludedScreenToTrack = new List<EScreen>();

	public EEndGameReason LastQuitReason { get; set; }

	public void LogEvent(AmplitudeEvent aEvent, Dictionary<string, string> aParams = null)
	{
		StringBuilder line = new StringBuilder("Analytics ").Append(aEvent);
		if (aParams != null)
		{
			foreach (KeyValuePair<string, string> param in aParams)
			{
				// Each pair adds " key=value", so a call without parameters logs only the prefix
				// and the event name; the bools from LogTutoEvent print as True or False.
				line.Append(' ').Append(param.Key).Append('=').Append(param.Value);
			}
		}
		UnityEngine.Debug.Log(line.ToString());
	}

	public void LogTutoEvent(bool aQuit, bool aCompleted)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data["Quit"] = aQuit.ToString();
		data["Completed"] = aCompleted.ToString();
		LogEvent(AmplitudeEvent.Tutorial, data);
	}
}
