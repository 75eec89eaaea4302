// Stand-in for the maker's bus client (com.adaptiveMQ2): a message with numbered fields, written from
// what Ats.DAL.CEDA calls. It is not the real client.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace com.adaptiveMQ2.message
{
    public class Message
    {
        /// <summary>
        /// A request text at least this long is sent gzipped.
        /// </summary>
        public const int MAX_GROUP_FIELD_LENGTH = 4096;

        public enum MessageTag : short
        {
            PARAS = 3,
            MSGTYPE = 4,
            ZIPFLAG = 5,
            SENDTIME = 7,
            RTRNCODE = 10,
            RTRNMSG = 11,
            EXCEPTION = 12,
            FIXPROPERTIESTYPE = 13,
            BUFFER = 14
        }

        public string SignalID { get; set; }
        public string Destination { get; set; }
        public string SvrID { get; set; }
        public MessageBody MessageBody { get; } = new MessageBody();
    }

    public class MessageRecord
    {
        public const short FIELD_Content = 3;
        public const short FIELD_Format = 4;
        public const short FIELD_GZIP = 5;
        public const short FIELD_SendTime = 7;
        public const short MSG_BODY = 3;
        public const int MSG_INFO_BODY_INFO_ENDCODE = 4;
        public const int MSG_INFO_BODY_INFO_GZIP = 5;
        public const int MSG_INFO_BODY_INFO_SEND_TIME = 7;

        public class CField
        {
            public short nPosition;
            public object oField;
        }

        protected readonly List<CField> fields = new List<CField>();

        public IEnumerator Values
        {
            get { return fields.GetEnumerator(); }
        }
    }

    public class MessageBody : MessageRecord
    {
        private CField find(int n)
        {
            return fields.Find(f => f.nPosition == n);
        }

        private void put(short n, object value)
        {
            fields.RemoveAll(f => f.nPosition == n);
            fields.Add(new CField { nPosition = n, oField = value });
        }

        public void addString(short n, string value) { put(n, value); }
        public void addInt(short n, int value) { put(n, value); }
        public void addGZIPString(short n, string value) { put(n, utils.Utils.gzipString(value)); }
        /// <summary>
        /// The host's side: a service puts its gzipped reply in the BUFFER field.
        /// </summary>
        public void addBlobField(byte[] value) { put((short)Message.MessageTag.BUFFER, value); }

        public int haseField(short n) { return find(n) != null ? 1 : 0; }
        public bool haseField(int n) { return find(n) != null; }
        public string getString(short n) { return find(n)?.oField as string; }
        public int getInt(short n) { return Convert.ToInt32(find(n)?.oField); }
        public string getGZIPString(short n) { return utils.Utils.ungzipByte((byte[])find(n)?.oField); }
        public byte[] getBlobField() { return (byte[])find((short)Message.MessageTag.BUFFER)?.oField; }
    }
}

namespace com.adaptiveMQ2.utils
{
    public static class Utils
    {
        public static string ungzipByte(byte[] data)
        {
            using (var gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public static byte[] gzipString(string text)
        {
            var output = new MemoryStream();
            using (var gzip = new GZipStream(output, CompressionMode.Compress))
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                gzip.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }
    }
}
