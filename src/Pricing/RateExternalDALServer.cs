/*
 * Works with an external quote server named by SvrId through plain topic subscriptions, two
 * request/reply lookups for offer prices, and conversion of pushed messages into AtsMsg objects
 * that carry one ExtOfrPrice. SubScribePricing calls SubScribe with no image and no session id.
 * The lookups serialize their parameter object and ask for a list of ExtOfrPrice on a fixed topic
 * in "JSON" format.
 */
using Ats.DAL.Interface.Pricing;
using Ats.Foundation.Message;
using Ats.Model.Pricing;
using com.adaptiveMQ2.message;
using System.Collections.Generic;

namespace Ats.DAL.CEDA.Pricing
{
    public class RateExternalDALServer : BaseDALServer, IRateExternalDALServer
    {
        public string SvrId { get; set; }

       
        public void SubScribePricing(string[] topics)
        {
            SubScribe(SvrId, topics);
        }

        public void UnSubScribePricing(string[] topics)
        {
            UnSubScribe(SvrId, topics);
        }

        public AtsMsg<List<ExtOfrPrice>> GetOfrRates(RParas rParases)
        {
            string priceSvrMsg = Foundation.Message.MsgHelper.Serializer(rParases);
            return RequestMessage<List<ExtOfrPrice>>(SvrId, "EXTERNALQUOTE.LAST", priceSvrMsg, "JSON");
        }

        public AtsMsg<List<ExtOfrPrice>> GetExDatePrice(ExDatePriceParas rParas)
        {
            string priceSvrMsg = Foundation.Message.MsgHelper.Serializer(rParas);
            return RequestMessage<List<ExtOfrPrice>>(SvrId, "QUOTE_FX", priceSvrMsg, "JSON");
        }
        /// <summary>
        /// A null message yields a fresh empty AtsMsg. The type field picks the parser: "JSON" and
        /// "JSONLIST" use JSON, and "ATSFEED" uses FIX. Any other type leaves Body null, and with
        /// no type field the default "JSON" applies.
        /// </summary>
        public override AtsMsg<object> CEDAToAtsMsg(Message msg)
        {
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            if (msg != null)
            {
                string jsonMsg = "";
                bool isGZip = false;
                string msgType = "JSON";

                if (msg.MessageBody.haseField(Dictionary.PriceExternal.MSG_TYPE) != 0)
                {
                    msgType = msg.MessageBody.getString(Dictionary.PriceExternal.MSG_TYPE);
                }

                if (msg.MessageBody.haseField(Dictionary.PriceExternal.IS_IZP) != 0)
                {
                    // Only the value 1 selects the GZIP reader; any other value reads plain text.
                    isGZip = msg.MessageBody.getInt(Dictionary.PriceExternal.IS_IZP) == 1;
                }
                if (isGZip)
                {
                    // 压缩
                    jsonMsg = msg.MessageBody.getGZIPString(Dictionary.PriceExternal.JSON_MSG);
                }
                else
                {
                    jsonMsg = msg.MessageBody.getString(Dictionary.PriceExternal.JSON_MSG);
                }

                if (!string.IsNullOrEmpty(jsonMsg))
                {
                    if (msgType == "JSON" || msgType == "JSONLIST")
                    {
                        // A "JSONLIST" payload is still parsed as one ExtOfrPrice, not as a list.
                        atsMsg.Body = MsgHelper.Deserialize<ExtOfrPrice>(jsonMsg, Ats.Foundation.Message.Serializer.MsgSerializerType.JSON);
                    }
                    if (msgType == "ATSFEED")
                    {
                        atsMsg.Body = MsgHelper.Deserialize<ExtOfrPrice>(jsonMsg, Ats.Foundation.Message.Serializer.MsgSerializerType.FIX);
                    }
                }
                // SendTime is read separately from the body, so it is filled even when the payload
                // is empty or its type is not recognised.
                if (msg.MessageBody.haseField(Dictionary.PriceExternal.SEND_TIME) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(Dictionary.PriceExternal.SEND_TIME);
                }
            }
            return atsMsg;
        }




    }
}
