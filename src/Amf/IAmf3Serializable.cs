namespace Amf
{
    /// <summary>
    /// Instances of types implementing the IAmf3Serializable interface will be able to serialize themselves by calling methods defined in it when serialization is requested.
    /// </summary>
    public interface IAmf3Serializable
    {
        /// <summary>
        /// Gives control to the object to serialize itself.
        /// </summary>
        /// <param name="writer">The writer to serialize to.</param>
        void Serialize(Amf3Writer writer);
    }
}
