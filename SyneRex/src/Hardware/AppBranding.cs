namespace SyneRex.Hardware
{
    /// <summary>
    /// Loads the logo and icon files that ship beside the program; either may be absent.
    /// </summary>
    internal static class AppBranding
    {
        private const string LogoFileName = "logo.png";
        private const string IconFileName = "logo.ico";

        /// <returns>The logo image, or null when the file is not there.</returns>
        public static Image? LoadLogoImage()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LogoFileName);
            return File.Exists(path) ? Image.FromFile(path) : null;
        }

        /// <returns>The window icon, or null when the file is not there.</returns>
        public static Icon? LoadIcon()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IconFileName);
            return File.Exists(path) ? new Icon(path) : null;
        }
    }
}
