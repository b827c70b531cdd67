// Stand-in for Mail.ImapMain.Attachment of the IMAP mail library (assembly "Mail"), which no registry serves:
// one part of a received message, with the members IssueService.addAttachments reads.
namespace Mail.ImapMain
{
    public class Attachment
    {
        private readonly byte[] data;

        public Attachment(string filename, string contentType, byte[] data)
        {
            Filename = filename;
            ContentType = contentType;
            this.data = data ?? new byte[0];
        }

        /// <summary>True when the part is a file attached to the message, not its body: the reader makes only those.</summary>
        public bool IsAttachment { get { return true; } }

        public string Filename { get; private set; }

        /// <summary>MIME type, e.g. "application/pdf".</summary>
        public string ContentType { get; private set; }

        /// <summary>The decoded content of the part.</summary>
        public byte[] GetData()
        {
            return data;
        }
    }
}
