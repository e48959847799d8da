// Part of a stand-in for Unity's engine API: WWWForm, the fields of a POST request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Text fields are sent url-encoded; once binary data is added the whole form is multipart.
	/// </summary>
	public class WWWForm
	{
		private readonly List<string> names = new List<string>();
		private readonly List<byte[]> values = new List<byte[]>();
		private readonly List<string> fileNames = new List<string>();
		private readonly List<string> types = new List<string>();
		private readonly string boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");
		private bool multipart;

		public void AddField(string fieldName, string value)
		{
			// In this stub a null value is sent as an empty field; Unity passes the string
			// straight to Encoding.GetBytes, which throws on null.
			this.Add(fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null);
		}

		public void AddField(string fieldName, int i)
		{
			this.AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			this.multipart = true;
			this.Add(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
		}

		private void Add(string name, byte[] value, string fileName, string type)
		{
			this.names.Add(name);
			this.values.Add(value);
			this.fileNames.Add(fileName);
			this.types.Add(type);
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = this.multipart ? "multipart/form-data; boundary=\"" + this.boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				if (!this.multipart)
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < this.names.Count; i++)
						sb.Append(i > 0 ? "&" : "").Append(WebUtility.UrlEncode(this.names[i])).Append('=').Append(WebUtility.UrlEncode(Encoding.UTF8.GetString(this.values[i])));
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				MemoryStream ms = new MemoryStream();
				for (int i = 0; i < this.names.Count; i++)
				{
					string head = "--" + this.boundary + "\r\nContent-Disposition: form-data; name=\"" + this.names[i] + "\"";
					if (this.fileNames[i] != null)
						head += "; filename=\"" + this.fileNames[i] + "\"\r\nContent-Type: " + this.types[i];
					else
						head += "\r\nContent-Type: text/plain; charset=utf-8";
					Write(ms, head + "\r\n\r\n");
					ms.Write(this.values[i], 0, this.values[i].Length);
					Write(ms, "\r\n");
				}
				Write(ms, "--" + this.boundary + "--\r\n");
				return ms.ToArray();
			}
		}

		private static void Write(Stream s, string text)
		{
			byte[] b = Encoding.UTF8.GetBytes(text);
			s.Write(b, 0, b.Length);
		}
	}
}
