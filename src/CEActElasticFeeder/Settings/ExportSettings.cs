/*
 * Connection settings for the Elasticsearch export, persisted as XML. SaveToXml writes the base
 * profile, then one child element per setting, with the password encrypted. LoadFromXml reads the
 * same element names back and decrypts the password with a key generated the same way, so the two
 * methods must stay in step. Validation reports nothing and migration does nothing.
 */
using CECommon.Interfaces;
using CECommon.Settings;
using System;
using System.Collections.Generic;
using System.Xml;


namespace CEActElasticFeeder.Settings
{
    [Serializable]
    public class ExportSettings : SettingsProfile, IValidate, IMigrate
    {
        public ExportSettings()
            : base()
        {
        }

        public string HostName { get; set; }
        public string UserName { get; set; }
        public string CertificateFingerprint { get; set; }
        /// <summary>
        /// Used both as a composite format string, where {0} takes the index number, and as the
        /// client's default index.
        /// </summary>
        public string IndexName { get; set; }
        public string Password { get; set; }
     

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            // The element is named after the class's full type name.
            XmlElement xnSettings = xml.CreateElement(this.GetType().FullName);
            xnSettings = SaveBaseToXml(xml, xnSettings);
            XmlElement xnHostName = xml.CreateElement("HostName");
            xnHostName.InnerText = HostName;
            xnSettings.AppendChild(xnHostName);
            XmlElement xnUserName = xml.CreateElement("UserName");
            xnUserName.InnerText = UserName;
            xnSettings.AppendChild(xnUserName);
            XmlElement xnIndexName = xml.CreateElement("IndexName");
            xnIndexName.InnerText = IndexName;
            xnSettings.AppendChild(xnIndexName);
            XmlElement xnCertificateFingerprint = xml.CreateElement("CertificateFingerprint");
            xnCertificateFingerprint.InnerText = CertificateFingerprint;
            xnSettings.AppendChild(xnCertificateFingerprint);
            XmlElement xnPassword = xml.CreateElement("Password");
            // This key must match the one rebuilt in LoadFromXml, or the stored password cannot be
            // decrypted.
            var passKey = CECommon.PasswordEncryptor.GenerateAPassKey("<PASS_KEY>");
            var encryptedPassword = CECommon.PasswordEncryptor.Encrypt(this.Password, passKey);
            xnPassword.InnerText = encryptedPassword.ToString();
            xnSettings.AppendChild(xnPassword);
            return xnSettings;
        }

        /// <summary>
        /// Values are looked up by element name, so the order in which SaveToXml writes them does
        /// not matter. The optional flag is passed to each lookup.
        /// </summary>
        public override ISettingsObject LoadFromXml(XmlNode xnMain, bool optional)
        {
            LoadBaseToXml(xnMain);
            HostName = CECommon.SettingsLoader.LoadString(xnMain, "HostName", optional);
            UserName = CECommon.SettingsLoader.LoadString(xnMain, "UserName", optional);
            IndexName = CECommon.SettingsLoader.LoadString(xnMain, "IndexName", optional);
            CertificateFingerprint = CECommon.SettingsLoader.LoadString(xnMain, "CertificateFingerprint", optional);
            Password = CECommon.SettingsLoader.LoadString(xnMain, "Password", optional);
            var passKey = CECommon.PasswordEncryptor.GenerateAPassKey("<PASS_KEY>");
            // Replaces the stored encrypted text with its decrypted value.
            Password = CECommon.PasswordEncryptor.Decrypt(Password, passKey, false);
            return this;
        }

        public override List<ValidateResult> Validate()
        {
            // Always empty, so these settings never fail validation.
            return new List<ValidateResult>();
        }

        public override void Migrate(CECommon.ConfigMigration migration)
        {
        }
    }
}
