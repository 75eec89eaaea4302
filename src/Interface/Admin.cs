/*
 * Declares DAL contracts, each extending IBaseDALServer, so every implementation also carries the
 * shared timeout, filter list, OnDALData event and topic subscription. Request methods send one
 * model and mostly reply in an AtsMsg whose header can carry a code and exception; the validation
 * calls take strings and reply with dictionaries. Subscription methods take topic arrays, except
 * on ISystemMsgDALServer and IAcsDALServer, which take none.
 */
using System.Collections.Generic;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Foundation.Utils;
using Ats.Model.Admin;
using Ats.Model.DataManager.StaticData;
using Ats.Model.MsgCenter;

namespace Ats.DAL.Interface.Admin
{
    /// <summary>
    /// Adds nothing to IBaseDALServer, as does ISystemAlertDALService.
    /// </summary>
    public interface IFeedStatusMonitorDALService : IBaseDALServer
    {
    }

    public interface IManualServiceBatchDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        AtsMsg<ManualServiceBatchRequest> ReqServiceBatch(ManualServiceBatchRequest request);
        AtsMsg<ServiceLogResponse> CallLog(ServiceLogReq req);
        AtsMsg<RealizedPnlResponse> ReqRealizedPnl(RealizedPnlReq req);
    }

    public interface ISystemAlertDALService : IBaseDALServer
    {
    }

    public interface ISystemMsgDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        /// <summary>
        /// Of the MsgSerializerType values, MSG_SERIALIZE_TYPE_SQ is one MsgHelper refuses with
        /// NotSupportedException.
        /// </summary>
        MsgSerializerType MsgSerializerType { get; set; }
        AtsMsg<TQueryMessage> SearchSystemMsg(SystemMessageReq request);
        AtsMsg<TQueryMessage> UpdateSystemMsg(SystemMessageReq request);
        AtsMsg<PResult> BatchUpdateSystemMsg(TBatchMsgReq request);
        void SubScribeAdmin();
        void UnSubScribeAdmin();
        void SubScribe();
        void UnSubScribe();
    }
}

namespace Ats.DAL.Interface.AdminSvr
{
    public interface IAdminSvrDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        MsgSerializerType MsgSerializerType { get; set; }
        /// <summary>
        /// A second event beside the inherited OnDALData; both use OnDataDel and get the payload as
        /// object.
        /// </summary>
        event OnDataDel DALAdminOrder;
        void SubScribeAdmin(string[] topics);
        void UnSubScribeAdmin(string[] topics);
        void SubScribe(string[] topics);
        void UnSubScribe(string[] topics);
        /// <summary>
        /// The calendar calls return their result model bare, with no AtsMsg header for a code or
        /// exception.
        /// </summary>
        SimTradeDate CallSimTradeDate();
        BatchCalendarResult BatchAdvanceDate(List<BatchCalendarReq> req);
        CalendarResult AdvanceDate(CalendarReq req);
        HolidayResult IsHoliday(HolidayReq req);
        MaturityDateResult GetMaturityDate(MaturityDateReq req);
        MaturityDateResult GetSettlementDateByMaturityDate(MaturityDateReq req);
    }
}

namespace Ats.DAL.Interface.Acs
{
    public interface IAcsDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        string Topic { get; set; }
        void SubScribeACS();
        void UnSubScribeACS();
        /// <summary>
        /// Takes Model.Acs.Status, whose values are Sucess (0) and Faile (1).
        /// </summary>
        void OnEventACS(Model.Acs.Status status);
    }
}

namespace Ats.DAL.Interface.Modifier
{
    public interface IModifierDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        event OnDataDel DALModifier;
        event OnDataDel DALModifier2;
        void SubScribeModifier(string[] topics);
        void UnSubScribeModifier(string[] topics);
        AtsMsg<ModifierPo> reqModifier();
        AtsMsg<ModifierPo> reqModifierByUser(string user);
    }
}

namespace Ats.DAL.Interface.Validation
{
    public interface IValidationDALServer : IBaseDALServer
    {
        string SvrId { get; set; }
        string Topic { get; set; }
        AtsMsg<Dictionary<string, object>> CheckUser(string userName, string userPwd, string moduleName);
        /// <summary>
        /// This overload takes a module id where the three-argument one takes a module name.
        /// </summary>
        AtsMsg<Dictionary<string, object>> CheckUser(string userName, string userPwd, string moduleId, string oprUserName, string gId, string checkAuthority);
        AtsMsg<Dictionary<string, object>> ForceLogout(string sessionId);
        /// <summary>
        /// Replies are untyped dictionaries; the signature fixes no keys.
        /// </summary>
        AtsMsg<Dictionary<string, object>> ForceLogout2(string roleType, List<string> parents);
    }
}
