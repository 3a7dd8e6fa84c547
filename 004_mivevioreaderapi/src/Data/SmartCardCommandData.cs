/*
 * Carries one SmartCardCommand together with a named-pipe flag, reader handler and index strings,
 * and raw request bytes.
 */
namespace mivevio.reader.api.Data
{
    using mivevio.reader.api.Model;

    public class SmartCardCommandData
    {
        public SmartCardCommandData()
        { }

        public bool sendtonamedpipe { get; set; }

        public string readerhandler { get; set; }

        public string readerindex { get; set; }

        public SmartCardCommand command { get; set; }
        public byte[] ov_requestdata { get; set; }
    }
}
