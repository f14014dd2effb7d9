using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using CEActElasticFeeder;
using CEActElasticFeeder.Settings;
using CECommon.Structures;
using ElasticStub;
using Xunit;

public class ExporterTests
{
    // ElasticsearchClientProvider keeps its first client for the whole process, so all exports share one server.
    private static readonly string Url = $"http://127.0.0.1:{FreePort()}/";
    /// <summary>
    /// Started by the static initializer, so it is listening before any test exports. Each test
    /// uses its own index prefix (created-, rolled-, refused-), so tests sharing the server do not
    /// see each other's indices.
    /// </summary>
    private static readonly ElasticServer Server = new(Url, "elastic", "secret");

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Each inner array is one page. All pages go into a single OCR result of a single media item,
    /// and the fresh random external id is what the tests later use to find the stored entry.
    /// </summary>
    private static Document NewDocument(params string[][] pages)
    {
        var ocr = new OcrResult();
        foreach (string[] words in pages)
        {
            var page = new Page();
            page.Words.AddRange(words.Select(text => new Word { Text = text }));
            ocr.Pages.Add(page);
        }
        return new Document { DocumentIdExternal = Guid.NewGuid(), Media = { new Media { OcrResults = { ocr } } } };
    }

    private static bool Export(DocumentProcess process, string indexName) =>
        new Exporter(new Progress<ProgressMessage>(), 1, CancellationToken.None).Execute(process,
            new ExportSettings { HostName = Url, UserName = "elastic", Password = "secret", IndexName = indexName, CertificateFingerprint = "AB:CD" }, null);

    [Fact]
    public void Export_CreatesFirstIndexAndStoresJoinedWordsRoutedByDossier()
    {
        var process = new DocumentProcess { ProcessIdExternal = "42", ProcessId = 9 };
        process.Attachments.Add(NewDocument(["Hello", "dossier"], ["world"]));
        // No index matching created-{0} exists yet, so the export is expected to create created-1.
        Assert.True(Export(process, "created-{0}"));

        string id = process.Attachments[0].DocumentIdExternal.ToString();
        StoredDocument stored = Server.Indices["created-1"][id];
        Assert.Equal("42", stored.Routing);
        JsonElement source = JsonDocument.Parse(stored.Source).RootElement;
        Assert.Equal(id, source.GetProperty("documentId").GetString());
        // Every word, including the last, is followed by one space, and page breaks add nothing:
        // ["Hello","dossier"] then ["world"] gives "Hello dossier world ".
        Assert.Equal("Hello dossier world ", source.GetProperty("content").GetString());
        // The external id "42" is stored as a JSON number here, while the routing above keeps it
        // as a string.
        Assert.Equal(42, source.GetProperty("dossierId").GetInt32());
        Assert.Equal("AB:CD", ElasticsearchClientProvider.GetClient().ElasticsearchClientSettings.CertificateFingerprint);

        var second = new DocumentProcess { ProcessIdExternal = "43" };
        second.Attachments.Add(NewDocument(["again"]));
        // A second export with the same pattern reuses created-1 rather than creating created-2.
        Export(second, "created-{0}");
        Assert.Equal(2, Server.Indices["created-1"].Count);
        Assert.False(Server.Indices.ContainsKey("created-2"));
    }

    [Fact]
    public void Export_WritesToLastExistingIndex_WithProcessIdAsDossier()
    {
        lock (Server.Indices)
        {
            Server.Indices["rolled-1"] = new();
            Server.Indices["rolled-2"] = new();
        }
        // With no ProcessIdExternal set, routing falls back to ProcessId 7, as checked below.
        var process = new DocumentProcess { ProcessId = 7 };
        process.Attachments.Add(NewDocument(["word"]));
        Export(process, "rolled-{0}");

        // With rolled-1 and rolled-2 present, the export goes to rolled-2, leaves rolled-1 empty
        // and creates no rolled-3.
        Assert.Empty(Server.Indices["rolled-1"]);
        Assert.Equal("7", Server.Indices["rolled-2"][process.Attachments[0].DocumentIdExternal.ToString()].Routing);
        Assert.False(Server.Indices.ContainsKey("rolled-3"));
    }

    [Fact]
    public void Execute_RefusesMissingSettingsAndSeveralDocuments_AndClearsSelectedDocument()
    {
        var process = new DocumentProcess { ProcessIdExternal = "1", SelectedDocument = NewDocument(["x"]) };
        process.Attachments.Add(NewDocument(["one"]));
        var exporter = new Exporter(new Progress<ProgressMessage>(), 1, CancellationToken.None);
        // Null settings throw, and SelectedDocument is null afterwards even though it was set
        // before the call.
        Assert.Equal("Export settings not set.", Assert.Throws<Exception>(() => exporter.Execute(process, null, null)).Message);
        Assert.Null(process.SelectedDocument);

        process.Attachments.Add(NewDocument(["two"]));
        process.SelectedDocument = process.Attachments[1];
        // Two attachments are refused even with valid settings, and the selected document is
        // cleared again.
        Assert.Equal("Exporting multiple documents is not allowed", Assert.Throws<Exception>(() => Export(process, "refused-{0}")).Message);
        Assert.Null(process.SelectedDocument);
    }
}
