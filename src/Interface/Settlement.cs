/*
 * Declares DAL contracts for settlement, cash, margin, customer and card servers, each extending
 * IBaseDALServer. Most calls send one request model and reply in an AtsMsg. A few take or return a
 * Dictionary<string, object>, a string or a bare model instead, so their fields are set by key or
 * come back without a header. Subscription methods take topic arrays, and IMarginSvrDALServer adds
 * typed System.Action events beside an OnDataDel one.
 */
using System.Collections.Generic;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Foundation.Utils;
using Ats.Model.CCBSvr;
using Ats.Model.DataManager.PABMainTain;
using Ats.Model.ExternalInterface;
using Ats.Model.MarginSvr;
using Ats.Model.Organization;
using Ats.Model.Position;
using Ats.Model.PPSvr;
using Ats.Model.Settlement;
using Ats.Model.YG;

namespace Ats.DAL.Interface.CCBSvr
{
    public interface ICCBSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        /// <summary>
        /// Every Sign call replies with SignResponse except SignLoadRequest, which has
        /// SignLoadResponse.
        /// </summary>
        AtsMsg<SignLoadResponse> SignLoadRequest(SignLoadRequest ym);
        AtsMsg<SignResponse> SignCtlRequest(SignCtlRequest ym);
        AtsMsg<SignResponse> SignDealRequest(SignRequest ym);
        AtsMsg<SignResponse> SignRefRequest(SignRequest ym);
        AtsMsg<SignResponse> SecretKeySync(SignRequest ym);
        /// <summary>
        /// Takes a topic string and an untyped payload, so the signature fixes no request type.
        /// </summary>
        AtsMsg<CCBResponse> Execution(string topic, object o);
    }
}

namespace Ats.DAL.Interface.CashSvr
{
    /// <summary>
    /// The only contract in this file without a SvrId.
    /// </summary>
    public interface ICashSvrDALServer : IBaseDALServer
    {
        AtsMsg<CashData> ModifyPosting(CashData ym);
        /// <summary>
        /// Overloaded on the parameter: a typed CashData comes back as CashData, while a key/value
        /// dictionary comes back as posting.
        /// </summary>
        AtsMsg<posting> ModifyPosting(Dictionary<string, object> dic);
        AtsMsg<postingBatch> BatchPosting(Dictionary<string, object> dic);
    }
}

namespace Ats.DAL.Interface.DealMatch
{
    public interface IDealMatchInfoDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        /// <summary>
        /// Plain strings in and out, with no AtsMsg envelope, so no header code or exception comes
        /// back.
        /// </summary>
        string RequestDealMatchInfo(string dmMessage);
        string RequestPartialMatchInfo(string dmMessage);
        string RequestWithDrawMatchInfo(string dmMessage);
    }
}

namespace Ats.DAL.Interface.SettlementSvr
{
    public interface ISettlementSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        void SubScribeSettlementSvr(string[] topics);
        void UnSubScribeSettlementSvr(string[] topics);
        AtsMsg<Back> Operation(StlTask stl);
        AtsMsg<Back> OpenStl(Batch batch);
    }
}

namespace Ats.DAL.Interface.GarlaLinSvr
{
    /// <summary>
    /// ISettlementSvrDALServer without OpenStl, down to the SubScribeSettlementSvr names.
    /// </summary>
    public interface IYiBsoSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        void SubScribeSettlementSvr(string[] topics);
        void UnSubScribeSettlementSvr(string[] topics);
        AtsMsg<Back> Operation(StlTask stl);
    }
}

namespace Ats.DAL.Interface.StoplosslimitSvr
{
    /// <summary>
    /// Stop-loss limits, or market prices on the same subscription.
    /// </summary>
    public interface IStoplosslimitSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        MsgSerializerType MsgSerializerType { get; set; }
        void subscribeLimitSvr(string[] topic);
        void unSubscribeLimitSvr(string[] topic);
    }
}

namespace Ats.DAL.Interface.MarginSvr
{
    public interface IMarginSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        /// <summary>
        /// OnDALInventory is an OnDataDel with an object payload; OnLimitInfo and OnCaBalanceInfo
        /// are System.Action events typed to YgLimitInfo and a list of YgCaBalanceInfo.
        /// </summary>
        event OnDataDel OnDALInventory;
        event System.Action<YgLimitInfo> OnLimitInfo;
        event System.Action<List<YgCaBalanceInfo>> OnCaBalanceInfo;
        void SubScribeMargin(string[] topics);
        void UnSubScribeMargin(string[] topics);
        AtsMsg<RespAccountbalance> reqQuotaBalance(ResqClientaccountbalance tc);
        AtsMsg<RespClientaccountbalance> reqClientBalance(ResqClientaccountbalance tc);
        AtsMsg<RespYgPosting> reqYgPosting(YgPostingReqest tc);
        AtsMsg<YgMarginTrialReply> ReqMarginTrial(YgMarginTrialRequest request);
        AtsMsg<RespYgclientfxpara> SendExCredit(YgClientFxPara po);
        AtsMsg<YgAccountConvertReply> ReqAccountConvert(YgAccountConvertRequest request);
        AtsMsg<InOutMoneyReply> ASystemIOMoney(InOutMoneyRequest po);
        AtsMsg<YmInventory> ModifyInventory(YmInventory inventory);
        /// <summary>
        /// Same dictionary overload as ICashSvrDALServer.ModifyPosting, replying with posting.
        /// </summary>
        AtsMsg<posting> ModifyPosting(Dictionary<string, object> dic);
    }
}

namespace Ats.DAL.Interface.Organization
{
    public interface ICustInfoDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        /// <summary>
        /// These two reply with CustInfo and AccountMsg bare, keyed by custNo and branch; the other
        /// calls wrap their replies in AtsMsg.
        /// </summary>
        CustInfo RequestCustInfoData(string custNo, string branch);
        AccountMsg RequestAcctInfoData(string custNo, string branch);
        AtsMsg<CustInfoReply> ReqCustInfo(CustInfoRequest tc);
        AtsMsg<MoneyInoutReply> ReqMoneyInout(MoneyInoutRequest tc);
        AtsMsg<YSMoneyInoutReply> ReqYSMoneyInout(MoneyInoutRequest tc);
        AtsMsg<CustInfoBankReply> ReqCustInfoBank(CustInfoRequest tc);
        /// <summary>
        /// Four request types here share MoneyInReply as the reply.
        /// </summary>
        AtsMsg<MoneyInReply> ReqInResult(MoneyInRequest tc);
        AtsMsg<MoneyInReply> ReqOutResult(MoneyOutRequest tc);
        AtsMsg<MoneyInReply> ReqMarginIn(MarginInRequest tc);
        AtsMsg<MoneyInReply> ReqMarginOut(MarginOutRequest tc);
        AtsMsg<StatusQuery> ReqStatusInfo(StatusQueryRequest sr);
    }
}

namespace Ats.DAL.Interface.PABSvr
{
    public interface IPABSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        /// <summary>
        /// Program puts account and amount in the dictionary and reads balance from the reply body.
        /// </summary>
        AtsMsg<Dictionary<string, object>> reqAmount(Dictionary<string, object> dic);
        AtsMsg<SigInRep> reqSign(ReqSign o);
    }
}

namespace Ats.DAL.Interface.PPSvr
{
    public interface IPPSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        /// <summary>
        /// Card add, alter and delete, both gold calls and approve share RespBank as the reply.
        /// </summary>
        AtsMsg<RespBank> reqAddCard(ResqBank tc);
        AtsMsg<RespSelect> reqSelectCard(ResqSelect tc);
        AtsMsg<RespBank> reqAlterCard(ResqAlter tc);
        AtsMsg<RespBank> reqDeleteCard(ResqDelete tc);
        AtsMsg<RespBank> reqIntoGold(ResqIntoGold tc);
        AtsMsg<RespBank> reqGold(ResqGold tc);
        AtsMsg<RespBank> reqApprove(ResqApprove tc);
        AtsMsg<RespFeeAmount> reqFeeAmount(ResqFeeAmount tc);
        /// <summary>
        /// Replies with the same type it sends, YgFeeTrialRequest.
        /// </summary>
        AtsMsg<YgFeeTrialRequest> ReqFeeTrial(YgFeeTrialRequest request);
    }
}

namespace Ats.DAL.Interface.PositionWarningSvr
{
    public interface IPositionWarningDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        void SubscribePositionWarningSvr(string[] topics);
        void UnSubScribePositionWarningSvr(string[] topics);
        /// <summary>
        /// No arguments, and a plain list back rather than an AtsMsg.
        /// </summary>
        List<PositionMonitorEntity> RequestInitialData();
    }
}
