namespace mivevio.reader.api.App.Helpers
{
    public class SConfigurator
    {
        /// <summary>
        /// The data folder, ending in a directory separator: config.json is read from it.
        /// </summary>
        public string ApplicationDataPath { get; set; }

        public bool DisplayMessagesToConsole { get; set; }
    }
}
