// Stand-in for an Elasticsearch server: serves in memory the REST calls that CEActElasticFeeder's client makes.
// dotnet run --project stubs/ElasticStub -- <url> <user> <password>
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;

new ElasticStub.ElasticServer(args[0], args[1], args[2]);
await Task.Delay(Timeout.Infinite);

namespace ElasticStub
{
    public record StoredDocument(string Routing, string Source, int Version);

    public class ElasticServer
    {
        public Dictionary<string, Dictionary<string, StoredDocument>> Indices { get; } = new();
        private readonly HttpListener _listener = new();
        private readonly string _authorization;
        private long _seqNo;

        public ElasticServer(string url, string user, string password)
        {
            _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            _listener.Prefixes.Add(url);
            _listener.Start();
            Console.WriteLine($"Elasticsearch stand-in listening on {url}");
            Task.Run(ServeAsync);
        }

        private async Task ServeAsync()
        {
            while (true)
            {
                HttpListenerContext context = await _listener.GetContextAsync();
                int status;
                object answer;
                lock (Indices)
                {
                    answer = Answer(context.Request, out status);
                }
                context.Response.StatusCode = status;
                context.Response.Headers["X-Elastic-Product"] = "Elasticsearch";
                context.Response.ContentType = "application/json";
                if (context.Request.HttpMethod != "HEAD")
                {
                    await context.Response.OutputStream.WriteAsync(JsonSerializer.SerializeToUtf8Bytes(answer));
                }
                context.Response.Close();
            }
        }

        private object Answer(HttpListenerRequest request, out int status)
        {
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
            string index = path[0];
            bool exists = Indices.TryGetValue(index, out var documents);
            var shards = new { total = 1, successful = 1, skipped = 0, failed = 0 };
            status = 200;
            if (request.Headers["Authorization"] != _authorization)
            {
                status = 401;
                // Errors come back as a plain string here, whereas Elasticsearch returns an error
                // object with a type and root cause.
                return new { error = "missing or wrong credentials", status };
            }
            switch (request.HttpMethod, path.Length)
            {
                case ("HEAD", 1):
                    status = exists ? 200 : 404;
                    return null;
                // Any request body is ignored, so mappings or settings sent with the creation are
                // dropped, whereas Elasticsearch applies them to the new index.
                case ("PUT", 1) when !exists:
                    Indices[index] = new();
                    return new { acknowledged = true, shards_acknowledged = true, index };
                case ("PUT", 1):
                    status = 400;
                    return new { error = $"index [{index}] already exists", status };
                // Any query in the body is ignored and every stored document is counted, whereas
                // Elasticsearch counts only the documents that match the query.
                case ("POST", 2) when exists && path[1] == "_count":
                    return new { count = documents.Count, _shards = shards };
                case ("PUT", 3) when exists && path[1] == "_doc":
                    Stream body = request.InputStream;
                    if (request.Headers["Content-Encoding"] == "gzip")
                    {
                        body = new GZipStream(body, CompressionMode.Decompress);
                    }
                    string id = path[2], source = new StreamReader(body).ReadToEnd();
                    int version = documents.TryGetValue(id, out var old) ? old.Version + 1 : 1;
                    documents[id] = new StoredDocument(request.QueryString["routing"], source, version);
                    Console.WriteLine($"stored {index}/{id} routing={request.QueryString["routing"]}: {source}");
                    status = version == 1 ? 201 : 200;
                    return new { _index = index, _id = id, _version = version, result = version == 1 ? "created" : "updated", _shards = shards, _seq_no = _seqNo++, _primary_term = 1 };
                default:
                    status = 404;
                    return new { error = $"no such index or endpoint: {request.HttpMethod} {request.Url.AbsolutePath}", status };
            }
        }
    }
}
