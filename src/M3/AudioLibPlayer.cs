namespace M3
{
	/// <summary>
	/// Plays an AudioLib sound by key as a sound effect.
	/// </summary>
	public static class AudioLibPlayer
	{
		public static void Play(string key)
		{
			Game.GetAudioMgr().PlaySFX(AudioLib.GetInfoClip(key));
		}
	}
}
