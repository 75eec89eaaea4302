/*
 * Sends cash and posting requests to the "CashSvr" service. Each method serializes its argument to
 * JSON and passes it to the inherited RequestMessage on a fixed topic, returning the typed reply.
 * The two ModifyPosting overloads are picked by argument type and go to different topics.
 */
using System.Collections.Generic;
using Ats.DAL.Interface.CashSvr;
using Ats.Foundation.Message;
using Ats.Foundation.Utils;
using Ats.Model.Settlement;
using com.adaptiveMQ2.message;
using Atf.Common;

namespace Ats.DAL.CEDA.CashSvr
{
    public class CashSvrDALServer : BaseDALServer, ICashSvrDALServer
    {
        /// <summary>
        /// 资金同步调用
        /// </summary>
        /// <param name="ym"></param>
        /// <returns></returns>
        public AtsMsg<CashData> ModifyPosting(CashData ym)
        {
            string postr = MsgHelper.Serializer<CashData>(ym);
            return this.RequestMessage<CashData>("CashSvr", "YM.BKCASH", postr, MsgHelper.FORMAT_JSON);
        }

        /// <summary>
        /// 头寸管理-》资金调拨
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        public AtsMsg<posting> ModifyPosting(Dictionary<string, object> dic)
        {
            // The dictionary is serialized as given, so its keys become the JSON field names;
            // MarginSvrDALServer.ModifyPosting sends the same payload type to the same service and
            // topic.
            string postr = MsgHelper.Serializer<Dictionary<string, object>>(dic);
            return this.RequestMessage<posting>("CashSvr", "YM.POSTINGMNU", postr, MsgHelper.FORMAT_JSON);
        }

        /// <summary>
        /// 批量资金调拨
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        public AtsMsg<postingBatch> BatchPosting(Dictionary<string, object> dic)
        {
            string postr = MsgHelper.Serializer<Dictionary<string, object>>(dic);
            return this.RequestMessage<postingBatch>("CashSvr", "YM.POSTINGBATCH", postr, MsgHelper.FORMAT_JSON);
        }
    }
}
