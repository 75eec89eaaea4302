using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Atf.MQIII;
using Ats.DAL.CEDA.Acs;
using Ats.DAL.CEDA.Admin;
using Ats.DAL.CEDA.Adminsvr;
using Ats.DAL.CEDA.ALGO;
using Ats.DAL.CEDA.APS;
using Ats.DAL.CEDA.BilateralOrderSvr;
using Ats.DAL.CEDA.CashSvr;
using Ats.DAL.CEDA.CCBSvr;
using Ats.DAL.CEDA.CrossingOrderSvr;
using Ats.DAL.CEDA.DealMatch;
using Ats.DAL.CEDA.DisPosition;
using Ats.DAL.CEDA.GarlaLinSvr;
using Ats.DAL.CEDA.MarginSvr;
using Ats.DAL.CEDA.Modifier;
using Ats.DAL.CEDA.Organization;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Model.Acs;
using Ats.Model.Admin;
using Ats.Model.AWCMessage;
using Ats.Model.Blender;
using Ats.Model.DataManager.StaticData;
using Ats.Model.ExternalInterface;
using Ats.Model.MarginSvr;
using Ats.Model.MO;
using Ats.Model.MO.Message;
using Ats.Model.MsgCenter;
using Ats.Model.Organization;
using Ats.Model.Settlement;
using Ats.Model.YG;
using Ats.Model.YuKon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static Ats.DAL.CEDA.Tests.Bus;
using static Ats.Model.MO.MessageDictionary.FieldsEnum;
using Rn = Ats.Model.RN.MO.Message;

namespace Ats.DAL.CEDA.Tests
{
    /// <summary>
    /// One test a job (JOBS.md rows 1 to 23), each through the DAL class on the stand-in bus.
    /// </summary>
    public class JobTests
    {
        public JobTests()
        {
            SignIn();
        }

        [Fact]
        public void Job01_FeedStatusPushIsUnzippedToFixFS()
        {
            var dal = new FeedStatusMonitorDALService();
            var got = Capture(dal);
            dal.SubScribe("FeedSvr", new[] { "FEED.STATUS" });
            Publish("FeedSvr", "FEED.STATUS", "{}", gzip: true);
            Assert.IsType<FixFS>(Body(got.Single()));
        }

        [Fact]
        public void Job02_ServiceBatchLogAndPnlGoToServiceBatch()
        {
            var requests = Echo("ServiceBatch");
            var dal = new ManualServiceBatchDALServer();
            Assert.NotNull(dal.ReqServiceBatch(new ManualServiceBatchRequest()).Body);
            Assert.NotNull(dal.CallLog(new ServiceLogReq()).Body);
            var pnl = dal.ReqRealizedPnl(new RealizedPnlReq());
            Assert.Equal("0000", pnl.Header.Code);
            Assert.NotNull(pnl.Body);
            Assert.Equal("ats.pingo.batch,ats.pingo.servicelog,ats.pingo.realizedpnl", Topics(requests));
        }

        [Fact]
        public void Job03_SystemAlertPushIsUnzippedToOfrWninfTbl()
        {
            var dal = new SystemAlertDALService();
            var got = Capture(dal);
            dal.SubScribe("AlertSvr", new[] { "ALERT" });
            Publish("AlertSvr", "ALERT", "{}", gzip: true);
            Assert.IsType<OfrWninfTbl>(Body(got.Single()));
        }

        [Fact]
        public void Job04_SystemMessagesAreSearchedUpdatedAndPushed()
        {
            var requests = Echo("AdminSvr");
            var dal = new SystemMsgDALServer();
            Assert.NotNull(dal.SearchSystemMsg(new SystemMessageReq()).Body);
            Assert.NotNull(dal.UpdateSystemMsg(new SystemMessageReq()).Body);
            Assert.NotNull(dal.BatchUpdateSystemMsg(new TBatchMsgReq()).Body);
            Assert.Equal("pingo.a.s,pingo.a.u,pingo.a.u", Topics(requests));

            var got = Capture(dal);
            dal.SubScribeAdmin();
            Publish("AdminSvr", "pingo.sysMessage.all", "{}");
            dal.UnSubScribeAdmin();
            Publish("AdminSvr", "pingo.sysMessage.all", "{}");
            dal.SubScribe();
            Publish("AdminSvr", "pingo.sysMessage.trader1", "{}");
            dal.UnSubScribe();
            Publish("AdminSvr", "pingo.sysMessage.trader1", "{}");
            Assert.Equal(2, got.Count);
            Assert.All(got, o => Assert.IsType<TTbookSystemMessage>(Body(o)));
        }

        [Fact]
        public void Job05_CalendarAnswersAreCachedAndDatesAsked()
        {
            var requests = Serve("AdminSvr", r => r.Destination == "pingo.calendar"
                ? JsonConvert.SerializeObject(new CalendarResult { Code = "T" + Json(r)["term"] })
                : Paras(r));
            var dal = new AdminSvrDALServer();
            Assert.NotNull(dal.CallSimTradeDate());
            Assert.Equal("T1M", dal.AdvanceDate(new CalendarReq { term = "1M" }).Code);
            Assert.Equal("T1M", dal.AdvanceDate(new CalendarReq { term = "1M" }).Code);
            Assert.Equal("0010", dal.AdvanceDate(new CalendarReq { term = "" }).Code);
            Assert.NotNull(dal.BatchAdvanceDate(new List<BatchCalendarReq> { new BatchCalendarReq() }));
            Assert.NotNull(dal.IsHoliday(new HolidayReq()));
            dal.GetMaturityDate(new MaturityDateReq());
            dal.GetSettlementDateByMaturityDate(new MaturityDateReq());
            Assert.Equal("pom.tradedate,pingo.calendar,pingo.maturitydate,pingo.isholiday,pingo.getDate,pingo.getDate", Topics(requests));
            Assert.Equal("getMaturityDate", (string)Json(requests[4])["action"]);
            Assert.Equal("getSettlementDateByMaturityDate", (string)Json(requests[5])["action"]);
        }

        [Fact]
        public void Job06_UrgentNoticeIsRaisedThroughDALAdminOrder()
        {
            var dal = new AdminSvrDALServer();
            var orders = new List<object>();
            dal.DALAdminOrder += orders.Add;
            var got = Capture(dal);
            dal.SubScribeAdmin(new[] { "pingo.urgent" });
            dal.SubScribe(new[] { "pingo.urgent2" });
            Publish("AdminSvr", "pingo.urgent", "{}");
            Publish("AdminSvr", "pingo.urgent2", "{}");
            Assert.Equal(2, orders.Count);
            Assert.IsType<YmAnnouncement>(Body(orders[0]));
            Assert.Equal("20261214 09:30:00", ((AtsMsg<object>)got[1]).Header.SendTime);
        }

        [Fact]
        public void Job07_AccessControlStatusFollowsBusListAndEvents()
        {
            var dal = new AcsDALServer { SvrId = "AcsSvr", Topic = "ACS.SERVERS" };
            var got = Capture(dal);
            dal.Initialize();
            dal.Load();
            Publish("AcsSvr", "ACS.SERVERS", "PriceSvr||OrderSvr");
            var servers = (List<ServerStatus>)Body(got.Single());
            Assert.Equal(new[] { "PriceSvr", "OrderSvr" }, servers.Select(s => s.ServerName));
            got.Clear();

            MQIIIManager.Instance.Connect("AcsBus", r => null);
            MQIIIManager.Instance.Close("AcsBus");
            dal.OnEvent(7);
            dal.OnEvent(2);
            dal.OnEvent(5);
            dal.OnEventACS(Status.Faile);
            Assert.Equal(new[] { Status.Sucess, Status.Faile, Status.Sucess, Status.Faile, Status.Faile },
                got.Select(o => ((ServerStatus)Body(o)).Status));

            dal.UnLoad();
            Publish("AcsSvr", "ACS.SERVERS", "PriceSvr");
            Assert.Equal(5, got.Count);
        }

        [Fact]
        public void Job08_RfqGoesToTickTopicAndSnapshotsArePushed()
        {
            var requests = Serve("ApsSvr", r => JsonConvert.SerializeObject(new { count = JArray.Parse(Paras(r)).Count }));
            var dal = new APSDALServer { SvrId = "ApsSvr", MsgSerializerType = MsgSerializerType.JSON };
            Assert.NotNull(dal.RFQ(new List<Rn.MarketDataRequest> { new Rn.MarketDataRequest() }).Body);
            var sent = requests.Single();
            Assert.Equal("rn.aps.tick", sent.Destination);
            Assert.Equal("JSON", sent.MessageBody.getString(4));
            Assert.Equal("WV", sent.MessageBody.getString(13));

            var got = Capture(dal);
            dal.SubScribeAPS(new[] { "rn.aps.md" });
            Publish("ApsSvr", "rn.aps.md", "{}");
            Assert.IsType<Rn.MarketDataSnapshotFullRefresh>(Body(got.Single()));
        }

        [Fact]
        public void Job09_AlgoOrdersAndTheirReportsAndRejects()
        {
            var requests = Echo("AlgoSvr");
            var dal = new ALGODALServer { SvrId = "AlgoSvr" };
            dal.Open(new Rn.NewOrderSingle());
            dal.Replace(new Rn.NewOrderSingle());
            Assert.NotNull(dal.Cancel(new Rn.NewOrderSingle()).Body);
            Assert.Equal("rn.algo.o.n,rn.algo.o.r,rn.algo.o.c", Topics(requests));

            var got = Capture(dal);
            var rejects = new List<object>();
            dal.OnDALOrderCancelReject += rejects.Add;
            dal.SubScribeALGO(new[] { "rn.algo.s.1", "rn.algo.v.1", "rn.algo.e.1", "rn.algo.c" });
            foreach (string topic in new[] { "rn.algo.s.1", "rn.algo.v.1", "rn.algo.e.1" })
                Publish("AlgoSvr", topic, "{}");
            Publish("AlgoSvr", "rn.algo.c", "{}");
            Assert.Equal(new[] { "s", "v", "e" }, got.Take(3).Select(o => ((Rn.ExecutionReport)Body(o)).StandardHeader.MsgType));
            Assert.IsType<Rn.OrderCancelReject>(Body(rejects.Single()));
        }

        [Fact]
        public void Job10_BilateralNegotiationRequestsAndRoutedPushes()
        {
            var requests = Echo("BilSvr");
            var dal = new BilateralOrderSvrDALServer { SvrId = "BilSvr" };
            Assert.IsType<QuoteStatusReport>(dal.commonReq(new QuoteStatusReport()).Body);
            dal.submit(new QuoteRequest());
            dal.submitUpdate(new ExecutionReport());
            Assert.IsType<Quote>(dal.replyPrice(new Quote()).Body);
            dal.acceptDeal(new QuoteResponse());
            dal.confirmDeal(new QuoteStatusReport());
            dal.OrderWithDraw(new QuoteStatusReport());
            dal.TakerReject(new QuoteStatusReport());
            dal.MakerReject(new QuoteStatusReport());
            dal.submitInput(new QuoteRequest());
            Assert.Equal(string.Join(",", Enumerable.Repeat("YK.ORDER.S1", 9)) + ",YK.ORDERMNU", Topics(requests));
            Assert.Equal("AI,R,8,S,AJ,AI,AI,AI,AI,R", string.Join(",", requests.Select(r => r.MessageBody.getString(13))));

            var orders = new List<object>();
            dal.DALBilOrder += orders.Add;
            dal.SubScribeBilateralOrderSvr(new[] { "YK.PUSH" });
            foreach (BaseBusiness push in new BaseBusiness[] { new QuoteStatusReport(), new QuoteRequest(), new Quote(), new QuoteResponse(), new ExecutionReport(), new NewOrderList() })
                Publish("BilSvr", "YK.PUSH", JsonConvert.SerializeObject(push));
            Assert.Equal(new[] { typeof(QuoteStatusReport), typeof(QuoteRequest), typeof(Quote), typeof(QuoteResponse), typeof(ExecutionReport), typeof(BaseBusiness) },
                orders.Select(o => Body(o).GetType()));
        }

        [Fact]
        public void Job11_ManualBilateralPushesAreRouted()
        {
            var dal = new BilateralOrderMnuSvrDALServer { SvrId = "BilMnuSvr" };
            var orders = new List<object>();
            dal.DALBilOrder += orders.Add;
            dal.SubScribeBilateralOrderSvr(new[] { "YK.MNU" });
            Publish("BilMnuSvr", "YK.MNU", JsonConvert.SerializeObject(new QuoteResponse()));
            Assert.IsType<QuoteResponse>(Body(orders.Single()));
        }

        [Fact]
        public void Job12_CashPostingsGoToCashSvr()
        {
            var requests = Echo("CashSvr");
            var dal = new CashSvrDALServer();
            Assert.NotNull(dal.ModifyPosting(new CashData()).Body);
            Assert.NotNull(dal.ModifyPosting(new Dictionary<string, object> { { "amount", 5 } }).Body);
            Assert.NotNull(dal.BatchPosting(new Dictionary<string, object>()).Body);
            Assert.Equal("YM.BKCASH,YM.POSTINGMNU,YM.POSTINGBATCH", Topics(requests));
            Assert.Equal(5, (int)Json(requests[1])["amount"]);
        }

        [Fact]
        public void Job13_BankSigningGoesToCCBSvrAndExecutionToSvrId()
        {
            var signing = Echo("CCBSvr");
            var execution = Echo("CcbExec");
            var dal = new CCBSvrDALServer { SvrId = "CcbExec" };
            Assert.NotNull(dal.SignLoadRequest(new Ats.Model.CCBSvr.SignLoadRequest()).Body);
            dal.SignCtlRequest(new Ats.Model.CCBSvr.SignCtlRequest());
            dal.SignDealRequest(new Ats.Model.CCBSvr.SignRequest());
            dal.SignRefRequest(new Ats.Model.CCBSvr.SignRequest());
            Assert.NotNull(dal.SecretKeySync(new Ats.Model.CCBSvr.SignRequest()).Body);
            Assert.NotNull(dal.Execution("YM.CCBSVR.EXEC", new { order = 1 }).Body);
            Assert.Equal("YM.CCBSVR.SIGNCTLQRY,YM.CCBSVR.SIGNCTL,YM.CCBSVR.SIGN,YM.CCBSVR.SIGNQRY,YM.CCBSVR.SYNCKEY", Topics(signing));
            Assert.Equal("YM.CCBSVR.EXEC", execution.Single().Destination);
        }

        [Fact]
        public void Job14_CrossingOrdersAndTheirPushes()
        {
            var requests = Echo("CrossSvr");
            var dal = new CrossingOrderSvrDALServer { SvrId = "CrossSvr" };
            Assert.IsType<ExecutionReport>(dal.SendBigInquiry(new ExecutionReport()).Body);
            var order = new NewOrderSingle();
            dal.Open(order);
            dal.Close(order);
            dal.Cancel(new OrderCancelReplaceRequest());
            Assert.NotNull(dal.ModifyPricingOrders(new NewOrderList()).Body);
            Assert.Equal("YM.ORDERS.T1,YM.ORDERS.T1,YM.ORDERS.T1,YM.ORDERS.T1,YM.P.A100", Topics(requests));
            Assert.Equal((int)OpenCloseType.OPEN, (int)Json(requests[1])["OpenCloseType"]);
            Assert.Equal(OpenCloseType.CLOSE, order.OpenCloseType);

            var got = Capture(dal);
            var pricing = new List<object>();
            dal.OnDALPricingOrder += pricing.Add;
            dal.SubScribeCrossingOrderSvr(new[] { "YM.P.A100", "YM.ORDERS.T1" });
            Publish("CrossSvr", "YM.P.A100", "{}");
            Publish("CrossSvr", "YM.ORDERS.T1", "{}");
            Assert.IsType<ListStatus>(Body(pricing.Single()));
            Assert.IsType<ExecutionReport>(Body(got[1]));
        }

        [Fact]
        public void Job15_OpenClosePushes()
        {
            var dal = new OpenCloseSvrDALServer { SvrId = "OpenCloseSvr" };
            var got = Capture(dal);
            dal.SubScribeOpenClose(new[] { "YM.OC" });
            Publish("OpenCloseSvr", "YM.OC", "{}");
            Assert.IsType<YmOpenClose>(Body(got.Single()));
        }

        [Fact]
        public void Job16_CustomerAndAccountInfo()
        {
            var requests = Serve("CustSvr", r => (string)Json(r)["CustNo"] == "C1" ? "{\"Code\":\"0000\",\"Data\":{}}" : "{\"Code\":\"0404\",\"Data\":{}}");
            var dal = new CustInfoDALServer { SvrId = "CustSvr" };
            Assert.NotNull(dal.RequestCustInfoData("C1", "B1"));
            Assert.Null(dal.RequestCustInfoData("C2", "B1"));
            Assert.NotNull(dal.RequestAcctInfoData("C1", "B1"));
            Assert.Null(dal.RequestAcctInfoData("C2", "B1"));
            Assert.Equal("Cust,Cust,Acct,Acct", string.Join(",", requests.Select(r => (string)Json(r)["ReqType"])));
            Serve("CustSvr", Paras);
            Assert.NotNull(dal.ReqCustInfo(new CustInfoRequest()).Body);
        }

        [Fact]
        public void Job17_ExternalMoneyInAndOut()
        {
            var requests = Echo("CustSvr");
            var dal = new CustInfoDALServer { SvrId = "CustSvr" };
            Assert.NotNull(dal.ReqMoneyInout(new MoneyInoutRequest()).Body);
            Assert.NotNull(dal.ReqYSMoneyInout(new MoneyInoutRequest()).Body);
            Assert.NotNull(dal.ReqCustInfoBank(new CustInfoRequest()).Body);
            Assert.NotNull(dal.ReqInResult(new MoneyInRequest()).Body);
            Assert.NotNull(dal.ReqOutResult(new MoneyOutRequest()).Body);
            Assert.NotNull(dal.ReqMarginIn(new MarginInRequest()).Body);
            Assert.NotNull(dal.ReqMarginOut(new MarginOutRequest()).Body);
            Assert.NotNull(dal.ReqStatusInfo(new StatusQueryRequest()).Body);
            Assert.Equal(8, requests.Count(r => r.Destination == "ATS.EXTERNALINTERFACE.MONEYINOUT"));
        }

        [Fact]
        public void Job18_DealMatchingGivesTheStatusCode()
        {
            Serve("DealSvr", r => JsonConvert.SerializeObject(new { Code = Json(r)["deal"] + "@" + r.Destination.Split('.').Last() }));
            var dal = new DealMatchInfoDALServer { SvrId = "DealSvr" };
            Assert.Equal("D1@LERDEALMATCH", dal.RequestDealMatchInfo("{\"deal\":\"D1\"}"));
            Assert.Equal("D2@PARTIALMATCH", dal.RequestPartialMatchInfo("{\"deal\":\"D2\"}"));
            Assert.Equal("D3@WITHDRAW", dal.RequestWithDrawMatchInfo("{\"deal\":\"D3\"}"));
        }

        [Fact]
        public void Job19_PositionBroadcastsDecodeTheFeed()
        {
            var dal = new DisPositionDALServer { SvrId = "PosSvr" };
            var got = Capture(dal);
            dal.SubScribePricing(new[] { "POS" });
            Publish("PosSvr", "POS", MsgHelper.Serializer(new LoanfoldposVO(), MsgSerializerType.ATSFEED), "ATSFEED");
            Publish("PosSvr", "POS", "{}", "JSON");
            Assert.IsType<LoanfoldposVO>(Body(got[0]));
            Assert.Null(Body(got[1]));
        }

        [Fact]
        public void Job20_GarlaLinSettlementTasks()
        {
            var requests = Echo("GarlaSvr");
            var dal = new GarlaLinSvrDALServer { SvrId = "GarlaSvr" };
            Assert.IsType<Back>(dal.Operation(new StlTask()).Body);
            Assert.Equal("YM.Y.S.T", requests.Single().Destination);

            var got = Capture(dal);
            dal.SubScribeSettlementSvr(new[] { "YM.Y.S.C" });
            Publish("GarlaSvr", "YM.Y.S.C", "{}");
            Assert.IsType<YeeStlTaskControl>(Body(got.Single()));
        }

        [Fact]
        public void Job21_MarginRequests()
        {
            var margin = Echo("MarginSvr");
            var cash = Echo("CashSvr");
            var dal = new MarginSvrDALServer { SvrId = "MarginSvr" };
            Assert.NotNull(dal.reqQuotaBalance(new ResqClientaccountbalance()).Body);
            dal.reqClientBalance(new ResqClientaccountbalance());
            dal.reqYgPosting(new YgPostingReqest());
            dal.ReqMarginTrial(new YgMarginTrialRequest());
            dal.SendExCredit(new YgClientFxPara());
            dal.ReqAccountConvert(new YgAccountConvertRequest());
            dal.ASystemIOMoney(new InOutMoneyRequest());
            Assert.NotNull(dal.ModifyInventory(new YmInventory()).Body);
            Assert.NotNull(dal.ModifyPosting(new Dictionary<string, object>()).Body);
            Assert.Equal("YG.ACCOUNTBALANCE,YG.CLIENTACCOUNTBALANCE,YG.POSTING,YG.MARGINTRIAL,YG.FXEXCREDIT,YG.ACCOUNTCONVERT,YG.CASH,YM.INVENTORY.T1", Topics(margin));
            Assert.Equal("YM.POSTINGMNU", cash.Single().Destination);
        }

        [Fact]
        public void Job22_MarginPushesReachTheirEvents()
        {
            var dal = new MarginSvrDALServer { SvrId = "MarginPushSvr" };
            var got = Capture(dal);
            var inventory = new List<object>();
            var limits = new List<YgLimitInfo>();
            var balances = new List<List<YgCaBalanceInfo>>();
            dal.OnDALInventory += inventory.Add;
            dal.OnLimitInfo += limits.Add;
            dal.OnCaBalanceInfo += balances.Add;
            string[] topics = { "YM.INVENTORY.T1", "YG.ACCOUNTBALANCE.A1", "YG.CLIENTACCOUNTBALANCE.A1", "YM.MARGIN.A1" };
            dal.SubScribeMargin(topics);
            Publish("MarginPushSvr", topics[0], "{}");
            Publish("MarginPushSvr", topics[1], "{}");
            Publish("MarginPushSvr", topics[2], "[{},{}]");
            Publish("MarginPushSvr", topics[3], "{}");
            Assert.IsType<YmStock>(Body(inventory.Single()));
            Assert.Single(limits);
            Assert.Equal(2, balances.Single().Count);
            Assert.IsType<YmMargin>(Body(got[3]));
        }

        [Fact]
        public void Job23_RateModifiersForOwnAndOtherUsers()
        {
            var requests = Serve("ModSvr", r => "{}");
            var dal = new ModifierDALServer { SvrId = "ModSvr" };
            Assert.IsType<ModifierPo>(dal.reqModifier().Body);
            dal.reqModifierByUser("bob");
            Assert.Equal("ats.yukon.admin.modifiers.trader1.SH,ats.yukon.admin.modifiers.bob.SH", Topics(requests));

            var own = new List<object>();
            var others = new List<object>();
            dal.DALModifier += own.Add;
            dal.DALModifier2 += others.Add;
            dal.SubScribeModifier(new[] { "ats.yukon.admin.modifiers.trader1.SH", "ats.yukon.admin.modifiers.bob.SH" });
            Publish("ModSvr", "ats.yukon.admin.modifiers.trader1.SH", "[{}]");
            Publish("ModSvr", "ats.yukon.admin.modifiers.bob.SH", "[{},{}]");
            Assert.Single((List<RateModifier>)Body(own.Single()));
            Assert.Equal(2, ((List<RateModifier>)Body(others.Single())).Count);
        }
    }
}
