/*
 * Frame clock for tracks: Update adds seconds, converts the running total to a frame number at
 * FPS, and passes each newly reached frame to every track. OnInit must run before AddTrack,
 * because it creates the track list.
 */
using System.Collections.Generic;

namespace GalnoLio.Timeline
{
    public class Timeline
    {
        public List<Track> Tracks;

        public int FPS {
            get;
            set;
        }

        private float elapsedTime;
        private int lastFrame;

        public Timeline(int fps) {
            FPS = fps;
        }

        public void OnInit() {
            Tracks = new List<Track>();
            lastFrame = -1;
        }

        public void AddTrack(Track track) {
            track.Timeline = this;
            Tracks.Add(track);
        }

        public void OnPlay() {
            elapsedTime = 0;
        }

        public void OnUpdate(int frame) {
            if (Tracks.Count > 0) {
                foreach (var track in Tracks) {
                    track.Update(frame);
                }
            }
        }

        public void Update(float delta) {
            elapsedTime += delta;

            var frameTime = 1f / FPS;
            // Truncated, not rounded: at FPS 8, 0.3 s elapsed gives 0.3 / 0.125 = 2.4, so frame 2.
            var elapsedFrame = (int)(elapsedTime / frameTime);
            // Only a change of frame reaches the tracks, so one long tick that jumps several
            // frames passes just the latest frame.
            if (lastFrame != elapsedFrame) {
                OnUpdate(elapsedFrame);

            }

            lastFrame = elapsedFrame;
        }

        public void OnEnd() { }
    }
}
