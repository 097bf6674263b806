namespace GalnoLio.Seq
{
    /// <summary>
    /// None until an action starts, Running while it goes on, Success once it is done.
    /// </summary>
    public enum ActionStatus
    {
        None,
        Running,
        Success
    }
}
