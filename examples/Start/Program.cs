// The start example: the host's part. It starts the platform stand-in, builds the Splash scene, plays the splash
// and runs frames until the Menu scene shows the register gate.
using System;
using System.IO;
using UnityEngine;

namespace Start
{
	public static class Program
	{
		public static int Main()
		{
			using (PlatformServer.Server server = new PlatformServer.Server())
			{
				Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "match3-start-" + Guid.NewGuid().ToString("N"));
				Application.platform = RuntimePlatform.Android;	// the game ships for phones, where Facebook runs
				Scenes.Register();
				Application.LoadLevel("Splash");
				Engine.Frame();

				// The splash animation's last frame fires this event.
				GameObject.Find("UISplash").SendMessage("OnSplashAnimDone");
				bool shown = Engine.RunUntil(() => GameObject.Find("UIRegisterGate") != null, 60000);

				Console.WriteLine(shown
					? "Start-up done: scene " + Application.loadedLevelName + " shows UIRegisterGate."
					: "Start-up did not reach the register gate.");
				return shown ? 0 : 1;
			}
		}
	}
}
