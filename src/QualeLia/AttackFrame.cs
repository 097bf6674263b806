namespace QualeLia
{
    /// <summary>
    /// Frames of an attack animation; Do is the frame the blow lands on.
    /// </summary>
    public enum AttackFrame
    {
        Do = 1
    }
}
