/*
 * Provides rate statistics for the server named by SvrId in three ways. First, it subscribes to
 * pushes that CEDAToAtsMsg turns into RateStatistic bodies. Second, it makes typed "OHLC.LAST"
 * requests for the current statistics. Third, requestHistoryData sends history or tick queries and
 * returns the raw reply text in a CedaObject. requestHistoryData builds and sends its message
 * through MQIIIManager itself and decodes three compression modes. CEDAToAtsMsg handles only GZIP
 * or plain text.
 */
using Ats.DAL.Interface.RateIntenal;
using Ats.Foundation.Message;
using Ats.Model.Pricing;
using Atf.Common;
using Atf.MQIII;
using System;
using System.Collections.Generic;
using Ats.Model.QuotationAnalysis;
using Ats.Foundation.Message.Serializer;

namespace Ats.DAL.CEDA.RateInternal
{
	public class RateInternalDALServer : BaseDALServer, IRateInternalDALServer
    {

        public string SvrId { get; set; }
        /// <summary>
        /// 接收信息
        /// </summary>
        /// <param name="topics"></param>
        public void SubScribeRate(string[] topics)
        {
            SubScribe(SvrId, topics);
        }

        /// <summary>
        /// 停止接收广播
        /// </summary>
        /// <param name="topics"></param>
        public void UnSubScribeRate(string[] topics)
        {
            UnSubScribe(SvrId, topics);
        }

        /// <summary>
        /// RateInternal界面获取Srv发的广播信息
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override AtsMsg<object> CEDAToAtsMsg(com.adaptiveMQ2.message.Message msg)
        {
            // The result is created first, so a null message returns an empty AtsMsg.
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            if (null != msg)
            {
                string blobMsg = "";
                bool compress = false;
                string serAppType = "JSON";

                if (msg.MessageBody.haseField(MsgTag.SENDTIME) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(MsgTag.SENDTIME);
                }

                if (msg.MessageBody.haseField(MsgTag.MSGSERTYPE) != 0)
                {
                    serAppType = msg.MessageBody.getString(MsgTag.MSGSERTYPE);
                }
                if (msg.MessageBody.haseField(MsgTag.COMPRESS) != 0)
                {
                    // Only the GZIP code counts as compressed. Any other value reads BLOCKMSG as a
                    // plain string.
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

                // Every payload is logged at debug level, including empty ones.
                LogHelper.Debug(blobMsg);
                if (!string.IsNullOrEmpty(blobMsg))
                {
                    // The MSGSERTYPE value is read but not used here. Every non-empty payload is
                    // parsed as JSON into RateStatistic.
                    atsMsg.Body = MsgHelper.Deserialize<RateStatistic>(blobMsg, MsgSerializerType.JSON);
                    LogHelper.Debug("Receive Rate Realtime Message:" + blobMsg);
                }
            }
            return atsMsg;
        }

        /// <summary>
        /// RateInternal界面获取初始化
        /// </summary>
        /// <param name="securityID"></param>
        /// <returns></returns>
        public AtsMsg<List<RateStatistic>> Request(string securityID, string InstrGrpId)
        {
            // Builds a request with TEXT "1D" and one entry holding securityID. Only securityID is
            // sent.
            RateInternalRequest request = new RateInternalRequest();
            request.TEXT = "1D";
            request.NOMDENTRIES = new List<RateInternalRequest.RateInternalRequestEntity>();
            request.NOMDENTRIES.Add(new RateInternalRequest.RateInternalRequestEntity()
            {
                INR_DATA_IDF = securityID
            });
            string realtimeRateStatisticRequest = MsgHelper.Serializer<RateInternalRequest>(request);
            // Request and RequestRMDS share this topic and differ only in TEXT: "1D" here and "T"
            // there.
            return RequestMessage<List<RateStatistic>>(SvrId, "OHLC.LAST", realtimeRateStatisticRequest, "JSON");
        }

        /// <summary>
        /// 获取历史数据（QuotationAnalysis）
        /// </summary>
        /// <returns></returns>
        public CedaObject requestHistoryData(ConditionParam con)
        {
            string json = "";
            string destination = "OHLC";
            // An empty or null con.TEXT selects the "TICK" destination. Any other value keeps
            // "OHLC". con itself is read before the try block, so a null con throws to the caller
            // instead of being logged.
            if (string.IsNullOrEmpty(con.TEXT))
                destination = "TICK";

            // OHLC uses con.getHsitoryCondition() and TICK uses con.getTickCondition(). Both are
            // serialized as JSON.
            if (destination == "OHLC")
                json = MsgHelper.Serializer(con.getHsitoryCondition(), MsgSerializerType.JSON);
            else
                json = MsgHelper.Serializer(con.getTickCondition(), MsgSerializerType.JSON);

            LogHelper.Info(string.Format("Request:{0},{1},{2}", SvrId, destination, json));
            // Stays null when requests are not enabled for SvrId, when no reply arrives, or when
            // an exception is caught.
            CedaObject cedaObj = null;
            try
            {
                if (MQIIIManager.Instance.RequestEnabled(SvrId))
                {
                    com.adaptiveMQ2.message.Message msg = new com.adaptiveMQ2.message.Message();
                    // The message is tagged with the session id, destination and SvrId, matching
                    // what the JSON body declares: MSGSERTYPE "JSON", COMPRESS 0, and SENDTIME as
                    // local time in "yyyyMMdd HH:mm:ss" form.
                    msg.SignalID = LocalEnv.UserInfo.SessionId;
                    msg.Destination = destination;
                    msg.SvrID = SvrId;
                    com.adaptiveMQ2.message.MessageBody content = msg.MessageBody;
                    content.addString(MsgTag.BLOCKMSG, json);
                    content.addString(MsgTag.MSGSERTYPE, "JSON");
                    content.addInt(MsgTag.COMPRESS, 0);
                    content.addString(MsgTag.SENDTIME, DateTime.Now.ToString("yyyyMMdd HH:mm:ss"));
                    // Blocks until a reply arrives or the base class TimeOut passes. A null reply
                    // leaves cedaObj null.
                    com.adaptiveMQ2.message.Message recMsg = MQIIIManager.Instance.RequestMessage(SvrId, msg, TimeOut);
                    if (null != recMsg)
                    {
                        cedaObj = new CedaObject();
                        cedaObj.SvrID = recMsg.SvrID;
                        cedaObj.Topic = recMsg.Destination;

                        string blobmsg;
                        int compress = 0;
                        // A missing COMPRESS field keeps compress at 0, which reaches the
                        // plain-string case unless 0 is one of the other codes.
                        if (recMsg.MessageBody.haseField(MsgTag.COMPRESS) > 0)
                        {
                            compress = recMsg.MessageBody.getInt(MsgTag.COMPRESS);
                        }

                        switch (compress)
                        {
                            case (int)MsgCompressType.COMPRESS_ZIP:
                                // ZIP reads the message's blob field and unzips it with
                                // ungzipByte. GZIP reads BLOCKMSG through getGZIPString.
                                // NOCOMPRESS and any unknown code read BLOCKMSG as plain text.
                                byte[] compressedBytes = recMsg.MessageBody.getBlobField();
                                blobmsg = com.adaptiveMQ2.utils.Utils.ungzipByte(compressedBytes);
                                break;
                            case (int)MsgCompressType.COMPRESS_GZIP:
                                blobmsg = recMsg.MessageBody.getGZIPString(MsgTag.BLOCKMSG);
                                break;
                            case (int)MsgCompressType.COMPRESS_NOCOMPRESS:
                            default:
                                blobmsg = recMsg.MessageBody.getString(MsgTag.BLOCKMSG);
                                break;
                        }
                        cedaObj.BlobMessage = blobmsg;

                    }
                }
            }
            catch (Exception exp)
            {
                // Only the exception message is logged. The caller sees a null return, or a
                // CedaObject without BlobMessage if decoding failed.
                LogHelper.Error(exp.Message);
            }
            return cedaObj;
        }

        /// <summary>
        /// RateInternal界面初始化
        /// </summary>
        /// <param name="securityID"></param>
        /// <returns></returns>
        public AtsMsg<List<RateStatistic>> RequestRMDS(string securityID)
        {
            RateInternalRequest request = new RateInternalRequest();
            // TEXT "T" is the only difference from Request.
            request.TEXT = "T";
            request.NOMDENTRIES = new List<RateInternalRequest.RateInternalRequestEntity>();
            request.NOMDENTRIES.Add(new RateInternalRequest.RateInternalRequestEntity()
            {
                INR_DATA_IDF = securityID
            });
            string realtimeRateStatisticRequest = MsgHelper.Serializer<RateInternalRequest>(request);
            return RequestMessage<List<RateStatistic>>(SvrId, "OHLC.LAST", realtimeRateStatisticRequest, "JSON");
        }
    }
}
