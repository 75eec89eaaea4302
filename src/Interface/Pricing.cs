/*
 * Declares DAL contracts for pricing, rate and option servers, each extending IBaseDALServer. They
 * come in two shapes: request calls that reply in an AtsMsg wrapping one result model or a list of
 * them, and subscription pairs that take topic arrays. Beside the inherited OnDALData event,
 * IPricingDALServer declares two more. ICasSvrDALServer and IPsSvrDALServer share the same
 * RequestPricing signature.
 */
using System.Collections.Generic;
using Ats.Foundation.Common.FxOptionPricing.Model;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Foundation.Utils;
using Ats.Model.Blender;
using Ats.Model.DX.PeSvr;
using Ats.Model.FxoStrategy;
using Ats.Model.OptionBtSvr;
using Ats.Model.OptionPricingModel;
using Ats.Model.OptionSvr;
using Ats.Model.Order;
using Ats.Model.Pricing;
using Ats.Model.QuotationAnalysis;

namespace Ats.DAL.Interface.Pricing
{
    public interface ICasSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        /// <summary>
        /// TRFXOParam and TRFXOResult declare nothing of their own, so all pricing data travels in
        /// BaseModel.Fields.
        /// </summary>
        AtsMsg<TRFXOResult> RequestPricing(TRFXOParam request);
    }

    public interface ICustomPricingDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        void SubScribePricing(string[] topics);
        void UnSubScribePricing(string[] topics);
        /// <summary>
        /// A whole list comes back in one AtsMsg, so one header code covers every CustomPrice.
        /// </summary>
        AtsMsg<List<CustomPrice>> InitCustomPrice(CustomPriceParams cpp);
    }

    public interface IPricingDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        void SubScribePricing(string[] topics);
        void UnSubScribePricing(string[] topics);
        event OnDataDel OnDALOfrWarning;
        event OnDataDel OnDALStale;
        /// <summary>
        /// The Blender models sent and returned here declare no fields; their contents travel in
        /// BaseModel.Fields.
        /// </summary>
        AtsMsg<OfrTempPntdifAdj> OfrTempPntdifAdj(OfrTempPntdifAdj ofrTempPntdifAdj);
        AtsMsg<MnulOfr> MnulOfr(MnulOfr mnulOfr);
        AtsMsg<RskPremPntdif> RskPremPntdif(RskPremPntdif rskPremPntdif);
        AtsMsg<ScnApl> ScnApl(ScnApl scnApl);
        AtsMsg<StatusAdj> StatusAdj(StatusAdj statusAdj);
        AtsMsg<List<OfrRate>> GetOfrRates(RParas rParases);
        AtsMsg<List<OfrWarnRcdtbl>> InitWarning(WarningInit warningInit);
        /// <summary>
        /// AtsMsg&lt;bool&gt; carries only yes or no in the body; any code or exception text sits
        /// in the header.
        /// </summary>
        AtsMsg<bool> Apply(ApplyReqMsg applyReqMsg);
        AtsMsg<bool> Reomve(RemovePassReqMsg reqMsg);
        AtsMsg<bool> Pass(RemovePassReqMsg reqMsg);
        AtsMsg<ReplyManualCheck> ManualCheck(RequestManualCheck reqMsg);
        AtsMsg<bool> ApplyPass(ApplyReqMsg reqMsg);
    }

    public interface IPsSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        AtsMsg<List<FuncReply>> RequestFunc(FuncRequest request);
        AtsMsg<List<SwapCurveReply>> RequestSwapCurve(SwapCurveRequest request);
        AtsMsg<List<YieldCurveReply>> RequestYieldCurve(YieldCurveRequest request);
        AtsMsg<List<VolSurfReply>> RequestVolSurface(VolSurfRequest request);
        /// <summary>
        /// Same signature as ICasSvrDALServer.RequestPricing.
        /// </summary>
        AtsMsg<TRFXOResult> RequestPricing(TRFXOParam request);
    }

    public interface IRateExternalDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        void SubScribePricing(string[] topics);
        void UnSubScribePricing(string[] topics);
        /// <summary>
        /// Takes RParas like IPricingDALServer.GetOfrRates but replies with ExtOfrPrice instead of
        /// OfrRate.
        /// </summary>
        AtsMsg<List<ExtOfrPrice>> GetOfrRates(RParas rParases);
        AtsMsg<List<ExtOfrPrice>> GetExDatePrice(ExDatePriceParas rParas);
    }
}

namespace Ats.DAL.Interface.DisPosition
{
    /// <summary>
    /// Adds only a pricing subscription pair to the base members.
    /// </summary>
    public interface IDisPositionDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        void SubScribePricing(string[] topics);
        void UnSubScribePricing(string[] topics);
    }
}

namespace Ats.DAL.Interface.RateIntenal
{
    public interface IRateInternalDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        void SubScribeRate(string[] topics);
        void UnSubScribeRate(string[] topics);
        /// <summary>
        /// Request also takes InstrGrpId; RequestRMDS takes the security id alone.
        /// </summary>
        AtsMsg<List<RateStatistic>> Request(string securityID, string InstrGrpId);
        AtsMsg<List<RateStatistic>> RequestRMDS(string securityID);
        /// <summary>
        /// Returns CedaObject bare, with no AtsMsg envelope.
        /// </summary>
        CedaObject requestHistoryData(ConditionParam con);
    }
}

namespace Ats.DAL.Interface.QuoteSvr
{
    public interface IQuoteSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        MsgSerializerType MsgSerializerType { get; set; }
        void SubScribe(string[] topics);
        void UnSubScribe(string[] topics);
    }
}

namespace Ats.DAL.Interface.OptionSvr
{
    public interface IOptPricingSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        MsgSerializerType MsgSerializerType { get; set; }
        AtsMsg<TrialPricing> CallPricing2(TrialPricing request);
    }

    public interface IOptXsSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        MsgSerializerType MsgSerializerType { get; set; }
        AtsMsg<StructureDataPo> CallPricing(StructureDataPo request);
        /// <summary>
        /// Sends a StructureFirstPo but replies with StructureDataPo, the type CallPricing uses
        /// both ways.
        /// </summary>
        AtsMsg<StructureDataPo> CallPricingFirst(StructureFirstPo request);
    }

    public interface IOptionSvrDALService : IBaseDALServer
    {
        string SvrId { get; set; }
        MsgSerializerType MsgSerializerType { get; set; }
        void SubScribe(string[] topics);
        void UnSubScribe(string[] topics);
        AtsMsg<List<ResponseOptionSvr>> ReqOptionSvr(RequestOptionSvr request);
    }

    public interface IOptionBtSvrDALService : IBaseDALServer
    {
        string SvrId { get; set; }
        MsgSerializerType MsgSerializerType { get; set; }
        void SubScribe(string[] topics);
        void UnSubScribe(string[] topics);
        /// <summary>
        /// The CTRL pair takes no topics, unlike SubScribe and UnSubScribe.
        /// </summary>
        void SubScribeCTRL();
        void UnSubScribeCTRL();
        AtsMsg<ReplySettingQuery> CallSettingQuery(RequestSettingQuery request);
        AtsMsg<ReplySettingUpdate> CallSettingUpdate(RequestSettingUpdate request);
        AtsMsg<OptionCTRLModel> CallCTRL(OptionCTRLModel request);
        AtsMsg<ReplyBtResult> CallBtResult(RequestBtResult request);
        AtsMsg<ReplyBtResultData> CallBtResultData(RequestBtResultData request);
    }
}
