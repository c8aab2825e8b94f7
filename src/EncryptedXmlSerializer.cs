using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

/// <summary>
/// Reads and writes an object as AES-encrypted XML: the format of the save file.
/// </summary>
public static class EncryptedXmlSerializer
{
    // The save file's key and IV.
    private static readonly byte[] Key = Encoding.ASCII.GetBytes("RunnerSaveDataEncryptionKey-2019");
    private static readonly byte[] IV = Encoding.ASCII.GetBytes("RunnerSaveDataIV");

    public static T Load<T>(string path)
    {
        using (Aes aes = Aes.Create())
        using (FileStream file = File.OpenRead(path))
        using (CryptoStream crypto = new CryptoStream(file, aes.CreateDecryptor(Key, IV), CryptoStreamMode.Read))
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(crypto);
        }
    }

    public static void Save<T>(string path, T obj)
    {
        using (Aes aes = Aes.Create())
        using (FileStream file = File.Create(path))
        using (CryptoStream crypto = new CryptoStream(file, aes.CreateEncryptor(Key, IV), CryptoStreamMode.Write))
        {
            new XmlSerializer(typeof(T)).Serialize(crypto, obj);
        }
    }
}
