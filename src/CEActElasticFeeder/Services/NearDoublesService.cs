/*
 * Indexes the OCR text of a single attached document into Elasticsearch. Execute checks the
 * settings and the attachment count, joins the recognised words into one string, then finds which
 * numbered physical index should receive writes and indexes the document there, routed by dossier
 * number. Indexes roll over: once the newest one reaches the document limit, the next number is
 * created. The client comes from ElasticsearchClientProvider and is stored in Execute before any
 * async helper runs.
 */
using CECommon.Interfaces;
using CEActElasticFeeder.Settings;
using System;
using System.Linq;
using System.Net.Http.Json;
using CECommon.Structures;
using System.Security.Authentication;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using CECommon.Settings;
using Elastic.Clients.Elasticsearch;
using Elastic.Transport;
using Elastic.Transport.Products.Elasticsearch;
using CEActElasticFeeder.Dto;

namespace CEActElasticFeeder.Services
{
    public class NearDoublesService
    {

        private ElasticsearchClient _elasticClient;
        /// <summary>
        /// Roll-over threshold: a write index holding this many documents or more counts as full.
        /// </summary>
        private const long DefaultMaxDocsPerPhysicalIndex = 5_000_000;
        protected IProgress<ProgressMessage> _progress;
        protected int _processId;
        protected CancellationToken _ct;

        public NearDoublesService(IProgress<ProgressMessage> progress, int processId, CancellationToken ct)
        {
            _progress = progress;
            _processId = processId;
            _ct = ct;
        }

        public bool Execute(IDocumentProcess docProcess, SettingsProfile baseSettings, IFieldPopulator pop)
        {
            ExportSettings settings = baseSettings as ExportSettings;
            try
            {
                if (settings == null)
                {
                    throw new System.Exception("Export settings not set.");
                }
                if (docProcess.Attachments.Count > 1)
                {
                    throw new System.Exception("Exporting multiple documents is not allowed");
                }
            
                var doc = docProcess.Attachments[0];
                // SelectedDocument is set for the duration of the call and cleared in the finally
                // block, even on failure.
                docProcess.SelectedDocument = doc;

                // Assigns the field that every helper below uses. If the provider already holds a
                // client, these settings have no effect.
                _elasticClient = ElasticsearchClientProvider.InitializeClient(settings.HostName, settings.UserName, settings.Password, settings.IndexName, settings.CertificateFingerprint);

                StringBuilder sb = new();
                // Only the first media item and its first OCR result are read. Each word is
                // followed by a space, so the text ends with one trailing space.
                foreach (var page in doc.Media[0].OcrResults[0].Pages)
                {
                    foreach (var word in page.Words)
                    {
                        sb.Append(word.Text + " ");
                    }

                }

               // The async work runs on the thread pool and is blocked on with Result, so a
               // failure inside surfaces as an AggregateException.
               return Task.Run(async () => {

                    string id = docProcess.ProcessIdExternal ?? docProcess.ProcessId.ToString();
                    // The external process id wins over the internal one. It must parse as an int,
                    // otherwise a FormatException is thrown, wrapped as above.
                    int dossierId = int.Parse(id);
                    string currentIndex = await ResolveCurrentWriteIndexAsync(settings.IndexName, _ct);
                    // Both Id and DocumentId take the external document id. The dossier number
                    // doubles as the routing key, so all documents of one dossier land on the same
                    // shard.
                    return await IndexDocumentAsync(
                        currentIndex,
                        new ElasticDocumentDto()
                        {
                            Id = doc.DocumentIdExternal,
                            DocumentId = doc.DocumentIdExternal,
                            Content = sb.ToString(),
                            DossierId = dossierId
                        },
                        dossierId.ToString()
                    );
                }, _ct).Result;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                docProcess.SelectedDocument = null;
            }
        }
        /// <summary>
        /// Indexes into the given index with the given routing. Any invalid response becomes an
        /// InvalidOperationException, so true is the only value ever returned.
        /// </summary>
        public async Task<bool> IndexDocumentAsync<T>(string indexName, T document, string routingKey)
            where T : class
        {
            var response = await _elasticClient.IndexAsync<T>(document, idx => {
                idx.Index(indexName).Routing(routingKey);
            },_ct);
            if (!response.IsValidResponse)
            {
                throw new InvalidOperationException($"Failed to index document. Error: {response.DebugInformation}");
            }

            return true;
        }

        /// <summary>
        /// Probes indexFormat with 1, 2, 3 and so on until a name does not exist. Example with
        /// format docs-{0} where docs-1 and docs-2 exist: the loop stops at docs-3, and docs-2 is
        /// returned unless it already holds 5,000,000 documents, in which case docs-3 is created
        /// and returned. If docs-1 is missing, docs-1 is created and used.
        /// </summary>
        private async Task<string> ResolveCurrentWriteIndexAsync(string indexFormat,CancellationToken ct)
        {
            int index = 1;
            string? lastExisting = null;
            string candidate;

            while (true)
            {
                candidate = string.Format(indexFormat, index);
                if (!await IndexExistsAsync(candidate, ct))
                    break;

                lastExisting = candidate;
                index++;
            }

            if (lastExisting == null)
            {
                candidate = string.Format(indexFormat, 1);
                await EnsureIndexExistsAsync(candidate, ct);
                return candidate;
            }

            var count = await _elasticClient.CountAsync(c => c.Index(lastExisting),ct);
            if (!count.IsValidResponse)
            {
                throw new InvalidOperationException($"Failed to count documents in index '{lastExisting}'. Error: {count.DebugInformation}");
            }

            if (count.Count >= DefaultMaxDocsPerPhysicalIndex)
            {
                candidate = string.Format(indexFormat, index);
                await EnsureIndexExistsAsync(candidate, ct);
                return candidate;
            }

            return lastExisting;
        }

        private async Task<bool> IndexExistsAsync(string indexName, CancellationToken ct)
        {
            var response = await _elasticClient.Indices.ExistsAsync(indexName,ct);
            return response.Exists;
        }

        /// <summary>
        /// Checks first so that an existing index is left untouched; a failed create throws.
        /// </summary>
        private async Task EnsureIndexExistsAsync(string indexName,CancellationToken ct)
        {
            if (await IndexExistsAsync(indexName, ct))
            {
                return;
            }

            var response = await _elasticClient.Indices.CreateAsync(indexName, ct);
            if (!response.IsValidResponse)
            {
                throw new InvalidOperationException($"Failed to create index '{indexName}'. Error: {response.DebugInformation}");
            }
        }
    }
}
