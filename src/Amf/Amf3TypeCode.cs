using System;

namespace Amf
{
    /// <summary>
    /// Represents the set of Amf3 type codes a value may have.
    /// </summary>
    public enum Amf3TypeCode : byte
    {
        /// <summary>
        /// The Undefined type code.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// The Null type code.
        /// </summary>
        Null = 1,
        /// <summary>
        /// The False type code.
        /// </summary>
        False = 2,
        /// <summary>
        /// The True type code.
        /// </summary>
        True = 3,
        /// <summary>
        /// The Integer type code.
        /// </summary>
        Integer = 4,
        /// <summary>
        /// The Number type code.
        /// </summary>
        Number = 5,
        /// <summary>
        /// The String type code.
        /// </summary>
        String = 6,
        /// <summary>
        /// The LegacyXmlDocument type code.
        /// </summary>
        LegacyXmlDocument = 7,
        /// <summary>
        /// The Date type code.
        /// </summary>
        Date = 8,
        /// <summary>
        /// The Array type code.
        /// </summary>
        Array = 9,
        /// <summary>
        /// The Object type code.
        /// </summary>
        Object = 10,
        /// <summary>
        /// The Xml type code.
        /// </summary>
        Xml = 11,
        /// <summary>
        /// The ByteArray type code.
        /// </summary>
        ByteArray = 12
    }
}
