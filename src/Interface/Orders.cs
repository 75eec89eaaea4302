/*
 * Declares DAL contracts for servers that take orders, quotes and market data requests, each
 * extending IBaseDALServer. Most request methods send a FIX-style BaseBusiness model and reply in
 * an AtsMsg, while SubScribe and UnSubScribe pairs take topic arrays. The ALGO and APS namespaces
 * import Ats.Model.RN inside their blocks, and those usings win over the file-level
 * Ats.Model.MO.Message one, so NewOrderSingle in IALGODALServer is the RN type while the
 * BilateralOrder and CrossingOrder contracts use the MO types.
 */
using System.Collections.Generic;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Foundation.Utils;
using Ats.Model.MO.Message;
using Ats.Model.Pricing;

namespace Ats.DAL.Interface.ALGO
{
    using Ats.Model.RN;
    using Ats.Model.RN.MO.Message;

    public interface IALGODALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        MsgSerializerType MsgSerializerType { get; set; }
        event OnDataDel OnDALOrderCancelReject;
        void SubScribeALGO(string[] topics);
        void UnSubScribeALGO(string[] topics);
        /// <summary>
        /// Replies carry the RN PResult, which declares no members, so outcome data sits in
        /// BaseModel.Fields.
        /// </summary>
        AtsMsg<PResult> Open(NewOrderSingle newOrderSingle);
        AtsMsg<PResult> Replace(NewOrderSingle newOrderSingle);
        AtsMsg<PResult> Cancel(NewOrderSingle orderCancelReplaceRequest);
    }
}

namespace Ats.DAL.Interface.APS
{
    using Ats.Model.RN;
    using Ats.Model.RN.MO.Message;

    public interface IAPSDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        MsgSerializerType MsgSerializerType { get; set; }
        void SubScribeAPS(string[] topics);
        void UnSubScribeAPS(string[] topics);
        /// <summary>
        /// Takes a list, so several market data requests go in one call and share one reply.
        /// </summary>
        AtsMsg<PResult> RFQ(List<MarketDataRequest> mdr);
    }
}

namespace Ats.DAL.Interface.BilateralOrderSvr
{
    /// <summary>
    /// Same as IBilateralOrderSvrDALServer minus its request methods.
    /// </summary>
    public interface IBilateralOrderMnuSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        event OnDataDel DALBilOrder;
        void SubScribeBilateralOrderSvr(string[] topics);
        void UnSubScribeBilateralOrderSvr(string[] topics);
    }

    public interface IBilateralOrderSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        event OnDataDel DALBilOrder;
        void SubScribeBilateralOrderSvr(string[] topics);
        void UnSubScribeBilateralOrderSvr(string[] topics);
        /// <summary>
        /// Argument types fix their MsgType in the constructor: QuoteStatusReport AI, QuoteRequest
        /// R, Quote S, QuoteResponse AJ, ExecutionReport 8.
        /// </summary>
        AtsMsg<QuoteStatusReport> commonReq(QuoteStatusReport req);
        AtsMsg<QuoteRequest> submit(QuoteRequest req);
        AtsMsg<QuoteRequest> submitInput(QuoteRequest req);
        /// <summary>
        /// Sends an ExecutionReport but replies with a QuoteRequest.
        /// </summary>
        AtsMsg<QuoteRequest> submitUpdate(ExecutionReport req);
        AtsMsg<Quote> replyPrice(Quote req);
        AtsMsg<QuoteStatusReport> acceptDeal(QuoteResponse req);
        AtsMsg<QuoteStatusReport> confirmDeal(QuoteStatusReport req);
        AtsMsg<QuoteStatusReport> OrderWithDraw(QuoteStatusReport req);
        AtsMsg<QuoteStatusReport> TakerReject(QuoteStatusReport req);
        AtsMsg<QuoteStatusReport> MakerReject(QuoteStatusReport req);
    }
}

namespace Ats.DAL.Interface.CrossingOrderSvr
{
    public interface ICrossingOrderSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        MsgSerializerType MsgSerializerType { get; set; }
        event OnDataDel OnDALPricingOrder;
        void SubScribeCrossingOrderSvr(string[] topics);
        void UnSubScribeCrossingOrderSvr(string[] topics);
        AtsMsg<ExecutionReport> SendBigInquiry(ExecutionReport executionReport);
        AtsMsg<ListStatus> ModifyPricingOrders(NewOrderList tPricingorders);
        /// <summary>
        /// Cancel takes an OrderCancelReplaceRequest, MsgType G, and like the others replies with
        /// the MO ExecutionReport.
        /// </summary>
        AtsMsg<ExecutionReport> Cancel(OrderCancelReplaceRequest orderCancelReplaceRequest);
        AtsMsg<ExecutionReport> Open(NewOrderSingle newOrderSingle);
        /// <summary>
        /// Open and Close take the same NewOrderSingle; its OpenCloseType, OPEN or CLOSE, is the
        /// only field it declares beside the header.
        /// </summary>
        AtsMsg<ExecutionReport> Close(NewOrderSingle newOrderSingle);
    }

    public interface IOpenCloseSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        MsgSerializerType MsgSerializerType { get; set; }
        void SubScribeOpenClose(string[] topics);
        void UnSubScribeOpenClose(string[] topics);
    }
}

namespace Ats.DAL.Interface.PriceFeedSvr
{
    /// <summary>
    /// Two topic-array pairs, one named for pricing and one for the server itself.
    /// </summary>
    public interface IPriceFeedSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        void SubScribePricing(string[] topics);
        void UnSubScribePricing(string[] topics);
        void SubScribePriceFeedSvr(string[] topics);
        void UnSubScribePriceFeedSvr(string[] topics);
    }
}

namespace Ats.DAL.Interface.PricingSvr
{
    /// <summary>
    /// Live pricing, or its simulation.
    /// </summary>
    public interface IPricingSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        void SubScribePricing(string[] topics);
        void UnSubScribePricing(string[] topics);
        AtsMsg<TPricingorders> ModifyPricingOrders(TPricingorders tPricingorders);
    }
}

namespace Ats.DAL.Interface.RiskMonitorSvr
{
    using Ats.DAL.CEDA.RiskMonitorSvr;

    public interface IRiskMonitorSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        MsgSerializerType MsgSerializerType { get; set; }
        /// <summary>
        /// These events use delegate types declared on the RiskMonitorSvrDALServer class, which the
        /// inner using brings in, rather than OnDataDel.
        /// </summary>
        event RiskMonitorSvrDALServer.OnRiskDel OnDALRiskMonitor;
        event RiskMonitorSvrDALServer.OnMemberRiskDel OnMemberRisk;
        void SubScribeRiskMontitorSvr(string[] topics);
        void UnSubScribeMontitorSvr(string[] topics);
    }
}
