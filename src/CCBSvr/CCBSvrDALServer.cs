/*
 * Wraps CCBSvr requests. Each method serializes its request object to JSON with MsgHelper and
 * hands the string to the inherited RequestMessage along with a service name and a topic, then
 * returns the typed reply as received. The five sign and key methods always target the fixed
 * "CCBSvr" service on fixed topics. Execution targets whatever service SvrId holds, on a topic the
 * caller chooses.
 */
using System;
using Ats.DAL.Interface.CCBSvr;
using Ats.Foundation.Message;
using Ats.Foundation.Utils;
using Ats.Model.Settlement;
using Ats.Model.CCBSvr;
using com.adaptiveMQ2.message;
using Atf.Common;

namespace Ats.DAL.CEDA.CCBSvr
{
    public class CCBSvrDALServer : BaseDALServer, ICCBSvrDALServer
    {
        /// <summary>
        /// Only Execution reads this; the sign and key requests ignore it, so it must be set before
        /// Execution is called.
        /// </summary>
        public string SvrId { get; set; }

        public AtsMsg<SignLoadResponse> SignLoadRequest(SignLoadRequest ym)
        {
            string postr = MsgHelper.Serializer<SignLoadRequest>(ym);
            // The topic ends in SIGNCTLQRY while the reply type is SignLoadResponse, so search by
            // topic string rather than method name when tracing this call.
            return this.RequestMessage<SignLoadResponse>("CCBSvr", "YM.CCBSVR.SIGNCTLQRY", postr, MsgHelper.FORMAT_JSON);

        }

        public AtsMsg<SignResponse> SignCtlRequest(SignCtlRequest ym)
        {
            string postr = MsgHelper.Serializer<SignCtlRequest>(ym);
            return this.RequestMessage<SignResponse>("CCBSvr", "YM.CCBSVR.SIGNCTL", postr, MsgHelper.FORMAT_JSON);
        }

        public AtsMsg<SignResponse> SignDealRequest(SignRequest ym)
        {
            string postr = MsgHelper.Serializer<SignRequest>(ym);
            return this.RequestMessage<SignResponse>("CCBSvr", "YM.CCBSVR.SIGN", postr, MsgHelper.FORMAT_JSON);
        }

        public AtsMsg<SignResponse> SignRefRequest(SignRequest ym)
        {
            string postr = MsgHelper.Serializer<SignRequest>(ym);
            // Same request and reply types as SignDealRequest; only the topic differs.
            return this.RequestMessage<SignResponse>("CCBSvr", "YM.CCBSVR.SIGNQRY", postr, MsgHelper.FORMAT_JSON);
        }

        public AtsMsg<SignResponse> SecretKeySync(SignRequest ym)
        {
            string postr = MsgHelper.Serializer<SignRequest>(ym);
            return this.RequestMessage<SignResponse>("CCBSvr", "YM.CCBSVR.SYNCKEY", postr, MsgHelper.FORMAT_JSON);
        }

        /// <summary>
        /// CCB的执行指令请求
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="o"></param>
        /// <returns></returns>
        public AtsMsg<CCBResponse> Execution(string topic,object o)
        {
            string postr = MsgHelper.Serializer<Object>(o);
            // The caller's topic is passed through unchanged, with no prefix added.
            return this.RequestMessage<CCBResponse>(SvrId, topic, postr, MsgHelper.FORMAT_JSON);
        }
    }
}
