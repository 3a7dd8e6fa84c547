namespace mivevio.reader.api.App
{
    using mivevio.reader.api.Model;

    /// <summary>
    /// Receives the state of a reader whenever it changes.
    /// </summary>
    public interface IHandler
    {
        void UpdateReaderState(ReaderState readerState);
    }
}
