/*
 * Sets up the WinForms process settings for the updater window and names the two update channels
 * that UpdaterOptions accepts.
 */
namespace SyneRex.Updates
{
    internal static class ApplicationConfiguration
    {
        /// <summary>
        /// Initializes WinForms process-wide settings used by the standalone updater UI.
        /// </summary>
        public static void Initialize()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            // Must run before any form is created, so call Initialize first.
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            System.Windows.Forms.Application.SetHighDpiMode(System.Windows.Forms.HighDpiMode.SystemAware);
        }
    }

    internal static class UpdateChannels
    {
        internal const string Win7 = "win7";
        internal const string Win10 = "win10";
        /// <summary>
        /// Current is an alias of Win10.
        /// </summary>
        internal const string Current = Win10;
    }
}
