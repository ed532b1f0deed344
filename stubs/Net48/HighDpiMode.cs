// Stand-in for Application.SetHighDpiMode, which .NET Framework's WinForms lacks. Mono has no
// DPI modes, so the call does nothing and reports that no mode was set.
namespace System.Windows.Forms
{
    internal enum HighDpiMode
    {
        SystemAware = 1
    }

    internal static class ApplicationHighDpiExtensions
    {
        extension(Application)
        {
            public static bool SetHighDpiMode(HighDpiMode highDpiMode) => false;
        }
    }
}
