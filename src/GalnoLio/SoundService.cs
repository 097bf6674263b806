/*
 * A global manager that tracks sound effect instances by name so callers can ask whether a named
 * sound is still playing. Each Update drops every instance whose state has become Stopped.
 */
using Microsoft.Xna.Framework.Audio;
using Nez;
using System.Collections.Generic;

namespace GalnoLio
{
    /// <summary>
    /// 声音服务，这个服务用来设置声音管理
    /// </summary>
    public class SoundService : GlobalManager
    {
        private Dictionary<string, SoundEffectInstance> playingSounds;

        public SoundService()
        {
            playingSounds = new();
        }

        public bool IsSoundPlaying(string name)
        {
            if (playingSounds.ContainsKey(name)) return true;
            return false;
        }

        public void AddSound(string name, SoundEffectInstance sfx)
        {
            // A second sound under a name that is already tracked is ignored, so the first
            // instance decides IsSoundPlaying until it stops.
            if (!playingSounds.ContainsKey(name))
            {
                playingSounds.Add(name, sfx);
            }
        }

        public override void Update()
        {
            // Keys are collected first and removed afterwards, because a Dictionary cannot be
            // changed while it is being enumerated.
            List<string> stoppedSounds = new();
            foreach (var kv in playingSounds)
            {
                var v = kv.Value;
                if (v.State == SoundState.Stopped)
                {
                    stoppedSounds.Add(kv.Key);
                }
            }

            if (stoppedSounds.Count > 0)
            {
                foreach (var v in stoppedSounds)
                {
                    playingSounds.Remove(v);
                }
            }
        }
    }
}
