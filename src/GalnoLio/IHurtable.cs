using Nez;

namespace GalnoLio
{
    /// <summary>
    /// Something that hurts the player on touch while HurtEnable is on.
    /// </summary>
    public interface IHurtable
    {
        bool HurtEnable { get; }

        void OnHurtTarget(Entity entity);
    }
}
