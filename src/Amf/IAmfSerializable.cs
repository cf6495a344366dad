namespace Amf
{
    /// <summary>
    /// Instances of types implementing the IAmfSerializable interface will be able to serialize themselves by calling methods defined in it when serialization is requested.
    /// </summary>
    public interface IAmfSerializable
    {
        /// <summary>
        /// Gives control to the object to serialize itself.
        /// </summary>
        /// <param name="writer">The writer to serialize to.</param>
        void Serialize(AmfWriter writer);
    }
}
