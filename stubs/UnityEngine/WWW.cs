// Stand-in for Unity's UnityEngine.WWW (engine not rebuilt): fetches a file:// or http(s) address, or posts a form to it.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient s_Client = new HttpClient();

		/// <summary>
		/// Stand-in setting: every http(s) address the game fetches goes to this base (scheme, host and
		/// port), keeping its path and query, so no run reaches an outside address. GAME_SERVER_URL
		/// overrides the default, the game-server stand-in on this machine.
		/// </summary>
		public static string ServerBase = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:4080";

		/// <summary>
		/// The game's clock is virtual: a request is awaited in real time when it is made (up to this
		/// long), so its answer takes no game time.
		/// </summary>
		private static readonly TimeSpan s_RealTimeWait = TimeSpan.FromSeconds(10);
		private readonly Task<byte[]> m_Task;
		private string m_Status;

		public WWW(string aUrl)
		{
			url = aUrl;
			m_Task = Fetch(aUrl, null);
			((IAsyncResult)m_Task).AsyncWaitHandle.WaitOne(s_RealTimeWait);
		}

		/// <summary>
		/// Posts the form's fields url-encoded (a form without binary data, as Unity sends it).
		/// </summary>
		public WWW(string aUrl, WWWForm aForm)
		{
			url = aUrl;
			m_Task = Fetch(aUrl, new FormUrlEncodedContent(aForm.m_Fields));
			((IAsyncResult)m_Task).AsyncWaitHandle.WaitOne(s_RealTimeWait);
		}

		public static WWW LoadFromCacheOrDownload(string aUrl, int aVersion)
		{
			return new WWW(aUrl);
		}

		// An answer with an error status keeps its body (text, bytes) and sets error, as Unity does.
		private async Task<byte[]> Fetch(string aUrl, HttpContent aForm)
		{
			Uri uri = new Uri(aUrl);
			if (uri.IsFile)
			{
				return await File.ReadAllBytesAsync(uri.LocalPath);
			}
			Uri target = new Uri(new Uri(ServerBase), uri.PathAndQuery);
			using (HttpResponseMessage response = aForm == null ? await s_Client.GetAsync(target) : await s_Client.PostAsync(target, aForm))
			{
				if (!response.IsSuccessStatusCode)
				{
					m_Status = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				return await response.Content.ReadAsByteArrayAsync();
			}
		}

		public string url { get; private set; }

		public bool isDone
		{
			get { return m_Task.IsCompleted; }
		}

		public string error
		{
			get { return m_Task.IsFaulted ? m_Task.Exception.GetBaseException().Message : m_Task.IsCompleted ? m_Status : null; }
		}

		public byte[] bytes
		{
			get { return m_Task.Status == TaskStatus.RanToCompletion ? m_Task.Result : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		/// <summary>
		/// The image is not decoded: a blank texture named after its file, as art is a blank placeholder here.
		/// </summary>
		public Texture2D texture
		{
			get { return new Texture2D { name = Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath) }; }
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public void Dispose()
		{
		}
	}
}
