/*
 * Global Nez manager that updates each playing Sequence once per frame. Play and Stop only queue
 * changes. Update applies queued adds, then removes, before looping, so a sequence can stop itself
 * inside its own Update without changing the list being iterated.
 */
using System.Collections.Generic;
using Nez;

namespace GalnoLio.Seq
{
    public class SequenceManager : GlobalManager
    {
        private List<Sequence> sequences;
        private List<Sequence> tempRemoveSequences = new List<Sequence>();
        private List<Sequence> tempAddSequences = new List<Sequence>();

        public SequenceManager() {
            sequences = new List<Sequence>();
        }

        public void Clear() {
            sequences.Clear();
        }

        public void Play(Sequence sequence) {
            tempAddSequences.Add(sequence);
        }

        public void Stop(Sequence sequence) {
            // Only running sequences are queued for removal, so a sequence played and stopped in
            // the same frame still gets added.
            if (sequences.Contains(sequence)) {
                tempRemoveSequences.Add(sequence);
            }
        }

        public override void Update() {
            if (tempAddSequences.Count > 0) {
                foreach (var seq in tempAddSequences) sequences.Add(seq);

                tempAddSequences.Clear();
            }

            if (tempRemoveSequences.Count > 0) {
                foreach (var seq in tempRemoveSequences) sequences.Remove(seq);

                tempRemoveSequences.Clear();
            }

            foreach (var seq in sequences) seq.Update();
        }
    }
}
