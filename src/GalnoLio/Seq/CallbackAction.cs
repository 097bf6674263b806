/*
 * Wraps a delegate as an action that ends in one update: Execute invokes it, skipping a null one,
 * and reports Success.
 */
using System;

namespace GalnoLio.Seq
{
    public class CallbackAction : Action
    {
        private readonly System.Action callback;

        public CallbackAction(System.Action callback) {
            this.callback = callback;
        }

        public override void OnStart() {
        }

        public override ActionStatus Execute() {
            callback?.Invoke();

            return ActionStatus.Success;
        }

        public override void OnFinish() {
        }
    }
}
