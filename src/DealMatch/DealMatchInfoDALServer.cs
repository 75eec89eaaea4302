/*
 * Sends deal-matching messages to the SvrId service. Each of the three methods posts the caller's
 * string unchanged, in JSON format, on its own ATS.DEALPROCESS topic, then reduces the
 * DealMatchInfoResponse to its Code. Callers get an empty string when the reply has no body, so ""
 * cannot be told apart from a reply whose Code is empty.
 */
using Ats.DAL.Interface.DealMatch;
using Ats.Foundation;
using Ats.Foundation.Message;
using Ats.Foundation.Utils;
using Ats.Model.Order;
using Ats.Model.Settlement;
using Ats.Model.MarginSvr;
using com.adaptiveMQ2.message;
using Atf.Common;
using Ats.Model.DealMatch;
namespace Ats.DAL.CEDA.DealMatch
{
    public class DealMatchInfoDALServer : BaseDALServer, IDealMatchInfoDALServer
    {
        public string SvrId { get; set; }

        #region Push
        /// <summary>
        /// 撮合交易连接队列
        /// </summary>
        /// <param name="dmMessage"></param>
        public string RequestDealMatchInfo(string dmMessage)
        {
            string topic = "ATS.DEALPROCESS.LERDEALMATCH";
            // dmMessage must already be serialized; no MsgHelper call wraps it here.
            AtsMsg<DealMatchInfoResponse> response = this.RequestMessage<DealMatchInfoResponse>(SvrId,
            topic,
            dmMessage,
            MsgHelper.FORMAT_JSON);
            string status = "";
            // A reply with no Body returns "" instead of throwing. The response itself is
            // dereferenced, so it must not be null.
            if (response.Body != null)
            {
                status = response.Body.Code;
            }
            return status;
        }
        /// <summary>
        /// 部分成交
        /// </summary>
        /// <param name="dmMessage"></param>
        public string RequestPartialMatchInfo(string dmMessage)
        {
            string topic = "ATS.DEALPROCESS.PARTIALMATCH";
            AtsMsg<DealMatchInfoResponse> response = this.RequestMessage<DealMatchInfoResponse>(SvrId,
            topic,
            dmMessage,
            MsgHelper.FORMAT_JSON);
            string status = "";
            if (response.Body != null)
            {
                status = response.Body.Code;
            }
            return status;
        }
        /// <summary>
        /// 部分撤单
        /// </summary>
        /// <param name="dmMessage"></param>
        public string RequestWithDrawMatchInfo(string dmMessage)
        {
            // Only the topic distinguishes the three methods; their reply handling is identical.
            string topic = "ATS.DEALPROCESS.WITHDRAW";
            AtsMsg<DealMatchInfoResponse> response = this.RequestMessage<DealMatchInfoResponse>(SvrId,
            topic,
            dmMessage,
            MsgHelper.FORMAT_JSON);
            string status = "";
            if (response.Body != null)
            {
                status = response.Body.Code;
            }
            return status;
        }
        #endregion
    }
}
