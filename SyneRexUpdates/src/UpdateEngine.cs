using System.Diagnostics;
using System.IO.Compression;
using System.Text.Json;

namespace SyneRex.Updates
{
    /// <summary>
    /// Applies one update: waits for the host to exit, checks the signed manifest and the package
    /// hash, then extracts the package over the application directory.
    /// </summary>
    internal sealed class UpdateEngine
    {
        /// <summary>
        /// In silent mode a busy file is retried every 500 ms for up to 30 s before the update fails.
        /// </summary>
        private const int SilentRetryDelayMs = 500;
        private const int SilentRetryTimeoutMs = 30000;

        /// <summary>
        /// How often the host process is checked while the updater waits for it to exit.
        /// </summary>
        private const int HostExitPollDelayMs = 100;

        private readonly UpdaterOptions options;

        internal UpdateEngine(UpdaterOptions options)
        {
            this.options = options;
        }

        internal async Task RunAsync(CancellationToken cancellationToken)
        {
            WaitForHostExit();

            // The signature covers the exact file bytes, so the manifest is parsed from the same bytes.
            byte[] manifestBytes = File.ReadAllBytes(options.ManifestPath);
            if (!UpdateSecurity.VerifyManifestSignature(manifestBytes, File.ReadAllText(options.SignaturePath)))
            {
                throw new InvalidOperationException("The update manifest signature is invalid.");
            }

            UpdateManifest manifest = JsonSerializer.Deserialize<UpdateManifest>(manifestBytes)
                ?? throw new InvalidOperationException("The update manifest is empty.");
            if (!UpdateVersion.AreEquivalent(manifest.LatestVersion, options.Version))
            {
                throw new InvalidOperationException("The update manifest does not describe version " + options.Version + ".");
            }

            UpdatePackage package = string.IsNullOrWhiteSpace(options.BaseVersion)
                ? manifest.GetPackage(options.Channel)
                : manifest.FindDelta(options.Channel, options.BaseVersion)
                    ?? throw new InvalidOperationException("The update manifest has no delta package for version " + options.BaseVersion + ".");

            string actualSha256 = await UpdateSecurity.ComputeSha256Async(options.PackagePath, cancellationToken);
            if (!UpdateSecurity.Sha256Equals(actualSha256, package.Sha256))
            {
                throw new InvalidOperationException("The update package hash does not match the manifest.");
            }

            ExtractPackage(cancellationToken);
        }

        private void WaitForHostExit()
        {
            Process host;
            try
            {
                host = Process.GetProcessById(options.HostProcessId);
            }
            catch (ArgumentException)
            {
                // The host is no longer running.
                return;
            }

            // Under Mono WaitForExit returns at once for a process that is not the caller's child,
            // and the host never is; HasExited does turn true when it ends.
            using (host)
            {
                while (!host.HasExited)
                {
                    Thread.Sleep(HostExitPollDelayMs);
                }
            }
        }

        private void ExtractPackage(CancellationToken cancellationToken)
        {
            using ZipArchive archive = ZipFile.OpenRead(options.PackagePath);
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                cancellationToken.ThrowIfCancellationRequested();
                string destination = Path.GetFullPath(Path.Combine(options.ApplicationDirectory, entry.FullName));
                // Entries whose name ends in a separator are folders.
                if (string.IsNullOrEmpty(entry.Name))
                {
                    Directory.CreateDirectory(destination);
                    continue;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
                ExtractEntry(entry, destination);
            }
        }

        /// <summary>
        /// A busy file (IOException) is retried: silently for a bounded time, or while the user
        /// answers Retry. Cancel, or the end of the silent wait, fails the update.
        /// </summary>
        private void ExtractEntry(ZipArchiveEntry entry, string destination)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    entry.ExtractToFile(destination, true);
                    return;
                }
                catch (IOException) when (options.Silent && waited.ElapsedMilliseconds < SilentRetryTimeoutMs)
                {
                    Thread.Sleep(SilentRetryDelayMs);
                }
                catch (IOException ex) when (!options.Silent)
                {
                    DialogResult answer = MessageBox.Show("文件正在使用，无法替换：" + destination + Environment.NewLine + ex.Message,
                        "SyneRexUpdates", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
                    if (answer != DialogResult.Retry)
                    {
                        throw;
                    }
                }
            }
        }
    }
}
