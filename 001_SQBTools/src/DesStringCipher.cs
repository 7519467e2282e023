/*
 * Turns a string into Base64 DES ciphertext and back again. Both methods build a DES provider with
 * the same inline key and IV, so Decrypt reverses only output that Encrypt produced. Text goes
 * through UTF-8 bytes, a CryptoStream writing into a MemoryStream, and then Base64.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

internal static class DesStringCipher {
    internal static string Encrypt( string plainText ) {
        var dESCryptoServiceProvider = new DESCryptoServiceProvider();
        dESCryptoServiceProvider.Key = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
        dESCryptoServiceProvider.IV = new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 };
        var memoryStream = new MemoryStream();
        var cryptoStream = new CryptoStream( memoryStream,
                                             dESCryptoServiceProvider.CreateEncryptor(),
                                             CryptoStreamMode.Write );
        // Encoding.UTF8.GetBytes throws ArgumentNullException on null, so a null plain text fails
        // here.
        var bytes = Encoding.UTF8.GetBytes( plainText );
        cryptoStream.Write( bytes, 0, bytes.Length );
        // FlushFinalBlock writes the padded last block; without it the final partial block would
        // be missing from the stream.
        cryptoStream.FlushFinalBlock();
        var encrypted = new byte[memoryStream.Length];
        memoryStream.Seek( 0L, SeekOrigin.Begin );
        memoryStream.Read( encrypted, 0, (int)memoryStream.Length );
        memoryStream.Close();
        return System.Convert.ToBase64String( encrypted );
    }

    internal static string Decrypt( string cipherText ) {
        // Stays empty unless every step succeeds. The empty catch below swallows any exception,
        // such as text that is not Base64 or has bad padding, so callers get an empty string they
        // cannot tell apart from an empty plain text.
        var text = string.Empty;
        try {
            var cipherBytes = System.Convert.FromBase64String( cipherText );
            var dESCryptoServiceProvider = new DESCryptoServiceProvider();
            dESCryptoServiceProvider.Key = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            dESCryptoServiceProvider.IV = new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 };
            var memoryStream = new MemoryStream();
            var cryptoStream = new CryptoStream( memoryStream,
                                                 dESCryptoServiceProvider.CreateDecryptor(),
                                                 CryptoStreamMode.Write );
            cryptoStream.Write( cipherBytes, 0, cipherBytes.Length );
            cryptoStream.FlushFinalBlock();
            var decrypted = new byte[memoryStream.Length];
            memoryStream.Seek( 0L, SeekOrigin.Begin );
            memoryStream.Read( decrypted, 0, (int)memoryStream.Length );
            text = Encoding.UTF8.GetString( decrypted );
            memoryStream.Close();
        }
        catch {
        }

        return text;
    }
}
