namespace GalnoLio
{
    /// <summary>
    /// Marks something that comes back after it is broken.
    /// </summary>
    public interface IReborn
    {
    }
}
