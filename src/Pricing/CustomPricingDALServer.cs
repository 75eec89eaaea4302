/*
 * Links a custom pricing screen to the server named by SvrId. Subscribed topics bring broadcasts,
 * and CEDAToAtsMsg turns each one into an AtsMsg holding a single CustomPrice. InitCustomPrice
 * fetches the starting list with a JSON request on "PBOX.LAST". Broadcast handling reads the
 * serialization type, the GZIP flag, the payload and the send time from the message body, and
 * picks the JSON or ATSFEED deserializer from the type. SvrId must be set before any call, since
 * every method passes it to the base class.
 */
using Ats.DAL.Interface.Pricing;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Model.Pricing;
using Atf.Common;
using System.Collections.Generic;

namespace Ats.DAL.CEDA.Pricing
{
    public class CustomPricingDALServer : BaseDALServer, ICustomPricingDALServer
    {
        public string SvrId { get; set; }

        /// <summary>
        /// 接收信息
        /// </summary>
        /// <param name="topics"></param>
        public void SubScribePricing(string[] topics)
        {
            SubScribe(SvrId, topics);
        }

        /// <summary>
        /// 停止接收广播
        /// </summary>
        /// <param name="topics"></param>
        public void UnSubScribePricing(string[] topics)
        {
            UnSubScribe(SvrId, topics);
        }

        /// <summary>
        /// CustomPricing界面获取Srv发的广播信息
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override AtsMsg<object> CEDAToAtsMsg(com.adaptiveMQ2.message.Message msg)
        {
            // The result is created first, so a null message yields an empty AtsMsg, never null.
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            if (null != msg)
            {
                string blobMsg = "";
                bool compress = false;
                // JSON is the default when the message has no MSGSERTYPE field.
                string serAppType = MsgTag.JSON;

                if (msg.MessageBody.haseField(MsgTag.MSGSERTYPE) != 0)
                {
                    serAppType = msg.MessageBody.getString(MsgTag.MSGSERTYPE);
                }

                if (msg.MessageBody.haseField(MsgTag.COMPRESS) != 0)
                {
                    // Only the GZIP code selects getGZIPString. Any other value, or no COMPRESS
                    // field, reads the plain string.
                    compress = msg.MessageBody.getInt(MsgTag.COMPRESS) == (int)MsgCompressType.COMPRESS_GZIP;
                }
                if (compress)
                {
                    blobMsg = msg.MessageBody.getGZIPString(MsgTag.BLOCKMSG);
                }
                else
                {
                    blobMsg = msg.MessageBody.getString(MsgTag.BLOCKMSG);
                }
                if (!string.IsNullOrEmpty(blobMsg))
                {
                    // JSON and JSONLIST both go to the JSON deserializer, and the result is a
                    // single CustomPrice, not a list.
                    if (serAppType == MsgTag.JSON ||
                        serAppType == MsgTag.JSONLIST)
                    {
                        atsMsg.Body = MsgHelper.Deserialize<CustomPrice>(blobMsg, MsgSerializerType.JSON);
                    }
                    else if (serAppType == MsgTag.ATSFEED)
                    {
                        // With any type other than the three checked, Body stays unset while
                        // SendTime is still copied below.
                        atsMsg.Body = MsgHelper.Deserialize<CustomPrice>(blobMsg, MsgSerializerType.ATSFEED);
                    }
                }
                if (msg.MessageBody.haseField(MsgTag.SENDTIME) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(MsgTag.SENDTIME);
                }
            }
            return atsMsg;
        }

        /// <summary>
        /// CustomPricing界面初始化
        /// </summary>
        /// <param name="cpp"></param>
        /// <returns></returns>
        public AtsMsg<List<CustomPrice>> InitCustomPrice(CustomPriceParams cpp)
        {
            // The parameters are serialized with the default serializer and sent as "JSON". The
            // reply is expected to be a list of CustomPrice.
            string customPriceParams = MsgHelper.Serializer(cpp);
            return RequestMessage<List<CustomPrice>>(SvrId, "PBOX.LAST", customPriceParams, "JSON");
        }
    }
}
