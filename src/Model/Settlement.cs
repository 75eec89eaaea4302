/*
 * Declares request, reply and record types for settlement, bank signing, margin, account balances,
 * deal matching, customer data, external money transfers, fees and position monitoring, grouped by
 * service namespace. Most are empty BaseModel subclasses that serve as named types. The response
 * classes that are filled in share one shape: a status Code, and for some, a Data payload with the
 * customer, the account or a list of monitor entries. PositionWarningRequest can only be created
 * with a location.
 */
using System.Collections.Generic;

namespace Ats.Model.Settlement
{
    public class Back : BaseModel { }
    public class Batch : BaseModel { }
    public class StlTask : BaseModel { }
    public class StlTaskControl : BaseModel { }
    public class YeeStlTaskControl : BaseModel { }
    public class CashData : BaseModel { }
    public class posting : BaseModel { }
    public class postingBatch : BaseModel { }
}

namespace Ats.Model.CCBSvr
{
    /// <summary>
    /// Bank-signing requests and responses. In the tests, the load, control and sign requests go to
    /// the signing service.
    /// </summary>
    public class SignLoadRequest : BaseModel { }
    public class SignLoadResponse : BaseModel { }
    public class SignCtlRequest : BaseModel { }
    public class SignRequest : BaseModel { }
    public class SignResponse : BaseModel { }
    public class CCBResponse : BaseModel { }
}

namespace Ats.Model.MarginSvr
{
    public class YmInventory : BaseModel { }
    public class YmStock : BaseModel { }
    public class YmMargin : BaseModel { }
}

namespace Ats.Model.YG
{
    public class YgLimitInfo : BaseModel { }
    public class YgCaBalanceInfo : BaseModel { }
    public class ResqClientaccountbalance : BaseModel { }
    public class RespAccountbalance : BaseModel { }
    public class RespClientaccountbalance : BaseModel { }
    public class YgPostingReqest : BaseModel { }
    public class RespYgPosting : BaseModel { }
    public class YgMarginTrialRequest : BaseModel { }
    public class YgMarginTrialReply : BaseModel { }
    public class YgClientFxPara : BaseModel { }
    public class RespYgclientfxpara : BaseModel { }
    public class YgAccountConvertRequest : BaseModel { }
    public class YgAccountConvertReply : BaseModel { }
    public class InOutMoneyRequest : BaseModel { }
    public class InOutMoneyReply : BaseModel { }
}

namespace Ats.Model.DealMatch
{
    /// <summary>
    /// Holds only a status Code. In the tests, each deal-match call hands back this Code as its
    /// string result.
    /// </summary>
    public class DealMatchInfoResponse : BaseModel
    {
        public string Code { get; set; }
    }
}

namespace Ats.Model.Organization
{
    public class CustInfo : BaseModel { }
    public class AccountMsg : BaseModel { }

    /// <summary>
    /// Pairs a status Code with the customer record in Data. In the tests, a Code other than 0000
    /// makes the customer lookup return null instead of Data.
    /// </summary>
    public class CustInfoResponse : BaseModel
    {
        public string Code { get; set; }
        public CustInfo Data { get; set; }
    }

    /// <summary>
    /// Same shape for account data. A Code other than 0000 likewise makes the account lookup in the
    /// tests return null.
    /// </summary>
    public class AcctInfoResponse : BaseModel
    {
        public string Code { get; set; }
        public AccountMsg Data { get; set; }
    }
}

namespace Ats.Model.ExternalInterface
{
    public class CustInfoRequest : BaseModel { }
    public class CustInfoReply : BaseModel { }
    public class CustInfoBankReply : BaseModel { }
    public class MoneyInoutRequest : BaseModel { }
    public class MoneyInoutReply : BaseModel { }
    public class YSMoneyInoutReply : BaseModel { }
    public class MoneyInRequest : BaseModel { }
    public class MoneyOutRequest : BaseModel { }
    public class MoneyInReply : BaseModel { }
    public class MarginInRequest : BaseModel { }
    public class MarginOutRequest : BaseModel { }
    public class StatusQueryRequest : BaseModel { }
    public class StatusQuery : BaseModel { }
}

namespace Ats.Model.PPSvr
{
    public class ResqBank : BaseModel { }
    public class RespBank : BaseModel { }
    public class ResqSelect : BaseModel { }
    public class RespSelect : BaseModel { }
    public class ResqAlter : BaseModel { }
    public class ResqDelete : BaseModel { }
    public class ResqIntoGold : BaseModel { }
    public class ResqGold : BaseModel { }
    public class ResqApprove : BaseModel { }
    public class ResqFeeAmount : BaseModel { }
    public class RespFeeAmount : BaseModel { }
    public class YgFeeTrialRequest : BaseModel { }
}

namespace Ats.Model.Position
{
    public class PositionMonitorEntity : BaseModel { }

    /// <summary>
    /// Code alongside a list of monitor entries in Data.
    /// </summary>
    public class PositionMonitorResponse : BaseModel
    {
        public string Code { get; set; }
        public List<PositionMonitorEntity> Data { get; set; }
    }

    public class PositionWarningRequest : BaseModel
    {
        /// <summary>
        /// This is the only constructor, so every instance must be built with a location. The
        /// setter still lets the location change afterwards.
        /// </summary>
        public PositionWarningRequest(string location)
        {
            Location = location;
        }

        public string Location { get; set; }
    }
}
