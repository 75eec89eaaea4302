/*
 * Sends one pricing request to the server named by SvrId on the "CASSVR.PRICING.CMDTY" topic as
 * JSON, logs it, and returns the typed reply.
 */
using Ats.DAL.Interface.Pricing;
using Ats.Foundation;
using Ats.Foundation.Common.FxOptionPricing.Model;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Atf.Common;

namespace Ats.DAL.CEDA.Pricing
{
    public class CasSvrDALServer : BaseDALServer, ICasSvrDALServer
    {
        public string SvrId { get; set; }

        public AtsMsg<TRFXOResult> RequestPricing(TRFXOParam request)
        {
            // Each ",," in the serialized text becomes ",". Replace scans left to right without
            // overlap, so ",,," ends up as ",,".
            string json = MsgHelper.Serializer(request).Replace(",,", ",");
            LogHelper.Info("CASSVR RequestPricing -> " + json);
            return RequestMessage<TRFXOResult>(SvrId, "CASSVR.PRICING.CMDTY", json, "JSON");
        }
    }
}
