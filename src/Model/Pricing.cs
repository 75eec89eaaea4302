/*
 * Declares the message and record types that the services in these namespaces exchange. Most of
 * them are empty BaseModel subclasses that act only as distinct named types. A few carry fields:
 * RateInternalRequest nests a list of entries, CedaObject holds a service id, a topic and a
 * message, and ConditionParam turns its properties into the key/value conditions of a history or
 * tick query. getHsitoryCondition builds on getTickCondition, so both queries share the same three
 * keys.
 */
using System.Collections.Generic;

namespace Ats.Model.Pricing
{
    public class OfrRate : BaseModel { }
    public class RParas : BaseModel { }
    public class StaleWarning : BaseModel { }
    public class OfrWarnRcdtbl : BaseModel { }
    public class WarningInit : BaseModel { }
    public class ApplyReqMsg : BaseModel { }
    public class RemovePassReqMsg : BaseModel { }
    public class RequestManualCheck : BaseModel { }
    public class ReplyManualCheck : BaseModel { }
    public class CustomPrice : BaseModel { }
    public class CustomPriceParams : BaseModel { }
    public class ExtOfrPrice : BaseModel { }
    public class ExDatePriceParas : BaseModel { }
    public class TPricingorders : BaseModel { }
    public class RateStatistic : BaseModel { }

    /// <summary>
    /// Pairs a free TEXT with a list of entries, each naming one INR_DATA_IDF. The entry type is
    /// nested, so outside this class it is written RateInternalRequest.RateInternalRequestEntity.
    /// </summary>
    public class RateInternalRequest : BaseModel
    {
        public string TEXT { get; set; }
        public List<RateInternalRequestEntity> NOMDENTRIES { get; set; }

        public class RateInternalRequestEntity : BaseModel
        {
            public string INR_DATA_IDF { get; set; }
        }
    }
}

namespace Ats.Model.QuotationAnalysis
{
    /// <summary>
    /// Unlike most types here it does not derive from BaseModel. It is a plain holder of a service
    /// id, a topic and the message carried as a string.
    /// </summary>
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

        /// <summary>
        /// Takes the three keys of getTickCondition and adds TEXT as a fourth. That dictionary is
        /// new on each call, so Add never meets an existing TEXT key. With INR_DATA_IDF "X",
        /// BeginTime "b", EndTime "e" and TEXT "1M", the result is {INR_DATA_IDF: X, BeginTime: b,
        /// EndTime: e, TEXT: 1M}.
        /// </summary>
        public Dictionary<string, string> getHsitoryCondition()
        {
            Dictionary<string, string> condition = getTickCondition();
            condition.Add("TEXT", TEXT);
            return condition;
        }

        /// <summary>
        /// Returns a new dictionary on every call. A null property becomes a null value rather than
        /// a missing key, so callers always find all three keys.
        /// </summary>
        public Dictionary<string, string> getTickCondition()
        {
            return new Dictionary<string, string> { { "INR_DATA_IDF", INR_DATA_IDF }, { "BeginTime", BeginTime }, { "EndTime", EndTime } };
        }
    }
}

namespace Ats.Model.QuoteSvr
{
    public class QuoteSvrStatusPo : BaseModel { }
}

namespace Ats.Model.DX.PeSvr
{
    public class FuncRequest : BaseModel { }
    public class FuncReply : BaseModel { }
    public class SwapCurveRequest : BaseModel { }
    public class SwapCurveReply : BaseModel { }
    public class YieldCurveRequest : BaseModel { }
    public class YieldCurveReply : BaseModel { }
    public class VolSurfRequest : BaseModel { }
    public class VolSurfReply : BaseModel { }
}

namespace Ats.Model.YuKon
{
    public class LoanfoldposVO : BaseModel { }
    public class MktPrice : BaseModel { }
    public class StoplosslimitForJson : BaseModel { }
    public class StoplosslimitdetailForJson : BaseModel { }
}

namespace Ats.Model.FxoStrategy
{
    public class TrialPricing : BaseModel { }
}

namespace Ats.Model.OptionBtSvr
{
    /// <summary>
    /// The query and update requests each carry only an Operation string. Their replies are empty
    /// types.
    /// </summary>
    public class RequestSettingQuery : BaseModel
    {
        public string Operation { get; set; }
    }

    public class RequestSettingUpdate : BaseModel
    {
        public string Operation { get; set; }
    }

    public class ReplySettingQuery : BaseModel { }
    public class ReplySettingUpdate : BaseModel { }
    public class RequestBtResult : BaseModel { }
    public class ReplyBtResult : BaseModel { }
    public class RequestBtResultData : BaseModel { }
    public class ReplyBtResultData : BaseModel { }
}

namespace Ats.Model.OptionPricingModel
{
    public class OptionCTRLModel : BaseModel { }
}

namespace Ats.Model.OptionSvr
{
    public class RequestOptionSvr : BaseModel { }
    public class ResponseOptionSvr : BaseModel { }
}

namespace Ats.Model.Order
{
    public class StructureDataPo : BaseModel { }
    public class StructureFirstPo : BaseModel { }
}
