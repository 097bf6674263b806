/*
 * Runs a list of actions one after another. Play registers the sequence with the global
 * SequenceManager, which calls Update once per frame. Each Update executes only the current
 * action, so the next action begins on the following frame. After the last action the sequence
 * either unregisters itself through Stop or, when IsLooping, resets every status to None and
 * starts over.
 */
using System.Collections.Generic;
using Nez;

namespace GalnoLio.Seq
{
    /// <summary>
    /// 依时间顺序执行action
    /// </summary>
    public class Sequence
    {
        private List<Action> actions;
        private int index;

        public bool IsLooping {
            get;
            set;
        }

        private Sequence() {
            actions = new List<Action>();
            index = 0;
            IsLooping = false;
        }

        public static Sequence Create() {
            return new Sequence();
        }

        public Sequence Add(Action action) {
            actions.Add(action);
            return this;
        }

        public void Update() {
            // At least one action must be added before playing, since index is read without a
            // bounds check.
            var action = actions[index];
            var status = action.CurrentStatus;
            if (status == ActionStatus.None)
                action.OnStart();

            var nextStatus = action.Execute();
            if (nextStatus == ActionStatus.Running) {
                return;
            }

            // Any other non-Running status leaves index in place, so the same action executes
            // again next update.
            if (nextStatus == ActionStatus.Success) {
                action.OnFinish();
                index++;
            }

            if (index >= actions.Count) {
                if (!IsLooping) {
                    Stop();
                }
                else {
                    ResetActionsStatus();
                    index = 0;
                }
            }
        }

        void ResetActionsStatus() {
            foreach (var action in actions) {
                action.CurrentStatus = ActionStatus.None;
            }
        }

        public void Play() {
            var seq = Core.GetGlobalManager<SequenceManager>();
            seq.Play(this);
        }

        public void Stop() {
            var seq = Core.GetGlobalManager<SequenceManager>();
            seq.Stop(this);
        }
    }
}
