// Stand-in for the host's CECommon SDK: the settings profile base, its XML loader and the password encryption.
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using CECommon.Interfaces;

namespace CECommon.Settings
{
    public abstract class SettingsProfile : ISettingsObject
    {
        public abstract XmlElement SaveToXml(XmlDocument xml);
        public abstract ISettingsObject LoadFromXml(XmlNode xnMain, bool optional);
        public abstract List<ValidateResult> Validate();
        public abstract void Migrate(ConfigMigration migration);

        protected XmlElement SaveBaseToXml(XmlDocument xml, XmlElement xnSettings) => xnSettings;

        protected void LoadBaseToXml(XmlNode xnMain)
        {
        }
    }

    public class ValidateResult
    {
    }
}

namespace CECommon
{
    public class ConfigMigration
    {
    }

    public static class SettingsLoader
    {
        public static string LoadString(XmlNode xnMain, string name, bool optional)
        {
            XmlElement element = xnMain[name];
            if (element == null && !optional)
            {
                throw new XmlException($"Setting '{name}' is missing.");
            }
            return element?.InnerText;
        }
    }

    public static class PasswordEncryptor
    {
        public static byte[] GenerateAPassKey(string passPhrase) => SHA256.HashData(Encoding.UTF8.GetBytes(passPhrase));

        public static string Encrypt(string password, byte[] passKey)
        {
            using Aes aes = Aes.Create();
            aes.Key = passKey;
            return Convert.ToBase64String([.. aes.IV, .. aes.EncryptCbc(Encoding.UTF8.GetBytes(password), aes.IV)]);
        }

        public static string Decrypt(string encrypted, byte[] passKey, bool throwOnError)
        {
            try
            {
                byte[] data = Convert.FromBase64String(encrypted);
                using Aes aes = Aes.Create();
                aes.Key = passKey;
                return Encoding.UTF8.GetString(aes.DecryptCbc(data[16..], data[..16]));
            }
            catch (Exception) when (!throwOnError)
            {
                return null;
            }
        }
    }
}
