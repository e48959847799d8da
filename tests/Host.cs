// Test host: a fresh engine, platform stand-in and game statics for each test, and the frames that move it on.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using M3;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public abstract class Host : IDisposable
	{
		static PlatformServer.Server server;

		protected PlatformServer.Server Server { get { return server; } }

		protected Host()
		{
			if (server == null)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				server = new PlatformServer.Server(port);
			}
			server.Reset();
			Engine.Reset();
			Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "match3-tests", Guid.NewGuid().ToString("N"));
			FB.Reset();
			Player.Destroy();
			SetStatic(typeof(UISplash), "splashShown", false);
			SetStatic(typeof(AltitudePlatformMgr), "sessionId", null);
			SetStatic(typeof(AdsMgr), "isReady", false);
			SetStatic(typeof(AdsMgr), "current", -1);
			// The shipped config points at the stand-in's default port; this run's stand-in listens elsewhere.
			AltitudePlatformConfig config = AltitudePlatformConfig.Instance;
			foreach (FieldInfo field in typeof(AltitudePlatformConfig).GetFields())
			{
				if (field.FieldType == typeof(string))
					field.SetValue(config, ((string)field.GetValue(config)).Replace("127.0.0.1:8765", "127.0.0.1:" + server.Port));
			}
			config.ActiveDetails.altitudeURL = server.BaseUrl;
		}

		public virtual void Dispose()
		{
			Assert.Empty(Engine.Exceptions);
		}

		protected static void SetStatic(Type type, string name, object value)
		{
			type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
		}

		/// <summary>Runs frames until the condition holds; fails the test when it never does.</summary>
		protected static void Until(Func<bool> condition, int maxFrames = 20000)
		{
			Assert.True(Engine.RunUntil(condition, maxFrames), "condition not reached");
		}

		/// <summary>True when the window object exists and is active.</summary>
		protected static bool Showing(string window)
		{
			return GameObject.Find(window) != null;
		}

		protected static T Get<T>(string objectName) where T : Component
		{
			foreach (T item in Resources.FindObjectsOfTypeAll<T>())
			{
				if (item.gameObject.name == objectName)
					return item;
			}
			return null;
		}
	}
}
