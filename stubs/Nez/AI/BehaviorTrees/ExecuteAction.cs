// Stand-in for Nez (no registry serves it): a leaf node that runs a function and reports its status.
using System;

namespace Nez.AI.BehaviorTrees
{
    public class ExecuteAction<T> : Behavior<T>
    {
        readonly Func<T, TaskStatus> _action;

        public ExecuteAction(Func<T, TaskStatus> action)
        {
            _action = action;
        }

        public override TaskStatus Update(T context)
        {
            Insist.IsNotNull(_action, "action must not be null");
            return _action(context);
        }
    }
}
