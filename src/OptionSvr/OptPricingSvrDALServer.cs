/*
 * Sends a pricing request for a stored structure to the OptPricingSvr service and returns the
 * reply as a TrialPricing message.
 */
using Ats.DAL.Interface.OptionSvr;
using Ats.Foundation.Message;
using Ats.Model.FxoStrategy;
using Ats.Foundation.Message.Serializer;
using Ats.Model.DataManager.StaticData;
using Ats.Model.OptionBtSvr;
using Atf.Common.Utils;

namespace Ats.DAL.CEDA.OptionSvr
{
    /// <summary>
    /// OptPricingSvr服务
    /// </summary>
    public class OptPricingSvrDALServer : BaseDALServer, IOptPricingSvrDALServer
    {
        #region
        /// <summary>
        /// 服务编码
        /// </summary>
        public string SvrId { get; set; } = "OptPricingSvr";

        /// <summary>
        /// 序列化方式
        /// </summary>
        public MsgSerializerType MsgSerializerType { get; set; } = MsgSerializerType.JSON;
        #endregion

        #region 定价接口(存储结构体)
        /// <summary>
        /// 调用定价接口v2(保存结构体策略)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AtsMsg<TrialPricing> CallPricing2(TrialPricing request)
        {
            // The request is serialized to JSON, and the reply is deserialized into the same
            // TrialPricing type that was sent.
            string req = JsonUtils.SerializeObject(request);
            return RequestMessage<TrialPricing>(this.SvrId, "ATS.OPTPRICINGSVR.PRICING2", req, "JSON");
        }
        #endregion
    }
}
