/*
 * Manages position warnings: it fetches the initial list of monitored positions and decodes pushed
 * updates into a single PositionMonitorEntity each. The initial request carries the location
 * parameter. It returns an empty list, never null, when the reply is missing or not "0000". Each
 * push first goes through doMsg and is then converted. Unlike the other services here, its content
 * is logged before the empty check.
 */
using System;
using System.Collections.Generic;
using Ats.DAL.Interface.PositionWarningSvr;
using com.adaptiveMQ2.message;
using Ats.Foundation.Message;
using Ats.Model.Position;

namespace Ats.DAL.CEDA.PositionWarningSvr
{
    /// <summary>
    /// 持仓预警
    /// </summary>
    public class PositionWarningDALServer : BaseDALServer, IPositionWarningDALServer
    {
        /// <summary>
        /// 服务ID
        /// </summary>
        public string SvrId { get; set; }



        public void SubscribePositionWarningSvr(string[] topics)
        {
            // Plain subscription without image; the initial state comes from RequestInitialData
            // instead.
            SubScribe(SvrId, topics);
        }

        public void UnSubScribePositionWarningSvr(string[] topics)
        {
            UnSubScribe(SvrId, topics);
        }

        /// <summary>
        /// 请求初始化数据
        /// </summary>
        /// <returns></returns>
        public List<PositionMonitorEntity> RequestInitialData() 
        {
            string topic = @"ATS.POSITIONWARNING";
            // The request is built from the local location parameter and sent to a fixed topic.
            string param = MsgHelper.Serializer<PositionWarningRequest>(new PositionWarningRequest(Atf.Pingo.Utils.Constants.LocalParams.LOCATION_PARAM));

            AtsMsg<PositionMonitorResponse> response = RequestMessage<PositionMonitorResponse>(SvrId, topic, param, "JSON");
            List<PositionMonitorEntity> list = new List<PositionMonitorEntity>();
            // Without a body, or with a code other than "0000", the empty list is kept. Callers
            // can iterate the result without a null check, though Data itself could still be null.
            if (response.Body != null && "0000".Equals(response.Body.Code))
            {
                list = response.Body.Data;
            }
            return list;
        }

        


        /// <summary>
        /// 转换数据
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override AtsMsg<object> CEDAToAtsMsg(Message msg)
        {
            // doMsg runs on the raw message before any conversion, and even when msg is null.
            doMsg(msg);
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            if (msg != null)
            {
                string message = "";
                bool gzip = false;
                string encodeType = "JSON";
                if (msg.MessageBody.haseField(MessageRecord.MSG_INFO_BODY_INFO_ENDCODE))
                {
                    encodeType = msg.MessageBody.getString(MessageRecord.MSG_INFO_BODY_INFO_ENDCODE);
                }
                if (msg.MessageBody.haseField(MessageRecord.MSG_INFO_BODY_INFO_GZIP))
                {
                    gzip = msg.MessageBody.getInt(MessageRecord.MSG_INFO_BODY_INFO_GZIP) == 1;
                }
                if (gzip)
                {
                    message = msg.MessageBody.getGZIPString(MessageRecord.MSG_BODY);
                }
                else
                {
                    message = msg.MessageBody.getString(MessageRecord.MSG_BODY);
                }


                // Logged before the empty check, so pushes with an empty body are also recorded.
                Atf.Common.LogHelper.Info(string.Format("Push:{0},{1}",msg.Destination,message));
                if (!string.IsNullOrEmpty(message))
                {
                    if (encodeType == "JSON" || encodeType == "JSONLIST")
                    {
                        // Each push is decoded as a single entity, even when the encoding is
                        // JSONLIST.
                        atsMsg.Body = MsgHelper.Deserialize<PositionMonitorEntity>(message);
                    }
                }
                // The send time is set only here, after the body has been decoded.
                if (msg.MessageBody.haseField(MessageRecord.MSG_INFO_BODY_INFO_SEND_TIME))
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(MessageRecord.MSG_INFO_BODY_INFO_SEND_TIME);
                }
            }

            return atsMsg;
        }

    }
}
