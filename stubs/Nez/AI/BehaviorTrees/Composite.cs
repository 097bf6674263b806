// Stand-in for Nez (no registry serves it): the base of nodes with several children, with conditional aborts.
using System.Collections.Generic;

namespace Nez.AI.BehaviorTrees
{
    public abstract class Composite<T> : Behavior<T>
    {
        public AbortTypes AbortType = AbortTypes.None;

        protected List<Behavior<T>> _children = new List<Behavior<T>>();
        protected bool _hasLowerPriorityConditionalAbort;
        protected int _currentChildIndex;

        public void AddChild(Behavior<T> child)
        {
            _children.Add(child);
        }

        public bool IsFirstChildConditional()
        {
            return _children.Count > 0 && _children[0] is IConditional<T>;
        }

        public override void OnStart()
        {
            _hasLowerPriorityConditionalAbort = HasLowerPriorityConditionalAbortInChildren();
            _currentChildIndex = 0;
        }

        /// <summary>
        /// When the node finishes, its children are reset (a parallel node may leave some still
        /// running) and the next run starts from the first child.
        /// </summary>
        public override void OnEnd()
        {
            for (var i = 0; i < _children.Count; i++)
                _children[i].Invalidate();
            _currentChildIndex = 0;
        }

        public override void Invalidate()
        {
            base.Invalidate();
            for (var i = 0; i < _children.Count; i++)
                _children[i].Invalidate();
            _currentChildIndex = 0;
        }

        /// <summary>
        /// Re-checks each conditional child before the current one. When one no longer gives
        /// statusCheck (the status that let the node move past it), the running branch is aborted
        /// and the node goes back to that conditional.
        /// </summary>
        protected void UpdateSelfAbortConditional(T context, TaskStatus statusCheck)
        {
            for (var i = 0; i < _currentChildIndex; i++)
            {
                var child = _children[i];
                if (!(child is IConditional<T>))
                    continue;

                if (child.Update(context) != statusCheck)
                {
                    AbortBackTo(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Re-checks the first conditional of each earlier child composite that has a
        /// LowerPriority abort. When it no longer gives statusCheck, the running lower-priority
        /// branch is aborted and the node goes back to that composite.
        /// </summary>
        protected void UpdateLowerPriorityAbortConditional(T context, TaskStatus statusCheck)
        {
            for (var i = 0; i < _currentChildIndex; i++)
            {
                var composite = _children[i] as Composite<T>;
                if (composite == null || !composite.AbortType.Has(AbortTypes.LowerPriority) || !composite.IsFirstChildConditional())
                    continue;

                if (composite._children[0].Update(context) != statusCheck)
                {
                    AbortBackTo(i);
                    return;
                }
            }
        }

        bool HasLowerPriorityConditionalAbortInChildren()
        {
            for (var i = 0; i < _children.Count; i++)
            {
                var composite = _children[i] as Composite<T>;
                if (composite != null && composite.AbortType.Has(AbortTypes.LowerPriority) && composite.IsFirstChildConditional())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the children from index up to the running one and makes index current.
        /// </summary>
        void AbortBackTo(int index)
        {
            for (var i = index; i <= _currentChildIndex && i < _children.Count; i++)
                _children[i].Invalidate();
            _currentChildIndex = index;
        }
    }
}
