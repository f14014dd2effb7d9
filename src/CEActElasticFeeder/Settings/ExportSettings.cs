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
        public string IndexName { get; set; }
        public string Password { get; set; }
     

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnSettings = xml.CreateElement(this.GetType().FullName);
            xnSettings = SaveBaseToXml(xml, xnSettings);
            XmlElement xnT1 = xml.CreateElement("HostName");
            xnT1.InnerText = HostName;
            xnSettings.AppendChild(xnT1);
            XmlElement xnT2 = xml.CreateElement("UserName");
            xnT2.InnerText = UserName;
            xnSettings.AppendChild(xnT2);
            XmlElement xnT3 = xml.CreateElement("IndexName");
            xnT3.InnerText = IndexName;
            xnSettings.AppendChild(xnT3);
            XmlElement xnT4 = xml.CreateElement("CertificateFingerprint");
            xnT4.InnerText = CertificateFingerprint;
            xnSettings.AppendChild(xnT4);
            XmlElement xnT5 = xml.CreateElement("Password");
            var passKey = CECommon.PasswordEncryptor.GenerateAPassKey("<PASS_KEY>");
            var passWordEncr = CECommon.PasswordEncryptor.Encrypt(this.Password, passKey);
            xnT5.InnerText = passWordEncr.ToString();
            xnSettings.AppendChild(xnT5);
            return xnSettings;
        }

        public override ISettingsObject LoadFromXml(XmlNode xnMain, bool optional)
        {
            LoadBaseToXml(xnMain);
            HostName = CECommon.SettingsLoader.LoadString(xnMain, "HostName", optional);
            UserName = CECommon.SettingsLoader.LoadString(xnMain, "UserName", optional);
            IndexName = CECommon.SettingsLoader.LoadString(xnMain, "IndexName", optional);
            CertificateFingerprint = CECommon.SettingsLoader.LoadString(xnMain, "CertificateFingerprint", optional);
            Password = CECommon.SettingsLoader.LoadString(xnMain, "Password", optional);
            var passKey = CECommon.PasswordEncryptor.GenerateAPassKey("<PASS_KEY>");
            Password = CECommon.PasswordEncryptor.Decrypt(Password, passKey, false);
            return this;
        }

        public override List<ValidateResult> Validate()
        {
            return new List<ValidateResult>();
        }

        public override void Migrate(CECommon.ConfigMigration migration)
        {
        }
    }
}
