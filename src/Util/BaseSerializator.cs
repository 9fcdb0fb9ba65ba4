/*
 * Writes an object to an XML file and reads one back with XmlSerializer; each method opens its own
 * file stream in a using declaration.
 */
using System.Xml.Serialization;
using System.IO;
using System;


namespace DrunkLib.Util
{
    /// <summary>
    /// XML helpers; the stream is closed even when (de)serialization throws.
    /// </summary>
    public static class BaseSerializator
    {
        public static void SerializeXML(string path, object objToSerialize)
        {
            using FileStream fs = File.Open(path, FileMode.Create);
            // The serializer is built from the object's runtime type, so a derived object is
            // written with its own members.
            XmlSerializer xs = new XmlSerializer(objToSerialize.GetType());
            xs.Serialize(fs, objToSerialize);
            fs.Close();
        }

        /// <summary>
        /// Reading back needs the same type that was written.
        /// </summary>
        public static object DeserializeXML(string path, Type t)
        {
            XmlSerializer xs = new XmlSerializer(t);
            using Stream s = File.Open(path, FileMode.Open);

            object obj = xs.Deserialize(s);

            s.Close();

            return obj;
        }
    }
}
