/*
 * Wraps request-reply calls and broadcast handling for the pricing server named by SvrId. Each
 * request method serializes its argument, sends it as JSON on a fixed topic through the base
 * RequestMessage, and returns the typed reply. Broadcasts arrive through CEDAToAtsMsg. It picks a
 * model type from the serialization type and the destination prefix, then raises OnDALOfrWarning
 * for "WARNING." topics and OnDALStale for "STALEWARNING." topics. Every call is keyed by SvrId,
 * so it must be set first.
 */
using System;
using Ats.DAL.Interface.Pricing;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Model.Pricing;
using Atf.Common;
using Ats.Foundation;
using System.Collections.Generic;
using Ats.Model.Blender;

namespace Ats.DAL.CEDA.Pricing
{
	public class PricingDALServer : BaseDALServer, IPricingDALServer
    {
        /// <summary>
        /// Server key passed to every subscribe, unsubscribe and request call in this class.
        /// </summary>
        public string SvrId {get;set;}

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
        /// 为MarketChange或UserOrd的ofrTemp.PNTDIF初始化报盘计算初始值，
        /// chg_dt,chg_tm,nsy_ntrgr_cd,nsy_ntrgr_cd_unit,chgr_usr_id,chgr_usr_id_unit
        /// </summary>
        /// <param name="ofrTempPntdifAdj"></param>
        /// <returns>返回，如果error_msg非空，表示有错误，返回</returns>
        public AtsMsg<OfrTempPntdifAdj> OfrTempPntdifAdj(OfrTempPntdifAdj ofrTempPntdifAdj)
        {
            string ofrTempPntdifAdjRequest = MsgHelper.Serializer(ofrTempPntdifAdj);
            // The reply is read back as the same OfrTempPntdifAdj type that was sent. Per the
            // summary, a non-empty error_msg in it marks a failure.
            return RequestMessage<OfrTempPntdifAdj>(SvrId, "TEMP_PNTDIF", ofrTempPntdifAdjRequest, "JSON");
        }

        /// <summary>
        /// 手点价
        /// </summary>
        /// <param name="mnulOfr"></param>
        /// <returns></returns>
        public AtsMsg<MnulOfr> MnulOfr(MnulOfr mnulOfr)
        {
            string mnulOfrRequest = MsgHelper.Serializer(mnulOfr);
            return RequestMessage<MnulOfr>(SvrId, "MNUL_OFR", mnulOfrRequest, "JSON");
        }

        /// <summary>
        /// 在修改单个报盘During Trade利差后或修改每个PG各期限的利差调整PARM，
        /// 需要重算一次RSK_PREM_PNTDIF（供双向报价用），
        /// rskPremPntdif.DRVNQBRCD1或.DRVNQBRCD2必须有一个不空。
        /// </summary>
        /// <param name="rskPremPntdif"></param>
        /// <returns></returns>
        public AtsMsg<RskPremPntdif> RskPremPntdif(RskPremPntdif rskPremPntdif)
        {
            string rskPremPntdifRequest = MsgHelper.Serializer(rskPremPntdif);
            // The reply comes back as RskPremPntdif. The summary asks the caller to fill
            // DRVNQBRCD1 or DRVNQBRCD2 before calling.
            return RequestMessage<RskPremPntdif>(SvrId, "RSK_PREM_PNTDIF", rskPremPntdifRequest, "JSON");
        }

        /// <summary>
        /// Apl
        /// </summary>
        /// <param name="scnApl"></param>
        /// <returns></returns>
        public AtsMsg<ScnApl> ScnApl(ScnApl scnApl)
        {
            string scnAplRequest = MsgHelper.Serializer(scnApl);
            return RequestMessage<ScnApl>(SvrId, "SCN_APL", scnAplRequest, "JSON");
        }

        /// <summary>
        /// 由FEED_STATUS触发的, 当FEED_STATUS发生变化时,从SrcFd2.Status提取调整方案
        ///当SrcFd2.Status从transition转NotTransition时，验证市场是否采纳order
        ///当SrcFd2.Status为此一条RATE_SOURCE的第一条状态record时，验证市场价差
        /// </summary>
        /// <param name="statusAdj"></param>
        /// <returns></returns>
        public AtsMsg<StatusAdj> StatusAdj(StatusAdj statusAdj)
        {
            string request = MsgHelper.Serializer(statusAdj);
            // The request goes out on the "FEED_STATUS" topic, and the reply is read as StatusAdj.
            return RequestMessage<StatusAdj>(SvrId, "FEED_STATUS", request, "JSON");
        }

        /// <summary>
        /// GetOfrRates quotationspread
        /// </summary>
        /// <param name="rParases"></param>
        /// <returns></returns>
        public AtsMsg<List<OfrRate>> GetOfrRates(RParas rParases)
        {
            string request = MsgHelper.Serializer(rParases);
            // The reply to "QUOTESPREAD.LAST" is read as a list of OfrRate.
            return RequestMessage<List<OfrRate>>(SvrId, "QUOTESPREAD.LAST", request, "JSON");
        }

        /// <summary>
        /// 价格回来和服务器状态的回来
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override AtsMsg<object> CEDAToAtsMsg(com.adaptiveMQ2.message.Message msg)
        {

            // The result is created before the null check, so a null msg returns an empty AtsMsg
            // and raises no event.
            AtsMsg<object> atsMsg = AtsMsgHelper.CreateAtsMessage<object>();
            if (null != msg)
            {
                string blobMsg = "";
                bool compress = false;
                string serAppType = MsgTag.JSON;

                // Without a MSGSERTYPE field the type stays JSON.
                if (msg.MessageBody.haseField(MsgTag.MSGSERTYPE) != 0)
                {
                    serAppType = msg.MessageBody.getString(MsgTag.MSGSERTYPE);
                }

                if (msg.MessageBody.haseField(MsgTag.COMPRESS) != 0)
                {
                    // Only the GZIP code switches to getGZIPString. Any other COMPRESS value reads
                    // BLOCKMSG as plain text.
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
                    if (serAppType == MsgTag.JSON ||
                      serAppType == MsgTag.JSONLIST)
                    {
                        // Prefixes are checked in order. "STALEWARNING.x" does not start with
                        // "WARNING.", so each destination matches at most one branch, and any
                        // other destination falls back to OfrRate.
                        if (msg.Destination.StartsWith("STALEWARNING."))
                        {
                            atsMsg.Body = MsgHelper.Deserialize<StaleWarning>(blobMsg, MsgSerializerType.JSON);
                        }
                        else if (msg.Destination.StartsWith("WARNING."))
                        {
                            atsMsg.Body = MsgHelper.Deserialize<OfrWarnRcdtbl>(blobMsg, MsgSerializerType.JSON);
                        }
                        else
                        {
                            atsMsg.Body = MsgHelper.Deserialize<OfrRate>(blobMsg, MsgSerializerType.JSON);
                        }
                    }
                    // ATSFEED payloads always become OfrRate, whatever the destination. Any other
                    // type leaves Body unset.
                    if (serAppType == MsgTag.ATSFEED)
                    {
                        atsMsg.Body = MsgHelper.Deserialize<OfrRate>(blobMsg, MsgSerializerType.ATSFEED);
                    }
                }

                if (msg.MessageBody.haseField(MsgTag.SENDTIME) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(MsgTag.SENDTIME);
                }

                // The events fire on the destination prefix alone, even when the payload was empty
                // and Body is unset. Handlers receive the whole AtsMsg, not just its Body.
                if (msg.Destination.StartsWith("WARNING."))
                {
                    onOfrWarning(atsMsg);
                }

                if (msg.Destination.StartsWith("STALEWARNING."))
                {
                    onStale(atsMsg);
                }
            }
            return atsMsg;
        }

        /// <summary>
        /// OfrWarning的事件
        /// </summary>
        public event Ats.Foundation.Utils.OnDataDel OnDALOfrWarning;
        /// <summary>
        /// Raises OnDALOfrWarning only when a handler is attached and the argument is not null.
        /// </summary>
        private void onOfrWarning(object o)
        {
            if (null != OnDALOfrWarning && null != o)
            {
                OnDALOfrWarning(o);
            }
        }

        /// <summary>
        /// Stale的事件
        /// </summary>
        public event Ats.Foundation.Utils.OnDataDel OnDALStale;
        /// <summary>
        /// Same guard as onOfrWarning, raising OnDALStale instead.
        /// </summary>
        private void onStale(object o)
        {
            if (null != OnDALStale && null != o)
            {
                OnDALStale(o);
            }
        }

        /// <summary>
        /// 初始化ofrWarning
        /// </summary>
        /// <param name="warningInit"></param>
        /// <returns></returns>
        public AtsMsg<List<OfrWarnRcdtbl>> InitWarning(WarningInit warningInit)
        {
            string warningInitRequest = MsgHelper.Serializer(warningInit);
            // Fetches the current warning records as a list of OfrWarnRcdtbl.
            return RequestMessage<List<OfrWarnRcdtbl>>(SvrId, "WARNING.INIT", warningInitRequest, "JSON");
        }

        /// <summary>
        /// 参数过期
        /// </summary>
        /// <param name="applyReqMsg"></param>
        /// <returns></returns>
        public AtsMsg<bool> Apply(ApplyReqMsg applyReqMsg)
        {
            string applyReqMsgRequest = MsgHelper.Serializer(applyReqMsg);
            // The reply is read as a bool.
            return RequestMessage<bool>(SvrId, "WARNING.MODIFYPARAM", applyReqMsgRequest, "JSON");
        }

        public AtsMsg<bool> Reomve(RemovePassReqMsg reqMsg)
        {
            string removePassReqMsgRequest = MsgHelper.Serializer(reqMsg);
            // Sends a RemovePassReqMsg on "WARNING.MODIFYRECORD", the same topic and message type
            // that Pass uses, and reads a bool reply.
            return RequestMessage<bool>(SvrId, "WARNING.MODIFYRECORD", removePassReqMsgRequest, "JSON");
        }

        public AtsMsg<bool> Pass(RemovePassReqMsg reqMsg)
        {
            string removePassReqMsgRequest = MsgHelper.Serializer(reqMsg);
            return RequestMessage<bool>(SvrId, "WARNING.MODIFYRECORD", removePassReqMsgRequest, "JSON");
        }

        public AtsMsg<ReplyManualCheck> ManualCheck(RequestManualCheck reqMsg)
        {
            string requestManualCheckRequest = MsgHelper.Serializer(reqMsg);
            // The reply is read as ReplyManualCheck.
            return RequestMessage<ReplyManualCheck>(SvrId, "WARNING.MANUALCHECK", requestManualCheckRequest, "JSON");
        }

        /// <summary>
        /// 调整报价后，选择没有被模型采用的保价原因
        /// </summary>
        /// <param name="reqMsg"></param>
        /// <returns></returns>
        public AtsMsg<bool> ApplyPass(ApplyReqMsg reqMsg)
        {
            string applyReqMsgPassRequest = MsgHelper.Serializer(reqMsg);
            // Uses an ApplyReqMsg, as Apply does, but on the "WARNING.PASSPRICE" topic.
            return RequestMessage<bool>(SvrId, "WARNING.PASSPRICE", applyReqMsgPassRequest, "JSON");
        }
    }
}
