using System.Linq;
using System.Xml.Serialization;
using System.IO;

namespace SyveDex.Helpers
{
    /// <summary>
    /// This class provides functions for serializing and deserializing objects
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// Deserialize from XML to object of type T
        /// </summary>
        public T Deserialize<T>(string input) where T : class
        {
            // Input must be XML whose root matches T. Malformed input throws
            // InvalidOperationException instead of returning null.
            XmlSerializer ser = new XmlSerializer(typeof(T));

            using (StringReader sr = new StringReader(input))
            {
                return (T)ser.Deserialize(sr);
            }
        }

        /// <summary>
        /// Serialize object to XML 
        /// </summary>
        public string Serialize<T>(T ObjectToSerialize)
        {
            // The serializer is built from the runtime type, not T, so derived objects are written
            // with their own members. A null argument throws NullReferenceException here.
            XmlSerializer xmlSerializer = new XmlSerializer(ObjectToSerialize.GetType());

            using (StringWriter textWriter = new StringWriter())
            {
                xmlSerializer.Serialize(textWriter, ObjectToSerialize);
                // StringWriter reports UTF-16, so the XML declaration names utf-16 encoding.
                return textWriter.ToString();
            }
        }
    }
}
