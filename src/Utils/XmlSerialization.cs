/*
 * Converts between objects and XML strings with XmlSerializer, building a new serializer for the
 * given type on every call.
 */
using System;
using System.Text;

using System.IO;
using System.Xml.Serialization;

namespace Talrotro.Api.FavoriteFieldsProxyService.Utils
{
    internal sealed class XmlSerialization
    {

        public static object XmlStringToObject(string xmlString, Type objType)
        {
            XmlSerializer xml = new XmlSerializer(objType);
            // The strict UTF8Encoding throws on text it cannot encode, such as an unpaired
            // surrogate, instead of substituting a replacement.
            MemoryStream xmlStream = new MemoryStream(new UTF8Encoding(true, true).GetBytes(xmlString));
            return xml.Deserialize(xmlStream);
        }

        public static string ObjectToXmlString(object obj)
        {
            // A null obj throws at GetType before any serializer is created.
            return ObjectToXmlString(obj, obj.GetType());
        }

        public static string ObjectToXmlString(object obj, Type type)
        {
            string ret = null;
            MemoryStream stm = new MemoryStream();
            try
            {
                XmlSerializer ser = new XmlSerializer(type);
                ser.Serialize(stm, obj);
                // The bytes are copied out of the stream before the finally block closes it.
                ret = new UTF8Encoding(true, true).GetString(stm.ToArray());
            }
            finally
            {
                stm.Close();
            }
            return ret;
        }
    }
}
