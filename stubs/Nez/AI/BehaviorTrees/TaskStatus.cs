// Stand-in for Nez (no registry serves it): the status a behaviour-tree node reports.
namespace Nez.AI.BehaviorTrees
{
    public enum TaskStatus
    {
        Invalid,
        Success,
        Failure,
        Running
    }
}
