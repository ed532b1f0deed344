namespace SyneRex.Hardware
{
    /// <summary>
    /// Appends one timestamped line per entry to a log file; safe to call from several threads.
    /// </summary>
    internal sealed class SerialLogger
    {
        private readonly string path;
        private readonly object sync = new object();

        public SerialLogger(string path)
        {
            this.path = path;
        }

        public void Log(string tag, string text)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{tag}] {text}{Environment.NewLine}";
            lock (sync)
            {
                File.AppendAllText(path, line);
            }
        }

        /// <summary>
        /// Logs the bytes as space-separated hex, e.g. "55 AA 01".
        /// </summary>
        public void LogHex(string tag, byte[] data)
        {
            Log(tag, BitConverter.ToString(data).Replace("-", " "));
        }
    }
}
