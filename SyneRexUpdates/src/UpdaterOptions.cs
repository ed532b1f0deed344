namespace SyneRex.Updates
{
    /// <summary>
    /// Parsed command-line parameters that control the external update operation.
    /// </summary>
    internal sealed class UpdaterOptions
    {
        /// <summary>
        /// Gets the process identifier of the host application to wait for before swapping files.
        /// </summary>
        internal int HostProcessId { get; private set; }

        /// <summary>
        /// Gets the normalized application installation directory.
        /// </summary>
        internal string ApplicationDirectory { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the full path to the update package inside the runtime Updates directory.
        /// </summary>
        internal string PackagePath { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the full path to the update manifest inside the runtime Updates directory.
        /// </summary>
        internal string ManifestPath { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the full path to the manifest signature inside the runtime Updates directory.
        /// </summary>
        internal string SignaturePath { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the required target update channel.
        /// </summary>
        internal string Channel { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the target release version.
        /// </summary>
        internal string Version { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the required base version when a delta package is used; otherwise empty.
        /// </summary>
        internal string BaseVersion { get; private set; } = string.Empty;

        /// <summary>
        /// Gets whether the updater must retry automatically on busy-file conditions without user prompts.
        /// </summary>
        internal bool Silent { get; private set; }

        /// <summary>
        /// Parses and validates the updater command-line arguments.
        /// </summary>
        /// <param name="args">Raw command-line arguments.</param>
        /// <returns>Validated updater options.</returns>
        internal static UpdaterOptions Parse(string[] args)
        {
            // Keys match case-insensitively, so "--PID" and "--pid" fill the same entry.
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Arguments are read strictly as "--name value" pairs. A name with no value after it,
            // or a value where a name is expected, stops parsing.
            for (int index = 0; index < args.Length; index += 2)
            {
                if (index + 1 >= args.Length || !args[index].StartsWith("--", StringComparison.Ordinal))
                {
                    throw new ArgumentException("Updater arguments are invalid.");
                }

                // A repeated name overwrites the earlier entry, so the last occurrence wins. Only
                // names are checked for the "--" prefix, so a value may itself begin with "--".
                values[args[index]] = args[index + 1];
            }

            // A process ID that is missing, non-numeric, zero or negative is rejected before any
            // other option is read.
            if (!values.TryGetValue("--pid", out string? processIdText) ||
                !int.TryParse(processIdText, out int processId) ||
                processId <= 0)
            {
                throw new ArgumentException("A valid host process ID is required.");
            }

            UpdaterOptions options = new UpdaterOptions
            {
                HostProcessId = processId,
                ApplicationDirectory = Require(values, "--app-dir"),
                PackagePath = Require(values, "--package"),
                ManifestPath = Require(values, "--manifest"),
                SignaturePath = Require(values, "--signature"),
                Channel = Require(values, "--channel"),
                Version = Require(values, "--version"),
                BaseVersion = values.TryGetValue("--base-version", out string? baseVersion) ? baseVersion : string.Empty
            };

            // An absent flag or text that bool.TryParse rejects (for example "yes") leaves Silent
            // false, never an error.
            options.Silent = values.TryGetValue("--silent", out string? silentText) &&
                              bool.TryParse(silentText, out bool silent) &&
                              silent;

            options.Validate();
            return options;
        }

        private void Validate()
        {
            // Paths are made absolute first, so the marker and containment checks below compare
            // resolved paths and not raw argument text.
            ApplicationDirectory = NormalizeDirectory(ApplicationDirectory);
            PackagePath = Path.GetFullPath(PackagePath);
            ManifestPath = Path.GetFullPath(ManifestPath);
            SignaturePath = Path.GetFullPath(SignaturePath);

            // Either marker file accepted here allows the directory as an update root.
            if (!File.Exists(Path.Combine(ApplicationDirectory, "synerex.root")) &&
                !File.Exists(Path.Combine(ApplicationDirectory, "visionpickplace.root")))
            {
                throw new InvalidOperationException("The selected update root is missing its marker file.");
            }

            // Containment runs before the existence check, so a file outside Updates is refused
            // even when it exists.
            string updateDirectory = NormalizeDirectory(Path.Combine(ApplicationDirectory, "Updates"));
            EnsureInsideDirectory(PackagePath, updateDirectory, "package");
            EnsureInsideDirectory(ManifestPath, updateDirectory, "manifest");
            EnsureInsideDirectory(SignaturePath, updateDirectory, "signature");

            if (!File.Exists(PackagePath) || !File.Exists(ManifestPath) || !File.Exists(SignaturePath))
            {
                throw new FileNotFoundException("One or more update input files are missing.");
            }

            if (!string.Equals(Channel, UpdateChannels.Win7, StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(Channel, UpdateChannels.Win10, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The update channel is invalid.");
            }

            if (!UpdateVersion.TryParse(Version, out Version? targetVersion))
            {
                throw new ArgumentException("The update version is invalid.");
            }

            if (!string.IsNullOrWhiteSpace(BaseVersion))
            {
                // The base version must be strictly older than the target. For example, base 2.1
                // with target 2.1 is rejected.
                if (!UpdateVersion.TryParse(BaseVersion, out Version? baseVersion) ||
                    baseVersion >= targetVersion)
                {
                    throw new ArgumentException("The delta base version is invalid.");
                }
            }
        }

        private static string Require(IReadOnlyDictionary<string, string> values, string name)
        {
            if (!values.TryGetValue(name, out string? value) || string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Required argument is missing: " + name);
            }

            return value;
        }

        private static string NormalizeDirectory(string path)
        {
            // Trailing separators are trimmed so that "C:\" and "C:" compare equal to the trimmed
            // root below.
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string root = Path.GetPathRoot(fullPath) ?? string.Empty;
            // Refuses a volume root, whose Updates folder would be directly under the drive.
            if (string.Equals(fullPath, root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("A drive root cannot be used as the update root.");
            }

            return fullPath;
        }

        private static void EnsureInsideDirectory(string path, string directory, string description)
        {
            // The appended separator rejects sibling names such as "UpdatesOld\x" and the Updates
            // directory itself. GetFullPath has already resolved ".." segments.
            if (!path.StartsWith(directory + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("The " + description + " must be inside the Updates directory.");
            }
        }
    }
}
