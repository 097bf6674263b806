namespace GalnoLio
{
    /// <summary>
    /// Physics layers, each the bit number that Nez's Flags.SetFlag and SetFlagExclusive take.
    /// Bit 0 is left to colliders nobody places on a layer (tiles, triggers); None is a bit no
    /// collider sits on, so a mask set to it collides with nothing.
    /// </summary>
    public enum LayerMask
    {
        Hero = 1,
        Enemy = 2,
        HeroAtkBox = 3,
        EnemyAtkBox = 4,
        EnemyWeapon = 5,
        InteractItem = 6,
        UnInteractItem = 7,
        AtkTrigger = 8,
        None = 31
    }
}
