using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using com.garrarel.coltexpress;
using com.zenmerix.@async;
using RentaBex.Common.Plugin.Domain.Data;
using RentaBex.Common.Plugin.Network;
using Json = System.Text.Json.JsonSerializer;

namespace Server
{
	/// <summary>
	/// The web services the client fetches over HTTP: the account service of DoWAccountManager
	/// (/account/...), NetworkChecker's ping (/generate_204), OnlineVersionChecker's version file
	/// (/OnlineVersion.json) and the log files of CommunicationLog.PostFiles (/logs/folder). A GET
	/// sends its fields in the query, a POST as a url-encoded form; answers are JSON, an error a
	/// DataError with its HTTP status.
	/// </summary>
	public class WebServices
	{
		private static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { IncludeFields = true };

		private readonly Accounts m_Accounts;
		private readonly HttpListener m_Listener = new HttpListener();
		private readonly HashSet<string> m_PublicTokens = new HashSet<string>();
		private readonly Dictionary<string, Accounts.Account> m_Sessions = new Dictionary<string, Accounts.Account>();

		/// <summary>
		/// The version the version file names: SERVER_ONLINE_VERSION, by default the client's own.
		/// </summary>
		public int OnlineVersion = int.TryParse(Environment.GetEnvironmentVariable("SERVER_ONLINE_VERSION"), out int lVersion) ? lVersion : OnlineVersionChecker.ONLINE_APP_VERSION;

		/// <summary>
		/// The log files received, by folder and file name.
		/// </summary>
		public readonly Dictionary<string, string> Logs = new Dictionary<string, string>();

		public WebServices(Accounts aAccounts, int aPort)
		{
			m_Accounts = aAccounts;
			m_Listener.Prefixes.Add("http://127.0.0.1:" + aPort + "/");
		}

		public void Start()
		{
			m_Listener.Start();
			Task.Run(Listen);
		}

		public void Stop()
		{
			m_Listener.Close();
		}

		private async Task Listen()
		{
			while (true)
			{
				HttpListenerContext lContext;
				try
				{
					lContext = await m_Listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Answer(lContext));
			}
		}

		private void Answer(HttpListenerContext aContext)
		{
			HttpListenerRequest lRequest = aContext.Request;
			NameValueCollection lFields = lRequest.HasEntityBody ? HttpUtility.ParseQueryString(new StreamReader(lRequest.InputStream).ReadToEnd()) : lRequest.QueryString;
			(int lStatus, object lReply) = Route(lRequest.Url.AbsolutePath, lFields);
			aContext.Response.StatusCode = lStatus;
			if (lReply != null)
			{
				byte[] lBody = Encoding.UTF8.GetBytes(Json.Serialize(lReply, s_Json));
				aContext.Response.ContentType = "application/json";
				aContext.Response.OutputStream.Write(lBody, 0, lBody.Length);
			}
			aContext.Response.Close();
		}

		private (int, object) Route(string aPath, NameValueCollection aFields)
		{
			switch (aPath)
			{
				case "/generate_204":
					return (204, null);
				case "/OnlineVersion.json":
					return (200, new Dictionary<string, int> { { "OnlineVersion", OnlineVersion } });
				case "/account/token":
					string lPublicToken = Guid.NewGuid().ToString("N");
					lock (m_PublicTokens)
					{
						m_PublicTokens.Add(lPublicToken);
					}
					return (200, new { token = lPublicToken });
				case "/account/create":
					return Create(aFields);
				case "/account/login":
					return Login(aFields);
			}
			if (aPath == "/products" || aPath.StartsWith("/media/"))
			{
				return CrossPromo.Route(aPath);
			}
			if (aPath.StartsWith("/logs/"))
			{
				string lName = aPath.Substring("/logs/".Length).Trim('/') + "/" + aFields["name"];
				lock (Logs)
				{
					Logs[lName] = aFields["content"];
				}
				Console.WriteLine("Server: log file " + lName + " received");
				return (200, new { });
			}
			Accounts.Account lAccount;
			lock (m_Sessions)
			{
				m_Sessions.TryGetValue(aFields["token"] ?? string.Empty, out lAccount);
			}
			if (lAccount == null)
			{
				return Error(401, AsyncConnectionErrorRequest.ConnectionError.InvalidSession.ToString(), "no session for this token");
			}
			return aPath.StartsWith("/account/") ? Session(aPath.Substring("/account/".Length), aFields, lAccount) : (404, null);
		}

		private (int, object) Create(NameValueCollection aFields)
		{
			bool lKnown;
			lock (m_PublicTokens)
			{
				lKnown = m_PublicTokens.Contains(aFields["public_token"] ?? string.Empty);
			}
			if (!lKnown)
			{
				return Error(401, AsyncConnectionErrorRequest.ConnectionError.InvalidSession.ToString(), "no public token");
			}
			Accounts.Account lAccount;
			ERegisterErrorCode lError = m_Accounts.Create(aFields["login"], aFields["password"], aFields["mail"], out lAccount);
			switch (lError)
			{
				case ERegisterErrorCode.None:
					Console.WriteLine("Server: account " + lAccount.Login + " created (id " + lAccount.Id + ")");
					return (200, new { w_w_w_id = lAccount.Id });
				case ERegisterErrorCode.API001:
					return Error(400, lError.ToString(), "BAD_FORMAT: a field is empty");
				case ERegisterErrorCode.API003:
					return Error(400, lError.ToString(), "BAD_MAIL_FORMAT: " + aFields["mail"]);
				default:
					return Error(409, lError.ToString(), "USER_ALREADY_EXIST: " + aFields["login"]);
			}
		}

		private (int, object) Login(NameValueCollection aFields)
		{
			Accounts.Account lAccount = m_Accounts.Authenticate(aFields["login"], aFields["password"]);
			if (lAccount == null)
			{
				return Error(401, AsyncConnectionErrorRequest.ConnectionError.InvalidCredentials.ToString(), "wrong login or password");
			}
			string lToken = Guid.NewGuid().ToString("N");
			lock (m_Sessions)
			{
				m_Sessions[lToken] = lAccount;
			}
			Console.WriteLine("Server: " + lAccount.Login + " logged in to the account service");
			return (200, new { token = lToken, w_w_w_id = lAccount.Id });
		}

		// The calls made with a session's token, on its own account; another player's profile is asked with its w_w_w_id.
		private (int, object) Session(string aCall, NameValueCollection aFields, Accounts.Account aAccount)
		{
			Accounts.Account lTarget = aCall != "profile" || aFields["w_w_w_id"] == null ? aAccount : m_Accounts.All().Find(aOther => aOther.Id.ToString() == aFields["w_w_w_id"]);
			if (lTarget == null)
			{
				return Error(404, "NOT_FOUND", "no player " + aFields["w_w_w_id"]);
			}
			lock (lTarget)
			{
				switch (aCall)
				{
					case "logout":
						lock (m_Sessions)
						{
							m_Sessions.Remove(aFields["token"]);
						}
						return (200, new { });
					case "profile":
						return (200, new { w_w_w_id = lTarget.Id, data = new { ColtExpress = new Dictionary<string, string>(lTarget.GameData) } });
					case "profile/save":
						foreach (KeyValuePair<string, string> lEntry in Json.Deserialize<Dictionary<string, string>>(aFields["data"]))
						{
							lTarget.GameData[lEntry.Key] = lEntry.Value;
						}
						return (200, new { });
					case "profile/remove":
						foreach (string lKey in Json.Deserialize<List<string>>(aFields["keys"]))
						{
							lTarget.GameData.Remove(lKey);
						}
						return (200, new { });
					case "leaderboard/save":
						lTarget.Scores = new[] { "games_won", "best_looters", "gunslingers", "games_played" }.Select(aName => int.Parse(aFields[aName])).ToArray();
						return (200, new { });
					case "leaderboard":
						return (200, Leaderboard(null));
					case "leaderboard/user":
						return (200, Leaderboard(lTarget));
					case "achievement":
						lTarget.Achievements.Add(aFields["achievement"]);
						return (200, new { achievement = aFields["achievement"] });
				}
			}
			return (404, null);
		}

		/// <summary>
		/// The players who sent scores, ranked by games won (or only that player's entry).
		/// </summary>
		private OnlineLeaderboardData Leaderboard(Accounts.Account aOnly)
		{
			OnlineLeaderboardData lBoard = new OnlineLeaderboardData();
			List<Accounts.Account> lRanked = m_Accounts.All().Where(aAccount => aAccount.Scores != null).OrderByDescending(aAccount => aAccount.Scores[0]).ToList();
			for (int i = 0; i < lRanked.Count; i++)
			{
				if (aOnly == null || lRanked[i] == aOnly)
				{
					lBoard.m_Players.Add(new OnlineLeaderboardData.PlayerLeaderboard { m_wwwID = lRanked[i].Id, m_Name = lRanked[i].Login, m_Score = lRanked[i].Scores[0], m_Rank = i + 1 });
				}
			}
			return lBoard;
		}

		private static (int, object) Error(int aStatus, string aCode, string aDescription)
		{
			return (aStatus, new DataError { status = aStatus, error_code = aCode, error_description = aDescription });
		}
	}
}
