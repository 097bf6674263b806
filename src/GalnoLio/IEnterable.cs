using Nez;

namespace GalnoLio
{
    /// <summary>
    /// Something the player enters on touch while CouldEnter is on, such as a door.
    /// </summary>
    public interface IEnterable
    {
        bool CouldEnter { get; }

        void OnEnter(Entity entity);
    }
}
