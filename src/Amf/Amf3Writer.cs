using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace Amf
{
    /// <summary>
    /// Writes Amf3 values. Whole numbers within the 29-bit range become integers (read back as
    /// Int32), others doubles. Amf3Array and lists become arrays, dictionaries and other objects
    /// anonymous dynamic objects (public fields and properties). Strings use the reference table;
    /// objects are always written inline.
    /// </summary>
    public class Amf3Writer
    {
        private const int MinInteger = -(1 << 28);
        private const int MaxInteger = (1 << 28) - 1;

        private readonly Stream stream;
        private readonly Dictionary<string, int> strings = new Dictionary<string, int>();

        public Amf3Writer(Stream stream)
        {
            this.stream = stream;
        }

        public void WriteValue(object value)
        {
            if (value is IAmf3Serializable)
            {
                ((IAmf3Serializable)value).Serialize(this);
            }
            else if (value == null)
            {
                WriteTypeCode(Amf3TypeCode.Null);
            }
            else if (value is bool)
            {
                WriteTypeCode((bool)value ? Amf3TypeCode.True : Amf3TypeCode.False);
            }
            else if (value is int || value is long || value is short || value is byte || value is sbyte || value is ushort || value is uint)
            {
                long number = Convert.ToInt64(value);
                if (number >= MinInteger && number <= MaxInteger)
                {
                    WriteTypeCode(Amf3TypeCode.Integer);
                    WriteUInt29((int)number);
                }
                else
                {
                    WriteDouble(number);
                }
            }
            else if (value is double || value is float || value is decimal)
            {
                WriteDouble(Convert.ToDouble(value));
            }
            else if (value is string)
            {
                WriteTypeCode(Amf3TypeCode.String);
                WriteUtf((string)value);
            }
            else if (value is DateTime)
            {
                WriteDate((DateTime)value);
            }
            else if (value is byte[])
            {
                WriteByteArray((byte[])value);
            }
            else if (value is Amf3Array)
            {
                WriteArray(((Amf3Array)value).AssociativeArray, ((Amf3Array)value).DenseArray);
            }
            else if (value is IDictionary)
            {
                WriteObject((IDictionary)value);
            }
            else if (value is IList)
            {
                WriteArray(null, (IList)value);
            }
            else
            {
                Dictionary<string, object> members = new Dictionary<string, object>();
                foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    members[field.Name] = field.GetValue(value);
                }
                foreach (PropertyInfo property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanRead && property.GetIndexParameters().Length == 0)
                    {
                        members[property.Name] = property.GetValue(value);
                    }
                }
                WriteObject(members);
            }
        }

        public void WriteDouble(double value)
        {
            WriteTypeCode(Amf3TypeCode.Number);
            new AmfWriter(stream).WriteDouble(value);
        }

        public void WriteDate(DateTime value)
        {
            WriteTypeCode(Amf3TypeCode.Date);
            WriteUInt29(1);
            new AmfWriter(stream).WriteDouble((value.ToUniversalTime() - AmfReader.Epoch).TotalMilliseconds);
        }

        public void WriteByteArray(byte[] value)
        {
            WriteTypeCode(Amf3TypeCode.ByteArray);
            WriteUInt29((value.Length << 1) | 1);
            stream.Write(value, 0, value.Length);
        }

        /// <summary>
        /// An array with its associative part (may be null) and its dense part.
        /// </summary>
        public void WriteArray(IDictionary<string, object> associative, IList dense)
        {
            WriteTypeCode(Amf3TypeCode.Array);
            WriteUInt29((dense.Count << 1) | 1);
            if (associative != null)
            {
                foreach (KeyValuePair<string, object> pair in associative)
                {
                    WriteUtf(pair.Key);
                    WriteValue(pair.Value);
                }
            }
            WriteUtf("");
            foreach (object item in dense)
            {
                WriteValue(item);
            }
        }

        /// <summary>
        /// An anonymous dynamic object: inline traits with no class name and no sealed members,
        /// then the members as name and value pairs, closed by the empty string.
        /// </summary>
        public void WriteObject(IDictionary members)
        {
            WriteTypeCode(Amf3TypeCode.Object);
            WriteUInt29(0x0B);
            WriteUtf("");
            foreach (DictionaryEntry entry in members)
            {
                WriteUtf(entry.Key.ToString());
                WriteValue(entry.Value);
            }
            WriteUtf("");
        }

        /// <summary>
        /// A string without its type code; a string written before is sent as a reference.
        /// </summary>
        public void WriteUtf(string value)
        {
            if (value.Length == 0)
            {
                WriteUInt29(1);
                return;
            }
            int index;
            if (strings.TryGetValue(value, out index))
            {
                WriteUInt29(index << 1);
                return;
            }
            strings[value] = strings.Count;
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WriteUInt29((bytes.Length << 1) | 1);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void WriteTypeCode(Amf3TypeCode code)
        {
            stream.WriteByte((byte)code);
        }

        /// <summary>
        /// Variable-length 29-bit integer: 7 bits in each of the first three bytes, 8 in a fourth.
        /// </summary>
        public void WriteUInt29(int value)
        {
            value &= 0x1FFFFFFF;
            if (value < 0x80)
            {
                stream.WriteByte((byte)value);
            }
            else if (value < 0x4000)
            {
                stream.WriteByte((byte)((value >> 7) | 0x80));
                stream.WriteByte((byte)(value & 0x7F));
            }
            else if (value < 0x200000)
            {
                stream.WriteByte((byte)((value >> 14) | 0x80));
                stream.WriteByte((byte)(((value >> 7) & 0x7F) | 0x80));
                stream.WriteByte((byte)(value & 0x7F));
            }
            else
            {
                stream.WriteByte((byte)((value >> 22) | 0x80));
                stream.WriteByte((byte)(((value >> 15) & 0x7F) | 0x80));
                stream.WriteByte((byte)(((value >> 8) & 0x7F) | 0x80));
                stream.WriteByte((byte)(value & 0xFF));
            }
        }
    }
}
