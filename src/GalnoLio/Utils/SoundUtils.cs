/*
 * Plays sound effects and background music, honouring the separate mute flags in GameConfig. Sound
 * effects are created as new instances at the current volume and can be registered with the global
 * SoundService, which lets later calls skip a sound that is already playing. Music goes through
 * MediaPlayer, with loop, volume, pause and resume helpers.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Nez;
using QualeLia;

namespace GalnoLio.Utils
{
    public static class SoundUtils
    {
        private static float sfxVol = 1;
        
        public static float SfxVol
        {
            get => sfxVol;
            set
            {
                // Clamped to 0..1, so 1.5 becomes 1 and -0.2 becomes 0.
                sfxVol = value;
                sfxVol = Mathf.Clamp01(sfxVol);
            }
        }

        public static void PlaySfx(string name, bool onlyPlayWhenEnd = true)
        {
            if (GameConfig.SfxMute) return;
            var soundService = Core.GetGlobalManager<SoundService>();
            
            // In this mode, a sound already reported as playing by name is skipped, and a new
            // instance is registered so later calls can detect it.
            if (onlyPlayWhenEnd)
            {
                if (!soundService.IsSoundPlaying(name))
                {
                    var soundEffect = ContentUtils.LoadSfx(name);
                    var soundEffectInstance = soundEffect.CreateInstance();
                    // The volume is copied into the instance when it is created, so changing
                    // SfxVol later does not affect sounds already playing.
                    soundEffectInstance.Volume = SfxVol;
                    // Pitch 0 and pan 0 are the neutral settings, giving normal speed and centred
                    // output.
                    soundEffectInstance.Pitch = 0;
                    soundEffectInstance.Pan = 0;
                    soundEffectInstance.Play();

                    soundService.AddSound(name, soundEffectInstance);
                }
            }
            else
            {
                // This path never registers with SoundService, so these instances neither block
                // nor get blocked by the same-named tracked sounds.
                var soundEffect = ContentUtils.LoadSfx(name);
                var soundEffectInstance = soundEffect.CreateInstance();
                soundEffectInstance.Volume = SfxVol;
                soundEffectInstance.Pitch = 0;
                soundEffectInstance.Pan = 0;
                soundEffectInstance.Play();
            }
        }

        public static void PlaySong(string name)
        {
            if (GameConfig.MusicMute) return;
            var song = ContentUtils.LoadSong(name);
            MediaPlayer.Play(song);
            // Repeat is set after Play, so the new song loops.
            MediaPlayer.IsRepeating = true;
        }

        public static void SetSongVolSmall()
        {
            // A reduced music level; SetSongVolNormal restores full volume.
            MediaPlayer.Volume = 0.3f;
        }

        public static void SetSongVolNormal()
        {
            MediaPlayer.Volume = 1f;
        }

        public static bool IsPauseSong()
        {
            return MediaPlayer.State == MediaState.Paused;
        }

        public static bool IsPlayingSong()
        {
            return MediaPlayer.State == MediaState.Playing;
        }

        public static void PauseSong()
        {
            MediaPlayer.Pause();
        }

        public static void ResumeSong()
        {
            MediaPlayer.Resume();
        }

        public static void StopSong()
        {
            MediaPlayer.Stop();
        }
    }
}
