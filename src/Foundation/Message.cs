/*
 * Defines the message envelope, the payload codecs and the numeric field tags used across the DAL.
 * MsgHelper picks a codec from MsgSerializerType: JSON kinds go straight through Json.NET, while
 * feed kinds wrap the object in an AtsMsg, serialize that and put a marker member first. Reading a
 * feed checks for that marker before mapping the JSON back to an AtsMsg. The SQ kind is refused on
 * both paths. The tag classes give the same numbers under several names, such as 3 for the payload
 * and 7 for the send time.
 */
using System;
using Ats.Foundation.Message.Serializer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ats.Foundation.Message.Serializer
{
    public enum MsgSerializerType
    {
        JSON,
        ATSFEED,
        FIX,
        MSG_SERIALIZE_TYPE_JSON,
        MSG_SERIALIZE_TYPE_ATS,
        MSG_SERIALIZE_TYPE_FIX,
        MSG_SERIALIZE_TYPE_SQ
    }
}

namespace Ats.Foundation.Message
{
    public class AtsMsgHeader
    {
        public string Code { get; set; }
        public string Source { get; set; }
        public string Exception { get; set; }
        public string SendTime { get; set; }
    }

    public class AtsMsg<T>
    {
        /// <summary>
        /// Starts non-null, so a new AtsMsg can have Code or SendTime set at once and serializes a
        /// Header object with null members.
        /// </summary>
        public AtsMsgHeader Header { get; set; } = new AtsMsgHeader();
        public T Body { get; set; }
    }

    public static class AtsMsgHelper
    {
        public static AtsMsg<T> CreateAtsMessage<T>()
        {
            return new AtsMsg<T>();
        }
    }

    /// <summary>
    /// Writes and reads message payloads: JSON kinds as JSON; ATSFEED, FIX and the ATS kind as a
    /// feed text, a JSON AtsMsg whose first member is the ATSFEEDMEESAGEVERSION marker.
    /// </summary>
    public static class MsgHelper
    {
        public const string FORMAT_JSON = "JSON";
        public const string FORMAT_JSONLIST = "JSONLIST";
        private const string FeedMarker = "ATSFEEDMEESAGEVERSION";

        /// <summary>
        /// True for the kinds written as feed text; SQ has no format here and is refused.
        /// </summary>
        private static bool isFeed(MsgSerializerType type)
        {
            if (type == MsgSerializerType.MSG_SERIALIZE_TYPE_SQ)
            {
                throw new NotSupportedException("No SQ serializer");
            }
            // Every other kind, JSON and MSG_SERIALIZE_TYPE_JSON included, is false and uses plain
            // JSON.
            return type == MsgSerializerType.ATSFEED || type == MsgSerializerType.FIX
                || type == MsgSerializerType.MSG_SERIALIZE_TYPE_ATS || type == MsgSerializerType.MSG_SERIALIZE_TYPE_FIX;
        }

        public static string Serializer<T>(T o)
        {
            return JsonConvert.SerializeObject(o);
        }

        public static string Serializer<T>(T o, MsgSerializerType type)
        {
            if (!isFeed(type))
            {
                return Serializer(o);
            }
            // Example: Serializer(5, ATSFEED) gives
            // {"ATSFEEDMEESAGEVERSION":1,"Header":{"Code":null,"Source":null,"Exception":null,"SendTime":null},"Body":5};
            // AddFirst puts the marker ahead of Header and Body.
            AtsMsg<T> msg = AtsMsgHelper.CreateAtsMessage<T>();
            msg.Body = o;
            JObject feed = JObject.FromObject(msg);
            feed.AddFirst(new JProperty(FeedMarker, 1));
            return feed.ToString(Formatting.None);
        }

        public static T Deserialize<T>(string s)
        {
            return JsonConvert.DeserializeObject<T>(s);
        }

        public static T Deserialize<T>(string s, MsgSerializerType type)
        {
            return isFeed(type) ? DeserializeToATSMessage<T>(s, type).Body : Deserialize<T>(s);
        }

        public static AtsMsg<T> DeserializeToATSMessage<T>(string s, MsgSerializerType type)
        {
            // The result is ignored, so a JSON kind still takes the feed path here and still needs
            // the marker.
            isFeed(type); // refuses SQ
            JObject feed = JObject.Parse(s);
            // Plain Serializer(o) output has no marker and throws FormatException; text that is
            // not a JSON object already throws in JObject.Parse.
            if (feed[FeedMarker] == null)
            {
                throw new FormatException("Not an ATS feed message");
            }
            // The marker member matches no AtsMsg property and is dropped.
            return feed.ToObject<AtsMsg<T>>();
        }
    }

    /// <summary>
    /// Field numbers and serialize types of pushed messages.
    /// </summary>
    public static class MsgTag
    {
        public const short BLOCKMSG = 3;
        public const short MSGSERTYPE = 4;
        public const short COMPRESS = 5;
        public const short SENDTIME = 7;
        public const string JSON = "JSON";
        public const string JSONLIST = "JSONLIST";
        public const string ATSFEED = "ATSFEED";
    }

    public enum MsgCompressType
    {
        COMPRESS_NOCOMPRESS = 0,
        COMPRESS_GZIP = 1,
        COMPRESS_ZIP = 3
    }

    public static class FieldCons
    {
        public const short MESSAGE = 3;
        public const short SERIALIZE_TYPE = 4;
        public const short COMPRESS = 5;
        public const short SEND_TIME = 7;
    }

    public enum Compress
    {
        GZIP = 1
    }

    public static class Dictionary
    {
        public static class PriceExternal
        {
            /// <summary>
            /// Same numbers as FieldCons and MsgTag for payload, type, compression and send time;
            /// 15 has no counterpart there.
            /// </summary>
            public const short JSON_MSG = 3;
            public const short MSG_TYPE = 4;
            public const short IS_IZP = 5;
            public const short SEND_TIME = 7;
            public const short MDFEEDTYPE = 15;
        }
    }
}
