/*
 * Mirrors the audio manager's music and sound-effect switches in two optional toggles: each focus
 * gain copies the current enabled state into whichever toggles are assigned, and each toggle
 * callback writes its new value straight back.
 */
using Altitude.Game;
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
    public class UISettings : UIM3
    {
        public Toggle musicToggle;
        public Toggle sfxToggle;

        public override void OnGainFocus()
        {
            base.OnGainFocus();

            AudioMgr audioMgr = Game.GetAudioMgr();

            if (null != musicToggle)
            {
                musicToggle.isOn = audioMgr.IsBGMusicEnabled();
            }

            if (null != sfxToggle)
            {
                sfxToggle.isOn = audioMgr.IsSfxEnabled();
            }
        }

        public void OnMusicToggle(bool isOn)
        {
            Game.GetAudioMgr().SetEnableBGMusic(isOn);
        }

        public void OnSFXToggle(bool isOn)
        {
            Game.GetAudioMgr().SetEnableSfx(isOn);
        }
    }
}
