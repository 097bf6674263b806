/*
 * Holds a track's sequences and, for each frame the Timeline passes in, calls Start, Update or End
 * on every sequence whose frame range contains that frame. AddTrack must set Timeline before
 * AddSequence, because OnAdd reads the timeline's FPS.
 */
using System.Collections.Generic;

namespace GalnoLio.Timeline
{
    public class Track
    {
        public Timeline Timeline;
        public List<TrackSequence> Sequences;

        public Track() {
            Sequences = new List<TrackSequence>();
        }

        public void AddSequence(TrackSequence sequence) {
            sequence.Track = this;
            sequence.OnAdd();
            
            Sequences.Add(sequence);
        }

        public void Update(int frame) {
            if (Sequences.Count > 0) {
                foreach (var seq in Sequences) {
                    UpdateSequence(seq, frame);
                }
            }
        }

        void UpdateSequence(TrackSequence sequence, int frame) {
            if (sequence.EndFrame < frame) return;
            if (sequence.StartFrame > frame) return;

            // The start frame gets only Start and the end frame only End; a sequence that starts
            // and ends on one frame gets Start alone.
            if (sequence.StartFrame == frame) {
                sequence.Start();
            } else if (sequence.EndFrame == frame) {
                sequence.End();
            } else sequence.Update(frame);
        }
    }
}
