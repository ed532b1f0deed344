using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SyneRex.Updates;

/// <summary>
/// Release manifest as deserialized from JSON. It holds one full package and a list of patch
/// packages for each Windows channel.
/// </summary>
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
        // Any channel other than "win7", including null, selects the Win10 package.
        return string.Equals(channel, "win7", StringComparison.OrdinalIgnoreCase) ? Win7 : Win10;
    }

    internal IReadOnlyList<UpdateDeltaPackage> GetDeltas(string channel)
    {
        return string.Equals(channel, "win7", StringComparison.OrdinalIgnoreCase) ? Win7Deltas : Win10Deltas;
    }

    internal UpdateDeltaPackage? FindDelta(string channel, string currentVersion)
    {
        // Returns the first delta whose FromVersion matches in any accepted form, or null if none
        // does.
        return GetDeltas(channel)
            .FirstOrDefault(delta => UpdateVersion.AreEquivalent(delta.FromVersion, currentVersion));
    }
}

/// <summary>
/// A patch package that applies only to an installation at FromVersion.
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
        // The out value is 0.0 whenever parsing fails.
        version = new Version(0, 0);
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        string normalized = value.Trim();
        if (normalized.StartsWith("V", StringComparison.OrdinalIgnoreCase))
        {
            // Only one leading "v" or "V" is removed.
            normalized = normalized[1..];
        }

        int suffixIndex = normalized.IndexOfAny(new[] { '-', '+' });
        if (suffixIndex >= 0)
        {
            // Drops pre-release and build metadata, so "1.2.3-rc1" and "1.2.3+abc" compare equal
            // to "1.2.3".
            normalized = normalized[..suffixIndex];
        }

        string[] parts = normalized.Split('.');
        if (parts.Length == 2 && parts[1].Length == 3 && parts.All(part => part.All(char.IsDigit)))
        {
            // A two-part version with a three-digit second part is read as a packed minor and
            // build, so "1.203" becomes "1.20.3". "1.2030" or "1.20" are left as they are.
            normalized = $"{parts[0]}.{int.Parse(parts[1][..2])}.{int.Parse(parts[1][2..])}";
        }

        // Version.TryParse needs at least two components, so a bare "7" becomes "7.0".
        if (normalized.Count(ch => ch == '.') + 1 == 1)
        {
            normalized += ".0";
        }

        return Version.TryParse(normalized, out version!);
    }

    internal static bool AreEquivalent(string? left, string? right)
    {
        // Returns false if either side fails to parse, so two unreadable strings never match each
        // other.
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

internal static class UpdateSecurity
{
    internal const string PublicKeyResourceName = "SyneRex.UpdatePublicKey.pem";

    internal static bool VerifyManifestSignature(ReadOnlySpan<byte> manifestBytes, string signatureBase64)
    {
        byte[] signature;
        try
        {
            signature = Convert.FromBase64String(signatureBase64.Trim());
        }
        catch (FormatException)
        {
            // A signature that is not valid base64 counts as a failed check instead of throwing.
            return false;
        }

        using RSA rsa = RSA.Create();
        // A missing key resource throws InvalidOperationException rather than returning false.
        rsa.ImportFromPem(ReadPublicKeyPem());
        return rsa.VerifyData(manifestBytes, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    }

    internal static async Task<string> ComputeSha256Async(string path, CancellationToken cancellationToken)
    {
        await using FileStream stream = new(path, FileMode.Open, FileAccess.Read, FileShare.Read, 1024 * 1024, FileOptions.Asynchronous | FileOptions.SequentialScan);
        using SHA256 sha = SHA256.Create();
        byte[] hash = await sha.ComputeHashAsync(stream, cancellationToken);
        // Returns 64 uppercase hex digits with no separators, already in the form NormalizeSha256
        // produces.
        return Convert.ToHexString(hash);
    }

    internal static bool Sha256Equals(string actual, string expected)
    {
        string normalizedActual = NormalizeSha256(actual);
        string normalizedExpected = NormalizeSha256(expected);
        // Case and non-hex characters such as spaces or dashes are ignored. Anything that does not
        // leave exactly 64 hex digits is a mismatch, never an exception.
        if (normalizedActual.Length != 64 || normalizedExpected.Length != 64)
        {
            return false;
        }

        byte[] actualBytes = Convert.FromHexString(normalizedActual);
        byte[] expectedBytes = Convert.FromHexString(normalizedExpected);
        // The comparison time does not depend on where the digests first differ.
        return CryptographicOperations.FixedTimeEquals(actualBytes, expectedBytes);
    }

    internal static string NormalizeSha256(string value)
    {
        // A null value yields an empty string.
        return new string((value ?? string.Empty)
            .Where(Uri.IsHexDigit)
            .Select(char.ToUpperInvariant)
            .ToArray());
    }

    private static string ReadPublicKeyPem()
    {
        using Stream? stream = typeof(UpdateSecurity).Assembly.GetManifestResourceStream(PublicKeyResourceName);
        if (stream == null)
        {
            throw new InvalidOperationException($"Embedded update public key not found: {PublicKeyResourceName}");
        }

        using StreamReader reader = new(stream);
        return reader.ReadToEnd();
    }
}
