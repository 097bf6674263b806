/*
 * Base for timed clips on a Track. Start and end times in seconds become StartFrame and EndFrame
 * when the clip is added. The Track then calls Start, Update and End, which keep CurrentFrame
 * relative to StartFrame before calling the subclass hooks; Start and End also raise their events.
 */
using System;
using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio.Timeline
{
    public abstract class TrackSequence
    {
        public event Action OnStartEvent;
        public event Action OnEndEvent;

        public Track Track;

        public int FPS => Track.Timeline.FPS;

        public int StartFrame {
            get;
            private set;
        }

        public int EndFrame {
            get;
            private set;
        }

        public int DuringFrame => EndFrame - StartFrame;

        private float startTime;
        private float endTime;
        private int currentFrame;

        public int CurrentFrame => currentFrame;

        public float CurrentTime => (CurrentFrame * 1f) / FPS;

        public float Percent {
            get {
                // Runs from 0 at Start to 1 at End; relative frame 2 of a 4-frame clip reads 0.5.
                return (CurrentFrame * 1f) / DuringFrame;
            }
        } 
        
        public TrackSequence(float startTime, float endTime) {
            this.startTime = startTime;
            this.endTime = endTime;
        }

        public virtual void OnAdd() {
            // Floored: at FPS 4, a start of 0.6 s gives frame 2 and an end of 1.5 s gives frame 6,
            // so DuringFrame is 4.
            StartFrame = Mathf.FloorToInt(startTime / (1f / FPS));
            EndFrame = Mathf.FloorToInt(endTime / (1f / FPS));
        }

        public void Start() {
            currentFrame = 0;
            OnStart();
            OnStartEvent?.Invoke();
        }

        public void End() {
            // Setting the full length makes Percent exactly 1 when End fires.
            currentFrame = EndFrame - StartFrame;
            OnEnd();
            OnEndEvent?.Invoke();
        }

        public void Update(int frame) {
            var relativeFrame = frame - StartFrame;
            currentFrame = relativeFrame;
            OnUpdate(relativeFrame);
        }

        protected abstract void OnStart();
        protected abstract void OnEnd();

        protected abstract void OnUpdate(int frame);
    }
}
