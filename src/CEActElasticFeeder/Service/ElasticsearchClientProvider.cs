/*
 * Holds one process-wide Elasticsearch client, built on the first InitializeClient call with basic
 * authentication, a default index and a pinned certificate fingerprint; later callers reuse it.
 */
using Elastic.Clients.Elasticsearch;
using Elastic.Transport;

public static class ElasticsearchClientProvider
{
    private static readonly object _lock = new object();
    private static ElasticsearchClient _client;

    public static ElasticsearchClient InitializeClient(string hostName, string userName, string password,string defaultIndex, string certificateFingerprint)
    {
        // Double-checked locking: the outer test skips the lock once the client is built, and the
        // inner test stops two racing threads from each creating a client. The arguments of any
        // later call are ignored.
        if (_client == null)
        {
            lock (_lock)
            {
                if (_client == null)
                {
                    var settings = new ElasticsearchClientSettings(new Uri(hostName))
                        .Authentication(new BasicAuthentication(userName, password))
                        .DefaultIndex(defaultIndex)
                        .CertificateFingerprint(certificateFingerprint);

                    _client = new ElasticsearchClient(settings);
                }
            }
        }

        return _client;
    }

    /// <summary>
    /// Only usable after InitializeClient has run; it never creates a client itself.
    /// </summary>
    public static ElasticsearchClient GetClient()
    {
        if (_client == null)
        {
            throw new InvalidOperationException("ElasticsearchClient is not initialized. Please call InitializeClient first.");
        }
        return _client;
    }
}
