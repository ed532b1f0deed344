/*
 * Defines the update manifest read from JSON through System.Text.Json property names, with one
 * full package and a list of delta packages for each of two channels. A channel string picks the
 * win7 set or, for any other value, the win10 set. FindDelta matches a delta's FromVersion to the
 * running version using the lenient parsing in UpdateVersion. The last two classes are init-only
 * records that carry the outcome of an update check and the location of a downloaded package.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SyneRex.Updates;

internal sealed class UpdateManifest
{
    [JsonPropertyName("schemaVersion")]
    public int SchemaVersion { get; set; }

    [JsonPropertyName("latestVersion")]
    public string LatestVersion { get; set; } = string.Empty;

    [JsonPropertyName("minimumVersion")]
    public string MinimumVersion { get; set; } = string.Empty;

    [JsonPropertyName("mandatory")]
    public bool Mandatory { get; set; }

    [JsonPropertyName("publishedUtc")]
    public DateTime PublishedUtc { get; set; }

    [JsonPropertyName("releaseNotes")]
    public string ReleaseNotes { get; set; } = string.Empty;

    [JsonPropertyName("win7")]
    public UpdatePackage Win7 { get; set; } = new();

    [JsonPropertyName("win10")]
    public UpdatePackage Win10 { get; set; } = new();

    [JsonPropertyName("win7Deltas")]
    public List<UpdateDeltaPackage> Win7Deltas { get; set; } = new();

    [JsonPropertyName("win10Deltas")]
    public List<UpdateDeltaPackage> Win10Deltas { get; set; } = new();

    internal UpdatePackage GetPackage(string channel)
    {
        // Only a case-insensitive "win7" selects Win7, so null, an empty string or an unknown
        // channel all fall through to Win10.
        return string.Equals(channel, "win7", StringComparison.OrdinalIgnoreCase) ? Win7 : Win10;
    }

    internal IReadOnlyList<UpdateDeltaPackage> GetDeltas(string channel)
    {
        return string.Equals(channel, "win7", StringComparison.OrdinalIgnoreCase) ? Win7Deltas : Win10Deltas;
    }

    internal UpdateDeltaPackage? FindDelta(string channel, string currentVersion)
    {
        // Gives the first delta whose FromVersion parses equal to currentVersion, or null when
        // none match or currentVersion cannot be parsed.
        return GetDeltas(channel)
            .FirstOrDefault(delta => UpdateVersion.AreEquivalent(delta.FromVersion, currentVersion));
    }
}

/// <summary>
/// A package file named by the manifest; the updater checks the file against its SHA-256.
/// </summary>
internal class UpdatePackage
{
    [JsonPropertyName("sha256")]
    public string Sha256 { get; set; } = string.Empty;
}

/// <summary>
/// Adds the version a delta starts from, which FindDelta compares against the installed version.
/// </summary>
internal sealed class UpdateDeltaPackage : UpdatePackage
{
    [JsonPropertyName("fromVersion")]
    public string FromVersion { get; set; } = string.Empty;
}

internal static class UpdateVersion
{
    internal static bool TryParse(string? value, out Version version)
    {
        // Gives the out parameter a value for the early return on blank input.
        version = new Version(0, 0);
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        string normalized = value.Trim();
        // Only one leading letter is removed, so "v1.2" becomes "1.2".
        if (normalized.StartsWith("V", StringComparison.OrdinalIgnoreCase))
        {
            normalized = normalized[1..];
        }

        // Drops pre-release or build metadata, so "1.2.3-beta+7" becomes "1.2.3".
        int suffixIndex = normalized.IndexOfAny(new[] { '-', '+' });
        if (suffixIndex >= 0)
        {
            normalized = normalized[..suffixIndex];
        }

        string[] parts = normalized.Split('.');
        // Splits a three-digit minor into minor and build, so "2.105" becomes "2.10.5" and "1.023"
        // becomes "1.2.3", because int.Parse drops the leading zero of "02".
        if (parts.Length == 2 && parts[1].Length == 3 && parts.All(part => part.All(char.IsDigit)))
        {
            normalized = $"{parts[0]}.{int.Parse(parts[1][..2])}.{int.Parse(parts[1][2..])}";
        }

        // Version.TryParse needs at least two components, so "5" becomes "5.0".
        if (!normalized.Contains('.'))
        {
            normalized += ".0";
        }

        return Version.TryParse(normalized, out version!);
    }

    internal static bool AreEquivalent(string? left, string? right)
    {
        // Both sides must parse, so two unreadable strings are never equivalent. Version equality
        // compares every component, which means "1.0" and "1.0.0" differ because their build
        // numbers are -1 and 0.
        return TryParse(left, out Version leftVersion) &&
            TryParse(right, out Version rightVersion) &&
            leftVersion == rightVersion;
    }
}

internal sealed class UpdateCheckResult
{
    internal bool CanContinue { get; init; }
    internal bool UpdateAvailable { get; init; }
    internal bool UpdateRequired { get; init; }
    internal bool IsOnline { get; init; }
    internal string Message { get; init; } = string.Empty;
    internal string CurrentVersion { get; init; } = string.Empty;
    internal string LatestVersion { get; init; } = string.Empty;
    internal UpdateManifest? Manifest { get; init; }
    internal UpdatePackage? Package { get; init; }
    internal UpdatePackage? FullPackage { get; init; }
    internal UpdateDeltaPackage? DeltaPackage { get; init; }
}

internal sealed class DownloadedUpdatePackage
{
    internal bool IsDelta { get; init; }
    internal string Path { get; init; } = string.Empty;
    internal string BaseVersion { get; init; } = string.Empty;
}
