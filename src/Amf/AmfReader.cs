using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Amf
{
    /// <summary>
    /// Reads an Amf0 remoting message back into .NET values: double, bool, string, null, DateTime,
    /// object[] for Amf0 strict arrays and, after the 0x11 switch, Amf3 values: Int32 for integers,
    /// Amf3Array for arrays, Dictionary&lt;string, object&gt; for objects (sealed and dynamic
    /// members), byte[] for byte arrays.
    /// </summary>
    public class AmfReader
    {
        private class Traits
        {
            public string[] Members;
            public bool Dynamic;
        }

        /// <summary>
        /// Dates are milliseconds from this moment.
        /// </summary>
        public static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly Stream stream;
        private List<string> strings;
        private List<object> objects;
        private List<Traits> traits;

        public AmfReader(Stream stream)
        {
            this.stream = stream;
        }

        public static AmfMessage Deserialize(byte[] data)
        {
            return new AmfReader(new MemoryStream(data)).ReadMessage();
        }

        public AmfMessage ReadMessage()
        {
            AmfMessage message = new AmfMessage();
            message.Version = ReadUInt16();
            int count = ReadUInt16();
            for (int i = 0; i < count; i++)
            {
                AmfHeader header = new AmfHeader();
                header.Name = ReadUtf(ReadUInt16());
                header.MustUnderstand = ReadByte() != 0;
                ReadUInt32();
                header.Value = ReadValue();
                message.Headers.Add(header);
            }
            count = ReadUInt16();
            for (int i = 0; i < count; i++)
            {
                AmfBody body = new AmfBody();
                body.Target = ReadUtf(ReadUInt16());
                body.Response = ReadUtf(ReadUInt16());
                ReadUInt32();
                body.Value = ReadValue();
                message.Bodies.Add(body);
            }
            return message;
        }

        /// <summary>
        /// Reads one Amf0 value.
        /// </summary>
        public object ReadValue()
        {
            AmfTypeCode code = (AmfTypeCode)ReadByte();
            switch (code)
            {
                case AmfTypeCode.Number:
                    return ReadDouble();
                case AmfTypeCode.Boolean:
                    return ReadByte() != 0;
                case AmfTypeCode.String:
                    return ReadUtf(ReadUInt16());
                case AmfTypeCode.LongString:
                    return ReadUtf((int)ReadUInt32());
                case AmfTypeCode.Null:
                case AmfTypeCode.Undefined:
                    return null;
                case AmfTypeCode.Date:
                    DateTime date = Epoch.AddMilliseconds(ReadDouble());
                    ReadUInt16();
                    return date;
                case AmfTypeCode.Array:
                    object[] array = new object[ReadUInt32()];
                    for (int i = 0; i < array.Length; i++)
                    {
                        array[i] = ReadValue();
                    }
                    return array;
                case AmfTypeCode.Object:
                    Dictionary<string, object> members = new Dictionary<string, object>();
                    for (string key = ReadUtf(ReadUInt16()); key.Length > 0; key = ReadUtf(ReadUInt16()))
                    {
                        members[key] = ReadValue();
                    }
                    ReadByte();
                    return members;
                case AmfTypeCode.Amf3Data:
                    strings = new List<string>();
                    objects = new List<object>();
                    traits = new List<Traits>();
                    return ReadAmf3Value();
                default:
                    throw new FormatException("Amf0 type " + code + " is not supported");
            }
        }

        /// <summary>
        /// Reads one Amf3 value.
        /// </summary>
        public object ReadAmf3Value()
        {
            Amf3TypeCode code = (Amf3TypeCode)ReadByte();
            int reference;
            switch (code)
            {
                case Amf3TypeCode.Undefined:
                case Amf3TypeCode.Null:
                    return null;
                case Amf3TypeCode.False:
                    return false;
                case Amf3TypeCode.True:
                    return true;
                case Amf3TypeCode.Integer:
                    int value = ReadUInt29();
                    return (value & 0x10000000) != 0 ? value - 0x20000000 : value;
                case Amf3TypeCode.Number:
                    return ReadDouble();
                case Amf3TypeCode.String:
                    return ReadAmf3String();
                case Amf3TypeCode.Date:
                    reference = ReadUInt29();
                    if ((reference & 1) == 0)
                    {
                        return objects[reference >> 1];
                    }
                    DateTime date = Epoch.AddMilliseconds(ReadDouble());
                    objects.Add(date);
                    return date;
                case Amf3TypeCode.Array:
                    reference = ReadUInt29();
                    if ((reference & 1) == 0)
                    {
                        return objects[reference >> 1];
                    }
                    Amf3Array array = new Amf3Array();
                    objects.Add(array);
                    for (string key = ReadAmf3String(); key.Length > 0; key = ReadAmf3String())
                    {
                        array.AssociativeArray[key] = ReadAmf3Value();
                    }
                    for (int i = 0; i < reference >> 1; i++)
                    {
                        array.DenseArray.Add(ReadAmf3Value());
                    }
                    return array;
                case Amf3TypeCode.Object:
                    return ReadAmf3Object();
                case Amf3TypeCode.ByteArray:
                case Amf3TypeCode.Xml:
                case Amf3TypeCode.LegacyXmlDocument:
                    reference = ReadUInt29();
                    if ((reference & 1) == 0)
                    {
                        return objects[reference >> 1];
                    }
                    byte[] bytes = ReadBytes(reference >> 1);
                    object result = code == Amf3TypeCode.ByteArray ? (object)bytes : Encoding.UTF8.GetString(bytes);
                    objects.Add(result);
                    return result;
                default:
                    throw new FormatException("Amf3 type " + code + " is not supported");
            }
        }

        private object ReadAmf3Object()
        {
            int reference = ReadUInt29();
            if ((reference & 1) == 0)
            {
                return objects[reference >> 1];
            }
            Traits objectTraits;
            if ((reference & 2) == 0)
            {
                objectTraits = traits[reference >> 2];
            }
            else
            {
                if ((reference & 4) != 0)
                {
                    throw new FormatException("Externalizable Amf3 objects are not supported");
                }
                objectTraits = new Traits();
                objectTraits.Dynamic = (reference & 8) != 0;
                ReadAmf3String();
                objectTraits.Members = new string[reference >> 4];
                for (int i = 0; i < objectTraits.Members.Length; i++)
                {
                    objectTraits.Members[i] = ReadAmf3String();
                }
                traits.Add(objectTraits);
            }
            Dictionary<string, object> members = new Dictionary<string, object>();
            objects.Add(members);
            foreach (string member in objectTraits.Members)
            {
                members[member] = ReadAmf3Value();
            }
            if (objectTraits.Dynamic)
            {
                for (string key = ReadAmf3String(); key.Length > 0; key = ReadAmf3String())
                {
                    members[key] = ReadAmf3Value();
                }
            }
            return members;
        }

        private string ReadAmf3String()
        {
            int reference = ReadUInt29();
            if ((reference & 1) == 0)
            {
                return strings[reference >> 1];
            }
            string value = ReadUtf(reference >> 1);
            if (value.Length > 0)
            {
                strings.Add(value);
            }
            return value;
        }

        private int ReadUInt29()
        {
            int value = 0;
            for (int i = 0; i < 3; i++)
            {
                int b = ReadByte();
                if ((b & 0x80) == 0)
                {
                    return (value << 7) | b;
                }
                value = (value << 7) | (b & 0x7F);
            }
            return (value << 8) | ReadByte();
        }

        private byte ReadByte()
        {
            int b = stream.ReadByte();
            if (b < 0)
            {
                throw new EndOfStreamException();
            }
            return (byte)b;
        }

        private byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = stream.Read(bytes, read, count - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return bytes;
        }

        private string ReadUtf(int length)
        {
            return Encoding.UTF8.GetString(ReadBytes(length));
        }

        private ushort ReadUInt16()
        {
            return (ushort)ReadBigEndian(2);
        }

        private uint ReadUInt32()
        {
            return (uint)ReadBigEndian(4);
        }

        private double ReadDouble()
        {
            return BitConverter.Int64BitsToDouble((long)ReadBigEndian(8));
        }

        /// <summary>
        /// count bytes, most significant first.
        /// </summary>
        private ulong ReadBigEndian(int count)
        {
            ulong value = 0;
            foreach (byte b in ReadBytes(count))
            {
                value = (value << 8) | b;
            }
            return value;
        }
    }
}
