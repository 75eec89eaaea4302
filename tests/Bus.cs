using System;
using System.Collections.Generic;
using System.Linq;
using Atf.Common;
using Atf.MQIII;
using Ats.DAL.Interface;
using Ats.Foundation.Message;
using Ats.Model;
using com.adaptiveMQ2.message;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ats.DAL.CEDA.Tests
{
    /// <summary>
    /// The host's side of the stand-in bus for the tests: services that answer from the request,
    /// pushes, and what the DAL classes deliver.
    /// </summary>
    internal static class Bus
    {
        public static void SignIn()
        {
            LocalEnv.UserInfo = new UserInfo { SessionId = "S1", UserName = "trader1", Account = "A100", Topic = "T1" };
            Atf.Pingo.Utils.Constants.LocalParams.LOCATION_PARAM = "SH";
        }

        /// <summary>
        /// Connects svrId with a service that answers each request with answer(request) as its
        /// payload; returns the requests it receives.
        /// </summary>
        public static List<Message> Serve(string svrId, Func<Message, string> answer, string type = "JSON")
        {
            var requests = new List<Message>();
            MQIIIManager.Instance.Connect(svrId, request =>
            {
                lock (requests) requests.Add(request);
                return Reply(answer(request), type);
            });
            return requests;
        }

        public static List<Message> Echo(string svrId)
        {
            return Serve(svrId, Paras);
        }

        public static Message Reply(string payload, string type = "JSON")
        {
            var reply = new Message();
            reply.MessageBody.addString((short)Message.MessageTag.MSGTYPE, type);
            reply.MessageBody.addString((short)Message.MessageTag.PARAS, payload);
            return reply;
        }

        public static string Paras(Message request)
        {
            MessageBody body = request.MessageBody;
            return body.getInt((short)Message.MessageTag.ZIPFLAG) == 1
                ? body.getGZIPString((short)Message.MessageTag.PARAS)
                : body.getString((short)Message.MessageTag.PARAS);
        }

        public static JObject Json(Message request)
        {
            return JObject.Parse(Paras(request));
        }

        public static string Topics(List<Message> requests)
        {
            return string.Join(",", requests.Select(r => r.Destination));
        }

        public static List<object> Capture(IBaseDALServer dal)
        {
            var got = new List<object>();
            dal.OnDALData += got.Add;
            return got;
        }

        /// <summary>
        /// Pushes payload on svrId and topic in the one wire layout: 3 payload, 4 serialize type,
        /// 5 compress flag, 7 send time.
        /// </summary>
        public static void Publish(string svrId, string topic, string payload, string type = "JSON", bool gzip = false)
        {
            var msg = new Message();
            if (gzip)
                msg.MessageBody.addGZIPString(3, payload);
            else
                msg.MessageBody.addString(3, payload);
            msg.MessageBody.addInt(5, gzip ? 1 : 0);
            msg.MessageBody.addString(4, type);
            msg.MessageBody.addString(7, "20261214 09:30:00");
            MQIIIManager.Instance.Publish(svrId, topic, msg);
        }

        /// <summary>
        /// The field a test sets on a request, or a stand-in service puts in a reply or push.
        /// </summary>
        public const string Id = "x1";
        public const string Pushed = "{\"id\":\"x1\"}";

        public static T Set<T>(T model) where T : BaseModel
        {
            model.Fields["id"] = Id;
            return model;
        }

        /// <summary>
        /// The field as the typed body keeps it: a field of its own on the wire.
        /// </summary>
        public static string Get(object body)
        {
            return (string)JObject.FromObject(body)["id"];
        }

        /// <summary>
        /// Asserts, on the service side, that each request (or its list's first item) carries the
        /// field the test set.
        /// </summary>
        public static void Carried(IEnumerable<Message> requests)
        {
            Assert.All(requests, r =>
            {
                JToken sent = JToken.Parse(Paras(r));
                Assert.Equal(Id, (string)(sent is JArray ? sent[0] : sent)["id"]);
            });
        }

        public static object Body(object delivered)
        {
            return ((AtsMsg<object>)delivered).Body;
        }
    }
}
