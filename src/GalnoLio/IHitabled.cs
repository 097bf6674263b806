using Nez;

namespace GalnoLio
{
    /// <summary>
    /// Something an attack can hit.
    /// </summary>
    public interface IHitabled
    {
        bool CouldBeHited { get; }

        void OnHit(Entity entity);
    }
}
