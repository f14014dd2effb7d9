// Example host: does the host's part for the CEActElasticFeeder activity: saves and loads its settings as XML,
// attaches the files to a document process and calls Execute.
// dotnet run --project example -- <host-url> <user> <password> <index-format> <dossier-id> <file.txt>...
using System.Xml;
using CEActElasticFeeder;
using CEActElasticFeeder.Settings;
using CECommon.Structures;

var entered = new ExportSettings { HostName = args[0], UserName = args[1], Password = args[2], IndexName = args[3] };
var xml = new XmlDocument();
xml.AppendChild(entered.SaveToXml(xml));
Console.WriteLine(xml.OuterXml);
// Loads from the saved XML instead of using entered, so Execute sees the settings as the host
// would load them.
var settings = (ExportSettings)new ExportSettings().LoadFromXml(xml.DocumentElement, false);

var process = new DocumentProcess { ProcessIdExternal = args[4] };
// Each file becomes its own attachment, and the tests show Execute throws when there is more than
// one.
foreach (string file in args[5..])
{
    var page = new Page();
    // A null separator splits on any whitespace, and RemoveEmptyEntries drops the empty strings
    // that runs of spaces or line breaks would give.
    page.Words.AddRange(File.ReadAllText(file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(text => new Word { Text = text }));
    process.Attachments.Add(new Document { DocumentIdExternal = Guid.NewGuid(), Media = { new Media { OcrResults = { new OcrResult { Pages = { page } } } } } });
}

using var exporter = new Exporter(new Progress<ProgressMessage>(), 1, CancellationToken.None);
bool result = exporter.Execute(process, settings, null);
Console.WriteLine($"Exported document {process.Attachments[0].DocumentIdExternal}: {result}");
