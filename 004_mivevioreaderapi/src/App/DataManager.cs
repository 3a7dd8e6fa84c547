namespace mivevio.reader.api.App
{
    //app lvl singleton
    public class DataManager
    {
        public DataManager()
        { }

        /// <summary>
        /// Static fields shared by the whole process; Configuration and LocalConfiguration stay
        /// null until assigned.
        /// </summary>
        public static string ConfigurationBy = null;

        //app lvl singleton
        public static Configuration Configuration = null;

        public static string LocalConfigurationBy = null;

        //app lvl singleton
        public static LocalConfiguration LocalConfiguration = null;

        //app lvl singleton
        public static Helpers.Envoiments Envoiments = new Helpers.Envoiments();

        //app lvl singleton
        public static Helpers.SConfigurator SConfigurator = new Helpers.SConfigurator();

        public static Helpers.ProxySetter ProxySetter = new Helpers.ProxySetter();
    }
}
