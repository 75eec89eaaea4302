/*
 * Sends JSON requests for customer, account and fund-transfer operations to the external interface
 * service and returns the replies. Customer and account lookups share one topic and are told apart
 * by a ReqType field. They unwrap the reply and return its Data only when the reply code is
 * "0000", and null otherwise. All deposit, withdrawal, margin, bank and status calls post to a
 * single MONEYINOUT topic and differ only in request and reply types.
 */
using System.Collections.Generic;
using Ats.DAL.Interface.Organization;
using Ats.Foundation.Message;
using Ats.Model.Organization;
using Ats.Model.ExternalInterface;

namespace Ats.DAL.CEDA.Organization
{
    /// <summary>
    /// 客户机构服务端的实现
    /// </summary>
    public class CustInfoDALServer : BaseDALServer, ICustInfoDALServer
    {
        /// <summary>
        /// 服务编码
        /// </summary>
        public string SvrId { get; set; }
        /// <summary>
        /// 客户信息的维护
        /// </summary>
        private string topic = "ATS.EXTERNALINTERFACE.CUSTINFO";

        /// <summary>
        /// 请求客户信息
        /// </summary>
        /// <param name="custNo">客户号</param>
        /// <param name="branch">折算分支机构</param>
        /// <returns></returns>
        public CustInfo RequestCustInfoData(string custNo, string branch)
        {
            // "Cust" selects customer data on the shared topic; RequestAcctInfoData sends "Acct"
            // on the same topic.
            string reqType = "Cust";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("ReqType", reqType);
            dic.Add("CustNo", custNo);
            dic.Add("Branch", branch);
            // The three keys are fixed, so Add cannot hit a duplicate key; null custNo or branch
            // values are still added to the dictionary.
            string param = MsgHelper.Serializer(dic);
            AtsMsg<CustInfoResponse> response = RequestMessage<CustInfoResponse>(SvrId, topic, param, "JSON");
          
            CustInfo data = null;
            // Any reply code other than "0000", or a missing body, gives null, so callers must
            // handle null rather than an error object.
            if (response.Body != null && "0000".Equals(response.Body.Code))
            {
                data = response.Body.Data;
            }
            return data;
        }
    
        /// <summary>
        /// 请求客户账户信息
        /// </summary>
        /// <param name="custNo">客户号</param>
        /// <param name="branch">折算机构</param>
        /// <returns></returns>
        public AccountMsg RequestAcctInfoData(string custNo, string branch)
        {
            string reqType = "Acct";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("ReqType", reqType);
            dic.Add("CustNo", custNo);
            dic.Add("Branch", branch);
            string param = MsgHelper.Serializer(dic);
            AtsMsg<AcctInfoResponse> response = RequestMessage<AcctInfoResponse>(SvrId, topic, param, "JSON");

            // Same success rule as the customer lookup: Data is returned only when Code is "0000",
            // and null otherwise.
            AccountMsg data = null;
            if (response.Body != null && "0000".Equals(response.Body.Code))
            {
                data = response.Body.Data;
            }
            return data;
        }


        /// <summary>
        /// 查询外部客户的信息
        /// </summary>
        /// <param name="tc"></param>
        /// <returns></returns>
        public AtsMsg<CustInfoReply> ReqCustInfo(CustInfoRequest tc)
        {
            // Goes to the customer info topic but returns the whole reply without checking the
            // code, unlike RequestCustInfoData.
            string param = MsgHelper.Serializer<CustInfoRequest>(tc);
            return RequestMessage<CustInfoReply>(SvrId, topic, param, "JSON");
        }

        /// <summary>
        /// 外部客户存入请求
        /// </summary>
        /// <param name="tc"></param>
        /// <returns></returns>
        public AtsMsg<MoneyInoutReply> ReqMoneyInout(MoneyInoutRequest tc)
        {
            string param = MsgHelper.Serializer<MoneyInoutRequest>(tc);
            // Every method from here down uses this MONEYINOUT topic; the service tells them apart
            // by the serialized request content.
            return RequestMessage<MoneyInoutReply>(SvrId, "ATS.EXTERNALINTERFACE.MONEYINOUT", param, "JSON");
        }
        
        /// <summary>
        /// 原生币出入金请求
        /// </summary>
        /// <param name="tc"></param>
        /// <returns></returns>
        public AtsMsg<YSMoneyInoutReply> ReqYSMoneyInout(MoneyInoutRequest tc)
        {
            // Sends the same request type as ReqMoneyInout but reads the reply as
            // YSMoneyInoutReply.
            string param = MsgHelper.Serializer<MoneyInoutRequest>(tc);
            return RequestMessage<YSMoneyInoutReply>(SvrId, "ATS.EXTERNALINTERFACE.MONEYINOUT", param, "JSON");
        }

        /// <summary>
        /// Sends a CustInfoRequest, but on the MONEYINOUT topic rather than the customer info
        /// topic, and reads bank details from the reply.
        /// </summary>
        public AtsMsg<CustInfoBankReply> ReqCustInfoBank(CustInfoRequest tc)
        {
            string param = MsgHelper.Serializer<CustInfoRequest>(tc);
            return RequestMessage<CustInfoBankReply>(SvrId, "ATS.EXTERNALINTERFACE.MONEYINOUT", param, "JSON");
        }

        public AtsMsg<MoneyInReply> ReqInResult(MoneyInRequest tc)
        {
            string param = MsgHelper.Serializer<MoneyInRequest>(tc);
            return RequestMessage<MoneyInReply>(SvrId, "ATS.EXTERNALINTERFACE.MONEYINOUT", param, "JSON");
        }

        /// <summary>
        /// Withdrawal results are read with the same MoneyInReply type that ReqInResult uses.
        /// </summary>
        public AtsMsg<MoneyInReply> ReqOutResult(MoneyOutRequest tc)
        {
            string param = MsgHelper.Serializer<MoneyOutRequest>(tc);
            return RequestMessage<MoneyInReply>(SvrId, "ATS.EXTERNALINTERFACE.MONEYINOUT", param, "JSON");
        }

        /// <summary>
        /// Margin in and margin out both reply with MoneyInReply.
        /// </summary>
        public AtsMsg<MoneyInReply> ReqMarginIn(MarginInRequest tc)
        {
            string param = MsgHelper.Serializer<MarginInRequest>(tc);
            return RequestMessage<MoneyInReply>(SvrId, "ATS.EXTERNALINTERFACE.MONEYINOUT", param, "JSON");
        }

        public AtsMsg<MoneyInReply> ReqMarginOut(MarginOutRequest tc)
        {
            string param = MsgHelper.Serializer<MarginOutRequest>(tc);
            return RequestMessage<MoneyInReply>(SvrId, "ATS.EXTERNALINTERFACE.MONEYINOUT", param, "JSON");
        }

        /// <summary>
        /// Status queries go through the same topic, with StatusQuery as the reply.
        /// </summary>
        public AtsMsg<StatusQuery> ReqStatusInfo(StatusQueryRequest sr)
        {
            string param = MsgHelper.Serializer<StatusQueryRequest>(sr);
            return RequestMessage<StatusQuery>(SvrId, "ATS.EXTERNALINTERFACE.MONEYINOUT", param, "JSON");
        }
    }
}
