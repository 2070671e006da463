/*
 * Copies each Unity log message that passes the per-type switches into up to two text files under
 * the app's persistent data folder. StartMainLog opens a full log in the Full folder, and
 * StartLogging opens a game log in the Game folder. Init hooks Application.logMessageReceived, and
 * OnLogMessageReceived formats every entry for both loggers, each of which writes only while its
 * file is open. The private Logger class owns one StreamWriter. When its SendToServer flag is set,
 * it hands a closed file to CommunicationLog for upload through a coroutine run on the manager.
 */
using UnityEngine;
using System.IO;
using System;
using BelmeZa;
using com.garrarel.coltexpress;

public class LoggerManager : MonoSingleton<LoggerManager>
{
	private class Logger
	{
		private string m_fileName;
		private string m_fullFileName;
		private bool m_isLogging = false;
		
		/// <summary>
		/// Opened with AutoFlush, so each written line is flushed to the file at once.
		/// </summary>
		private StreamWriter m_logguer;
		
		#region Public Variables
		public bool SendToServer {get;set;}
		
		public string ServerFolder {get;set;}

		public string FileName {get {return m_fileName;}}
		
		public string FullFileName {get {return m_fullFileName;}}
		
		public bool IsLogging {get {return m_isLogging;}}
		#endregion
		
		#region Public Method
		public void StartLogging(string fullFileName, bool append = false)
		{
			if(m_isLogging)
			{
				// Restarting on the file already open does nothing. A different file first closes
				// the current one, which may also start its upload.
				if(fullFileName == m_fullFileName)
					return;
				else
				{
					StopLogging();
				}
			}
			
			m_isLogging = true;
			
			m_fileName = Path.GetFileName(fullFileName);
			string directory = Path.GetDirectoryName(fullFileName);
			
			if(!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
			
			m_fullFileName = fullFileName;
			
			// With append false, an existing file of that name is overwritten. ResumeLogging
			// passes true to continue the last file instead.
			m_logguer = new StreamWriter(m_fullFileName, append);
			m_logguer.AutoFlush = true;
		}
		
		public void ResumeLogging()
		{
			if(string.IsNullOrEmpty(m_fullFileName))
			{
				Debug.LogError("Cannot resume logging. No file name specified. Use StartLogging instead");
				return;
			}
			
			StartLogging(m_fullFileName, true);
		}
		
		public void StopLogging()
		{
			if(!m_isLogging)
				return;
				
			m_isLogging = false;
			
			m_logguer.Close();
			m_logguer = null;
			
			if(SendToServer)
				SendFileToServer(m_fullFileName);
		}
		
		public void Log(string message)
		{
			if(!m_isLogging)
				return;
			
			m_logguer.WriteLine(message);
		}
		
		public void SendFileToServer(string fullFileName)
		{
			try
			{
				if(string.IsNullOrEmpty(fullFileName))
					return;
				
				
                if (CommunicationLog.IsFileAlreadySent(fullFileName))
					return;
				
				// Logger is not a MonoBehaviour, so the upload coroutine runs on the manager
				// singleton, and the upload is skipped when no instance exists.
				if(LoggerManager.IsInstantiated)
					LoggerManager.Instance.StartCoroutine(CommunicationLog.PostFiles(fullFileName, ServerFolder));
			}
			catch(Exception e)
			{
                // Debug.LogError goes back through OnLogMessageReceived, so this message is also
                // written to any open log.
                Debug.LogError(e.Message);
			}
		}
		#endregion
	}
	
	#region Fields
	private const string BaseFolder = "UnityLog/";
	private const string GameFolder = "Game";
	private const string FullLogFolder = "Full";
	
	public bool DestroyOnStart;
	public bool AutoLogOnStart;
	
	private Logger m_logger;
	private Logger m_appLogger;
	
	public bool LogMessage = true;
	public bool LogWarning = true;
	public bool LogError = true;
	public bool LogAssert = true;
	public bool LogException = true;
	
	public bool LogTime = true;
	#endregion
	
	#region Initialize
	protected override void Init()
	{
		m_logger = new Logger();
		m_appLogger = new Logger();
		Application.logMessageReceived += OnLogMessageReceived;
	}
	
	// Only the manager that is the instance made its loggers in Init; a second one (its object made twice) has none.
	private void Start()
	{
		if(DestroyOnStart)
			Destroy(gameObject);
		else if(AutoLogOnStart && m_appLogger != null)
			StartMainLog();
	}
	#endregion
	
	private void SendFilesToServer(Logger logger, string[] files)
	{
		foreach(string fileName in files)
		{
			logger.SendFileToServer(fileName);
		}
	}
	
	private void OnApplicationQuit()
	{
		m_logger.StopLogging();
		m_appLogger.StopLogging();
		
		Application.logMessageReceived -= OnLogMessageReceived;
	}
	
	protected new void OnDestroy()
	{
		// m_logger is set only by Init, so a manager whose Init never ran skips the shutdown that
		// would dereference it.
		if(m_logger != null)
			OnApplicationQuit();
		base.OnDestroy();
	}
	
	public static string GetNewLoggerFileName()
	{
		string fileName = "UnityLog";
		// Example: a device named Pad gives UnityLog_Pad_<unique id>_<date string>.txt.
		fileName += "_"+SystemInfo.deviceName+"_"+SystemInfo.deviceUniqueIdentifier;
		fileName += "_"+GameLogic.GetDateString()+".txt";
		
		return fileName;
	}
	
	public void ResumeLogging()
	{
		m_logger.ResumeLogging();
	}
	
	public void StartLogging(string fileName)
	{
		string fullFileName = GetLogFolderPath()+Path.DirectorySeparatorChar+GameFolder;
		
		// A separator is added only when fileName lacks a leading one, so "run.txt" ends up as
		// .../UnityLog/Game/run.txt.
		if(!fileName.StartsWith(Path.DirectorySeparatorChar.ToString()))
			fullFileName += Path.DirectorySeparatorChar;
		
		fullFileName += fileName;
		
		m_logger.StartLogging(fullFileName);
		
		// Write info about the main log filename is the special logger file
		m_logger.Log("***************************************************************************************");
		m_logger.Log("***************************************************************************************");
		// If the full log was never started, FileName is null and this line ends after the colon.
		m_logger.Log("Full log filename : "+m_appLogger.FileName);
		m_logger.Log("***************************************************************************************");
		m_logger.Log("***************************************************************************************");
		m_logger.Log("");
	}
	
	public void StartMainLog()
	{
		string fullFileName = GetLogFolderPath()+Path.DirectorySeparatorChar+FullLogFolder;
		
		string fileName = GetNewLoggerFileName();
		
		if(!fileName.StartsWith(Path.DirectorySeparatorChar.ToString()))
			fullFileName += Path.DirectorySeparatorChar;
		
		fullFileName += fileName;
		
		m_appLogger.StartLogging(fullFileName);
	}
	
	public void StopMainLog()
	{
		m_appLogger.StopLogging();
	}
	
	public void StopLogging()
	{
		m_logger.StopLogging();
	}
	
	private string GetLogFolderPath()
	{
		return Application.persistentDataPath+Path.DirectorySeparatorChar+"UnityLog";
	}
	
	private string[] GetAllFileInLogFolder(string folder)
	{
		string fullFileName = GetLogFolderPath()+Path.DirectorySeparatorChar+folder;
		
		// A missing folder yields an empty array rather than an exception from Directory.GetFiles.
		if(!Directory.Exists(fullFileName))
			return new string[0];
		else
			return Directory.GetFiles(fullFileName);
	}
	
	private void OnLogMessageReceived(string logString, string stackTrace, LogType type)
	{
		switch(type)
		{
			case LogType.Assert: if(!LogAssert) return;break;
			case LogType.Error: if(!LogError) return;break;
			case LogType.Warning: if(!LogWarning) return;break;
			case LogType.Log: if(!LogMessage) return;break;
			case LogType.Exception: if(!LogException) return;break;
			// Any other log type is dropped.
			default: return;
		}
		
		if(type == LogType.Error && string.IsNullOrEmpty(stackTrace))
		{
			// An error can arrive without a trace. In that case the current managed stack is used,
			// and it includes this handler's own frames.
			stackTrace = Environment.StackTrace;
		}
		
		LogMessageToLogger(m_logger, logString, stackTrace);
		LogMessageToLogger(m_appLogger, logString, stackTrace);
	}
	
	private void LogMessageToLogger(Logger logger, string message, string stackTrace)
	{
		if(!logger.IsLogging)
			return;
		
		logger.Log(message.Trim());
		
		if(LogTime)
		{
			DateTime time = DateTime.Now;
			// Fields are not zero-padded, so 9:05:03 is written as [9:5:3].
			logger.Log("["+time.Hour+":"+time.Minute+":"+time.Second+"]");
		}
		
		logger.Log("");
		
		if(!string.IsNullOrEmpty(stackTrace))
		{
			logger.Log(stackTrace.Trim());
			logger.Log("");
		}
    }
}
