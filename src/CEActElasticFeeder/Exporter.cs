/*
 * Runs as a pipeline activity that hands the document process to NearDoublesService, passing along
 * its progress reporter, process id and cancellation token.
 */
using CECommon.Interfaces;
using CECommon.Settings;
using CEActElasticFeeder.Settings;
using CECommon.Structures;
using CEActElasticFeeder.Services;


namespace CEActElasticFeeder
{
    public class Exporter : IActivity
    {
        protected IProgress<ProgressMessage> _progress;
        protected int _processId;
        protected CancellationToken _ct;

        public Exporter(IProgress<ProgressMessage> progress, int processId, CancellationToken ct)
        {
            _progress = progress;
            _processId = processId;
            _ct = ct;
        }

        /// <summary>
        /// Returns true once the service finishes. The service's own result is dropped, and any
        /// exception it throws reaches the caller unchanged.
        /// </summary>
        public bool Execute(IDocumentProcess docProcess, SettingsProfile baseSettings, IFieldPopulator pop)
        {
            NearDoublesService nearDoublesService = new(_progress, _processId, _ct);
            nearDoublesService.Execute(docProcess, baseSettings, pop);
         
            return true;
        }

        

        public void Dispose()
        {
        }
    }
}
