namespace Ats.Model.Acs
{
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
    public class SimTradeDate { }
    public class ManualServiceBatchRequest { }
    public class ServiceLogReq { }
    public class ServiceLogResponse { }
    public class RealizedPnlReq { }
    public class RealizedPnlResponse { }
    public class RateModifier { }
    public class ModifierPo { }
}

namespace Ats.Model.AWCMessage
{
    public class YmAnnouncement { }
}

namespace Ats.Model.Blender
{
    public class FixFS { }
    public class OfrWninfTbl { }
    public class OfrTempPntdifAdj { }
    public class MnulOfr { }
    public class RskPremPntdif { }
    public class ScnApl { }
    public class StatusAdj { }
}

namespace Ats.Model.MsgCenter
{
    public class PResult { }
    public class TQueryMessage { }
    public class SystemMessageReq { }
    public class TBatchMsgReq { }
    public class TTbookSystemMessage { }
}

namespace Ats.Model.DataManager.StaticData
{
    public class CalendarReq
    {
        public string term { get; set; }
    }

    public class CalendarResult
    {
        public string Code { get; set; }
    }

    public class BatchCalendarReq { }
    public class BatchCalendarResult { }
    public class HolidayReq { }
    public class HolidayResult { }

    public class MaturityDateReq
    {
        public string action { get; set; }
    }

    public class MaturityDateResult { }
}

namespace Ats.Model.DataManager.PABMainTain
{
    public class ReqSign { }
    public class SigInRep { }
}
