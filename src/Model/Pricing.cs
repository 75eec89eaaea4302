using System.Collections.Generic;

namespace Ats.Model.Pricing
{
    public class OfrRate { }
    public class RParas { }
    public class StaleWarning { }
    public class OfrWarnRcdtbl { }
    public class WarningInit { }
    public class ApplyReqMsg { }
    public class RemovePassReqMsg { }
    public class RequestManualCheck { }
    public class ReplyManualCheck { }
    public class CustomPrice { }
    public class CustomPriceParams { }
    public class ExtOfrPrice { }
    public class ExDatePriceParas { }
    public class TPricingorders { }
    public class RateStatistic { }

    public class RateInternalRequest
    {
        public string TEXT { get; set; }
        public List<RateInternalRequestEntity> NOMDENTRIES { get; set; }

        public class RateInternalRequestEntity
        {
            public string INR_DATA_IDF { get; set; }
        }
    }
}

namespace Ats.Model.QuotationAnalysis
{
    public class CedaObject
    {
        public string SvrID { get; set; }
        public string Topic { get; set; }
        public string BlobMessage { get; set; }
    }

    /// <summary>
    /// A history query: an empty TEXT asks for ticks, any other TEXT for OHLC bars of that period.
    /// </summary>
    public class ConditionParam
    {
        public string TEXT { get; set; }
        public string INR_DATA_IDF { get; set; }
        public string BeginTime { get; set; }
        public string EndTime { get; set; }

        public Dictionary<string, string> getHsitoryCondition()
        {
            Dictionary<string, string> condition = getTickCondition();
            condition.Add("TEXT", TEXT);
            return condition;
        }

        public Dictionary<string, string> getTickCondition()
        {
            return new Dictionary<string, string> { { "INR_DATA_IDF", INR_DATA_IDF }, { "BeginTime", BeginTime }, { "EndTime", EndTime } };
        }
    }
}

namespace Ats.Model.QuoteSvr
{
    public class QuoteSvrStatusPo { }
}

namespace Ats.Model.DX.PeSvr
{
    public class FuncRequest { }
    public class FuncReply { }
    public class SwapCurveRequest { }
    public class SwapCurveReply { }
    public class YieldCurveRequest { }
    public class YieldCurveReply { }
    public class VolSurfRequest { }
    public class VolSurfReply { }
}

namespace Ats.Model.YuKon
{
    public class LoanfoldposVO { }
    public class MktPrice { }
    public class StoplosslimitForJson { }
    public class StoplosslimitdetailForJson { }
}

namespace Ats.Model.FxoStrategy
{
    public class TrialPricing { }
}

namespace Ats.Model.OptionBtSvr
{
    public class RequestSettingQuery
    {
        public string Operation { get; set; }
    }

    public class RequestSettingUpdate
    {
        public string Operation { get; set; }
    }

    public class ReplySettingQuery { }
    public class ReplySettingUpdate { }
    public class RequestBtResult { }
    public class ReplyBtResult { }
    public class RequestBtResultData { }
    public class ReplyBtResultData { }
}

namespace Ats.Model.OptionPricingModel
{
    public class OptionCTRLModel { }
}

namespace Ats.Model.OptionSvr
{
    public class RequestOptionSvr { }
    public class ResponseOptionSvr { }
}

namespace Ats.Model.Order
{
    public class StructureDataPo { }
    public class StructureFirstPo { }
}
