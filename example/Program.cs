/*
 * Runs three round trips on the message bus from one Main: it sets the current user in LocalEnv,
 * registers CashService as the handler for "PABSvr", then drives the PAB, admin and simulated
 * pricing DAL classes in turn. The balances dictionary is the only state the requests and the
 * handler share. Each OnDALData handler is added before its subscription, and the admin
 * subscription comes before the Publish it is meant to receive.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Atf.Common;
using Atf.MQIII;
using Ats.DAL.CEDA.Adminsvr;
using Ats.DAL.CEDA.PABSvr;
using Ats.DAL.CEDA.PricingSvr;
using Ats.Foundation.Message;
using Ats.Model.MO.Message;
using com.adaptiveMQ2.message;

namespace Ats.DAL.CEDA.Example
{
    /// <summary>
    /// The host's part: a signed-in user, one cash service on the stand-in bus, and the DAL classes
    /// that reach it.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Running balance per account, kept across calls and changed only inside CashService under
        /// a lock on the dictionary.
        /// </summary>
        private static readonly Dictionary<string, decimal> balances = new Dictionary<string, decimal>();

        /// <summary>
        /// The cash service: books the amount on the account and answers the new balance.
        /// </summary>
        private static Message CashService(Message request)
        {
            var paras = MsgHelper.Deserialize<Dictionary<string, object>>(request.MessageBody.getString((short)Message.MessageTag.PARAS));
            string account = (string)paras["account"];
            decimal balance;
            // Read, add and write form one step under the lock, so two requests on one account
            // cannot both add to the old balance. A new account reads as 0 from TryGetValue: 0 +
            // 250.5 = 250.5.
            lock (balances)
            {
                balances.TryGetValue(account, out balance);
                // After JSON decoding the amount is a boxed number, not a decimal, so it is
                // converted.
                balance += Convert.ToDecimal(paras["amount"]);
                balances[account] = balance;
            }
            var reply = new Message();
            reply.MessageBody.addString((short)Message.MessageTag.MSGTYPE, "JSON");
            reply.MessageBody.addString((short)Message.MessageTag.PARAS, MsgHelper.Serializer(new Dictionary<string, object> { { "account", account }, { "balance", balance } }));
            return reply;
        }

        public static void Main()
        {
            LocalEnv.UserInfo = new UserInfo { SessionId = "S1", UserName = "trader1", Account = "A100", Topic = "T1" };
            MQIIIManager.Instance.Connect("PABSvr", CashService);

            var cash = new PABServerDALServer { SvrId = "PABSvr" };
            // Two requests on A100, +250.5 then -100, so the second reply shows balance 150.5.
            foreach (decimal amount in new[] { 250.5m, -100m })
            {
                var reply = cash.reqAmount(new Dictionary<string, object> { { "account", "A100" }, { "amount", amount } });
                Console.WriteLine($"reqAmount {amount}: code {reply.Header.Code}, balance {reply.Body["balance"]}");
            }

            var admin = new AdminSvrDALServer();
            admin.OnDALData += o => Console.WriteLine($"OnDALData: {((AtsMsg<object>)o).Body.GetType().Name} sent {((AtsMsg<object>)o).Header.SendTime}");
            admin.SubScribeAdmin(new[] { "pingo.urgent" });
            var push = new Message();
            // Field numbers 3 and 7 match MsgTag.BLOCKMSG and MsgTag.SENDTIME.
            push.MessageBody.addString(3, "{}");
            push.MessageBody.addString(7, DateTime.Now.ToString("yyyyMMdd HH:mm:ss"));
            MQIIIManager.Instance.Publish("AdminSvr", "pingo.urgent", push);

            var simulate = new SimulatePricingSvrDALServer();
            simulate.OnDALData += o =>
            {
                var md = (MarketData)((AtsMsg<object>)o).Body;
                Console.WriteLine($"Simulated {md.GetType().Name} {md.SecurityID} ({md.MDFeedType})");
            };
            simulate.SubScribePricing(new[] { "PX.B.EURUSD" });
            // Keeps the process alive 3.5 seconds, the window in which simulated pushes can print.
            Thread.Sleep(3500);
        }
    }
}
