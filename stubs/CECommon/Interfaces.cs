// Stand-in for the host's CECommon SDK: the interfaces that CEActElasticFeeder uses.
using CECommon.Settings;
using CECommon.Structures;

namespace CECommon.Interfaces
{
    public interface IActivity : IDisposable
    {
        bool Execute(IDocumentProcess docProcess, SettingsProfile baseSettings, IFieldPopulator pop);
    }

    public interface IDocumentProcess
    {
        List<Document> Attachments { get; }
        Document SelectedDocument { get; set; }
        string ProcessIdExternal { get; }
        int ProcessId { get; }
    }

    public interface IFieldPopulator
    {
    }

    public interface ISettingsObject
    {
    }

    public interface IValidate
    {
        List<ValidateResult> Validate();
    }

    public interface IMigrate
    {
        void Migrate(ConfigMigration migration);
    }
}
