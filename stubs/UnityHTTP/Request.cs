// Stand-in for the UnityHTTP library (namespace HTTP): a small request/response pair on System.Net.Http.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public enum StatusCode
	{
		OK = 200,
		Unauthorized = 401
	}

	/// <summary>
	/// An HTTP request sent on a worker thread. When it ends, isDone is set; a network failure leaves
	/// response null and sets exception (as UnityHTTP did), while any answer from the server, whatever
	/// its status, gives a response. The callback of Send(callback) runs on the main thread during a frame.
	/// </summary>
	public class Request
	{
		private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false });

		private readonly string method;
		private readonly Uri uri;
		private byte[] bytes;
		public Response response;
		public Exception exception;
		private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		private volatile bool done;
		private static int pending;

		/// <summary>For a host: how many requests are sent and not yet done.</summary>
		public static int Pending
		{
			get { return Volatile.Read(ref pending); }
		}

		public bool isDone
		{
			get { return this.done; }
		}

		public Request(string method, string url)
		{
			this.method = method;
			this.uri = new Uri(url);
		}

		/// <summary>The form's bytes are the body, its headers (Content-Type) set on the request.</summary>
		public Request(string method, string url, WWWForm form) : this(method, url)
		{
			this.bytes = form.data;
			foreach (KeyValuePair<string, string> h in form.headers)
				this.SetHeader(h.Key, h.Value);
		}

		public void AddHeader(string name, string value)
		{
			this.headers.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>Replaces every header of that name.</summary>
		public void SetHeader(string name, string value)
		{
			this.headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			this.AddHeader(name, value);
		}

		public void Send()
		{
			this.Send(null);
		}

		public void Send(Action<Request> callback)
		{
			this.done = false;
			this.response = null;
			this.exception = null;
			Interlocked.Increment(ref pending);
			Task.Run(async () =>
			{
				try
				{
					HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(this.method.ToUpperInvariant()), this.uri);
					if (this.bytes != null && this.bytes.Length > 0)
						message.Content = new ByteArrayContent(this.bytes);
					foreach (KeyValuePair<string, string> h in this.headers)
					{
						if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
						{
							if (message.Content == null)
								message.Content = new ByteArrayContent(new byte[0]);
							message.Content.Headers.Remove(h.Key);
							message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (HttpResponseMessage answer = await client.SendAsync(message))
						this.response = new Response((int)answer.StatusCode, await answer.Content.ReadAsByteArrayAsync());
				}
				catch (Exception e)
				{
					Debug.LogWarning("HTTP " + this.method + " " + this.uri + " failed: " + e.Message);
					this.exception = e;
					this.response = null;
				}
				this.done = true;
				Interlocked.Decrement(ref pending);
				if (callback != null)
					Engine.Post(() => callback(this));
			});
		}
	}

	public class Response
	{
		public int status;
		private readonly byte[] bytes;

		public Response(int status, byte[] bytes)
		{
			this.status = status;
			this.bytes = bytes;
		}

		/// <summary>The body as UTF-8 text.</summary>
		public string Text
		{
			get { return System.Text.Encoding.UTF8.GetString(this.bytes); }
		}
	}
}
