using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartupTests : Host
	{
		/// <summary>Loads the Splash scene and plays the splash, as the scene's animation event does.</summary>
		protected static void Splash()
		{
			Scenes.Register();
			Application.LoadLevel("Splash");
			Engine.Frame();
			GameObject.Find("UISplash").SendMessage("OnSplashAnimDone");
		}

		[Fact]
		public void NewPlayerReachesTheRegisterGate()
		{
			Splash();
			Until(() => Showing("UIRegisterGate"));
			Assert.Equal("Menu", Application.loadedLevelName);
		}
	}
}
