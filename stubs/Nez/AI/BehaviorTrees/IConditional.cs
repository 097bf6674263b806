// Stand-in for Nez (no registry serves it): marker for nodes that act as conditions for conditional aborts.
namespace Nez.AI.BehaviorTrees
{
    public interface IConditional<T>
    {
    }
}
