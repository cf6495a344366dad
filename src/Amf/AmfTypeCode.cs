using System;

namespace Amf
{
    /// <summary>
    /// Represents the set of Amf type codes a value may have.
    /// </summary>
    public enum AmfTypeCode : byte
    {
        /// <summary>
        /// The Number type code.
        /// </summary>
        Number = 0,
        /// <summary>
        /// The Boolean type code.
        /// </summary>
        Boolean = 1,
        /// <summary>
        /// The String type code.
        /// </summary>
        String = 2,
        /// <summary>
        /// The Object type code.
        /// </summary>
        Object = 3,
        /// <summary>
        /// The MovieClip type code.
        /// </summary>
        MovieClip = 4,
        /// <summary>
        /// The Null type code.
        /// </summary>
        Null = 5,
        /// <summary>
        /// The Undefined type code.
        /// </summary>
        Undefined = 6,
        /// <summary>
        /// The Reference type code.
        /// </summary>
        Reference = 7,
        /// <summary>
        /// The MixedArray type code.
        /// </summary>
        MixedArray = 8,
        /// <summary>
        /// The EndOfObject type code.
        /// </summary>
        EndOfObject = 9,
        /// <summary>
        /// The Array type code.
        /// </summary>
        Array = 10,
        /// <summary>
        /// The Date type code.
        /// </summary>
        Date = 11,
        /// <summary>
        /// The LongString type code.
        /// </summary>
        LongString = 12,
        /// <summary>
        /// The Unsupported type code.
        /// </summary>
        Unsupported = 13,
        /// <summary>
        /// The Recordset type code.
        /// </summary>
        Recordset = 14,
        /// <summary>
        /// The Xml type code.
        /// </summary>
        Xml = 15,
        /// <summary>
        /// The TypedObject type code.
        /// </summary>
        TypedObject = 16,
        /// <summary>
        /// The Amf3Data type code.
        /// </summary>
        Amf3Data = 17,
    }
}
