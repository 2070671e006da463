using System;
using RentaBex.PlayReal.Plugin.Manager.Persistence;
using RentaBex.PlayReal.Plugin.Network;
using UnityEngine;

namespace RentaBex.PlayReal.Plugin.Logic
{
	/// <summary>
	/// Base of the online logic blocks: each one shares the connection and the persisted session
	/// state of the online manager.
	/// </summary>
	[Serializable]
	public abstract class LogicBase
	{
		public ServerConnection ServerConnection { get; protected set; }

		public Persistence Persistence { get; protected set; }

		protected LogicBase(ServerConnection aServerConnection, Persistence aPersistence)
		{
			ServerConnection = aServerConnection;
			Persistence = aPersistence;
		}

		protected void Log(string aMessage, LogType aLogType)
		{
			string message = GetType().Name + ": " + aMessage;
			switch (aLogType)
			{
				case LogType.Error:
				case LogType.Exception:
				case LogType.Assert:
					UnityEngine.Debug.LogError(message);
					break;
				case LogType.Warning:
					UnityEngine.Debug.LogWarning(message);
					break;
				default:
					UnityEngine.Debug.Log(message);
					break;
			}
		}
	}
}
