// Part of a stand-in for Unity's engine API: WWW, a download started at construction.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// A real HTTP GET (a POST with a form) run on System.Net.Http. A coroutine that yields it waits
	/// until it is done.
	/// </summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient client = new HttpClient();

		private readonly CancellationTokenSource cancel = new CancellationTokenSource();
		private volatile bool done;
		private byte[] result = new byte[0];
		private string failure;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			byte[] body = form != null ? form.data : null;
			string type = form != null ? form.headers["Content-Type"] : null;
			Task.Run(() => this.Fetch(body, type));
		}

		private async Task Fetch(byte[] body, string type)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, this.url);
				if (body != null)
				{
					request.Content = new ByteArrayContent(body);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", type);
				}
				using (HttpResponseMessage response = await client.SendAsync(request, this.cancel.Token))
				{
					this.result = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
						this.failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				this.failure = e.Message;
			}
			this.done = true;
		}

		public string url { get; private set; }

		public bool isDone
		{
			get { return this.done; }
		}

		public override bool keepWaiting
		{
			get { return !this.done; }
		}

		public float progress
		{
			get { return this.done ? 1f : 0f; }
		}

		/// <summary>Null on success; the status ("404 Not Found") or the failure's message otherwise.</summary>
		public string error
		{
			get { return this.done ? this.failure : null; }
		}

		public byte[] bytes
		{
			get { return this.done ? this.result : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(this.bytes).TrimStart('\uFEFF'); }
		}

		/// <summary>A new texture of the downloaded image (2x2 and blank when the bytes are not one).</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(this.bytes);
				return t;
			}
		}

		public void LoadImageIntoTexture(Texture2D texture)
		{
			texture.LoadImage(this.bytes);
		}

		public void Dispose()
		{
			this.cancel.Cancel();
		}
	}
}
