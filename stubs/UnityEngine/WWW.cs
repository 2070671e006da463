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
			return await s_Client.GetByteArrayAsync(uri);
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

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public void Dispose()
		{
		}
	}
}
