namespace Ats.DAL.CEDA.PPSvr
{
    using Ats.DAL.Interface.PPSvr;
    using Ats.Foundation.Message;
    using Ats.Model.PPSvr;

    /// <summary>
    /// PP银行接口服务服务端
    /// </summary>
    public class PPSvrDALServer : BaseDALServer, IPPSvrDALServer
    {


        /// <summary>
        /// PP银行接口服务编码
        /// </summary>
        public string SvrId { get; set; }



        /// <summary>
        /// 新增客户银行
        /// </summary>
        /// <returns></returns>
        public AtsMsg<RespBank> reqAddCard(ResqBank tc)
        {
            string param = MsgHelper.Serializer<ResqBank>(tc);
            // Add, alter, delete, deposit, withdraw and approve all read the reply as RespBank.
            return RequestMessage<RespBank>(SvrId, "YM.P.B.A", param, "JSON");
        }



        public AtsMsg<RespSelect> reqSelectCard(ResqSelect tc)
        {
            string param = MsgHelper.Serializer<ResqSelect>(tc);
            return RequestMessage<RespSelect>(SvrId, "YM.P.B.F", param, "JSON");
        }


        public AtsMsg<RespBank> reqAlterCard(ResqAlter tc) 
        {
            string param = MsgHelper.Serializer<ResqAlter>(tc);
            return RequestMessage<RespBank>(SvrId, "YM.P.B.U", param, "JSON");
        }

        public AtsMsg<RespBank> reqDeleteCard(ResqDelete tc) 
        {
            string param = MsgHelper.Serializer<ResqDelete>(tc);
            return RequestMessage<RespBank>(SvrId, "YM.P.B.D", param, "JSON");
        }


        public AtsMsg<RespBank> reqIntoGold(ResqIntoGold tc) 
        {
            string param = MsgHelper.Serializer<ResqIntoGold>(tc);
            return RequestMessage<RespBank>(SvrId, "YM.P.B.I", param, "JSON");
        }
        public AtsMsg<RespBank> reqGold(ResqGold tc)
        {
            string param = MsgHelper.Serializer<ResqGold>(tc);
            return RequestMessage<RespBank>(SvrId, "YM.P.B.O", param, "JSON");
        }
        public AtsMsg<RespBank> reqApprove(ResqApprove tc) 
        {
            string param = MsgHelper.Serializer<ResqApprove>(tc);
            // Approval and the fee amount query share the topic "YM.P.O.I" and differ only in
            // their request and reply types.
            return RequestMessage<RespBank>(SvrId, "YM.P.O.I", param, "JSON");
        }

        public AtsMsg<RespFeeAmount> reqFeeAmount(ResqFeeAmount tc)
        {
            string param = MsgHelper.Serializer<ResqFeeAmount>(tc);
            return RequestMessage<RespFeeAmount>(SvrId, "YM.P.O.I", param, "JSON");
        }

        public AtsMsg<YgFeeTrialRequest> ReqFeeTrial(YgFeeTrialRequest request)
        {
            string param = MsgHelper.Serializer<YgFeeTrialRequest>(request);
            // The fee trial reply is read as the same YgFeeTrialRequest type that was sent.
            return RequestMessage<YgFeeTrialRequest>(SvrId, "YG_FEETRIAL", param, "JSON");
        }


    }

}
