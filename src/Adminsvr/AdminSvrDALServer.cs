/*
 * Client for the admin service registered under SvrId: it subscribes to admin topics and sends
 * request-reply calls for the simulated trade date, value and maturity dates, holidays and
 * settlement dates. Each call serializes its request and sends it with RequestMessage using JSON
 * encoding. It returns the reply body, or a freshly constructed empty result when the reply or its
 * body is null. AdvanceDate also caches replies by request text in dicCalendar. Pushed messages go
 * through CEDAToAtsMsg, which decodes the body according to the encoding and compression fields
 * and raises DALAdminOrder with the converted message.
 */
using Ats.DAL.Interface.AdminSvr;
using System.Collections.Generic;
using Ats.DAL.Interface;
using Ats.DAL.CEDA;
using Ats.Model.Admin;
using Ats.Model.DataManager.StaticData;
using Ats.Model.AWCMessage;
using Ats.Foundation.Message;
using Atf.Common;
using Ats.Foundation.Message.Serializer;
using com.adaptiveMQ2.message;

namespace Ats.DAL.CEDA.Adminsvr
{
     public class AdminSvrDALServer : BaseDALServer, IAdminSvrDALServer
     {
          /// <summary>
          /// Field indexes read from pushed message bodies by CEDAToAtsMsg.
          /// </summary>
          private const short FieldBody = 3;
          private const short FieldEncodeType = 4;
          private const short FieldIsGZip = 5;
          private const short FieldSendTime = 7;

          /// <summary>
          /// Admin 服务ID 
          /// </summary>
          public string SvrId { get; set; } = "AdminSvr";


          /// <summary>
          /// 序列化类型
          /// </summary>
          public MsgSerializerType MsgSerializerType { get; set; }

          /// <summary>
          /// 订阅Admin消息
          /// </summary>
          /// <param name="topics"></param>
          public void SubScribeAdmin(string[] topics)
          {
               // Subscribes with an image request tied to the current user's session id, unlike
               // SubScribe below, which passes only SvrId and the topics.
               SubScribeWithImage(topics, SvrId, LocalEnv.UserInfo.SessionId);
          }

          /// <summary>
          /// 取消订阅
          /// </summary>
          /// <param name="topics"></param>
          public void UnSubScribeAdmin(string[] topics)
          {
               UnSubScribe(SvrId, topics);
          }

          /// <summary>
          /// 查询模拟日期
          /// </summary>
          /// <returns></returns>
          public SimTradeDate CallSimTradeDate()
          {
               SimTradeDate cmsTradedate = new SimTradeDate();
               // The payload is the fixed string "test" and carries nothing from the caller.
               var req = "test";
               var resp = RequestMessage<SimTradeDate>(SvrId, "pom.tradedate", req, "JSON");
               if (resp != null && resp.Body != null)
               {
                    cmsTradedate = resp.Body;
               }
               return cmsTradedate;
          }

          /// <summary>
          /// 批量计算起息日到期日
          /// </summary>
          /// <param name="req"></param>
          /// <returns></returns>
          public BatchCalendarResult BatchAdvanceDate(List<BatchCalendarReq> req)
          {
               BatchCalendarResult result = new BatchCalendarResult();
               // The whole list goes out as one serialized request on one topic, so a single
               // BatchCalendarResult comes back for all entries.
               string request = MsgHelper.Serializer(req);
               var resp = RequestMessage<BatchCalendarResult>(SvrId, "pingo.maturitydate", request, "JSON");
               if (resp != null && resp.Body != null)
               {
                    result = resp.Body;
               }
               return result;
          }

          /// <summary>
          /// 计算起息日到期日
          /// </summary>
          /// <param name="req"></param>
          /// <returns></returns>
          public CalendarResult AdvanceDate(CalendarReq req)
          {
               CalendarResult result = new CalendarResult();
               // An empty or null term returns Code "0010" without sending a request, and nothing
               // is cached for it; req itself must not be null.
               if (string.IsNullOrEmpty(req.term)){
                    result.Code = "0010";
                    return result;
               }
               string request = MsgHelper.Serializer(req);
               // The serialized request is the cache key, so two requests share an entry only when
               // every serialized field matches.
               lock (dicCalendar)
               {
                    if (dicCalendar.ContainsKey(request)){
                         return dicCalendar[request];
                    }
               }
               // The request runs outside the lock so a slow reply does not block other callers;
               // two threads that miss the cache together may both send it.
               var resp = RequestMessage<CalendarResult>(SvrId, "pingo.calendar", request, "JSON");
               // Only non-null reply bodies are cached, so a failed call is sent again on the next
               // attempt.
               if (resp != null && resp.Body != null)
               {
                    result = resp.Body;
                    lock (dicCalendar)
                    {
                         // Rechecked because another thread may have added the same key while this
                         // one waited for its reply, and Add throws on a duplicate key.
                         if (!dicCalendar.ContainsKey(request))
                         {
                              dicCalendar.Add(request, result);
                         }
                    }
               }
               return result;
          }

          /// <summary>
          /// 节假日判断
          /// </summary>
          /// <param name="req"></param>
          /// <returns></returns>
          public HolidayResult IsHoliday(HolidayReq req)
          {
               HolidayResult result = new HolidayResult();
               string request = MsgHelper.Serializer(req);
               var resp = RequestMessage<HolidayResult>(SvrId, "pingo.isholiday", request, "JSON");
               if (resp != null && resp.Body != null)
               {
                    result = resp.Body;
               }
               return result;
          }

          /// <summary>
          /// 通过起息日计算到期日
          /// </summary>
          /// <param name="req"></param>
          /// <returns></returns>
          public MaturityDateResult GetMaturityDate(MaturityDateReq req)
          {
               // This method and GetSettlementDateByMaturityDate share the pingo.getDate topic;
               // the action written into the caller's req selects the operation, and it stays set
               // on req after the call.
               req.action = "getMaturityDate";
               MaturityDateResult result = new MaturityDateResult();
               string request = MsgHelper.Serializer(req);
               var resp = RequestMessage<MaturityDateResult>(SvrId, "pingo.getDate", request, "JSON");
               if (resp != null && resp.Body != null)
               {
                    result = resp.Body;
               }
               return result;
          }

          /// <summary>
          /// 通过到期日计算结算日
          /// </summary>
          /// <param name="req"></param>
          /// <returns></returns>
          public MaturityDateResult GetSettlementDateByMaturityDate(MaturityDateReq req)
          {
               // Overwrites any action left on req by an earlier GetMaturityDate call.
               req.action = "getSettlementDateByMaturityDate";
               MaturityDateResult result = new MaturityDateResult();
               string request = MsgHelper.Serializer(req);
               var resp = RequestMessage<MaturityDateResult>(SvrId, "pingo.getDate", request, "JSON");
               if (resp != null && resp.Body != null)
               {
                    result = resp.Body;
               }
               return result;
          }
          /// <summary>
          /// Lives as long as this object; the class only adds entries, and every access locks the
          /// dictionary itself.
          /// </summary>
          private Dictionary<string, CalendarResult> dicCalendar = new Dictionary<string, CalendarResult>();

          /// <summary>
          /// 资管要求加急的处理
          /// </summary>
          public event Foundation.Utils.OnDataDel DALAdminOrder;
          /// <summary>
          /// Raises DALAdminOrder only when a handler is attached and the payload is non-null.
          /// </summary>
          private void onDALAdminOrder(object o)
          {
               if (DALAdminOrder != null && o != null)
                    DALAdminOrder(o);
          }



          public override Ats.Foundation.Message.AtsMsg<object> CEDAToAtsMsg(Message msg)
          {
               var result = AtsMsgHelper.CreateAtsMessage<object>();
               if (msg != null)
               {
                    var body = "";
                    var isGZip = false;
                    string codeType = "JSON";//序列化类型
                    // A non-zero result from haseField means the field is present; absent fields
                    // keep the defaults of JSON encoding, no compression and no send time.
                    if (msg.MessageBody.haseField(FieldSendTime) != 0)
                    {
                         result.Header.SendTime = msg.MessageBody.getString(FieldSendTime);
                    }
                    if (msg.MessageBody.haseField(FieldEncodeType) != 0)
                    {
                         codeType = msg.MessageBody.getString(FieldEncodeType);
                    }
                    if (msg.MessageBody.haseField(FieldIsGZip) != 0)
                    {
                         isGZip = msg.MessageBody.getInt(FieldIsGZip) == 1;
                    }
                    // A flag value of exactly 1 selects the GZIP reader; any other value reads the
                    // body as plain text.
                    if (isGZip)
                    {
                         body = msg.MessageBody.getGZIPString(FieldBody);
                    }
                    else
                    {
                         body = msg.MessageBody.getString(FieldBody);
                    }

                    // Only JSON and JSONLIST bodies are deserialized, always as a YmAnnouncement,
                    // then logged with the destination and passed to DALAdminOrder. Other
                    // encodings or an empty body leave the body unset here and raise nothing.
                    if (!string.IsNullOrEmpty(body))
                    {
                         // 资管要求加急的处理
                         if (codeType == "JSON" || codeType == "JSONLIST")
                         {
                              result.Body = MsgHelper.Deserialize<YmAnnouncement>(body);
                              LogHelper.Info($"Push:{msg.Destination},{body}");
                              onDALAdminOrder(result);
                         }
                    }
                    if (msg.MessageBody.haseField(FieldSendTime) != 0)
                    {
                         result.Header.SendTime = msg.MessageBody.getString(FieldSendTime);
                    }
               }
               // A null msg still returns the newly created message, with nothing filled in from
               // the input.
               return result;
          }

          /// <summary>
          /// 订阅消息
          /// </summary>
          /// <param name="topics"></param>
          public void SubScribe(string[] topics)
          {
               SubScribe(SvrId, topics);
          }

          /// <summary>
          /// 取消订阅
          /// </summary>
          /// <param name="topics"></param>
          public void UnSubScribe(string[] topics)
          {
               UnSubScribe(SvrId, topics);
          }

     }
}
