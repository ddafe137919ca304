using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Valtedor
{
    /// <summary>
    /// Turns a request object into the XML document that is posted, and a reply document into a
    /// response object.
    /// </summary>
    public class XmlSerialization
    {
        public string serializeRequest(ValtedorWebApiRequest.request request)
        {
            XmlSerializerNamespaces noNamespaces = new XmlSerializerNamespaces();
            noNamespaces.Add("", "");
            // The body is sent as UTF-8, so the declaration says UTF-8 too.
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    new XmlSerializer(typeof(ValtedorWebApiRequest.request)).Serialize(writer, request, noNamespaces);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public ValtedorWebApiResponse.response deserializeResponse(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (ValtedorWebApiResponse.response)new XmlSerializer(typeof(ValtedorWebApiResponse.response)).Deserialize(reader);
            }
        }
    }
}
