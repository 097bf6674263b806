// Stand-in for Nez (no registry serves it): the base of every behaviour-tree node.
namespace Nez.AI.BehaviorTrees
{
    public abstract class Behavior<T>
    {
        public TaskStatus Status = TaskStatus.Invalid;

        public abstract TaskStatus Update(T context);

        public virtual void OnStart()
        {
        }

        public virtual void OnEnd()
        {
        }

        /// <summary>
        /// Resets the node so its next Tick starts it afresh.
        /// </summary>
        public virtual void Invalidate()
        {
            Status = TaskStatus.Invalid;
        }

        /// <summary>
        /// Runs one step: OnStart when the node is not already running, then Update, then OnEnd
        /// once the node has finished (Success or Failure).
        /// </summary>
        public TaskStatus Tick(T context)
        {
            if (Status != TaskStatus.Running)
                OnStart();

            Status = Update(context);

            if (Status != TaskStatus.Running)
                OnEnd();

            return Status;
        }
    }
}
