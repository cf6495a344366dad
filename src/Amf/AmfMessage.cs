using System.Collections.Generic;

namespace Amf
{
    /// <summary>
    /// A header of an Amf remoting message.
    /// </summary>
    public class AmfHeader
    {
        public string Name;
        public bool MustUnderstand;
        public object Value;
    }

    /// <summary>
    /// A body of an Amf remoting message: the call target (e.g. "Service.method" or "/1/onResult"),
    /// the response uri and the value.
    /// </summary>
    public class AmfBody
    {
        public string Target;
        public string Response;
        public object Value;
    }

    /// <summary>
    /// An Amf remoting message (the envelope of a POST to the gateway and of its answer).
    /// </summary>
    public class AmfMessage
    {
        public ushort Version = 3;
        public List<AmfHeader> Headers = new List<AmfHeader>();
        public List<AmfBody> Bodies = new List<AmfBody>();
    }
}
