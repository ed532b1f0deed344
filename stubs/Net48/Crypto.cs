// Stand-in for .NET Core cryptography members that .NET Framework 4.8 lacks:
// RSA.ImportFromPem (read through BouncyCastle's PemReader), the span overload of
// RSA.VerifyData and HashAlgorithm.ComputeHashAsync. Only the members the updater calls.
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;

namespace System.Security.Cryptography
{
    internal static class CryptographyStandInExtensions
    {
        /// <summary>
        /// Imports an RSA public key from PEM text ("BEGIN PUBLIC KEY" or "BEGIN RSA PUBLIC KEY").
        /// </summary>
        internal static void ImportFromPem(this RSA rsa, string input)
        {
            using StringReader reader = new StringReader(input);
            if (new PemReader(reader).ReadObject() is not RsaKeyParameters key)
            {
                throw new CryptographicException("The PEM text holds no RSA public key.");
            }

            rsa.ImportParameters(new RSAParameters
            {
                Modulus = key.Modulus.ToByteArrayUnsigned(),
                Exponent = key.Exponent.ToByteArrayUnsigned()
            });
        }

        internal static bool VerifyData(this RSA rsa, ReadOnlySpan<byte> data, byte[] signature, HashAlgorithmName hashAlgorithm, RSASignaturePadding padding)
        {
            return rsa.VerifyData(data.ToArray(), signature, hashAlgorithm, padding);
        }

        internal static async Task<byte[]> ComputeHashAsync(this HashAlgorithm hashAlgorithm, Stream inputStream, CancellationToken cancellationToken)
        {
            byte[] buffer = new byte[81920];
            int read;
            while ((read = await inputStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
            {
                hashAlgorithm.TransformBlock(buffer, 0, read, null, 0);
            }

            hashAlgorithm.TransformFinalBlock(buffer, 0, 0);
            return hashAlgorithm.Hash!;
        }
    }
}
