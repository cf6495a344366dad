using System;
using System.IO;
using System.Text;

namespace Amf
{
    /// <summary>
    /// Writes Amf0 remoting messages and Amf0 values. Null, booleans, doubles, strings and object
    /// arrays are written as Amf0; every other value (integers, arrays, objects, dates, bytes)
    /// switches to Amf3 with the 0x11 type code, each switch with fresh reference tables.
    /// </summary>
    public class AmfWriter
    {
        private readonly Stream stream;

        public AmfWriter(Stream stream)
        {
            this.stream = stream;
        }

        public static byte[] Serialize(AmfMessage message)
        {
            MemoryStream ms = new MemoryStream();
            new AmfWriter(ms).WriteMessage(message);
            return ms.ToArray();
        }

        /// <summary>
        /// Version, headers (name, must-understand flag, length, value) and bodies (target uri,
        /// response uri, length, value). Lengths are written as unknown (0xFFFFFFFF).
        /// </summary>
        public void WriteMessage(AmfMessage message)
        {
            WriteUInt16(message.Version);
            WriteUInt16((ushort)message.Headers.Count);
            foreach (AmfHeader header in message.Headers)
            {
                WriteUtf(header.Name);
                stream.WriteByte(header.MustUnderstand ? (byte)1 : (byte)0);
                WriteUInt32(uint.MaxValue);
                WriteValue(header.Value);
            }
            WriteUInt16((ushort)message.Bodies.Count);
            foreach (AmfBody body in message.Bodies)
            {
                WriteUtf(body.Target);
                WriteUtf(body.Response ?? "null");
                WriteUInt32(uint.MaxValue);
                WriteValue(body.Value);
            }
        }

        public void WriteValue(object value)
        {
            if (value is IAmfSerializable)
            {
                ((IAmfSerializable)value).Serialize(this);
            }
            else if (value == null)
            {
                WriteTypeCode(AmfTypeCode.Null);
            }
            else if (value is bool)
            {
                WriteTypeCode(AmfTypeCode.Boolean);
                stream.WriteByte((bool)value ? (byte)1 : (byte)0);
            }
            else if (value is double || value is float)
            {
                WriteTypeCode(AmfTypeCode.Number);
                WriteDouble(Convert.ToDouble(value));
            }
            else if (value is string)
            {
                WriteString((string)value);
            }
            else if (value is object[])
            {
                // Strict array: the arguments of a call.
                object[] array = (object[])value;
                WriteTypeCode(AmfTypeCode.Array);
                WriteUInt32((uint)array.Length);
                foreach (object item in array)
                {
                    WriteValue(item);
                }
            }
            else
            {
                WriteTypeCode(AmfTypeCode.Amf3Data);
                new Amf3Writer(stream).WriteValue(value);
            }
        }

        public void WriteString(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            if (bytes.Length > ushort.MaxValue)
            {
                WriteTypeCode(AmfTypeCode.LongString);
                WriteUInt32((uint)bytes.Length);
            }
            else
            {
                WriteTypeCode(AmfTypeCode.String);
                WriteUInt16((ushort)bytes.Length);
            }
            stream.Write(bytes, 0, bytes.Length);
        }

        public void WriteTypeCode(AmfTypeCode code)
        {
            stream.WriteByte((byte)code);
        }

        public void WriteUtf(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            WriteUInt16((ushort)bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void WriteUInt16(ushort value)
        {
            WriteBigEndian(value, 2);
        }

        public void WriteUInt32(uint value)
        {
            WriteBigEndian(value, 4);
        }

        public void WriteDouble(double value)
        {
            WriteBigEndian((ulong)BitConverter.DoubleToInt64Bits(value), 8);
        }

        /// <summary>
        /// The count low bytes of value, most significant first.
        /// </summary>
        private void WriteBigEndian(ulong value, int count)
        {
            for (int i = count - 1; i >= 0; i--)
            {
                stream.WriteByte((byte)(value >> (8 * i)));
            }
        }
    }
}
