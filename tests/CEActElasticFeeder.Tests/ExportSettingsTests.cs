/*
 * Saves settings to XML and loads them into a fresh instance, checking that every field comes back
 * equal and that the XML does not hold the password as entered.
 */
using System.Xml;
using CEActElasticFeeder.Settings;
using Xunit;

public class ExportSettingsTests
{
    [Fact]
    public void SaveToXml_ThenLoadFromXml_GivesBackSettings_WithPasswordEncrypted()
    {
        var saved = new ExportSettings { HostName = "http://127.0.0.1:9200/", UserName = "elastic", IndexName = "dossiers-{0}", CertificateFingerprint = "AB:CD", Password = "p@ss word" };
        var xml = new XmlDocument();
        xml.AppendChild(saved.SaveToXml(xml));
        Assert.DoesNotContain("p@ss word", xml.OuterXml);

        // Loading into a new instance rather than reusing the saved one means each field,
        // including the password, must come back from the XML alone.
        var loaded = (ExportSettings)new ExportSettings().LoadFromXml(xml.DocumentElement, false);
        Assert.Equal(
            (saved.HostName, saved.UserName, saved.IndexName, saved.CertificateFingerprint, saved.Password),
            (loaded.HostName, loaded.UserName, loaded.IndexName, loaded.CertificateFingerprint, loaded.Password));
    }
}
