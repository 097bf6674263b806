namespace GalnoLio
{
    /// <summary>
    /// Something the player picks up on touch.
    /// </summary>
    public interface IPickable
    {
        void OnPickUp();
    }
}
