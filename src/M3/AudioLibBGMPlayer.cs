namespace M3
{
	/// <summary>
	/// Plays an AudioLib sound by key as the background music.
	/// </summary>
	public static class AudioLibBGMPlayer
	{
		public static void Play(string key)
		{
			Game.GetAudioMgr().PlayBGM(AudioLib.GetInfoClip(key));
		}
	}
}
