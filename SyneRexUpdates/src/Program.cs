/*
 * Parses the arguments into options, runs the update engine synchronously and returns 0, or
 * returns 1 on any exception after showing an error dialog unless silent mode was asked for.
 */
using System.Windows.Forms;

namespace SyneRex.Updates;

/// <summary>
/// 升级程序入口。
/// </summary>
internal static class Program
{
    [STAThread]
    private static int Main(string[] args)
    {
        ApplicationConfiguration.Initialize();

        try
        {
            var options = UpdaterOptions.Parse(args);
            var engine = new UpdateEngine(options);
            // Main is synchronous, so it blocks on the async run, and any failure reaches the
            // catch below.
            engine.RunAsync(CancellationToken.None).GetAwaiter().GetResult();
            return 0;
        }
        catch (Exception ex)
        {
            // Silent mode is read again from the raw args because Parse may be what threw; only
            // "--silent" followed by a value that parses as true, such as "--silent true",
            // suppresses the dialog.
            var silentRequested = args
                .Select((value, index) => (value, index))
                .Any(item => string.Equals(item.value, "--silent", StringComparison.OrdinalIgnoreCase) &&
                             item.index + 1 < args.Length &&
                             bool.TryParse(args[item.index + 1], out var silent) &&
                             silent);

            if (!silentRequested)
            {
                MessageBox.Show("VELNETRA MotionPLC升级失败：" + ex.Message, "VELNETRA MotionPLC Updater",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return 1;
        }
    }
}
