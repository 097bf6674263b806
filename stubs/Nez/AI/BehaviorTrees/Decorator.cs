// Stand-in for Nez (no registry serves it): the base of nodes that wrap a single child.
namespace Nez.AI.BehaviorTrees
{
    public abstract class Decorator<T> : Behavior<T>
    {
        public Behavior<T> Child;

        public override void Invalidate()
        {
            base.Invalidate();
            Child?.Invalidate();
        }
    }
}
