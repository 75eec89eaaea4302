/*
 * Sends structure pricing requests to the OptXsSvr service, with JSON as the wire format. Both
 * request methods post to the same pricing topic and read the reply as StructureDataPo.
 */
using Ats.DAL.Interface.OptionSvr;
using Ats.Model.DataManager.StaticData;
using Ats.Foundation.Message.Serializer;
using Ats.Foundation.Message;
using Ats.Model.Order;
using Atf.Common.Utils;

namespace Ats.DAL.CEDA.OptionSvr
{
    /// <summary>
    /// OptXsSvr服务 
    /// </summary>
    public class OptXsSvrDALServer : BaseDALServer, IOptXsSvrDALServer
    {
        #region
        /// <summary>
        /// 服务编码
        /// </summary>
        public string SvrId { get; set; } = "OptXsSvr";

        /// <summary>
        /// 序列化方式
        /// </summary>
        public MsgSerializerType MsgSerializerType { get; set; } = MsgSerializerType.JSON;
        #endregion

        #region 请求
        /// <summary>
        /// 定价接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AtsMsg<StructureDataPo> CallPricing(StructureDataPo request)
        {
            string req = JsonUtils.SerializeObject(request);
            return RequestMessage<StructureDataPo>(this.SvrId, "ATS.OPTXSSVR.PRICING", req, "JSON");
        }

        /// <summary>
        /// Sends a StructureFirstPo to the same PRICING topic as CallPricing, so the service must
        /// distinguish the two calls by payload shape. The reply is still read as StructureDataPo.
        /// </summary>
        public AtsMsg<StructureDataPo> CallPricingFirst(StructureFirstPo request)
        {
            string req = JsonUtils.SerializeObject(request);
            return RequestMessage<StructureDataPo>(this.SvrId, "ATS.OPTXSSVR.PRICING", req, "JSON");
        }
        #endregion
    }
}
