/*
 * Sends JSON requests to the PAB service for cash in/out and trader check-in/out, and returns the
 * replies.
 */
using System;
using System.Collections.Generic;
using Ats.DAL.Interface.PABSvr;
using Atf.Common;
using Ats.Model.DataManager.PABMainTain;
using Ats.Foundation.Message;
using Ats.Model.DataManager.StaticData;


namespace Ats.DAL.CEDA.PABSvr
{
    /// <summary>
    /// PAB服务端
    /// </summary>
    public class PABServerDALServer : BaseDALServer, IPABSvrDALServer
    {
        /// <summary>服务编码</summary>
        public string SvrId { get; set; }

        /// <summary>
        /// 出入金
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        public AtsMsg<Dictionary<string, object>> reqAmount(Dictionary<String, object> dic)
        {
            //修改成JSON格式数据
            string param = MsgHelper.Serializer(dic);          
               

            // The topic ends with the logged-in user's Topic value, so each user's cash request is
            // routed to their own topic.
            return RequestMessage<Dictionary<string, object>>(SvrId, "YM.PABCASH."+LocalEnv.UserInfo.Topic, param, "JSON");
        }

        
        /// <summary>
        /// 交易员签到
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public AtsMsg<SigInRep> reqSign(ReqSign o)
        {
            //修改成JSON格式数据
            string param = MsgHelper.Serializer<ReqSign>(o);         
               

            // Check-in and check-out use one fixed topic, whatever the user.
            return RequestMessage<SigInRep>(SvrId, "YM.PABSVR.CHECKINOUT", param, "JSON");
        }



    }
}
