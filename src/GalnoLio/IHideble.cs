namespace GalnoLio
{
    /// <summary>
    /// Marks a component that can hide itself.
    /// </summary>
    public interface IHideble
    {
    }
}
