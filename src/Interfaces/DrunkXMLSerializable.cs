namespace DrunkLib.Interfaces
{
    /// <summary>
    /// Better XML serialization (BETTER IN THAT YOU CAN ACTUALLY USE ABSOLUTE PATHS, 'KAY? HOORAY!)
    /// </summary>
    public interface DrunkXMLSerializable<T>
    {
        /// <summary>
        /// Writes this object to the XML file at the given path.
        /// </summary>
        void SerializeXML( string path );
        /// <summary>
        /// Returns an instance read from the XML file at the given path.
        /// </summary>
        T DeserializeXML( string path );
    }
}
