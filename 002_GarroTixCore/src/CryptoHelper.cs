using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace GarroTix.Core
{
    /// <summary>
    /// Writes and reads an XML document at a path given without extension: path.ft holds it
    /// encrypted (AES, a random 16-byte IV first, then the cipher text of the UTF-8 XML) when
    /// Configuration.USE_ENCRYPTED_SAVE is on, path.xml holds it plain otherwise.
    /// </summary>
    public class CryptoHelper
    {
        private static readonly CryptoHelper instance = new CryptoHelper();

        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("GarroTix.SaveSlots");

        private byte[] key;

        public static CryptoHelper Instance
        {
            get { return instance; }
        }

        private byte[] Key
        {
            get
            {
                if (key == null)
                {
                    key = Rfc2898DeriveBytes.Pbkdf2("GarroTix save data", Salt, 10000, HashAlgorithmName.SHA256, 32);
                }
                return key;
            }
        }

        public void Save(XmlDocument doc, string path)
        {
            if (!Configuration.USE_ENCRYPTED_SAVE)
            {
                doc.Save(path + ".xml");
                return;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(doc.OuterXml);
                byte[] cipher = aes.EncryptCbc(plain, aes.IV);
                using (FileStream file = File.Create(path + ".ft"))
                {
                    file.Write(aes.IV, 0, aes.IV.Length);
                    file.Write(cipher, 0, cipher.Length);
                }
            }
        }

        /// <summary>
        /// With encryption on and no .ft file yet, the plain .xml file is read, so older plain
        /// saves carry over. A damaged file throws (CryptographicException or XmlException).
        /// </summary>
        public XmlDocument Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            if (!Configuration.USE_ENCRYPTED_SAVE || !File.Exists(path + ".ft"))
            {
                doc.Load(path + ".xml");
                return doc;
            }
            byte[] data = File.ReadAllBytes(path + ".ft");
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] iv = new byte[16];
                if (data.Length < iv.Length)
                {
                    throw new CryptographicException("Save file too short: " + path + ".ft");
                }
                System.Array.Copy(data, iv, iv.Length);
                byte[] plain = aes.DecryptCbc(new System.ReadOnlySpan<byte>(data, iv.Length, data.Length - iv.Length), iv);
                doc.LoadXml(Encoding.UTF8.GetString(plain));
            }
            return doc;
        }
    }
}
