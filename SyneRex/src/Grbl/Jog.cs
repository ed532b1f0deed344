namespace SyneRex.Grbl
{
    /// <summary>
    /// Jog control for moving the axes by hand.
    /// </summary>
    public class Jog : UserControl
    {
    }
}
