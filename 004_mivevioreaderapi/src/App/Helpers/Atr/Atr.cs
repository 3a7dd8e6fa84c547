namespace mivevio.reader.api.App.Helpers.Atr
{
    /// <summary>
    /// The answer to reset of a card.
    /// </summary>
    public class Atr
    {
        private readonly byte[] _raw;

        public Atr(byte[] atr)
        {
            _raw = atr;
        }
    }
}
