namespace GalnoLio
{
    /// <summary>
    /// Marks a bullet that can fly back to where it came from.
    /// </summary>
    public interface IReturnable
    {
    }
}
