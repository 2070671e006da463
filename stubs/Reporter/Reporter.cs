// Stand-in for the Reporter in-game log viewer: keeps every line of Application.logMessageReceived; a circle drawn
// with one finger opens it (here: a stroke that comes back near its start after running more than a quarter of the
// screen's width plus height); while open, OnGUIDraw (called from ReporterGUI.OnGUI) draws each line as a GUI label.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
	public bool show;

	private readonly List<string> m_Logs = new List<string>();
	private Vector2 m_GestureStart;
	private Vector2 m_GestureLast;
	private float m_GestureLength = -1f;

	private void OnEnable()
	{
		Application.logMessageReceived += CaptureLog;
	}

	private void OnDisable()
	{
		Application.logMessageReceived -= CaptureLog;
	}

	private void CaptureLog(string aCondition, string aStackTrace, LogType aType)
	{
		m_Logs.Add(aType == LogType.Log ? aCondition : aType + ": " + aCondition);
	}

	private void Update()
	{
		if (show || Input.touchCount != 1 || Input.GetTouch(0).phase == TouchPhase.Ended)
		{
			m_GestureLength = -1f;
			return;
		}
		Vector2 position = Input.GetTouch(0).position;
		if (m_GestureLength < 0f)
		{
			m_GestureStart = m_GestureLast = position;
			m_GestureLength = 0f;
		}
		m_GestureLength += (position - m_GestureLast).magnitude;
		m_GestureLast = position;
		float gestureBase = (Screen.width + Screen.height) / 4f;
		show = m_GestureLength > gestureBase && (position - m_GestureStart).magnitude < gestureBase / 2f;
	}

	public void OnGUIDraw()
	{
		if (!show)
		{
			return;
		}
		for (int i = 0; i < m_Logs.Count; i++)
		{
			GUI.Label(new Rect(0f, i * 32f, Screen.width, 32f), m_Logs[i]);
		}
	}
}
