namespace QualeLia
{
    /// <summary>
    /// Render layers of the level's objects; lower layers are drawn in front.
    /// </summary>
    public enum RenderLayer
    {
        Effect = -40,
        Bullet = -30,
        BulletTail = -25,
        Trigger = -20
    }
}
