using UnityEngine;

namespace Altitude.Game
{
	/// <summary>
	/// Plays sound effects and the background music through AudioSources on one object kept across
	/// scene loads. Muting is kept in PlayerPrefs (1 under PrefsTypes.BGMusicMute or SFXMute means
	/// muted).
	/// </summary>
	public class AudioMgr
	{
		GameObject root;
		AudioSource sfxSource;
		AudioSource bgmSource;

		/// <summary>
		/// Nothing plays for a null InfoClip, an InfoClip with no clip, or muted effects.
		/// </summary>
		public void PlaySFX(InfoClip clip, float pitch = 1f)
		{
			if (clip == null || clip.clip == null || !IsSfxEnabled())
			{
				return;
			}

			Sources();
			sfxSource.pitch = pitch;
			sfxSource.PlayOneShot(clip.clip, clip.volume);
		}

		/// <summary>
		/// Loops the clip as background music; the music already playing is left alone. With music
		/// muted the clip is kept and starts when music is enabled.
		/// </summary>
		public void PlayBGM(InfoClip clip)
		{
			if (clip == null || clip.clip == null)
			{
				return;
			}

			Sources();
			if (bgmSource.clip == clip.clip)
			{
				return;
			}

			bgmSource.clip = clip.clip;
			bgmSource.volume = clip.volume;
			bgmSource.loop = true;
			if (IsBGMusicEnabled())
			{
				bgmSource.Play();
			}
		}

		public bool IsBGMusicEnabled()
		{
			return PlayerPrefs.GetInt(PrefsTypes.BGMusicMute, 0) == 0;
		}

		public bool IsSfxEnabled()
		{
			return PlayerPrefs.GetInt(PrefsTypes.SFXMute, 0) == 0;
		}

		/// <summary>
		/// Stops the music when disabled and resumes the current clip when enabled.
		/// </summary>
		public void SetEnableBGMusic(bool enable)
		{
			if (enable == IsBGMusicEnabled())
			{
				return;
			}

			PlayerPrefs.SetInt(PrefsTypes.BGMusicMute, enable ? 0 : 1);
			PlayerPrefs.Save();

			Sources();
			if (!enable)
			{
				bgmSource.Stop();
			}
			else if (bgmSource.clip != null)
			{
				bgmSource.Play();
			}
		}

		public void SetEnableSfx(bool enable)
		{
			PlayerPrefs.SetInt(PrefsTypes.SFXMute, enable ? 0 : 1);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Creates the audio object on first use, and again if it was destroyed.
		/// </summary>
		void Sources()
		{
			if (root != null)
			{
				return;
			}

			root = new GameObject("[AudioMgr]");
			GameObject.DontDestroyOnLoad(root);
			sfxSource = root.AddComponent<AudioSource>();
			bgmSource = root.AddComponent<AudioSource>();
		}
	}
}
