using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using RentaBex.PlayReal.ColtExpress.Domain.Message;
using RentaBex.PlayReal.Plugin.Domain.GameState;
using UnityEngine;

/// <summary>
/// Log of the messages exchanged during an online game, one file per game, so a desync can be
/// read afterwards. Files are sent to the log server once.
/// </summary>
public static class CommunicationLog
{
	private const string DefaultFileName = "CommunicationLog.txt";
	private const string LogServerUrl = "https://logs.example/logs/";

	private static readonly HashSet<string> s_SentFiles = new HashSet<string>();

	private static string s_FilePath;

	public static string FilePath
	{
		get
		{
			if (s_FilePath == null)
			{
				ResetFilePathToDefault();
			}
			return s_FilePath;
		}
	}

	public static void ResetFilePathToDefault()
	{
		s_FilePath = Path.Combine(Folder, DefaultFileName);
	}

	public static void CreateFile(string aGameId, string aCharacter, string aPlayerName)
	{
		s_FilePath = Path.Combine(Folder, string.Format("{0}_{1}_{2}.txt", aGameId, aCharacter, aPlayerName));
		Directory.CreateDirectory(Folder);
		File.WriteAllText(s_FilePath, string.Format("Game {0} - {1} playing {2}{3}", aGameId, aPlayerName, aCharacter, Environment.NewLine));
	}

	public static void LogRoundStarting()
	{
		Write("Round starting");
	}

	public static void DecipherMessageData(Message aMessage)
	{
		if (aMessage == null)
		{
			return;
		}
		string line = "Message " + aMessage.MessageType;
		if (aMessage.GameState != null && aMessage.GameState.Events != null)
		{
			foreach (IEvent gameEvent in aMessage.GameState.Events)
			{
				line += string.Format(" | {0} from {1}", gameEvent.GetType().Name, gameEvent.PlayerLocalID);
			}
		}
		Write(line);
	}

	public static bool IsFileAlreadySent(string aFilePath)
	{
		return s_SentFiles.Contains(aFilePath);
	}

	/// <summary>
	/// Posts the file's name and text to the log server's folder (WWW sends every address to the
	/// server of GAME_SERVER_URL); once received it counts as sent.
	/// </summary>
	public static IEnumerator PostFiles(string aFilePath, string aServerFolder)
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField("name", Path.GetFileName(aFilePath));
		lForm.AddField("content", File.ReadAllText(aFilePath));
		WWW lWww = new WWW(LogServerUrl + aServerFolder, lForm);
		yield return lWww;
		if (string.IsNullOrEmpty(lWww.error))
		{
			s_SentFiles.Add(aFilePath);
		}
		else
		{
			Debug.LogError("CommunicationLog: " + aFilePath + " not sent: " + lWww.error);
		}
	}

	private static string Folder
	{
		get { return Path.Combine(Application.persistentDataPath, "CommunicationLog"); }
	}

	private static void Write(string aLine)
	{
		// The data folder may have moved since the path was set (a new persistent data path).
		if (Path.GetDirectoryName(FilePath) != Folder)
		{
			ResetFilePathToDefault();
		}
		Directory.CreateDirectory(Folder);
		File.AppendAllText(FilePath, DateTime.Now.ToString("HH:mm:ss.fff ") + aLine + Environment.NewLine);
	}
}
