using System.Collections.Generic;

namespace Ats.Model.Settlement
{
    public class Back { }
    public class Batch { }
    public class StlTask { }
    public class StlTaskControl { }
    public class YeeStlTaskControl { }
    public class CashData { }
    public class posting { }
    public class postingBatch { }
}

namespace Ats.Model.CCBSvr
{
    public class SignLoadRequest { }
    public class SignLoadResponse { }
    public class SignCtlRequest { }
    public class SignRequest { }
    public class SignResponse { }
    public class CCBResponse { }
}

namespace Ats.Model.MarginSvr
{
    public class YmInventory { }
    public class YmStock { }
    public class YmMargin { }
}

namespace Ats.Model.YG
{
    public class YgLimitInfo { }
    public class YgCaBalanceInfo { }
    public class ResqClientaccountbalance { }
    public class RespAccountbalance { }
    public class RespClientaccountbalance { }
    public class YgPostingReqest { }
    public class RespYgPosting { }
    public class YgMarginTrialRequest { }
    public class YgMarginTrialReply { }
    public class YgClientFxPara { }
    public class RespYgclientfxpara { }
    public class YgAccountConvertRequest { }
    public class YgAccountConvertReply { }
    public class InOutMoneyRequest { }
    public class InOutMoneyReply { }
}

namespace Ats.Model.DealMatch
{
    public class DealMatchInfoResponse
    {
        public string Code { get; set; }
    }
}

namespace Ats.Model.Organization
{
    public class CustInfo { }
    public class AccountMsg { }

    public class CustInfoResponse
    {
        public string Code { get; set; }
        public CustInfo Data { get; set; }
    }

    public class AcctInfoResponse
    {
        public string Code { get; set; }
        public AccountMsg Data { get; set; }
    }
}

namespace Ats.Model.ExternalInterface
{
    public class CustInfoRequest { }
    public class CustInfoReply { }
    public class CustInfoBankReply { }
    public class MoneyInoutRequest { }
    public class MoneyInoutReply { }
    public class YSMoneyInoutReply { }
    public class MoneyInRequest { }
    public class MoneyOutRequest { }
    public class MoneyInReply { }
    public class MarginInRequest { }
    public class MarginOutRequest { }
    public class StatusQueryRequest { }
    public class StatusQuery { }
}

namespace Ats.Model.PPSvr
{
    public class ResqBank { }
    public class RespBank { }
    public class ResqSelect { }
    public class RespSelect { }
    public class ResqAlter { }
    public class ResqDelete { }
    public class ResqIntoGold { }
    public class ResqGold { }
    public class ResqApprove { }
    public class ResqFeeAmount { }
    public class RespFeeAmount { }
    public class YgFeeTrialRequest { }
}

namespace Ats.Model.Position
{
    public class PositionMonitorEntity { }

    public class PositionMonitorResponse
    {
        public string Code { get; set; }
        public List<PositionMonitorEntity> Data { get; set; }
    }

    public class PositionWarningRequest
    {
        public PositionWarningRequest(string location)
        {
            Location = location;
        }

        public string Location { get; set; }
    }
}
