// Stand-in for the host's CECommon SDK: progress messages, the document process and its OCR document model.
using CECommon.Interfaces;

namespace CECommon.Structures
{
    public class ProgressMessage
    {
    }

    public class DocumentProcess : IDocumentProcess
    {
        public List<Document> Attachments { get; } = new();
        public Document SelectedDocument { get; set; }
        public string ProcessIdExternal { get; set; }
        public int ProcessId { get; set; }
    }

    public class Document
    {
        public Guid? DocumentIdExternal { get; set; }
        public List<Media> Media { get; } = new();
    }

    public class Media
    {
        public List<OcrResult> OcrResults { get; } = new();
    }

    public class OcrResult
    {
        public List<Page> Pages { get; } = new();
    }

    public class Page
    {
        public List<Word> Words { get; } = new();
    }

    public class Word
    {
        public string Text { get; set; }
    }
}
