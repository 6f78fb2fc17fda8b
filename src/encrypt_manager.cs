/*
 * Encrypts strings with Rijndael using one static key and IV and returns Base64 text, and decrypts
 * that text back. Text goes from UTF-8 bytes through the cipher to Base64, and the reverse path is
 * used for decryption. A single lazily created instance is shared by all callers.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class encrypt_manager
{
    static encrypt_manager instance = null;

    // must be 16 bytes for AES128
    // must be 32 bytes for AES256
    static byte[] key = new byte[32];

    // must always be 16 bytes
    static byte[] vector = new byte[16];

    RijndaelManaged rm;
    ICryptoTransform encryptor;
    ICryptoTransform decryptor;
    UTF8Encoding encoder;

    private encrypt_manager() {
        rm = new RijndaelManaged();
        rm.Key = key;
        rm.IV = vector;
        this.encryptor = rm.CreateEncryptor(key, vector);
        this.decryptor = rm.CreateDecryptor(key, vector);
        this.encoder = new UTF8Encoding();
    }

    public static encrypt_manager get_instance() {
        if(instance == null) {
            instance = new encrypt_manager();
        }
        return instance;
    }

    public string encrypt(string unencrypted) {
        return System.Convert.ToBase64String(encrypt_byte(encoder.GetBytes(unencrypted)));
    }

    /// <summary>
    /// Input must be Base64 text; malformed Base64 makes FromBase64String throw.
    /// </summary>
    public string decrypt(string encrypted) {
        return encoder.GetString(decrypt_byte(System.Convert.FromBase64String(encrypted)));
    }

    /// <summary>
    /// A new transform is created for every call, so no transform state carries over between
    /// messages.
    /// </summary>
    private byte[] encrypt_byte(byte[] buffer) {
        encryptor = rm.CreateEncryptor(key, vector);
        return Transform(buffer, encryptor);
    }

    private byte[] decrypt_byte(byte[] buffer) {
        decryptor = rm.CreateDecryptor(key, vector);
        return Transform(buffer, decryptor);
    }

    private byte[] Transform(byte[] buffer, ICryptoTransform transform)
    {
        MemoryStream stream = new MemoryStream();
        // Disposing the CryptoStream flushes the final padded block; without it the output would
        // lack its last block.
        using (CryptoStream cs = new CryptoStream(stream, transform, CryptoStreamMode.Write))
        {
            cs.Write(buffer, 0, buffer.Length);
        }
        // MemoryStream.ToArray still works after the CryptoStream has closed the stream.
        return stream.ToArray();
    }
}
