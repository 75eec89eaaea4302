/*
 * Declares the plain models passed through the admin, pricing and message-center contracts. Most
 * are empty subclasses of BaseModel, so their content travels in its Fields dictionary. Only
 * CalendarReq, CalendarResult and MaturityDateReq declare a property. ServerStatus pairs a name
 * with the Status enum and does not derive from BaseModel.
 */
namespace Ats.Model.Acs
{
    /// <summary>
    /// Declared order makes Sucess 0 and Faile 1, so a default Status is Sucess.
    /// </summary>
    public enum Status
    {
        Sucess,
        Faile
    }

    public class ServerStatus
    {
        public string ServerName { get; set; }
        public Status Status { get; set; }
    }
}

namespace Ats.Model.Admin
{
    public class SimTradeDate : BaseModel { }
    public class ManualServiceBatchRequest : BaseModel { }
    public class ServiceLogReq : BaseModel { }
    public class ServiceLogResponse : BaseModel { }
    public class RealizedPnlReq : BaseModel { }
    public class RealizedPnlResponse : BaseModel { }
    public class RateModifier : BaseModel { }
    public class ModifierPo : BaseModel { }
}

namespace Ats.Model.AWCMessage
{
    public class YmAnnouncement : BaseModel { }
}

namespace Ats.Model.Blender
{
    public class FixFS : BaseModel { }
    public class OfrWninfTbl : BaseModel { }
    public class OfrTempPntdifAdj : BaseModel { }
    public class MnulOfr : BaseModel { }
    public class RskPremPntdif : BaseModel { }
    public class ScnApl : BaseModel { }
    public class StatusAdj : BaseModel { }
}

namespace Ats.Model.MsgCenter
{
    /// <summary>
    /// A separate type from Ats.Model.RN.PResult; the usings in scope pick which one a signature
    /// means.
    /// </summary>
    public class PResult : BaseModel { }
    public class TQueryMessage : BaseModel { }
    public class SystemMessageReq : BaseModel { }
    public class TBatchMsgReq : BaseModel { }
    public class TTbookSystemMessage : BaseModel { }
}

namespace Ats.Model.DataManager.StaticData
{
    public class CalendarReq : BaseModel
    {
        /// <summary>
        /// Json.NET uses the property name as is, so the JSON member is lower-case term.
        /// </summary>
        public string term { get; set; }
    }

    public class CalendarResult : BaseModel
    {
        public string Code { get; set; }
    }

    public class BatchCalendarReq : BaseModel { }
    public class BatchCalendarResult : BaseModel { }
    public class HolidayReq : BaseModel { }
    public class HolidayResult : BaseModel { }

    public class MaturityDateReq : BaseModel
    {
        public string action { get; set; }
    }

    public class MaturityDateResult : BaseModel { }
}

namespace Ats.Model.DataManager.PABMainTain
{
    public class ReqSign : BaseModel { }
    public class SigInRep : BaseModel { }
}
