/*
 * Client for margin, quota and inventory messages. Request methods serialize their argument to
 * JSON and call the inherited RequestMessage: most target SvrId, but reqQuotaBalance and
 * reqYgPosting use a fixed "MarginSvr" and ModifyPosting uses "CashSvr". CEDAToAtsMsg decodes each
 * push by its destination into stock, limit, client-balance or margin data. For the first three it
 * raises the matching event before returning the AtsMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ats.DAL.Interface.MarginSvr;
using Ats.Foundation;
using Ats.Foundation.Message;
using Ats.Foundation.Utils;
using Ats.Model.Order;
using Ats.Model.YG;
using Ats.Model.Settlement;
using Ats.Model.MarginSvr;
using com.adaptiveMQ2.message;
using Atf.Common;
namespace Ats.DAL.CEDA.MarginSvr
{
    public class MarginSvrDALServer : BaseDALServer, IMarginSvrDALServer
    {
        public string SvrId { get; set; }

        /// <summary>
        /// Subscribes the topics on SvrId; UnSubScribeMargin is its counterpart.
        /// </summary>
        public void SubScribeMargin(string[] topics)
        {
            // Plain SubScribe on SvrId, whereas the crossing-order classes call SubScribeWithImage
            // with a session id.
            SubScribe(SvrId, topics);
        }

        public void UnSubScribeMargin(string[] topics)
        {
            UnSubScribe(SvrId, topics);
        }
        /// <summary>
        /// 存货
        /// </summary>
        public event OnDataDel OnDALInventory;
        /// <summary>
        /// Handlers receive the whole AtsMsg whose Body is a YmStock, not the stock alone; nothing
        /// fires when no handler is attached.
        /// </summary>
        private void onDALInventory(Object o)
        {
            if (OnDALInventory != null &&
                o != null)
            {
                OnDALInventory(o);
            }
        }

        public event Action<YgLimitInfo> OnLimitInfo;
        /// <summary>
        /// Unlike onDALInventory, this passes the decoded YgLimitInfo itself; a null result from
        /// deserialization raises nothing.
        /// </summary>
        private void OnDALLimitInfo(YgLimitInfo info)
        {
            if (info != null && OnLimitInfo != null)
                OnLimitInfo(info);
        }
        /// <summary>
        /// 配额信息
        /// </summary>
        public AtsMsg<RespAccountbalance> reqQuotaBalance(ResqClientaccountbalance tc)
        {
            string resqstr = MsgHelper.Serializer<ResqClientaccountbalance>(tc);
            // Uses the literals "MarginSvr" and "JSON" instead of SvrId and MsgHelper.FORMAT_JSON,
            // so changing SvrId does not redirect this request.
            return this.RequestMessage<RespAccountbalance>("MarginSvr",
                "YG.ACCOUNTBALANCE", resqstr, "JSON");
        }
        /// <summary>
        /// 客户配额信息
        /// </summary>
        public event Action<List<YgCaBalanceInfo>> OnCaBalanceInfo;
        private void OnDALCaBalanceInfo(List<YgCaBalanceInfo> infos)
        {
            // Fires only for a non-null list; an empty list still reaches handlers.
            if (infos != null && OnCaBalanceInfo != null)                OnCaBalanceInfo(infos);
        }
        /// <summary>
        /// 审批:已占用额度
        /// </summary>
        public AtsMsg<RespClientaccountbalance> reqClientBalance(ResqClientaccountbalance tc)
        {
            string resqstr = MsgHelper.Serializer<ResqClientaccountbalance>(tc);
            // Sends to SvrId with the same request type as reqQuotaBalance but a different topic
            // and reply type.
            return this.RequestMessage<RespClientaccountbalance>(SvrId,
                "YG.CLIENTACCOUNTBALANCE", resqstr, "JSON");
        }
        /// <summary>
        /// 保证金扣账和实现盈亏
        /// </summary>
        /// <param name="tc"></param>
        /// <returns></returns>
        public AtsMsg<RespYgPosting> reqYgPosting(YgPostingReqest tc)
        {
            string resqstr = MsgHelper.Serializer<YgPostingReqest>(tc);
            // Like reqQuotaBalance, fixed to "MarginSvr" whatever SvrId holds.
            return this.RequestMessage<RespYgPosting>("MarginSvr",
                "YG.POSTING", resqstr, "JSON");

        }
        /// <summary>
        /// 问保证金
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AtsMsg<YgMarginTrialReply> ReqMarginTrial(YgMarginTrialRequest request)
        {
            string postr = MsgHelper.Serializer<YgMarginTrialRequest>(request);
            return this.RequestMessage<YgMarginTrialReply>(SvrId,
              "YG.MARGINTRIAL", postr, MsgHelper.FORMAT_JSON);
        }
        /// <summary>
        /// 权益(信用)调整
        /// </summary>
        /// <param name="po"></param>
        /// <returns></returns>
        public AtsMsg<RespYgclientfxpara> SendExCredit(YgClientFxPara po)
        {
            string postr = MsgHelper.Serializer<YgClientFxPara>(po);
            return this.RequestMessage<RespYgclientfxpara>(SvrId,
            "YG.FXEXCREDIT", postr, MsgHelper.FORMAT_JSON);
        }
        /// <summary>
        /// 账号转换
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AtsMsg<YgAccountConvertReply> ReqAccountConvert(YgAccountConvertRequest request)
        {
            return this.RequestMessage<YgAccountConvertReply>(SvrId,
            "YG.ACCOUNTCONVERT", MsgHelper.Serializer<YgAccountConvertRequest>(request), MsgHelper.FORMAT_JSON);
        }

        /// <summary>
        /// 自有账户出入金
        /// </summary>
        /// <param name="po"></param>
        /// <returns></returns>
        public AtsMsg<InOutMoneyReply> ASystemIOMoney(InOutMoneyRequest po)
        {
            string postr = MsgHelper.Serializer<InOutMoneyRequest>(po);
            return this.RequestMessage<InOutMoneyReply>(SvrId, "YG.CASH", postr, MsgHelper.FORMAT_JSON);
        }

        #region 修改
        /// <summary>
        /// 修改库存
        /// </summary>
        /// <param name="inventory"></param>
        /// <returns></returns>
        public AtsMsg<YmInventory> ModifyInventory(YmInventory inventory)
        {
            string postr = MsgHelper.Serializer<YmInventory>(inventory);
            // The topic is suffixed with the current user's topic; pushes whose destination
            // contains "YM.INVENTORY" are decoded as YmStock below.
            return this.RequestMessage<YmInventory>(SvrId, "YM.INVENTORY." + LocalEnv.UserInfo.Topic, postr, MsgHelper.FORMAT_JSON);
        }
        /// <summary>
        /// 头寸管理-》资金调拨
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        public AtsMsg<posting> ModifyPosting(Dictionary<string, object> dic)
        {
            string postr = MsgHelper.Serializer<Dictionary<string, object>>(dic);
            // Goes to "CashSvr", not SvrId, with the same topic and payload type as
            // CashSvrDALServer.ModifyPosting.
            return this.RequestMessage<posting>("CashSvr", "YM.POSTINGMNU", postr, MsgHelper.FORMAT_JSON);
        }
        #endregion

        #region Push
        /// <summary>
        /// CEDA推送信息格式转Ats信息格式
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override AtsMsg<Object> CEDAToAtsMsg(Message msg)
        {
            // doMsg receives the raw message before any parsing, even when msg is null.
            doMsg(msg);
            AtsMsg<Object> atsMsg = AtsMsgHelper.CreateAtsMessage<Object>();
            string topic = msg?.Destination;
            if (msg != null)
            {
                string msgstr = "";

                bool isGzip = false;
                string format = MsgHelper.FORMAT_JSON;

                if (msg.MessageBody.haseField(MessageRecord.FIELD_Format) != 0)
                {
                    format = msg.MessageBody.getString(MessageRecord.FIELD_Format);
                }
                if (msg.MessageBody.haseField(MessageRecord.FIELD_GZIP) != 0)
                {
                    // A GZIP value of 1 selects getGZIPString; an absent field or any other value
                    // reads plain content.
                    isGzip = (msg.MessageBody.getInt(MessageRecord.FIELD_GZIP) == 1);
                }
                    if (isGzip)
                        msgstr = msg.MessageBody.getGZIPString(MessageRecord.FIELD_Content);
                    else
                        msgstr = msg.MessageBody.getString(MessageRecord.FIELD_Content);
                // Logged before the empty and format checks, so pushes that are skipped still
                // appear in the log.
                LogHelper.Info(string.Format("Push:{0},{1}", msg.Destination, msgstr));
                if (!string.IsNullOrEmpty(msgstr))
                {
                    // Only FORMAT_JSON or FORMAT_JSONLIST bodies are decoded; any other format
                    // leaves Body unset, though SendTime is still copied.
                    if (format == MsgHelper.FORMAT_JSON || format == MsgHelper.FORMAT_JSONLIST)
                    {
                        // Checks run in order: inventory by substring anywhere, then the two
                        // balance prefixes with their trailing dot, then everything else as
                        // YmMargin. For example, "YG.ACCOUNTBALANCE.A1" yields YgLimitInfo, while
                        // "YG.ACCOUNTBALANCE" without the dot falls through to YmMargin.
                        if (topic.Contains("YM.INVENTORY"))//库存推送
                        {
                            atsMsg.Body = MsgHelper.Deserialize<YmStock>(msgstr);
                            onDALInventory(atsMsg);
                        }
                        else if (topic.StartsWith("YG.ACCOUNTBALANCE."))
                        {
                            // The limit event fires before Body is set, so handlers get the info
                            // object rather than the AtsMsg.
                            YgLimitInfo limitInfo = MsgHelper.Deserialize<YgLimitInfo>(msgstr);
                            OnDALLimitInfo(limitInfo);
                            atsMsg.Body = limitInfo;
                        }
                        else if (topic.StartsWith("YG.CLIENTACCOUNTBALANCE."))
                        {

                            // Deserialized as a list, so the push body here is read as a JSON
                            // array.
                            List<YgCaBalanceInfo> ylBalanceInfos = MsgHelper.Deserialize<List<YgCaBalanceInfo>>(msgstr);
                            OnDALCaBalanceInfo(ylBalanceInfos);
                            atsMsg.Body = ylBalanceInfos;
                        }
                        else
                        {
                            // Any destination not matched above is treated as margin data, and no
                            // event is raised.
                            YmMargin margin = MsgHelper.Deserialize<YmMargin>(msgstr);
                            atsMsg.Body = margin;
                        }

                    }
                }
                if (msg.MessageBody.haseField(MessageRecord.FIELD_SendTime) != 0)
                {
                    atsMsg.Header.SendTime = msg.MessageBody.getString(MessageRecord.FIELD_SendTime);
                }
            }
            return atsMsg;
        }
        #endregion
    }
}
