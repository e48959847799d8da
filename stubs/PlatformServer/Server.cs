// Stand-in for the game's platform server (the player platform behind AltitudePlatformMgr: OAuth access
// token, version check, settings with the loading-screen ads, registration by SMS code, subscription check,
// save sync, inbox, mystery box) and for the three carrier services the game calls (telco check, promo-code
// redeem, in-app billing). It listens on 127.0.0.1 with HttpListener, keeps its state in memory and keeps
// every request it was sent for a test to read. Nothing is paid, subscribed or redeemable unless the host
// sets it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using StbImageWriteSharp;

namespace PlatformServer
{
	/// <summary>
	/// What GET /player/{id}/is_subbed/ reports for a player; None (the default) is unsubscribed.
	/// </summary>
	public enum SubscriptionState
	{
		None,
		Subscribed,
		TrialStart,
		TrialOngoing,
		TrialExpired,
		PerkActive,
		UnderPromo,
		Redeemer,
		InsufficientLoad
	}

	/// <summary>
	/// One request as the server received it (query, form fields and headers as sent).
	/// </summary>
	public class RecordedRequest
	{
		public string Method;
		public string Path;
		public Dictionary<string, string> Query = new Dictionary<string, string>();
		public Dictionary<string, string> Form = new Dictionary<string, string>();
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>
	/// One loading-screen ad: key in the settings' ads mapping, image file name served under /ads/, link.
	/// </summary>
	public class Ad
	{
		public string Key;
		public string Image;
		public string Link;

		public Ad(string key, string image, string link)
		{
			this.Key = key;
			this.Image = image;
			this.Link = link;
		}
	}

	/// <summary>
	/// The server. The constructor starts listening; Stop or Dispose ends it. Player numbers are keyed
	/// with leading zeros trimmed (the in-app service is sent "0" + MIN).
	/// </summary>
	public class Server : IDisposable
	{
		public const int DefaultPort = 8765;

		private class Notification
		{
			public int Id;
			public string Type;
			public string Title;
			public string Message;
			public string AttachmentCode;
			public int AttachmentQuantity;
			public DateTime Timestamp;
			public DateTime ExpiresOn;
			public bool Read;
		}

		private class Player
		{
			public string Code;
			public SubscriptionState State;
			public string GameData;
			public List<string> AuditLogs = new List<string>();
			public List<Notification> Notifications = new List<Notification>();
			public bool MysteryBoxReal;
			public bool Paid;
			public string Carrier = "smart";
		}

		// Access tokens are signed, not stored, so a token a game kept in its prefs stays good across
		// server restarts (the game has no way to fetch a new one once it holds one).
		private static readonly byte[] tokenKey = Encoding.UTF8.GetBytes("platform-server-stand-in");
		private const string TimeFormat = "yyyy-MM-ddTHH:mm:ss";

		private readonly object gate = new object();
		private readonly HttpListener listener = new HttpListener();
		private readonly Thread thread;
		private readonly List<RecordedRequest> requests = new List<RecordedRequest>();
		private readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
		private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
		private readonly HashSet<string> redeemCodes = new HashSet<string>();
		private readonly Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();
		private List<Ad> ads;
		private string minimumVersion;
		private int nextNotificationId;

		public int Port { get; private set; }

		/// <summary>"http://127.0.0.1:{port}", the altitudeURL to point the game at.</summary>
		public string BaseUrl { get { return "http://127.0.0.1:" + this.Port; } }

		public Server(int port = DefaultPort)
		{
			this.Port = port;
			this.Reset();
			this.listener.Prefixes.Add(this.BaseUrl + "/");
			this.listener.Start();
			this.thread = new Thread(this.Listen) { IsBackground = true, Name = "PlatformServer" };
			this.thread.Start();
		}

		public void Stop()
		{
			if (this.listener.IsListening)
				this.listener.Close();
		}

		public void Dispose()
		{
			this.Stop();
		}

		/// <summary>Forgets players, sessions, codes, notifications and requests; ads and minimum version back to defaults.</summary>
		public void Reset()
		{
			lock (this.gate)
			{
				this.requests.Clear();
				this.players.Clear();
				this.sessions.Clear();
				this.redeemCodes.Clear();
				this.minimumVersion = "0";
				this.nextNotificationId = 1;
				this.ads = new List<Ad> { new Ad("loading1", "ad1.jpg", "https://example.com/ad1"), new Ad("loading2", "ad2.jpg", "https://example.com/ad2") };
			}
		}

		#region host-settable state

		/// <summary>Everything received so far, oldest first (a copy).</summary>
		public List<RecordedRequest> Requests
		{
			get { lock (this.gate) return new List<RecordedRequest>(this.requests); }
		}

		/// <summary>Client versions below this ("1.2" or "v1.2") are answered is_compatible false.</summary>
		public void SetMinimumVersion(string version)
		{
			lock (this.gate) this.minimumVersion = version;
		}

		/// <summary>The ads the settings list; each image is a blank placeholder served at /ads/{Image}.</summary>
		public void SetAds(params Ad[] ads)
		{
			lock (this.gate) this.ads = new List<Ad>(ads);
		}

		/// <summary>The last code sent by "SMS" to that number, or null.</summary>
		public string GetVerificationCode(string min)
		{
			lock (this.gate) return this.Get(min).Code;
		}

		public void SetSubscription(string min, SubscriptionState state)
		{
			lock (this.gate) this.Get(min).State = state;
		}

		public SubscriptionState GetSubscription(string min)
		{
			lock (this.gate) return this.Get(min).State;
		}

		/// <summary>A promo code the redeem service accepts once.</summary>
		public void AddRedeemCode(string code)
		{
			lock (this.gate) this.redeemCodes.Add(code);
		}

		/// <summary>Lets billing charge that number (in-app subscription and the subsData call).</summary>
		public void SetPaid(string number, bool paid = true)
		{
			lock (this.gate) this.Get(number).Paid = paid;
		}

		/// <summary>What the telco check answers for that number ("smart" until set).</summary>
		public void SetCarrier(string number, string carrier)
		{
			lock (this.gate) this.Get(number).Carrier = carrier;
		}

		/// <summary>Gives that player a notification; returns its id. type: "announcement", "currency_reward", "item_reward".</summary>
		public int AddNotification(string min, string type, string message, string title = null, string attachmentCode = null, int attachmentQuantity = 0, DateTime? expiresOn = null)
		{
			lock (this.gate)
			{
				Notification n = new Notification
				{
					Id = this.nextNotificationId++,
					Type = type,
					Message = message,
					Title = title,
					AttachmentCode = attachmentCode,
					AttachmentQuantity = attachmentQuantity,
					Timestamp = DateTime.UtcNow,
					ExpiresOn = expiresOn ?? DateTime.UtcNow.AddDays(7)
				};
				this.Get(min).Notifications.Add(n);
				return n.Id;
			}
		}

		/// <summary>Ids of that player's notifications marked read through sync.</summary>
		public List<int> GetReadNotifications(string min)
		{
			lock (this.gate) return this.Get(min).Notifications.Where(n => n.Read).Select(n => n.Id).ToList();
		}

		public void SetMysteryBoxReal(string min, bool real = true)
		{
			lock (this.gate) this.Get(min).MysteryBoxReal = real;
		}

		/// <summary>The save the server holds for that player (JSON text), or null.</summary>
		public string GetGameData(string min)
		{
			lock (this.gate) return this.Get(min).GameData;
		}

		public void SetGameData(string min, string json)
		{
			lock (this.gate) this.Get(min).GameData = json;
		}

		/// <summary>Audit logs received through sync, oldest first.</summary>
		public List<string> GetAuditLogs(string min)
		{
			lock (this.gate) return new List<string>(this.Get(min).AuditLogs);
		}

		#endregion

		private Player Get(string number)
		{
			string key = (number ?? "").TrimStart('0');
			Player p;
			if (!this.players.TryGetValue(key, out p))
				this.players[key] = p = new Player();
			return p;
		}

		private void Listen()
		{
			while (this.listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = this.listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => this.Serve(context));
			}
		}

		private void Serve(HttpListenerContext context)
		{
			try
			{
				HttpListenerRequest req = context.Request;
				RecordedRequest r = new RecordedRequest { Method = req.HttpMethod.ToUpperInvariant(), Path = req.Url.AbsolutePath };
				foreach (string k in req.QueryString.AllKeys)
					if (k != null)
						r.Query[k] = req.QueryString[k];
				foreach (string k in req.Headers.AllKeys)
					r.Headers[k] = req.Headers[k];
				string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
				if ((req.ContentType ?? "").StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
				{
					foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
					{
						int eq = pair.IndexOf('=');
						string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
						r.Form[name] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
					}
				}

				int status;
				string contentType = "application/json";
				byte[] output;
				lock (this.gate)
				{
					this.requests.Add(r);
					object answer = this.Route(r, out status, ref contentType);
					output = answer as byte[] ?? Encoding.UTF8.GetBytes(answer as string ?? JsonSerializer.Serialize(answer));
				}
				context.Response.StatusCode = status;
				context.Response.ContentType = contentType;
				context.Response.ContentLength64 = output.Length;
				context.Response.OutputStream.Write(output, 0, output.Length);
				context.Response.Close();
			}
			catch (Exception e)
			{
				Console.WriteLine("PlatformServer: " + e.Message);
				try { context.Response.Abort(); } catch (Exception) { }
			}
		}

		/// <summary>
		/// Answers one request under the lock: a byte[] or string goes out as is, anything else as JSON.
		/// </summary>
		private object Route(RecordedRequest r, out int status, ref string contentType)
		{
			status = 200;
			string[] seg = r.Path.Split('/', StringSplitOptions.RemoveEmptyEntries);
			string path = "/" + string.Join("/", seg);

			// Carrier services and images: no platform token.
			switch (path)
			{
				case "/services/app01/telcocheck/input":
					contentType = "text/plain";
					string number = Param(r.Query, "n");
					if (number == null)
					{
						status = 400;
						return "";
					}
					return this.Get(number).Carrier;
				case "/services/game/GameController":
					return this.Redeem(r);
				case "/services/api/input.jsp":
					contentType = "text/plain";
					return this.Charge(Param(r.Query, "number"), ref status);
				case "/":
					contentType = "text/plain";
					return this.Subscribe(Param(r.Query, "subsData"), ref status);
				case "/oauth2/access_token":
					if (r.Method != "POST" || Param(r.Form, "grant_type") != "password")
					{
						status = 400;
						return new Dictionary<string, object> { { "error", "unsupported_grant_type" } };
					}
					return new Dictionary<string, object> { { "access_token", NewToken() }, { "token_type", "Bearer" }, { "expires_in", 31536000 }, { "scope", "read write" } };
			}
			if (seg.Length == 2 && seg[0] == "ads")
			{
				byte[] png;
				if (!this.images.TryGetValue(seg[1], out png))
				{
					// A blank light-grey 64x32 banner.
					byte[] pixels = new byte[64 * 32 * 3];
					Array.Fill(pixels, (byte)200);
					MemoryStream ms = new MemoryStream();
					new ImageWriter().WritePng(pixels, 64, 32, ColorComponents.RedGreenBlue, ms);
					this.images[seg[1]] = png = ms.ToArray();
				}
				contentType = "image/png";
				return png;
			}

			// Platform API: "Authorization: Bearer {token}" or "Bearer {token} {min}:{session}".
			string[] auth = (Param(r.Headers, "Authorization") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (auth.Length < 2 || auth[0] != "Bearer" || !TokenIsValid(auth[1]))
			{
				status = 401;
				return new Dictionary<string, object> { { "detail", "Invalid token." } };
			}

			if (path == "/check_version" && r.Method == "GET")
				return new Dictionary<string, object> { { "is_compatible", CompareVersions(Param(r.Query, "client_version") ?? "0", this.minimumVersion) >= 0 }, { "minimum_version", this.minimumVersion } };

			if (seg.Length == 2 && seg[0] == "settings" && r.Method == "GET")
			{
				Dictionary<string, object> mapping = new Dictionary<string, object>();
				foreach (Ad ad in this.ads)
					mapping[ad.Key] = new Dictionary<string, object> { { "image_url", this.BaseUrl + "/ads/" + ad.Image }, { "redirect_url", ad.Link } };
				return new Dictionary<string, object> { { "profile", seg[1] }, { "settings", new Dictionary<string, object> { { "ads", mapping } } } };
			}

			if (path == "/player" && r.Method == "POST")
			{
				string min = Param(r.Form, "username");
				if (string.IsNullOrEmpty(min))
				{
					status = 400;
					return new Dictionary<string, object> { { "username", "This field is required." } };
				}
				Player p = this.Get(min);
				p.Code = RandomNumberGenerator.GetInt32(0, 10000).ToString("D4");
				Console.WriteLine("PlatformServer: SMS to {0}: your verification code is {1}", min, p.Code);
				status = 201;
				return new Dictionary<string, object> { { "username", min } };
			}

			if (seg.Length < 2 || seg[0] != "player")
			{
				status = 404;
				return new Dictionary<string, object> { { "detail", "Not found." } };
			}

			string id = seg[1];
			string action = seg.Length > 2 ? seg[2] : "";
			Player player = this.Get(id);

			if (action == "verify" && r.Method == "POST")
			{
				if (player.Code == null || player.Code != Param(r.Form, "vcode"))
					return new Dictionary<string, object> { { "is_valid", false } };
				player.Code = null;
				string session = Guid.NewGuid().ToString("N");
				this.sessions[session] = id.TrimStart('0');
				return new Dictionary<string, object> { { "is_valid", true }, { "session_id", session } };
			}

			// Everything below needs a session issued to this player.
			string sessionId = auth.Length > 2 && auth[2].Contains(':') ? auth[2].Substring(auth[2].IndexOf(':') + 1) : Param(r.Form, "session");
			string owner;
			if (sessionId == null || !this.sessions.TryGetValue(sessionId, out owner) || owner != id.TrimStart('0'))
			{
				status = 401;
				return new Dictionary<string, object> { { "detail", "Invalid session." } };
			}

			switch (action + " " + r.Method)
			{
				case " GET":
					return new Dictionary<string, object> { { "username", id }, { "game_data", player.GameData == null ? null : JsonNode.Parse(player.GameData) } };
				case "is_subbed GET":
					SubscriptionState s = player.State;
					return new Dictionary<string, object> { { "subscription", new Dictionary<string, object> {
						{ "is_subscribed", s == SubscriptionState.Subscribed || s == SubscriptionState.InsufficientLoad },
						{ "has_insufficient_load", s == SubscriptionState.InsufficientLoad },
						{ "is_trial_start", s == SubscriptionState.TrialStart },
						{ "is_trial_ongoing", s == SubscriptionState.TrialOngoing },
						{ "is_trial_expired", s == SubscriptionState.TrialExpired },
						{ "is_perk_active", s == SubscriptionState.PerkActive },
						{ "is_under_promo", s == SubscriptionState.UnderPromo },
						{ "is_redeemer", s == SubscriptionState.Redeemer } } } };
				case "mbox GET":
					return new Dictionary<string, object> { { "is_subscribed", player.State != SubscriptionState.None && player.State != SubscriptionState.TrialExpired }, { "is_real", player.MysteryBoxReal } };
				case "notifs GET":
					List<object> list = new List<object>();
					foreach (Notification n in player.Notifications.Where(x => !x.Read))
					{
						Dictionary<string, object> d = new Dictionary<string, object> {
							{ "id", n.Id }, { "type", n.Type }, { "message", n.Message }, { "title", n.Title },
							{ "timestamp", n.Timestamp.ToString(TimeFormat, CultureInfo.InvariantCulture) },
							{ "expires_on", n.ExpiresOn.ToString(TimeFormat, CultureInfo.InvariantCulture) } };
						if (n.AttachmentCode != null)
						{
							d["attachment_code"] = n.AttachmentCode;
							d["attachment_quantity"] = n.AttachmentQuantity;
						}
						list.Add(d);
					}
					return new Dictionary<string, object> { { "server_time", DateTime.UtcNow.ToString(TimeFormat, CultureInfo.InvariantCulture) }, { "notifications", list } };
				case "sync POST":
					Dictionary<string, object> result = new Dictionary<string, object>();
					string value;
					if (r.Form.TryGetValue("game_data", out value))
					{
						bool ok = IsJson(value);
						if (ok)
							player.GameData = value;
						result["game_data"] = new Dictionary<string, object> { { "success", ok } };
					}
					if (r.Form.TryGetValue("audit_log", out value))
					{
						player.AuditLogs.Add(value);
						result["audit_log"] = new Dictionary<string, object> { { "success", true } };
					}
					if (r.Form.TryGetValue("read_notifs", out value))
					{
						bool ok = true;
						foreach (string part in value.Split(',', StringSplitOptions.RemoveEmptyEntries))
						{
							int nid;
							Notification n = int.TryParse(part.Trim(), out nid) ? player.Notifications.FirstOrDefault(x => x.Id == nid) : null;
							if (n == null)
								ok = false;
							else
								n.Read = true;
						}
						result["read_notifs"] = new Dictionary<string, object> { { "success", ok } };
					}
					return result;
			}
			status = 404;
			return new Dictionary<string, object> { { "detail", "Not found." } };
		}

		/// <summary>Promo-code redeem: {"code": 0} for a code the host added (the player becomes a redeemer), 812 unknown, 813 missing parameter.</summary>
		private object Redeem(RecordedRequest r)
		{
			string number = Param(r.Query, "number");
			string code = Param(r.Query, "code");
			if (string.IsNullOrEmpty(number) || string.IsNullOrEmpty(code) || string.IsNullOrEmpty(Param(r.Query, "game")))
				return new Dictionary<string, object> { { "code", 813 }, { "message", "Missing parameter" } };
			if (!this.redeemCodes.Remove(code))
				return new Dictionary<string, object> { { "code", 812 }, { "message", "Invalid code" } };
			this.Get(number).State = SubscriptionState.Redeemer;
			return new Dictionary<string, object> { { "code", 0 }, { "message", "Success" } };
		}

		/// <summary>Billing: charges a number the host set paid and subscribes it; the game looks for "HTTP 200" in the text.</summary>
		private string Charge(string number, ref int status)
		{
			if (string.IsNullOrEmpty(number))
			{
				status = 400;
				return "HTTP 400 Bad Request: missing number";
			}
			Player p = this.Get(number);
			if (!p.Paid)
			{
				status = 402;
				return "HTTP 402 Payment Required: insufficient balance";
			}
			p.State = SubscriptionState.Subscribed;
			return "HTTP 200 OK: subscribed";
		}

		/// <summary>GET altitudeURL?subsData={"sID","password","transType","mobileNumber"}: billing as above, for a session this server issued.</summary>
		private string Subscribe(string subsData, ref int status)
		{
			string number = null, session = null;
			try
			{
				JsonNode data = JsonNode.Parse(subsData ?? "");
				number = data?["mobileNumber"]?.ToString();
				session = data?["sID"]?.ToString();
			}
			catch (JsonException)
			{
			}
			string owner;
			if (string.IsNullOrEmpty(number))
			{
				status = 400;
				return "HTTP 400 Bad Request: missing subsData";
			}
			if (session == null || !this.sessions.TryGetValue(session, out owner) || owner != number.TrimStart('0'))
			{
				status = 401;
				return "HTTP 401 Unauthorized";
			}
			return this.Charge(number, ref status);
		}

		private static string Param(Dictionary<string, string> d, string key)
		{
			string v;
			return d.TryGetValue(key, out v) ? v : null;
		}

		private static bool IsJson(string text)
		{
			try
			{
				JsonNode.Parse(text);
				return true;
			}
			catch (JsonException)
			{
				return false;
			}
		}

		private static string NewToken()
		{
			string nonce = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			return nonce + Sign(nonce);
		}

		private static bool TokenIsValid(string token)
		{
			return token.Length == 64 && Sign(token.Substring(0, 32)) == token.Substring(32);
		}

		private static string Sign(string text)
		{
			return Convert.ToHexString(HMACSHA256.HashData(tokenKey, Encoding.UTF8.GetBytes(text))).Substring(0, 32).ToLowerInvariant();
		}

		/// <summary>Dotted versions, a leading "v" ignored (the game sends "v1.0"), compared part by part as numbers ("1.10" > "1.9"); missing parts count as 0.</summary>
		private static int CompareVersions(string a, string b)
		{
			string[] pa = a.TrimStart('v', 'V').Split('.'), pb = b.TrimStart('v', 'V').Split('.');
			for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
			{
				int x, y;
				int.TryParse(i < pa.Length ? pa[i] : "0", out x);
				int.TryParse(i < pb.Length ? pb[i] : "0", out y);
				if (x != y)
					return x.CompareTo(y);
			}
			return 0;
		}
	}
}
