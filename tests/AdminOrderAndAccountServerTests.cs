/*
 * Runs the DAL service classes against the in-process bus. Request tests connect a service with
 * Echo or Serve, both of which return the list of requests it received. They then call DAL methods
 * and check the reply body, the topics asked in order and chosen message fields. Set marks a
 * request with Id and Get reads it back, so an equal Id shows that the request's content travelled
 * there and back. Push tests subscribe through the DAL, publish on the bus and check what Capture
 * or the DAL's own events collected, including that nothing arrives after an unsubscribe.
 */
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
    /// Admin, access control, order, cash, customer and margin services, each through its DAL class on
    /// the stand-in bus.
    /// </summary>
    public class AdminOrderAndAccountServerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so sign-in runs before every test. Topics
        /// below that contain trader1 come from this signed-in state, since calls such as
        /// reqModifier take no user.
        /// </summary>
        public AdminOrderAndAccountServerTests()
        {
            SignIn();
        }

        [Fact]
        public void FeedStatusPushIsUnzippedToFixFS()
        {
            var dal = new FeedStatusMonitorDALService();
            var got = Capture(dal);
            dal.SubScribe("FeedSvr", new[] { "FEED.STATUS" });
            Publish("FeedSvr", "FEED.STATUS", Pushed, gzip: true);
            Assert.Equal(Id, Get(Assert.IsType<FixFS>(Body(got.Single()))));
        }

        [Fact]
        public void ServiceBatchLogAndPnlGoToServiceBatch()
        {
            var requests = Echo("ServiceBatch");
            var dal = new ManualServiceBatchDALServer();
            Assert.Equal(Id, Get(dal.ReqServiceBatch(Set(new ManualServiceBatchRequest())).Body));
            Assert.Equal(Id, Get(dal.CallLog(Set(new ServiceLogReq())).Body));
            var pnl = dal.ReqRealizedPnl(Set(new RealizedPnlReq()));
            Assert.Equal("0000", pnl.Header.Code);
            Assert.Equal(Id, Get(pnl.Body));
            Assert.Equal("ats.pingo.batch,ats.pingo.servicelog,ats.pingo.realizedpnl", Topics(requests));
            Carried(requests);
        }

        [Fact]
        public void SystemAlertPushIsUnzippedToOfrWninfTbl()
        {
            var dal = new SystemAlertDALService();
            var got = Capture(dal);
            dal.SubScribe("AlertSvr", new[] { "ALERT" });
            Publish("AlertSvr", "ALERT", Pushed, gzip: true);
            Assert.Equal(Id, Get(Assert.IsType<OfrWninfTbl>(Body(got.Single()))));
        }

        [Fact]
        public void SystemMessagesAreSearchedUpdatedAndPushed()
        {
            var requests = Echo("AdminSvr");
            var dal = new SystemMsgDALServer();
            Assert.Equal(Id, Get(dal.SearchSystemMsg(Set(new SystemMessageReq())).Body));
            Assert.Equal(Id, Get(dal.UpdateSystemMsg(Set(new SystemMessageReq())).Body));
            Assert.Equal(Id, Get(dal.BatchUpdateSystemMsg(Set(new TBatchMsgReq())).Body));
            Assert.Equal("pingo.a.s,pingo.a.u,pingo.a.u", Topics(requests));
            Carried(requests);

            // Each subscription is tested by a push, then an unsubscribe, then a push of "{}".
            // Exactly 2 captured messages, all carrying Id, prove that the "{}" pushes sent after
            // each unsubscribe were never delivered.
            var got = Capture(dal);
            dal.SubScribeAdmin();
            Publish("AdminSvr", "pingo.sysMessage.all", Pushed);
            dal.UnSubScribeAdmin();
            Publish("AdminSvr", "pingo.sysMessage.all", "{}");
            dal.SubScribe();
            Publish("AdminSvr", "pingo.sysMessage.trader1", Pushed);
            dal.UnSubScribe();
            Publish("AdminSvr", "pingo.sysMessage.trader1", "{}");
            Assert.Equal(2, got.Count);
            Assert.All(got, o => Assert.Equal(Id, Get(Assert.IsType<TTbookSystemMessage>(Body(o)))));
        }

        [Fact]
        public void CalendarAnswersAreCachedAndDatesAsked()
        {
            // The calendar topic answers with Code "T" plus the requested term, so term 1M gives
            // "T1M". Every other topic echoes its PARAS back.
            var requests = Serve("AdminSvr", r => r.Destination == "pingo.calendar"
                ? JsonConvert.SerializeObject(new { Code = "T" + Json(r)["term"], id = Json(r)["id"] })
                : Paras(r));
            var dal = new AdminSvrDALServer();
            Assert.NotNull(dal.CallSimTradeDate());
            var date = dal.AdvanceDate(Set(new CalendarReq { term = "1M" }));
            Assert.Equal("T1M", date.Code);
            Assert.Equal(Id, Get(date));
            // A second AdvanceDate with the same term still gives "T1M". The topic list holds only
            // one pingo.calendar request, so this answer comes from the DAL's cache.
            Assert.Equal("T1M", dal.AdvanceDate(Set(new CalendarReq { term = "1M" })).Code);
            // An empty term gives 0010 with no request at all, since no further calendar topic
            // appears in the list.
            Assert.Equal("0010", dal.AdvanceDate(new CalendarReq { term = "" }).Code);
            Assert.NotNull(dal.BatchAdvanceDate(new List<BatchCalendarReq> { new BatchCalendarReq() }));
            Assert.Equal(Id, Get(dal.IsHoliday(Set(new HolidayReq()))));
            dal.GetMaturityDate(new MaturityDateReq());
            dal.GetSettlementDateByMaturityDate(new MaturityDateReq());
            // In call order: trade date, the one calendar request, the batch on
            // pingo.maturitydate, the holiday check, then the two date lookups. Both lookups share
            // pingo.getDate, so requests[4] and [5] are told apart only by their action field.
            Assert.Equal("pom.tradedate,pingo.calendar,pingo.maturitydate,pingo.isholiday,pingo.getDate,pingo.getDate", Topics(requests));
            Assert.Equal("getMaturityDate", (string)Json(requests[4])["action"]);
            Assert.Equal("getSettlementDateByMaturityDate", (string)Json(requests[5])["action"]);
        }

        [Fact]
        public void UrgentNoticeIsRaisedThroughDALAdminOrder()
        {
            var dal = new AdminSvrDALServer();
            var orders = new List<object>();
            // Both the admin subscription and the user subscription must raise DALAdminOrder,
            // giving two orders. The first body must be a YmAnnouncement with Id.
            dal.DALAdminOrder += orders.Add;
            var got = Capture(dal);
            dal.SubScribeAdmin(new[] { "pingo.urgent" });
            dal.SubScribe(new[] { "pingo.urgent2" });
            Publish("AdminSvr", "pingo.urgent", Pushed);
            Publish("AdminSvr", "pingo.urgent2", "{}");
            Assert.Equal(2, orders.Count);
            Assert.Equal(Id, Get(Assert.IsType<YmAnnouncement>(Body(orders[0]))));
            // got[1] is the capture of the second push. Its header must carry this send time.
            Assert.Equal("20261214 09:30:00", ((AtsMsg<object>)got[1]).Header.SendTime);
        }

        [Fact]
        public void AccessControlStatusFollowsBusListAndEvents()
        {
            var dal = new AcsDALServer { SvrId = "AcsSvr", Topic = "ACS.SERVERS" };
            var got = Capture(dal);
            // Initialize and Load come before the push, and the bus list is parsed only after
            // that. "PriceSvr||OrderSvr" splits on "||" into two ServerStatus entries, in order.
            dal.Initialize();
            dal.Load();
            Publish("AcsSvr", "ACS.SERVERS", "PriceSvr||OrderSvr");
            var servers = (List<ServerStatus>)Body(got.Single());
            Assert.Equal(new[] { "PriceSvr", "OrderSvr" }, servers.Select(s => s.ServerName));
            // Cleared so that the event checks below count from zero.
            got.Clear();

            // The bus connect and close, three OnEvent codes and one OnEventACS call make six
            // triggers. The expected sequence has five statuses, so one trigger adds nothing.
            MQIIIManager.Instance.Connect("AcsBus", r => null);
            MQIIIManager.Instance.Close("AcsBus");
            dal.OnEvent(7);
            dal.OnEvent(2);
            dal.OnEvent(5);
            dal.OnEventACS(Status.Faile);
            Assert.Equal(new[] { Status.Sucess, Status.Faile, Status.Sucess, Status.Faile, Status.Faile },
                got.Select(o => ((ServerStatus)Body(o)).Status));

            // After UnLoad, the list push must not be handled, so the count stays at 5.
            dal.UnLoad();
            Publish("AcsSvr", "ACS.SERVERS", "PriceSvr");
            Assert.Equal(5, got.Count);
        }

        [Fact]
        public void RfqGoesToTickTopicAndSnapshotsArePushed()
        {
            // The service replies with the count of the JSON array found in PARAS and the id of
            // its first item. The list of one request is sent as one array.
            var requests = Serve("ApsSvr", r => JsonConvert.SerializeObject(new { count = JArray.Parse(Paras(r)).Count, id = JArray.Parse(Paras(r))[0]["id"] }));
            var dal = new APSDALServer { SvrId = "ApsSvr", MsgSerializerType = MsgSerializerType.JSON };
            Assert.Equal(Id, Get(dal.RFQ(new List<Rn.MarketDataRequest> { Set(new Rn.MarketDataRequest()) }).Body));
            var sent = requests.Single();
            Assert.Equal("rn.aps.tick", sent.Destination);
            // Per the message tags, field 4 is MSGTYPE and field 13 is FIXPROPERTIESTYPE. The JSON
            // serializer set on the DAL shows up in field 4.
            Assert.Equal("JSON", sent.MessageBody.getString(4));
            Assert.Equal("WV", sent.MessageBody.getString(13));

            var got = Capture(dal);
            dal.SubScribeAPS(new[] { "rn.aps.md" });
            Publish("ApsSvr", "rn.aps.md", Pushed);
            Assert.Equal(Id, Get(Assert.IsType<Rn.MarketDataSnapshotFullRefresh>(Body(got.Single()))));
        }

        [Fact]
        public void AlgoOrdersAndTheirReportsAndRejects()
        {
            var requests = Echo("AlgoSvr");
            var dal = new ALGODALServer { SvrId = "AlgoSvr" };
            dal.Open(Set(new Rn.NewOrderSingle()));
            dal.Replace(Set(new Rn.NewOrderSingle()));
            Assert.Equal(Id, Get(dal.Cancel(Set(new Rn.NewOrderSingle())).Body));
            Assert.Equal("rn.algo.o.n,rn.algo.o.r,rn.algo.o.c", Topics(requests));
            Carried(requests);

            var got = Capture(dal);
            var rejects = new List<object>();
            dal.OnDALOrderCancelReject += rejects.Add;
            // The three order-report topics get the same payload. Their reports must still carry
            // MsgType s, v and e, so the type follows the topic. The rn.algo.c push goes only to
            // the cancel-reject event.
            dal.SubScribeALGO(new[] { "rn.algo.s.1", "rn.algo.v.1", "rn.algo.e.1", "rn.algo.c" });
            foreach (string topic in new[] { "rn.algo.s.1", "rn.algo.v.1", "rn.algo.e.1" })
                Publish("AlgoSvr", topic, Pushed);
            Publish("AlgoSvr", "rn.algo.c", Pushed);
            Assert.Equal(new[] { "s", "v", "e" }, got.Take(3).Select(o => ((Rn.ExecutionReport)Body(o)).StandardHeader.MsgType));
            Assert.Equal(Id, Get(Body(got[0])));
            Assert.Equal(Id, Get(Assert.IsType<Rn.OrderCancelReject>(Body(rejects.Single()))));
        }

        [Fact]
        public void BilateralNegotiationRequestsAndRoutedPushes()
        {
            var requests = Echo("BilSvr");
            var dal = new BilateralOrderSvrDALServer { SvrId = "BilSvr" };
            Assert.Equal(Id, Get(Assert.IsType<QuoteStatusReport>(dal.commonReq(Set(new QuoteStatusReport())).Body)));
            dal.submit(Set(new QuoteRequest()));
            dal.submitUpdate(Set(new ExecutionReport()));
            Assert.Equal(Id, Get(Assert.IsType<Quote>(dal.replyPrice(Set(new Quote())).Body)));
            dal.acceptDeal(Set(new QuoteResponse()));
            dal.confirmDeal(Set(new QuoteStatusReport()));
            dal.OrderWithDraw(Set(new QuoteStatusReport()));
            dal.TakerReject(Set(new QuoteStatusReport()));
            dal.MakerReject(Set(new QuoteStatusReport()));
            dal.submitInput(Set(new QuoteRequest()));
            Carried(requests);
            // Nine calls go to the order topic. submitInput, the last call, goes to the manual
            // topic instead.
            Assert.Equal(string.Join(",", Enumerable.Repeat("YK.ORDER.S1", 9)) + ",YK.ORDERMNU", Topics(requests));
            // The field 13 type of each request, in call order. Several calls share the same code.
            Assert.Equal("AI,R,8,S,AJ,AI,AI,AI,AI,R", string.Join(",", requests.Select(r => r.MessageBody.getString(13))));

            var orders = new List<object>();
            dal.DALBilOrder += orders.Add;
            dal.SubScribeBilateralOrderSvr(new[] { "YK.PUSH" });
            // Each push is serialized from a different type. DALBilOrder must receive five as
            // their own types and the NewOrderList as plain BaseBusiness, all keeping Id.
            foreach (BaseBusiness push in new BaseBusiness[] { new QuoteStatusReport(), new QuoteRequest(), new Quote(), new QuoteResponse(), new ExecutionReport(), new NewOrderList() })
                Publish("BilSvr", "YK.PUSH", JsonConvert.SerializeObject(Set(push)));
            Assert.Equal(new[] { typeof(QuoteStatusReport), typeof(QuoteRequest), typeof(Quote), typeof(QuoteResponse), typeof(ExecutionReport), typeof(BaseBusiness) },
                orders.Select(o => Body(o).GetType()));
            Assert.All(orders, o => Assert.Equal(Id, Get(Body(o))));
        }

        [Fact]
        public void ManualBilateralPushesAreRouted()
        {
            var dal = new BilateralOrderMnuSvrDALServer { SvrId = "BilMnuSvr" };
            var orders = new List<object>();
            dal.DALBilOrder += orders.Add;
            dal.SubScribeBilateralOrderSvr(new[] { "YK.MNU" });
            // The manual DAL routes a QuoteResponse push to the same DALBilOrder event.
            Publish("BilMnuSvr", "YK.MNU", JsonConvert.SerializeObject(Set(new QuoteResponse())));
            Assert.Equal(Id, Get(Assert.IsType<QuoteResponse>(Body(orders.Single()))));
        }

        [Fact]
        public void CashPostingsGoToCashSvr()
        {
            var requests = Echo("CashSvr");
            var dal = new CashSvrDALServer();
            // A model posting goes to YM.BKCASH. The dictionary form goes to YM.POSTINGMNU, and a
            // batch to YM.POSTINGBATCH.
            Assert.Equal(Id, Get(dal.ModifyPosting(Set(new CashData())).Body));
            Assert.NotNull(dal.ModifyPosting(new Dictionary<string, object> { { "amount", 5 } }).Body);
            Assert.NotNull(dal.BatchPosting(new Dictionary<string, object>()).Body);
            Assert.Equal("YM.BKCASH,YM.POSTINGMNU,YM.POSTINGBATCH", Topics(requests));
            // The dictionary is sent as JSON, so amount 5 arrives as a number.
            Assert.Equal(5, (int)Json(requests[1])["amount"]);
            // Only the first request was built with Set; the dictionary requests carry no Id.
            Carried(requests.Take(1));
        }

        [Fact]
        public void BankSigningGoesToCCBSvrAndExecutionToSvrId()
        {
            // The signing calls reach CCBSvr even though the DAL's SvrId is CcbExec. Only
            // Execution uses SvrId, with the topic given to it.
            var signing = Echo("CCBSvr");
            var execution = Echo("CcbExec");
            var dal = new CCBSvrDALServer { SvrId = "CcbExec" };
            Assert.Equal(Id, Get(dal.SignLoadRequest(Set(new Ats.Model.CCBSvr.SignLoadRequest())).Body));
            dal.SignCtlRequest(Set(new Ats.Model.CCBSvr.SignCtlRequest()));
            dal.SignDealRequest(Set(new Ats.Model.CCBSvr.SignRequest()));
            dal.SignRefRequest(Set(new Ats.Model.CCBSvr.SignRequest()));
            Assert.Equal(Id, Get(dal.SecretKeySync(Set(new Ats.Model.CCBSvr.SignRequest())).Body));
            Carried(signing);
            Assert.NotNull(dal.Execution("YM.CCBSVR.EXEC", new { order = 1 }).Body);
            Assert.Equal("YM.CCBSVR.SIGNCTLQRY,YM.CCBSVR.SIGNCTL,YM.CCBSVR.SIGN,YM.CCBSVR.SIGNQRY,YM.CCBSVR.SYNCKEY", Topics(signing));
            Assert.Equal("YM.CCBSVR.EXEC", execution.Single().Destination);
        }

        [Fact]
        public void CrossingOrdersAndTheirPushes()
        {
            var requests = Echo("CrossSvr");
            var dal = new CrossingOrderSvrDALServer { SvrId = "CrossSvr" };
            Assert.Equal(Id, Get(Assert.IsType<ExecutionReport>(dal.SendBigInquiry(Set(new ExecutionReport())).Body)));
            var order = Set(new NewOrderSingle());
            dal.Open(order);
            dal.Close(order);
            dal.Cancel(Set(new OrderCancelReplaceRequest()));
            Assert.Equal(Id, Get(dal.ModifyPricingOrders(Set(new NewOrderList())).Body));
            // The first four calls share the order topic and the pricing change goes to its own
            // topic. Field 13 reads 8, D, D, G, E in call order.
            Assert.Equal("YM.ORDERS.T1,YM.ORDERS.T1,YM.ORDERS.T1,YM.ORDERS.T1,YM.P.A100", Topics(requests));
            Assert.Equal("8,D,D,G,E", string.Join(",", requests.Select(r => r.MessageBody.getString(13))));
            Carried(requests);
            // requests[1] is the Open request and holds OPEN. After Close, the same order object
            // holds CLOSE, so the request was serialized when it was sent and the order was
            // changed in place.
            Assert.Equal((int)OpenCloseType.OPEN, (int)Json(requests[1])["OpenCloseType"]);
            Assert.Equal(OpenCloseType.CLOSE, order.OpenCloseType);

            var got = Capture(dal);
            var pricing = new List<object>();
            dal.OnDALPricingOrder += pricing.Add;
            dal.SubScribeCrossingOrderSvr(new[] { "YM.P.A100", "YM.ORDERS.T1" });
            Publish("CrossSvr", "YM.P.A100", Pushed);
            Publish("CrossSvr", "YM.ORDERS.T1", Pushed);
            // The pricing push reaches OnDALPricingOrder as a ListStatus. The order push is the
            // second captured message and must be an ExecutionReport.
            Assert.Equal(Id, Get(Assert.IsType<ListStatus>(Body(pricing.Single()))));
            Assert.Equal(Id, Get(Assert.IsType<ExecutionReport>(Body(got[1]))));
        }

        [Fact]
        public void OpenClosePushes()
        {
            var dal = new OpenCloseSvrDALServer { SvrId = "OpenCloseSvr" };
            var got = Capture(dal);
            dal.SubScribeOpenClose(new[] { "YM.OC" });
            // A push on the subscribed topic must come out as a YmOpenClose with Id.
            Publish("OpenCloseSvr", "YM.OC", Pushed);
            Assert.Equal(Id, Get(Assert.IsType<YmOpenClose>(Body(got.Single()))));
        }

        [Fact]
        public void CustomerAndAccountInfo()
        {
            // For CustNo C1 the service answers Code 0000 with the pushed data, and for any other
            // CustNo it answers 0404.
            var requests = Serve("CustSvr", r => (string)Json(r)["CustNo"] == "C1" ? "{\"Code\":\"0000\",\"Data\":" + Pushed + "}" : "{\"Code\":\"0404\",\"Data\":{}}");
            var dal = new CustInfoDALServer { SvrId = "CustSvr" };
            Assert.Equal(Id, Get(dal.RequestCustInfoData("C1", "B1")));
            // A non-0000 Code makes the lookup return null rather than empty data, for customers
            // and for accounts alike.
            Assert.Null(dal.RequestCustInfoData("C2", "B1"));
            Assert.Equal(Id, Get(dal.RequestAcctInfoData("C1", "B1")));
            Assert.Null(dal.RequestAcctInfoData("C2", "B1"));
            // Each lookup sends a ReqType, Cust or Acct, which tells the two kinds apart on the
            // shared service.
            Assert.Equal("Cust,Cust,Acct,Acct", string.Join(",", requests.Select(r => (string)Json(r)["ReqType"])));
            // Connecting the same service id again replaces the earlier answer function, so this
            // reply just echoes PARAS.
            Serve("CustSvr", Paras);
            Assert.Equal(Id, Get(dal.ReqCustInfo(Set(new CustInfoRequest())).Body));
        }

        [Fact]
        public void ExternalMoneyInAndOut()
        {
            var requests = Echo("CustSvr");
            var dal = new CustInfoDALServer { SvrId = "CustSvr" };
            Assert.Equal(Id, Get(dal.ReqMoneyInout(Set(new MoneyInoutRequest())).Body));
            Assert.Equal(Id, Get(dal.ReqYSMoneyInout(Set(new MoneyInoutRequest())).Body));
            Assert.Equal(Id, Get(dal.ReqCustInfoBank(Set(new CustInfoRequest())).Body));
            Assert.Equal(Id, Get(dal.ReqInResult(Set(new MoneyInRequest())).Body));
            Assert.Equal(Id, Get(dal.ReqOutResult(Set(new MoneyOutRequest())).Body));
            Assert.Equal(Id, Get(dal.ReqMarginIn(Set(new MarginInRequest())).Body));
            Assert.Equal(Id, Get(dal.ReqMarginOut(Set(new MarginOutRequest())).Body));
            Assert.Equal(Id, Get(dal.ReqStatusInfo(Set(new StatusQueryRequest())).Body));
            // All eight calls share one destination, so the request body alone tells the service
            // which operation is meant.
            Assert.Equal(8, requests.Count(r => r.Destination == "ATS.EXTERNALINTERFACE.MONEYINOUT"));
            Carried(requests);
        }

        [Fact]
        public void DealMatchingGivesTheStatusCode()
        {
            // The reply Code joins the deal field with the last segment of the request topic. For
            // deal D1 asked on a topic ending LERDEALMATCH, the result is "D1@LERDEALMATCH".
            Serve("DealSvr", r => JsonConvert.SerializeObject(new { Code = Json(r)["deal"] + "@" + r.Destination.Split('.').Last() }));
            var dal = new DealMatchInfoDALServer { SvrId = "DealSvr" };
            Assert.Equal("D1@LERDEALMATCH", dal.RequestDealMatchInfo("{\"deal\":\"D1\"}"));
            Assert.Equal("D2@PARTIALMATCH", dal.RequestPartialMatchInfo("{\"deal\":\"D2\"}"));
            Assert.Equal("D3@WITHDRAW", dal.RequestWithDrawMatchInfo("{\"deal\":\"D3\"}"));
        }

        [Fact]
        public void PositionBroadcastsDecodeTheFeed()
        {
            var dal = new DisPositionDALServer { SvrId = "PosSvr" };
            var got = Capture(dal);
            dal.SubScribePricing(new[] { "POS" });
            // The format string given with each push decides the decoding. An ATSFEED-encoded
            // LoanfoldposVO is decoded, while a JSON-tagged "{}" gives a null body.
            Publish("PosSvr", "POS", MsgHelper.Serializer(Set(new LoanfoldposVO()), MsgSerializerType.ATSFEED), "ATSFEED");
            Publish("PosSvr", "POS", "{}", "JSON");
            Assert.Equal(Id, Get(Assert.IsType<LoanfoldposVO>(Body(got[0]))));
            Assert.Null(Body(got[1]));
        }

        [Fact]
        public void GarlaLinSettlementTasks()
        {
            var requests = Echo("GarlaSvr");
            var dal = new GarlaLinSvrDALServer { SvrId = "GarlaSvr" };
            // The task reply must be typed as Back and carry Id. It is sent on a single task
            // topic.
            Assert.Equal(Id, Get(Assert.IsType<Back>(dal.Operation(Set(new StlTask())).Body)));
            Assert.Equal("YM.Y.S.T", requests.Single().Destination);
            Carried(requests);

            var got = Capture(dal);
            // The control push must come out as a YmStockControl with Id.
            dal.SubScribeSettlementSvr(new[] { "YM.Y.S.C" });
            Publish("GarlaSvr", "YM.Y.S.C", Pushed);
            Assert.Equal(Id, Get(Assert.IsType<YeeStlTaskControl>(Body(got.Single()))));
        }

        [Fact]
        public void MarginRequests()
        {
            // Every call except ModifyPosting goes to the DAL's SvrId. ModifyPosting is sent to
            // CashSvr on YM.POSTINGMNU whatever SvrId is.
            var margin = Echo("MarginSvr");
            var cash = Echo("CashSvr");
            var dal = new MarginSvrDALServer { SvrId = "MarginSvr" };
            Assert.Equal(Id, Get(dal.reqQuotaBalance(Set(new ResqClientaccountbalance())).Body));
            dal.reqClientBalance(Set(new ResqClientaccountbalance()));
            dal.reqYgPosting(Set(new YgPostingReqest()));
            dal.ReqMarginTrial(Set(new YgMarginTrialRequest()));
            dal.SendExCredit(Set(new YgClientFxPara()));
            dal.ReqAccountConvert(Set(new YgAccountConvertRequest()));
            dal.ASystemIOMoney(Set(new InOutMoneyRequest()));
            Assert.Equal(Id, Get(dal.ModifyInventory(Set(new YmInventory())).Body));
            Carried(margin);
            Assert.NotNull(dal.ModifyPosting(new Dictionary<string, object>()).Body);
            // The margin topics in call order. Only the inventory topic carries the T1 suffix.
            Assert.Equal("YG.ACCOUNTBALANCE,YG.CLIENTACCOUNTBALANCE,YG.POSTING,YG.MARGINTRIAL,YG.FXEXCREDIT,YG.ACCOUNTCONVERT,YG.CASH,YM.INVENTORY.T1", Topics(margin));
            Assert.Equal("YM.POSTINGMNU", cash.Single().Destination);
        }

        [Fact]
        public void MarginPushesReachTheirEvents()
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
            // The inventory push must fire OnDALInventory and the account balance push
            // OnLimitInfo.
            Publish("MarginPushSvr", topics[0], Pushed);
            Publish("MarginPushSvr", topics[1], Pushed);
            // The client balance push is a two-item array, so OnCaBalanceInfo receives one list of
            // two, with the first item carrying Id.
            Publish("MarginPushSvr", topics[2], "[" + Pushed + ",{}]");
            Publish("MarginPushSvr", topics[3], Pushed);
            Assert.Equal(Id, Get(Assert.IsType<YmStock>(Body(inventory.Single()))));
            Assert.Equal(Id, Get(limits.Single()));
            Assert.Equal(2, balances.Single().Count);
            Assert.Equal(Id, Get(balances.Single()[0]));
            // got[3] shows that each of the four pushes is also captured, the margin push last.
            Assert.Equal(Id, Get(Assert.IsType<YmMargin>(Body(got[3]))));
        }

        [Fact]
        public void RateModifiersForOwnAndOtherUsers()
        {
            // The service answers every request with the same payload, so both calls get a reply.
            var requests = Serve("ModSvr", r => Pushed);
            var dal = new ModifierDALServer { SvrId = "ModSvr" };
            Assert.Equal(Id, Get(Assert.IsType<ModifierPo>(dal.reqModifier().Body)));
            dal.reqModifierByUser("bob");
            // reqModifier builds its topic from the signed-in user and reqModifierByUser from the
            // name given, each with an SH suffix.
            Assert.Equal("ats.yukon.admin.modifiers.trader1.SH,ats.yukon.admin.modifiers.bob.SH", Topics(requests));

            var own = new List<object>();
            var others = new List<object>();
            dal.DALModifier += own.Add;
            dal.DALModifier2 += others.Add;
            dal.SubScribeModifier(new[] { "ats.yukon.admin.modifiers.trader1.SH", "ats.yukon.admin.modifiers.bob.SH" });
            // A push on the signed-in user's topic goes to DALModifier, and one on another user's
            // topic to DALModifier2. The two-item array yields a list of two.
            Publish("ModSvr", "ats.yukon.admin.modifiers.trader1.SH", "[" + Pushed + "]");
            Publish("ModSvr", "ats.yukon.admin.modifiers.bob.SH", "[{},{}]");
            Assert.Equal(Id, Get(Assert.Single((List<RateModifier>)Body(own.Single()))));
            Assert.Equal(2, ((List<RateModifier>)Body(others.Single())).Count);
        }
    }
}
