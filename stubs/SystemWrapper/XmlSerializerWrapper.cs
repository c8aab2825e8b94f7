// Stand-in for SystemWrapper's XmlSerializerWrapper: hands on to System.Xml.Serialization.XmlSerializer.
using System;
using System.IO;
using System.Xml.Serialization;

namespace SystemWrapper.XML.Serialization
{
    public class XmlSerializerWrapper
    {
        private XmlSerializer _serializer;

        public void NewXMLSerializer(Type type, Type[] extraTypes)
        {
            _serializer = new XmlSerializer(type, extraTypes);
        }

        public object Deserialize(TextReader reader)
        {
            return _serializer.Deserialize(reader);
        }
    }
}
