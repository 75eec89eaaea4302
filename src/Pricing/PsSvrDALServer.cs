/*
 * Sends request/reply calls to the pricing engine server named by SvrId. Each method serializes
 * its request object, logs the text, and passes it to RequestMessage with a fixed topic and the
 * "JSON" format. The reply comes back typed as that method's result. The volatility surface and
 * pricing requests first collapse doubled commas in the serialized text.
 */
using Atf.Common;
using Ats.DAL.Interface.Pricing;
using Ats.Foundation.Common.FxOptionPricing.Model;
using Ats.Foundation.Message;
using Ats.Model.DX.PeSvr;
using System.Collections.Generic;

namespace Ats.DAL.CEDA.Pricing
{
    public class PsSvrDALServer : BaseDALServer, IPsSvrDALServer
    {
        /// <summary>
        /// Target server id for every request; it must be set before the first call.
        /// </summary>
        public string SvrId { get; set; }
        public AtsMsg<List<FuncReply>> RequestFunc(FuncRequest request)
        {
            // The function topic follows the PESVR.<area>.R pattern of the other requests.
            string s = MsgHelper.Serializer(request);
            LogHelper.Info("RequestFunc -> " + s);
            return RequestMessage<List<FuncReply>>(SvrId, "PESVR.FUNC.R", s, "JSON");
        }
        public AtsMsg<List<SwapCurveReply>> RequestSwapCurve(SwapCurveRequest request)
        {
            string s = MsgHelper.Serializer(request);
            LogHelper.Info("RequestSwapCurve -> " + s);
            return RequestMessage<List<SwapCurveReply>>(SvrId, "PESVR.MKT.R.SWP", s, "JSON");
        }
        public AtsMsg<List<YieldCurveReply>> RequestYieldCurve(YieldCurveRequest request)
        {
            string s = MsgHelper.Serializer(request);
            LogHelper.Info("RequestYieldCurve -> " + s);
            return RequestMessage<List<YieldCurveReply>>(SvrId, "PESVR.MKT.R.YLC", s, "JSON");
        }
        public AtsMsg<List<VolSurfReply>> RequestVolSurface(VolSurfRequest request)
        {
            // Every ",," anywhere in the text, including inside values, becomes ",". It is a
            // single pass, so "1,,2" becomes "1,2" but ",,," becomes ",,".
            string s = MsgHelper.Serializer(request).Replace(",,", ",");
            LogHelper.Info("RequestVolSurface -> " + s);
            return RequestMessage<List<VolSurfReply>>(SvrId, "PESVR.MKT.R.FXVOL", s, "JSON");
        }

        public AtsMsg<TRFXOResult> RequestPricing(TRFXOParam request)
        {
            string p = MsgHelper.Serializer(request).Replace(",,", ",");
            LogHelper.Info("RequestPricing -> " + p);
            return RequestMessage<TRFXOResult>(SvrId, "PESVR.PRICING.R", p, "JSON");
        }
    }
}
