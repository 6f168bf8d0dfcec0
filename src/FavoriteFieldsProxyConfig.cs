/*
 * Holds an immutable set of proxy settings: request timeout, log level and log file, BAS service
 * id and version, router choice, compression flag and a config URI. All fields are readonly and
 * set only in the three constructors. The parameterless one uses the Default constants and leaves
 * the log resource null, while the other two fall back to a file under the temp directory when no
 * log resource is given. ToString renders every property on its own tagged line.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Talrotro.Api.FavoriteFieldsProxyService
{
    [Serializable]
    public sealed class FavoriteFieldsProxyConfig
    {
        /// <summary>
        /// Router choices; the proxy factory in this assembly parses config text into this enum by
        /// name, ignoring case, and falls back to Node.
        /// </summary>
        public enum BASRouterType
        {
            Dev,
            Alpha,
            Beta,
            Prod,
            Node
        }
        /// <summary>
        /// The parameterless constructor uses every default here; the three-argument one takes only
        /// the service id, version and router defaults, and the nine-argument one uses none of
        /// them.
        /// </summary>
        public const int DefaultRequestTimeout = 3000;
        public const string DefaultLogResource = null;
        public const TraceLevel DefaultLogTraceLevel = TraceLevel.Warning;
        /// <summary>
        /// The factory in this assembly does not read these service defaults; it applies its own
        /// fallbacks from configuration keys, such as version 1.4 rather than 2.0.
        /// </summary>
        public const uint DefaultFieldsBASServiceId = 31726;
        public const byte DefaultFieldsBASServiceVersionMajor = 2;
        public const byte DefaultFieldsBASServiceVersionMinor = 0;
        public const BASRouterType DefaultFieldsBASRouter = BASRouterType.Node;

        // the following are passed into an xml validator which constructs XmlSchemaSet instances given  the namespace and uri
        // this enables us to validate xml fragments
        public const string DefaultFIELDSSchemaNSAndURIDelimiter = "^";
        /// <summary>
        /// Built at compile time as namespace, delimiter, schema location, so splitting on
        /// DefaultFIELDSSchemaNSAndURIDelimiter yields the two parts in that order.
        /// </summary>
        public const string DefaultFIELDSSchemaNSAndURI = "http://vendor.example/schemas/m_dmfpsvcFieldsServiceDesktopProxy" + DefaultFIELDSSchemaNSAndURIDelimiter + "http://localhost/webservices/proxyservices/FieldsServiceDesktopProxyTest/schema/FieldsServiceDesktopSchemaV3.xsd";
        

        // timeout (milliseconds) of BAS connection
        private readonly int _requestTimeout;
        // log level
        private readonly TraceLevel _traceLevel;
        // log Resource (i.e., a fully qualified filepath
        private readonly string _logResource;
        // Talrotro BAS assigned guid for fields bas service
        private readonly byte _basServiceVersionMajor;
        private readonly byte _basServiceVersionMinor;
        /// <summary>
        /// Stored as given with no range check, so zero is kept.
        /// </summary>
        private readonly uint _basServiceId;
        // BAS router to use
        private readonly BASRouterType _basRouter;
        // true if we should compress data to BAS - false otherwise
        private readonly bool _compressionOn;
        /// <summary>
        /// May be null; ToString prints it as empty tags.
        /// </summary>
        private readonly string _talrotroApiConfigURI;
        /// <summary>
        /// Default constructor (defaults applied)
        /// </summary>
        public FavoriteFieldsProxyConfig()
        {
            _requestTimeout = DefaultRequestTimeout;
            _traceLevel = DefaultLogTraceLevel;
            _logResource = DefaultLogResource;
            _basServiceId = DefaultFieldsBASServiceId;
            _basServiceVersionMajor = DefaultFieldsBASServiceVersionMajor;
            _basServiceVersionMinor = DefaultFieldsBASServiceVersionMinor;
            _basRouter = DefaultFieldsBASRouter;
            _compressionOn = false;
            _talrotroApiConfigURI = null;
        }

        /// <summary>
        /// Customer, non-logging construction
        /// </summary>
        /// <param name="requestTimeout">timeout on request</param>
        public FavoriteFieldsProxyConfig( int requestTimeout, TraceLevel logTraceLevel, String logResource) 
        {
            // Kept as passed, including zero or negative values.
            _requestTimeout = requestTimeout;
            _traceLevel = logTraceLevel;
            _logResource = logResource;
            // Null and empty both trigger the fallback, so passing "" gives the same file as null:
            // FieldsProxy.Log in a fixed subfolder of Path.GetTempPath(). The subfolder is not
            // created here.
            if (_logResource == null || _logResource.Length == 0)
            {
                _logResource = string.Format("{0}Talrotro\\Log\\{1}", Path.GetTempPath(),"FieldsProxy.Log");
            }
            _basServiceId = DefaultFieldsBASServiceId;
            _basServiceVersionMajor = DefaultFieldsBASServiceVersionMajor;
            _basServiceVersionMinor = DefaultFieldsBASServiceVersionMinor;
            _basRouter = DefaultFieldsBASRouter;
            _compressionOn = false;
            _talrotroApiConfigURI = null;
        }

        /// <summary>
        /// Customer, non-logging construction
        /// </summary>
        /// <param name="requestTimeout">timeout on request</param>
        public FavoriteFieldsProxyConfig( int requestTimeout, TraceLevel logTraceLevel, String logResource, uint basServiceId, byte basServiceVersionMajor, byte basServiceVersionMinor, BASRouterType basRouter, bool compressionOn, String TalrotroApiConfigURI)
        {
            // Takes every setting explicitly; only the log resource gets a fallback, and every
            // other value, including a null config URI, is stored as passed.
            _requestTimeout = requestTimeout;
            _traceLevel = logTraceLevel;
            _logResource = logResource;
            if (_logResource == null || _logResource.Length == 0)
            {
                _logResource = string.Format("{0}Talrotro\\Log\\{1}", Path.GetTempPath(), "FieldsProxy.Log");
            }
            _basServiceId = basServiceId;
            _basServiceVersionMajor = basServiceVersionMajor;
            _basServiceVersionMinor = basServiceVersionMinor;
            _basRouter = basRouter;
            _compressionOn = compressionOn;
            _talrotroApiConfigURI = TalrotroApiConfigURI;
        }

        public override string ToString()
        {
            // Eighteen placeholders take nine tag strings, each followed by a newline, so each
            // property lands on its own line. RequestTimeout comes last even though it is the
            // first field, and a null LogResource or config URI yields empty tags.
            return String.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}{12}{13}{14}{15}{16}{17}",
                                    "<LogTraceLevel>" + this.LogTraceLevel + "</LogTraceLevel>", Environment.NewLine,
                                    "<LogResource>" + this.LogResource + "</LogResource>", Environment.NewLine,
                                    "<BASServiceId>" + this.BASServiceId + "</BASServiceId>", Environment.NewLine,
                                    "<BASVersionMajor>"+ this.BASVersionMajor + "</BASVersionMajor>", Environment.NewLine,
                                    "<BASVersionMinor>" + this.BASVersionMinor + "</BASVersionMinor>", Environment.NewLine,
                                    "<BASRouter>" + this.BASRouter + "</BASRouter>", Environment.NewLine,
                                    "<CompressionOn>" + this.CompressionOn + "</CompressionOn>", Environment.NewLine,
                                    "<TalrotroApiConfigURI>" + (this.TalrotroApiConfigURI != null ? this.TalrotroApiConfigURI : "") + "</TalrotroApiConfigURI>", Environment.NewLine,
                                    "<RequestTimeout>" + this.RequestTimeout + "</RequestTimeout>", Environment.NewLine);
            
                                             
        }

        /// <summary>
        /// These accessors return the constructor values unchanged; none compute or validate
        /// anything.
        /// </summary>
        public int RequestTimeout
        {
            get { return _requestTimeout; }
        }

        public TraceLevel LogTraceLevel
        {
            get { return _traceLevel; }
        }

        public string LogResource
        {
            get { return _logResource; }
        }

        public byte BASVersionMajor
        {
            get { return _basServiceVersionMajor ; }
        }

        public byte BASVersionMinor
        {
            get { return _basServiceVersionMinor; }
        }

        public uint BASServiceId
        {
            get { return _basServiceId; }
        }

        public BASRouterType BASRouter
        {
            get { return _basRouter; }
        }

        public bool CompressionOn
        {
            get { return _compressionOn; }
        }

        public string TalrotroApiConfigURI
        {
            get { return _talrotroApiConfigURI; }
        }
    }
}
