/*
 * Turns ACS connection signals and ACS topic messages into AtsMsg objects whose body describes
 * server status. Connection changes arrive three ways: the MQIII manager's connection event hooked
 * by Initialize, the numeric codes passed to OnEvent, and explicit statuses passed to OnEventACS.
 * Each of these wraps a ServerStatus named "Acs" and hands it to onData. Load and UnLoad subscribe
 * and unsubscribe the single Topic under SvrId, so both properties need values before either is
 * called. Messages received on that topic are converted by CEDAToAtsMsg into a list of server
 * names, all marked as up.
 */
using System.Collections.Generic;
using Ats.DAL.CEDA;
using Atf.Common.Core;
using Atf.Common;
using Ats.Foundation.Message;
using Ats.DAL.Interface.Acs;
using Ats.Model.Acs;
using Atf.MQ.Imp;
using com.adaptiveMQ2.message;
using Ats.Foundation.Utils;
using Atf.MQIII;

namespace Ats.DAL.CEDA.Acs
{
     public class AcsDALServer : BaseDALServer, IBaseData,IAcsDALServer,IMessageProcessor
     {
          /// <summary>
          /// Field index in the message body that holds the pipe-separated server list read by
          /// CEDAToAtsMsg.
          /// </summary>
          private const short FieldBody = 3;

          public string SvrId { get; set; }
          public string Topic { get; set; }

          /// <summary>
          /// Reports every MQ connection change through onData.
          /// </summary>
          public void Initialize()
          {
               // The handler is attached to a shared singleton, so each further call to Initialize
               // adds another handler and every connection change is then reported once per call.
               MQIIIManager.Instance.MQConnectionEvent += Instance_MQConnectionEvent;
          }

          /// <summary>
          /// MQ状态修改
          /// </summary>
          /// <param name="appName"></param>
          /// <param name="status"></param>
          private void Instance_MQConnectionEvent(string appName, MQIIIEventStatus status)
          {
               var result = AtsMsgHelper.CreateAtsMessage<object>();
               ServerStatus serverStatus = new ServerStatus() { ServerName = "Acs" };
               result.Body = serverStatus;
               // Only CONNECTED and CLOSED reach onData; for any other status the message built
               // above is dropped. ServerName stays "Acs" whatever appName is, and appName appears
               // only in the log line.
               switch (status)
               {
                    case MQIIIEventStatus.CONNECTED:
                         serverStatus.Status = Model.Acs.Status.Sucess;
                         LogHelper.Info(appName + " Connection Sucess");
                         onData(result);
                         break;
                    case MQIIIEventStatus.CLOSED:
                         serverStatus.Status = Model.Acs.Status.Faile;
                         LogHelper.Info(appName + " Connection Closed");
                         onData(result);
                         break;
               }
          }

          public void SubScribeACS()
          {
               SubScribe(SvrId, new string[] { Topic });
          }

          public void UnSubScribeACS()
          {
               UnSubScribe(SvrId, new string[] { Topic });
          }

          public void OnEventACS(Model.Acs.Status status)
          {
               var result = AtsMsgHelper.CreateAtsMessage<object>();
               ServerStatus serverStatus = new ServerStatus() { ServerName = "Acs", Status = status };
               result.Body = serverStatus;
               onData(result);
          }

          public override AtsMsg<object> CEDAToAtsMsg(Message msg)
          {
               var result = AtsMsgHelper.CreateAtsMessage<object>();
               var body = msg.MessageBody.getString(FieldBody);
               List<ServerStatus> statuses = new List<ServerStatus>();
               result.Body = statuses;
               if (!string.IsNullOrEmpty(body))
               {
                    // Empty pieces are discarded, so a body of "A|B||C|" yields three entries A, B
                    // and C, each marked Sucess. An empty or null body leaves the list empty
                    // rather than null.
                    string[] servers = body.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (servers != null)
                    {
                         foreach (var j in servers)
                         {
                              ServerStatus serverStatus = new ServerStatus() { ServerName = j, Status = Model.Acs.Status.Sucess };
                              statuses.Add(serverStatus);
                         }
                    }
               }
               return result;
          }

          public void OnEvent(int nCode)
          {
               var result = AtsMsgHelper.CreateAtsMessage<object>();
               ServerStatus status = new ServerStatus() { ServerName = "Acs" };
               result.Body = status;
               // Codes other than the two handled below build the message but send nothing.
               switch (nCode)
               {
                    case 7://Connected
                         status.Status = Model.Acs.Status.Sucess;
                         onData(result);
                         break;
                    case 2://DisConnected
                         status.Status = Model.Acs.Status.Faile;
                         onData(result);
                         break;
               }
          }

          public void Load()
          {
               SubScribeACS();
          }

          public void UnLoad()
          {
               UnSubScribeACS();
          }
     }
}
