// Stand-in for the maker's settings library: it holds the application's own configuration file
// as the settings source while a caller reads it. Only that source (null) is served here.
using System;
using System.Collections.Specialized;
using System.Configuration;

namespace Talrotro.Util
{
    public sealed class AppSettingsWrapper : IDisposable
    {
        [ThreadStatic]
        private static NameValueCollection _appSettings;
        private readonly NameValueCollection _previous;

        private AppSettingsWrapper(NameValueCollection appSettings)
        {
            _previous = _appSettings;
            _appSettings = appSettings;
        }

        /// <summary>
        /// Holds the settings source until the returned object is disposed
        /// </summary>
        /// <param name="configFile">null: the application's own configuration file</param>
        public static IDisposable Set(string configFile)
        {
            return new AppSettingsWrapper(ConfigurationManager.AppSettings);
        }

        /// <summary>
        /// The appSettings of the source that is held now
        /// </summary>
        public static NameValueCollection AppSettings
        {
            get { return _appSettings; }
        }

        public void Dispose()
        {
            _appSettings = _previous;
        }
    }
}
