using System.Security.Cryptography;

namespace SyneRex.Updates
{
    /// <summary>
    /// Verifies update manifests with RSA signatures and downloaded packages with SHA256 hashes.
    /// </summary>
    internal static class UpdateSecurity
    {
        internal const string PublicKeyResourceName = "SyneRex.UpdatePublicKey.pem";

        /// <summary>
        /// Verifies a base64 RSA-SHA256 signature over the exact manifest bytes using the compiled public key.
        /// </summary>
        /// <param name="manifestBytes">Exact manifest bytes that were signed.</param>
        /// <param name="signatureBase64">Base64 RSA signature read from the .sig file.</param>
        /// <returns>True when the signature is valid for the bundled public key.</returns>
        internal static bool VerifyManifestSignature(ReadOnlySpan<byte> manifestBytes, string signatureBase64)
        {
            byte[] signature;
            try
            {
                // Surrounding whitespace or a trailing newline in the .sig file is tolerated.
                // Malformed base64 returns false instead of throwing.
                signature = Convert.FromBase64String(signatureBase64.Trim());
            }
            catch (FormatException)
            {
                return false;
            }

            using RSA rsa = RSA.Create();
            // The key is read from the assembly on every call. A missing resource throws rather
            // than returning false.
            rsa.ImportFromPem(ReadPublicKeyPem());
            return rsa.VerifyData(manifestBytes, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }

        /// <summary>
        /// Computes the uppercase SHA256 digest for a file.
        /// </summary>
        /// <param name="path">File path to hash.</param>
        /// <param name="cancellationToken">Cancellation token observed during file reads.</param>
        /// <returns>Uppercase hexadecimal SHA256 digest.</returns>
        internal static async Task<string> ComputeSha256Async(string path, CancellationToken cancellationToken)
        {
            // This uses a 1 MiB buffer (1 << 20 = 1,048,576 bytes). FileShare.Read lets other
            // readers open the file while blocking writers during hashing.
            await using FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 1 << 20, FileOptions.SequentialScan | FileOptions.Asynchronous);
            using SHA256 sha = SHA256.Create();
            byte[] hash = await sha.ComputeHashAsync(stream, cancellationToken);
            // The result is uppercase hex, 64 characters for a 32-byte digest.
            return Convert.ToHexString(hash);
        }

        /// <summary>
        /// Performs a timing-safe comparison between two SHA256 digest strings.
        /// </summary>
        /// <param name="actual">Computed digest.</param>
        /// <param name="expected">Expected digest from the signed manifest.</param>
        /// <returns>True when both values are equal valid SHA256 digests.</returns>
        internal static bool Sha256Equals(string actual, string expected)
        {
            string normalizedActual = NormalizeSha256(actual);
            string normalizedExpected = NormalizeSha256(expected);
            // Anything other than 64 hex characters (32 bytes) after normalizing fails here, so
            // FromHexString never sees odd-length input.
            if (normalizedActual.Length != 64 || normalizedExpected.Length != 64)
            {
                return false;
            }

            byte[] actualBytes = Convert.FromHexString(normalizedActual);
            byte[] expectedBytes = Convert.FromHexString(normalizedExpected);
            // The comparison takes the same time wherever the first differing byte lies.
            return CryptographicOperations.FixedTimeEquals(actualBytes, expectedBytes);
        }

        /// <summary>
        /// Normalizes a SHA256 digest to uppercase hexadecimal ASCII.
        /// </summary>
        /// <param name="value">Raw digest text.</param>
        /// <returns>Uppercase hexadecimal text containing only valid hex characters.</returns>
        internal static string NormalizeSha256(string value)
        {
            // Non-hex characters are dropped, not rejected. For example, "ab:cd ef" becomes
            // "ABCDEF", and null becomes empty.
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
                throw new InvalidOperationException("Embedded update public key not found: " + PublicKeyResourceName);
            }

            using StreamReader reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }
    }
}
