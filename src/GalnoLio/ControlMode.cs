namespace GalnoLio
{
    /// <summary>
    /// The device the player last pressed a button on.
    /// </summary>
    public enum ControlMode
    {
        None,
        Keyboard,
        Joystick
    }
}
