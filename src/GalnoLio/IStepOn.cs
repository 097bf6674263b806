namespace GalnoLio
{
    /// <summary>
    /// Marks an actor the player can stand on.
    /// </summary>
    public interface IStepOn
    {
    }
}
