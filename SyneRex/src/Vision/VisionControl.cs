namespace SyneRex.Vision
{
    /// <summary>
    /// Camera view control.
    /// </summary>
    public class VisionControl : UserControl
    {
    }
}
