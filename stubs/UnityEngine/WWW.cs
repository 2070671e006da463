// Stand-in for Unity's UnityEngine.WWW (engine not rebuilt): fetches a file:// or http(s) address in the background.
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
		private readonly Task<byte[]> m_Task;

		public WWW(string aUrl)
		{
			url = aUrl;
			m_Task = Fetch(aUrl);
		}

		public static WWW LoadFromCacheOrDownload(string aUrl, int aVersion)
		{
			return new WWW(aUrl);
		}

		private static async Task<byte[]> Fetch(string aUrl)
		{
			Uri uri = new Uri(aUrl);
			if (uri.IsFile)
			{
				return await File.ReadAllBytesAsync(uri.LocalPath);
			}
			return await s_Client.GetByteArrayAsync(new Uri(new Uri(ServerBase), uri.PathAndQuery));
		}

		public string url { get; private set; }

		public bool isDone
		{
			get { return m_Task.IsCompleted; }
		}

		public string error
		{
			get { return m_Task.IsFaulted ? m_Task.Exception.GetBaseException().Message : null; }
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
		/// The image is not decoded: a blank texture, as art is a blank placeholder here.
		/// </summary>
		public Texture2D texture
		{
			get { return new Texture2D(); }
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
