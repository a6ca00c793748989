// Stand-in for the maker's in-house SDK: bp.Utils.Common.XML (XmlSerializer helpers and app XML documents), also reached as the global XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace bp.Utils.Common
{
    public static class XML
    {
        static readonly Dictionary<Type, XmlSerializer> serializers = new Dictionary<Type, XmlSerializer>();

        static XmlSerializer For(Type type)
        {
            lock (serializers)
            {
                XmlSerializer serializer;
                if (!serializers.TryGetValue(type, out serializer))
                {
                    serializer = new XmlSerializer(type);
                    serializers[type] = serializer;
                }
                return serializer;
            }
        }

        public static T DeserializeObject<T>(string xml)
        {
            using (var reader = new StringReader(xml.TrimStart('\uFEFF')))
                return (T)For(typeof(T)).Deserialize(reader);
        }

        /// <summary>Indented XML with a UTF-8 declaration.</summary>
        public static string SerializeObject(object obj)
        {
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (var stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                    For(obj.GetType()).Serialize(writer, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>An app file read as an XML document (its declaration kept), or null when absent.</summary>
        public static XmlDocument LoadAppBundleXmlDocument(string path)
        {
            string text = FileManager.LoadAppFile(path);
            if (string.IsNullOrEmpty(text))
                return null;
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(text.TrimStart('\uFEFF'));
            return doc;
        }
    }
}

/// <summary>The same helpers, for callers that do not import bp.Utils.Common.</summary>
public static class XML
{
    public static T DeserializeObject<T>(string xml)
    {
        return bp.Utils.Common.XML.DeserializeObject<T>(xml);
    }

    public static string SerializeObject(object obj)
    {
        return bp.Utils.Common.XML.SerializeObject(obj);
    }

    public static XmlDocument LoadAppBundleXmlDocument(string path)
    {
        return bp.Utils.Common.XML.LoadAppBundleXmlDocument(path);
    }
}
