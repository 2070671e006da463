using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using RentaBex.PlayReal.Plugin.Domain.GameState;
using UnityEngine;

namespace RentaBex.PlayReal.Plugin.Manager.Save
{
	public static class SaveManager
	{
		/// <summary>
		/// The path is relative to the persistent data folder; either slash separates folders.
		/// </summary>
		public static void SaveGameState(GameStateBase aGameState, string aRelativePath)
		{
			string path = Path.Combine(Application.persistentDataPath, aRelativePath.Replace('\\', '/'));
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (FileStream stream = File.Create(path))
			{
				new BinaryFormatter().Serialize(stream, aGameState);
			}
		}
	}
}
