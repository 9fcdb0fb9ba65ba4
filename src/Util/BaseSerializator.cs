using System.Xml.Serialization;
using System.IO;
using System;


namespace DrunkLib.Util
{
    /// <summary>
    /// XML helpers; an exception thrown during serialization leaves the stream open.
    /// </summary>
    public static class BaseSerializator
    {
        public static void SerializeXML(string path, object objToSerialize)
        {
            // FileMode.Create overwrites any existing file.
            FileStream fs = File.Open(path, FileMode.Create);
            XmlSerializer xs = new XmlSerializer(objToSerialize.GetType());
            xs.Serialize(fs, objToSerialize);
            fs.Close();
        }

        /// <summary>
        /// The caller casts the result; t must match the type that was written.
        /// </summary>
        public static object DeserializeXML(string path, Type t)
        {
            XmlSerializer xs = new XmlSerializer(t);
            Stream s = File.Open(path, FileMode.Open);

            object obj = xs.Deserialize(s);

            s.Close();

            return obj;
        }
    }
}
