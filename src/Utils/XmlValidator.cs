using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace Talrotro.Api.FavoriteFieldsProxyService.Utils
{
    /// <summary>
    /// Xml Validator which uses XmlSchemaSet to validate Xml
    /// </summary>
    internal sealed class XmlValidator
    {
        readonly XmlSchemaSet _xmlSchemaSet;

        /// <summary>
        /// Create a validator given the namespace and uri of the schema to be read and used in validation
        /// </summary>
        /// <param name="urnService"> the targetnamepsface, e.g., urn:otools:priceservice </param>
        /// <param name="urlSchema"> the url of schema to be read and used in validation </param>
        public XmlValidator (string urnService, string urlSchema)
        {
            _xmlSchemaSet = new XmlSchemaSet();

            // XmlSchemaSet.Add loads the schema from the URL immediately, so an unreachable
            // location throws at construction.
            _xmlSchemaSet.Add(urnService, urlSchema);
        }

        /// <summary>
        /// Create an Xml Validator given pairs of schema definitions
        /// </summary>
        public XmlValidator (string[] urnService, string[] urlSchema)
        {
            _xmlSchemaSet = new XmlSchemaSet();

            // If the two arrays are null or of different lengths, nothing is added and the
            // validator accepts no schema.
            if ((urlSchema != null) && (urnService != null) && (urnService.Length == urlSchema.Length))
            {
                for (int i = 0; i < urnService.Length; i++)
                {
                    _xmlSchemaSet.Add(urnService[i],urlSchema[i]);
                }
            }
        }

        /// <summary>
        /// Add another namespace, uri pair to ensure that validations will be performed on this additional target namespace as well
        /// </summary>
        public void Add(string urnService, string urlSchema)
        {
            if (_xmlSchemaSet != null)
            {
                _xmlSchemaSet.Add(urnService, urlSchema);
            }
        }

        /// <summary>
        /// Validate the xml contained in the string argument
        /// </summary>
        /// <param name="xmlFragment"></param>
        /// <returns></returns>
        public string Validate(string xmlFragment)
        {
            XmlReader r = null;
            StringReader sr = null;
            try
            {
                sr = new StringReader(xmlFragment);
                XmlReaderSettings readerSettings = new XmlReaderSettings();

                // Validation errors throw XmlSchemaValidationException, because no
                // ValidationEventHandler is attached.
                readerSettings.Schemas.Add(_xmlSchemaSet);
                readerSettings.ValidationType = ValidationType.Schema;

                r = XmlReader.Create(sr, readerSettings);
                // Reading only the first element with ReadOuterXml validates that element alone,
                // and any content after it is never read.
                r.MoveToContent();

                return  r.ReadOuterXml();
            }
            finally
            {
                if (r != null) r.Close();
                if (sr != null) sr.Close();
            }
        }
    }
}
