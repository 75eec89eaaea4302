/*
 * Drives DAL server classes against services registered on MQIIIManager through the Bus helpers,
 * covering both request/reply calls and subscribed pushes. A request test registers a service with
 * Echo, ServeList or Serve and calls DAL methods with models that Set has stamped with the id
 * field. It then checks that the typed reply body carries that id, which topics the requests went
 * to and in what order, and, through Carried, that each request kept the field. A push test hooks
 * OnDALData (or a narrower event) through Capture, subscribes, calls Publish on the topic and
 * inspects what was delivered. Tests share the global sign-in and location, which is why
 * parallelization is off.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ats.DAL.CEDA.OptionSvr;
using Ats.DAL.CEDA.PABSvr;
using Ats.DAL.CEDA.PositionWarningSvr;
using Ats.DAL.CEDA.PPSvr;
using Ats.DAL.CEDA.PriceFeedSvr;
using Ats.DAL.CEDA.Pricing;
using Ats.DAL.CEDA.PricingSvr;
using Ats.DAL.CEDA.QuoteSvr;
using Ats.DAL.CEDA.RateInternal;
using Ats.DAL.CEDA.RiskMonitorSvr;
using Ats.DAL.CEDA.SettlementSvr;
using Ats.DAL.CEDA.StoplosslimitSvr;
using Ats.DAL.CEDA.Validation;
using Ats.Foundation.Common.FxOptionPricing.Model;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Model.Blender;
using Ats.Model.DataManager.PABMainTain;
using Ats.Model.DX.PeSvr;
using Ats.Model.FxoStrategy;
using Ats.Model.MO.Message;
using Ats.Model.OptionBtSvr;
using Ats.Model.OptionPricingModel;
using Ats.Model.Order;
using Ats.Model.Position;
using Ats.Model.PPSvr;
using Ats.Model.Pricing;
using Ats.Model.QuotationAnalysis;
using Ats.Model.QuoteSvr;
using Ats.Model.Settlement;
using Ats.Model.YuKon;
using Atf.MQIII;
using com.adaptiveMQ2.message;
using Newtonsoft.Json;
using Xunit;
using static Ats.DAL.CEDA.Tests.Bus;
using static Ats.Model.MO.MessageDictionary.FieldsEnum;
using OptionModel = Ats.Model.OptionSvr;

namespace Ats.DAL.CEDA.Tests
{
    /// <summary>
    /// Option, bank, pricing, rate, risk, settlement and user-check services, each through its DAL
    /// class on the stand-in bus.
    /// </summary>
    public class PricingRiskAndSettlementServerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so SignIn runs before each one and puts
        /// LOCATION_PARAM back to "SH" after tests that switch it to "BJ". The expected topics
        /// YM.P.A100 and YM.PABCASH.T1 end in the Account and Topic that SignIn sets.
        /// </summary>
        public PricingRiskAndSettlementServerTests()
        {
            SignIn();
        }

        /// <summary>
        /// A service that answers each request with a list holding the request once.
        /// </summary>
        private static List<Message> ServeList(string svrId)
        {
            // Wraps the request payload in brackets, so {"id":"x1"} comes back as [{"id":"x1"}].
            // This is for DAL calls whose reply body is a list, where Assert.Single then expects
            // exactly one element.
            return Serve(svrId, r => "[" + Paras(r) + "]");
        }

        [Fact]
        public void OptionPricing()
        {
            // Echo returns each payload unchanged. The typed body therefore only carries the id if
            // the DAL sent the field and read the reply into the asserted type. Separate server
            // ids keep the request lists apart.
            var pricing = Echo("OptPricingSvr");
            var xs = Echo("OptXsSvr");
            Assert.Equal(Id, Get(Assert.IsType<TrialPricing>(new OptPricingSvrDALServer().CallPricing2(Set(new TrialPricing())).Body)));
            var dal = new OptXsSvrDALServer();
            Assert.Equal(Id, Get(Assert.IsType<StructureDataPo>(dal.CallPricing(Set(new StructureDataPo())).Body)));
            // CallPricingFirst sends a StructureFirstPo but is expected to return a
            // StructureDataPo. Per the topic check below, it shares ATS.OPTXSSVR.PRICING with
            // CallPricing.
            Assert.Equal(Id, Get(Assert.IsType<StructureDataPo>(dal.CallPricingFirst(Set(new StructureFirstPo())).Body)));
            Assert.Equal("ATS.OPTPRICINGSVR.PRICING2", pricing.Single().Destination);
            Assert.Equal("ATS.OPTXSSVR.PRICING,ATS.OPTXSSVR.PRICING", Topics(xs));
            // Carried parses every request from both servers and checks that its JSON, or the
            // first item of its list, has id x1.
            Carried(pricing.Concat(xs));
        }

        [Fact]
        public void OptionBackTests()
        {
            var requests = Echo("OptionBtSvr");
            var dal = new OptionBtSvrDALService();
            Assert.Equal(Id, Get(dal.CallSettingQuery(Set(new RequestSettingQuery())).Body));
            // Operation is set to "Query" here, yet the check below expects "Update" on the second
            // request, so CallSettingUpdate is expected to set Operation itself before sending.
            Assert.Equal(Id, Get(dal.CallSettingUpdate(Set(new RequestSettingUpdate { Operation = "Query" })).Body));
            Assert.Equal(Id, Get(Assert.IsType<OptionCTRLModel>(dal.CallCTRL(Set(new OptionCTRLModel())).Body)));
            Assert.Equal(Id, Get(dal.CallBtResult(Set(new RequestBtResult())).Body));
            Assert.Equal(Id, Get(dal.CallBtResultData(Set(new RequestBtResultData())).Body));
            Carried(requests);
            Assert.Equal("ATS.OPTIONBTSVR.SETTING,ATS.OPTIONBTSVR.SETTING,ATS.OPTIONBTSVR.CTRL,ATS.OPTIONBTSVR.BTRESULT,ATS.OPTIONBTSVR.BTRESULTDATA", Topics(requests));
            // Take(2) picks the two SETTING requests, from CallSettingQuery and then
            // CallSettingUpdate, and reads their Operation fields in that order.
            Assert.Equal("Query,Update", string.Join(",", requests.Take(2).Select(r => (string)Json(r)["Operation"])));

            var got = Capture(dal);
            dal.SubScribeCTRL();
            Publish("OptionBtSvr", "ATS.OPTIONBTSVR.CTRL", Pushed);
            dal.UnSubScribeCTRL();
            // This push comes after UnSubScribeCTRL, so got.Single() fails if it is still
            // delivered. Only the first push, carrying the id, may arrive.
            Publish("OptionBtSvr", "ATS.OPTIONBTSVR.CTRL", "{}");
            Assert.Equal(Id, Get(Assert.IsType<OptionCTRLModel>(Body(got.Single()))));
        }

        [Fact]
        public void OptionPositions()
        {
            // ServeList is used because ReqOptionSvr's reply body is a list of ResponseOptionSvr.
            var requests = ServeList("OptionSvr");
            var dal = new OptionSvrDALService();
            Assert.Equal(Id, Get(Assert.Single(dal.ReqOptionSvr(Set(new OptionModel.RequestOptionSvr())).Body)));
            Assert.Equal("ATS.OPTIONSVR.OPTIONPOSITION", requests.Single().Destination);

            var got = Capture(dal);
            dal.SubScribe(new[] { "ATS.OPTIONSVR.POSITION", "ATS.ENTITY01.STP.DEALBLOTTER" });
            // A two-item list is pushed, so the delivered body should hold two ResponseOptionSvr:
            // the first with the id, the second empty.
            Publish("OptionSvr", "ATS.OPTIONSVR.POSITION", "[" + Pushed + ",{}]");
            Publish("OptionSvr", "ATS.ENTITY01.STP.DEALBLOTTER", "[{}]");
            Assert.Equal(2, ((List<OptionModel.ResponseOptionSvr>)Body(got[0])).Count);
            Assert.Equal(Id, Get(((List<OptionModel.ResponseOptionSvr>)Body(got[0]))[0]));
            // The DEALBLOTTER topic is subscribed in the same call, but its push is expected to
            // deliver a message with a null body rather than a decoded list.
            Assert.Null(Body(got[1]));
        }

        [Fact]
        public void PabCashAndTraderSignIn()
        {
            // PABCASH requests get a computed balance of 100 plus the sent amount, so 30 gives
            // 130. Every other topic is echoed.
            var requests = Serve("PabSvr", r => r.Destination.StartsWith("YM.PABCASH.")
                ? JsonConvert.SerializeObject(new { balance = 100 + (int)Json(r)["amount"] })
                : Paras(r));
            var dal = new PABServerDALServer { SvrId = "PabSvr" };
            // The expected 130L is a long, the type Json.NET gives whole numbers read into object
            // values of a dictionary body.
            Assert.Equal(130L, dal.reqAmount(new Dictionary<string, object> { { "amount", 30 } }).Body["balance"]);
            Assert.Equal(Id, Get(Assert.IsType<SigInRep>(dal.reqSign(Set(new ReqSign())).Body)));
            // The cash topic ends in T1, the Topic set by SignIn, while the sign-in call goes to a
            // fixed topic.
            Assert.Equal("YM.PABCASH.T1,YM.PABSVR.CHECKINOUT", Topics(requests));
        }

        [Fact]
        public void PositionWarningsForThisLocation()
        {
            // The service answers with Code 0000 and a two-item Data list only when the request's
            // Location is SH. Any other location gets Code 0001 with no Data.
            var requests = Serve("WarnSvr", r => (string)Json(r)["Location"] == "SH" ? "{\"Code\":\"0000\",\"Data\":[" + Pushed + ",{}]}" : "{\"Code\":\"0001\"}");
            var dal = new PositionWarningDALServer { SvrId = "WarnSvr" };
            var initial = dal.RequestInitialData();
            Assert.Equal(2, initial.Count);
            Assert.Equal(Id, Get(initial[0]));
            // With the location now BJ, the same call gets Code 0001. RequestInitialData is
            // expected to return an empty list for it rather than throw.
            Atf.Pingo.Utils.Constants.LocalParams.LOCATION_PARAM = "BJ";
            Assert.Empty(dal.RequestInitialData());
            Assert.Equal("ATS.POSITIONWARNING", requests[0].Destination);

            var got = Capture(dal);
            dal.SubscribePositionWarningSvr(new[] { "ATS.POSITIONWARNING.PUSH" });
            // With gzip: true, Publish stores the payload compressed and sets field 5 to 1, so the
            // DAL has to decompress the push before decoding it.
            Publish("WarnSvr", "ATS.POSITIONWARNING.PUSH", Pushed, gzip: true);
            Assert.Equal(Id, Get(Assert.IsType<PositionMonitorEntity>(Body(got.Single()))));
        }

        [Fact]
        public void BankCardsAndFees()
        {
            var requests = Echo("PPSvr");
            var dal = new PPSvrDALServer { SvrId = "PPSvr" };
            Assert.Equal(Id, Get(Assert.IsType<RespBank>(dal.reqAddCard(Set(new ResqBank())).Body)));
            Assert.Equal(Id, Get(Assert.IsType<RespSelect>(dal.reqSelectCard(Set(new ResqSelect())).Body)));
            // These five calls' return values go unchecked. Only the topic list and Carried below
            // cover them.
            dal.reqAlterCard(Set(new ResqAlter()));
            dal.reqDeleteCard(Set(new ResqDelete()));
            dal.reqIntoGold(Set(new ResqIntoGold()));
            dal.reqGold(Set(new ResqGold()));
            dal.reqApprove(Set(new ResqApprove()));
            Assert.Equal(Id, Get(Assert.IsType<RespFeeAmount>(dal.reqFeeAmount(Set(new ResqFeeAmount())).Body)));
            Assert.Equal(Id, Get(Assert.IsType<YgFeeTrialRequest>(dal.ReqFeeTrial(Set(new YgFeeTrialRequest())).Body)));
            Carried(requests);
            // There are nine topics for nine calls, in call order. reqApprove and reqFeeAmount
            // both go to YM.P.O.I.
            Assert.Equal("YM.P.B.A,YM.P.B.F,YM.P.B.U,YM.P.B.D,YM.P.B.I,YM.P.B.O,YM.P.O.I,YM.P.O.I,YG_FEETRIAL", Topics(requests));
        }

        [Fact]
        public void PriceFeedIncrementsAndSnapshots()
        {
            var dal = new PriceFeedSvrDALServer { SvrId = "FeedPxSvr" };
            var got = Capture(dal);
            dal.SubScribePriceFeedSvr(new[] { "PX.C.USDCNY" });
            // No service is registered because only pushes are tested. Both messages arrive on the
            // same topic, so the DAL must tell an incremental refresh from a snapshot by the JSON
            // alone.
            Publish("FeedPxSvr", "PX.C.USDCNY", JsonConvert.SerializeObject(new MarketDataIncrementalRefresh()));
            Publish("FeedPxSvr", "PX.C.USDCNY", JsonConvert.SerializeObject(new MarketDataSnapshotFullRefresh()));
            Assert.IsType<MarketDataIncrementalRefresh>(Body(got[0]));
            Assert.IsType<MarketDataSnapshotFullRefresh>(Body(got[1]));
            // CEDAToAtsMsg given null is expected to return a message whose Body is null rather
            // than throw.
            Assert.Null(dal.CEDAToAtsMsg(null).Body);
        }

        [Fact]
        public void CasPricing()
        {
            var requests = Echo("CasSvr");
            Assert.Equal(Id, Get(Assert.IsType<TRFXOResult>(new CasSvrDALServer { SvrId = "CasSvr" }.RequestPricing(Set(new TRFXOParam())).Body)));
            Assert.Equal("CASSVR.PRICING.CMDTY", requests.Single().Destination);
            Carried(requests);
        }

        [Fact]
        public void CurvesAndPricingEngine()
        {
            // Only PESVR.PRICING.R is answered with a single object. The function and curve calls
            // get one-item lists, matching Assert.Single versus IsType below.
            var requests = Serve("PeSvr", r => r.Destination == "PESVR.PRICING.R" ? Paras(r) : "[" + Paras(r) + "]");
            var dal = new PsSvrDALServer { SvrId = "PeSvr" };
            Assert.Equal(Id, Get(Assert.Single(dal.RequestFunc(Set(new FuncRequest())).Body)));
            Assert.Equal(Id, Get(Assert.Single(dal.RequestSwapCurve(Set(new SwapCurveRequest())).Body)));
            Assert.Equal(Id, Get(Assert.Single(dal.RequestYieldCurve(Set(new YieldCurveRequest())).Body)));
            Assert.Equal(Id, Get(Assert.Single(dal.RequestVolSurface(Set(new VolSurfRequest())).Body)));
            Assert.Equal(Id, Get(Assert.IsType<TRFXOResult>(dal.RequestPricing(Set(new TRFXOParam())).Body)));
            Assert.Equal("PESVR.FUNC.R,PESVR.MKT.R.SWP,PESVR.MKT.R.YLC,PESVR.MKT.R.FXVOL,PESVR.PRICING.R", Topics(requests));
            Carried(requests);
        }

        [Fact]
        public void PricingRequests()
        {
            // Only QUOTESPREAD.LAST, used by GetOfrRates, gets a list reply. The five adjustment
            // calls get their request echoed as a single object.
            var requests = Serve("PriceSvr", r => r.Destination == "QUOTESPREAD.LAST" ? "[" + Paras(r) + "]" : Paras(r));
            var dal = new PricingDALServer { SvrId = "PriceSvr" };
            Assert.Equal(Id, Get(Assert.IsType<OfrTempPntdifAdj>(dal.OfrTempPntdifAdj(Set(new OfrTempPntdifAdj())).Body)));
            Assert.Equal(Id, Get(Assert.IsType<MnulOfr>(dal.MnulOfr(Set(new MnulOfr())).Body)));
            Assert.Equal(Id, Get(Assert.IsType<RskPremPntdif>(dal.RskPremPntdif(Set(new RskPremPntdif())).Body)));
            Assert.Equal(Id, Get(Assert.IsType<ScnApl>(dal.ScnApl(Set(new ScnApl())).Body)));
            Assert.Equal(Id, Get(Assert.IsType<StatusAdj>(dal.StatusAdj(Set(new StatusAdj())).Body)));
            Assert.Equal(Id, Get(Assert.Single(dal.GetOfrRates(Set(new RParas())).Body)));
            Carried(requests);
            Assert.Equal("TEMP_PNTDIF,MNUL_OFR,RSK_PREM_PNTDIF,SCN_APL,FEED_STATUS,QUOTESPREAD.LAST", Topics(requests));
        }

        [Fact]
        public void PriceWarnings()
        {
            // WARNING.INIT gets a list and WARNING.MANUALCHECK an echo. Every other topic gets the
            // literal true, which the Apply, Reomve, Pass and ApplyPass bodies are read as.
            var requests = Serve("PriceSvr", r => r.Destination == "WARNING.INIT" ? "[" + Paras(r) + "]" : r.Destination == "WARNING.MANUALCHECK" ? Paras(r) : "true");
            var dal = new PricingDALServer { SvrId = "PriceSvr" };
            Assert.Equal(Id, Get(Assert.Single(dal.InitWarning(Set(new WarningInit())).Body)));
            Assert.True(dal.Apply(Set(new ApplyReqMsg())).Body);
            Assert.True(dal.Reomve(Set(new RemovePassReqMsg())).Body);
            Assert.True(dal.Pass(Set(new RemovePassReqMsg())).Body);
            Assert.Equal(Id, Get(Assert.IsType<ReplyManualCheck>(dal.ManualCheck(Set(new RequestManualCheck())).Body)));
            Assert.True(dal.ApplyPass(Set(new ApplyReqMsg())).Body);
            Carried(requests);
            // Reomve and Pass both go to WARNING.MODIFYRECORD, and ApplyPass goes to
            // WARNING.PASSPRICE.
            Assert.Equal("WARNING.INIT,WARNING.MODIFYPARAM,WARNING.MODIFYRECORD,WARNING.MODIFYRECORD,WARNING.MANUALCHECK,WARNING.PASSPRICE", Topics(requests));

            var got = Capture(dal);
            var warnings = new List<object>();
            var stale = new List<object>();
            dal.OnDALOfrWarning += warnings.Add;
            dal.OnDALStale += stale.Add;
            // got collects OnDALData, while warnings and stale collect the two narrower events.
            dal.SubScribePricing(new[] { "OFR.EURUSD", "WARNING.EURUSD", "STALEWARNING.EURUSD" });
            Publish("PriceSvr", "OFR.EURUSD", Pushed);
            Publish("PriceSvr", "WARNING.EURUSD", Pushed);
            Publish("PriceSvr", "STALEWARNING.EURUSD", Pushed);
            // This carries the same kind of model as the first push, but serialized as ATSFEED
            // with "ATSFEED" in the type field, so the DAL has to decode it by that type.
            Publish("PriceSvr", "OFR.EURUSD", MsgHelper.Serializer(Set(new OfrRate()), MsgSerializerType.ATSFEED), "ATSFEED");
            Assert.Equal(Id, Get(Assert.IsType<OfrRate>(Body(got[0]))));
            Assert.Equal(Id, Get(Assert.IsType<OfrWarnRcdtbl>(Body(warnings.Single()))));
            Assert.Equal(Id, Get(Assert.IsType<StaleWarning>(Body(stale.Single()))));
            // Because the last push lands at got[3], OnDALData is expected to receive all four
            // pushes in publish order. Each narrower event gets exactly one, from its own topic.
            Assert.Equal(Id, Get(Assert.IsType<OfrRate>(Body(got[3]))));
        }

        [Fact]
        public void CustomPrices()
        {
            var requests = ServeList("CustomSvr");
            var dal = new CustomPricingDALServer { SvrId = "CustomSvr" };
            Assert.Equal(Id, Get(Assert.Single(dal.InitCustomPrice(Set(new CustomPriceParams())).Body)));
            Assert.Equal("PBOX.LAST", requests.Single().Destination);

            var got = Capture(dal);
            dal.SubScribePricing(new[] { "PBOX.EURUSD" });
            // A single object is pushed under the JSONLIST type, and it is still expected to be
            // delivered as one CustomPrice.
            Publish("CustomSvr", "PBOX.EURUSD", Pushed, "JSONLIST");
            Publish("CustomSvr", "PBOX.EURUSD", MsgHelper.Serializer(Set(new CustomPrice()), MsgSerializerType.ATSFEED), "ATSFEED");
            Assert.All(got, o => Assert.Equal(Id, Get(Assert.IsType<CustomPrice>(Body(o)))));
            // Exactly two deliveries are expected, one per push, whether the push is JSONLIST or
            // ATSFEED.
            Assert.Equal(2, got.Count);
        }

        [Fact]
        public void ExternalRates()
        {
            var requests = ServeList("ExtSvr");
            var dal = new RateExternalDALServer { SvrId = "ExtSvr" };
            Assert.Equal(Id, Get(Assert.Single(dal.GetOfrRates(Set(new RParas())).Body)));
            Assert.Equal(Id, Get(Assert.Single(dal.GetExDatePrice(Set(new ExDatePriceParas())).Body)));
            Assert.Equal("EXTERNALQUOTE.LAST,QUOTE_FX", Topics(requests));

            var got = Capture(dal);
            dal.SubScribePricing(new[] { "EXT.EURUSD" });
            Publish("ExtSvr", "EXT.EURUSD", Pushed);
            Publish("ExtSvr", "EXT.EURUSD", MsgHelper.Serializer(Set(new ExtOfrPrice()), MsgSerializerType.ATSFEED), "ATSFEED");
            // Counting with both conditions requires the JSON push and the ATSFEED push each to
            // decode to an ExtOfrPrice carrying the id.
            Assert.Equal(2, got.Count(o => Body(o) is ExtOfrPrice && Id.Equals(Get(Body(o)))));
        }

        [Fact]
        public void LivePricingOrdersAndMarketData()
        {
            var requests = Echo("LiveSvr");
            var dal = new PricingSvrDALServer { SvrId = "LiveSvr" };
            Assert.Equal(Id, Get(Assert.IsType<TPricingorders>(dal.ModifyPricingOrders(Set(new TPricingorders())).Body)));
            // YM.P.A100 ends in the Account set by SignIn.
            Assert.Equal("YM.P.A100", requests.Single().Destination);

            var got = Capture(dal);
            var orders = new List<object>();
            dal.OnDALPricingOrder += orders.Add;
            dal.SubScribePricing(new[] { "YM.P.A100", "PX.B.EURUSD" });
            Publish("LiveSvr", "YM.P.A100", Pushed);
            Publish("LiveSvr", "PX.B.EURUSD", JsonConvert.SerializeObject(new MarketDataIncrementalRefresh { SecurityID = "EURUSD=B" }));
            Publish("LiveSvr", "PX.B.EURUSD", JsonConvert.SerializeObject(new MarketDataSnapshotFullRefresh { SecurityID = "USDJPY=B" }));
            // OnDALPricingOrder is expected to fire only for the YM.P push. got still receives
            // that push, which is why the market data sits at got[1] and got[2].
            Assert.Equal(Id, Get(Assert.IsType<TPricingorders>(Body(orders.Single()))));
            // Symbol is expected to be SecurityID without its "=B" suffix, so EURUSD=B gives
            // EURUSD and USDJPY=B gives USDJPY.
            Assert.Equal("EURUSD", ((MarketDataIncrementalRefresh)Body(got[1])).Symbol);
            Assert.Equal("USDJPY", ((MarketDataSnapshotFullRefresh)Body(got[2])).Symbol);
            Assert.Null(dal.CEDAToAtsMsg(null).Body);
        }

        [Fact]
        public void SimulatedPricingGivesASnapshotThenUpdates()
        {
            // No server id is set and no service is registered. The deliveries below come from
            // this class alone once topics are subscribed.
            var dal = new SimulatePricingSvrDALServer();
            var got = Capture(dal);
            string[] topics = Enumerable.Repeat("PX.C.USDCNY", 8).ToArray();
            dal.SubScribePricing(topics);
            // Polls every 100 ms for at most 40 rounds, about four seconds, stopping early once 16
            // deliveries arrive. If fewer come, the asserts run on whatever has arrived.
            for (int i = 0; i < 40 && got.Count < 16; i++)
                Thread.Sleep(100);
            // ToArray copies the list first because deliveries can keep arriving while the test
            // reads it.
            var bodies = got.ToArray().Select(Body).Cast<MarketData>().ToList();
            Assert.IsType<MarketDataSnapshotFullRefresh>(bodies[0]);
            Assert.Contains(bodies.Skip(1), b => b is MarketDataIncrementalRefresh);
            Assert.All(bodies, b => Assert.Equal("USDCNY=C", b.SecurityID));
            // The first body must be a full snapshot with feed type Crossing. At least one later
            // body must be an incremental update, and every body must be for USDCNY=C.
            Assert.Equal("Crossing", bodies[0].MDFeedType);
            // Only the top bid level of an update is marked "T".
            Assert.All(bodies.OfType<MarketDataIncrementalRefresh>(), b =>
                Assert.Single(b.NoMDEntries, e => e.MDEntryType == MDEntryType.BID && e.Text == "T"));
        }

        [Fact]
        public void QuoteServerStatus()
        {
            // No SvrId is set, so the push on "QuoteSvr" only arrives if that is the server id
            // this class uses by default.
            var dal = new QuoteSvrDALServer();
            var got = Capture(dal);
            dal.SubScribe(new[] { "QUOTESVR.STATUS" });
            Publish("QuoteSvr", "QUOTESVR.STATUS", Pushed, gzip: true);
            Assert.Equal(Id, Get(Assert.IsType<QuoteSvrStatusPo>(Body(got.Single()))));
        }

        [Fact]
        public void InternalRateStatistics()
        {
            var requests = new List<Message>();
            // Connects directly rather than through Serve, because the non-list replies must carry
            // SvrID, Destination and field 3 instead of the JSON reply layout.
            MQIIIManager.Instance.Connect("RateSvr", r =>
            {
                requests.Add(r);
                // OHLC.LAST is answered with a one-item list holding the id, which is what Request
                // reads as its body.
                if (r.Destination == "OHLC.LAST")
                    return Reply("[" + Pushed + "]");
                var reply = new Message { SvrID = "RateSvr", Destination = r.Destination };
                // Other topics get back their destination and their own field 3 joined by a colon,
                // so a history call's BlobMessage shows both where it went and what it sent.
                reply.MessageBody.addString(3, r.Destination + ":" + r.MessageBody.getString(3));
                return reply;
            });
            var dal = new RateInternalDALServer { SvrId = "RateSvr" };
            Assert.Equal(Id, Get(Assert.Single(dal.Request("EURUSD", "G1").Body)));
            Assert.Single(dal.RequestRMDS("EURUSD").Body);
            // At this point requests holds only the Request and RequestRMDS calls. They are
            // expected to send TEXT "1D" and "T", and RequestRMDS puts the symbol in the first
            // NOMDENTRIES item.
            Assert.Equal("1D,T", string.Join(",", requests.Select(r => (string)Json(r)["TEXT"])));
            Assert.Equal("EURUSD", (string)Json(requests[1])["NOMDENTRIES"][0]["INR_DATA_IDF"]);

            var ohlc = dal.requestHistoryData(new ConditionParam { TEXT = "1D", INR_DATA_IDF = "EURUSD" });
            var tick = dal.requestHistoryData(new ConditionParam { INR_DATA_IDF = "EURUSD" });
            // A ConditionParam with TEXT set is expected to go to OHLC and one without it to TICK.
            // The exact string also pins the JSON field order and the null BeginTime and EndTime.
            Assert.Equal("OHLC:{\"INR_DATA_IDF\":\"EURUSD\",\"BeginTime\":null,\"EndTime\":null,\"TEXT\":\"1D\"}", ohlc.BlobMessage);
            Assert.StartsWith("TICK:", tick.BlobMessage);
            Assert.Equal("TICK", tick.Topic);

            var got = Capture(dal);
            dal.SubScribeRate(new[] { "OHLC.EURUSD" });
            Publish("RateSvr", "OHLC.EURUSD", Pushed);
            Assert.Equal(Id, Get(Assert.IsType<RateStatistic>(Body(got.Single()))));
        }

        [Fact]
        public void RiskMonitorByTopic()
        {
            var dal = new RiskMonitorSvrDALServer { SvrId = "RiskSvr" };
            var risk = new List<object>();
            var member = new List<object>();
            dal.OnDALRiskMonitor += risk.Add;
            dal.OnMemberRisk += member.Add;
            // YM.RM.C pushes are expected on OnDALRiskMonitor and YM.RM.M pushes on OnMemberRisk,
            // exactly one each, both decoded as RiskMonitor.
            dal.SubScribeRiskMontitorSvr(new[] { "YM.RM.C.A1", "YM.RM.M.A1" });
            Publish("RiskSvr", "YM.RM.C.A1", Pushed);
            Publish("RiskSvr", "YM.RM.M.A1", Pushed);
            Assert.Equal(Id, Get(Assert.IsType<RiskMonitor>(Body(risk.Single()))));
            Assert.Equal(Id, Get(Assert.IsType<RiskMonitor>(Body(member.Single()))));
        }

        [Fact]
        public void Settlement()
        {
            var requests = Echo("StlSvr");
            var dal = new SettlementSvrDALServer { SvrId = "StlSvr" };
            Assert.Equal(Id, Get(Assert.IsType<Back>(dal.OpenStl(Set(new Batch())).Body)));
            Assert.Equal(Id, Get(Assert.IsType<Back>(dal.Operation(Set(new StlTask())).Body)));
            // OpenStl goes to YM.S.B and Operation to YM.S.T. Both replies are read as Back even
            // though they echo Batch and StlTask.
            Assert.Equal("YM.S.B,YM.S.T", Topics(requests));
            Carried(requests);

            var got = Capture(dal);
            dal.SubScribeSettlementSvr(new[] { "YM.S.C" });
            // A gzip push is expected to decode into StlTaskControl.
            Publish("StlSvr", "YM.S.C", Pushed, gzip: true);
            Assert.Equal(Id, Get(Assert.IsType<StlTaskControl>(Body(got.Single()))));
        }

        [Fact]
        public void StopLossLimits()
        {
            // TopicLimit and TopicDetail match the subscribed topics. The asserts expect SL.LIMIT
            // pushes to become StoplosslimitForJson and SL.DETAIL pushes to become
            // StoplosslimitdetailForJson.
            var dal = new StoplosslimitSvrDALServer { SvrId = "LimitSvr", TopicLimit = "SL.LIMIT", TopicDetail = "SL.DETAIL" };
            var got = Capture(dal);
            dal.subscribeLimitSvr(new[] { "SL.LIMIT", "SL.DETAIL" });
            Publish("LimitSvr", "SL.LIMIT", Pushed);
            Publish("LimitSvr", "SL.DETAIL", Pushed);
            Assert.Equal(Id, Get(Assert.IsType<StoplosslimitForJson>(Body(got[0]))));
            Assert.Equal(Id, Get(Assert.IsType<StoplosslimitdetailForJson>(Body(got[1]))));
        }

        [Fact]
        public void MarketPricePushesDecodeTheFeed()
        {
            var dal = new MktPriceSvrDALServer { SvrId = "MktSvr" };
            var got = Capture(dal);
            dal.subscribeLimitSvr(new[] { "MKT.PRICE" });
            // The model is serialized with MSG_SERIALIZE_TYPE_ATS while the type field says
            // "ATSFEED".
            Publish("MktSvr", "MKT.PRICE", MsgHelper.Serializer(Set(new MktPrice()), MsgSerializerType.MSG_SERIALIZE_TYPE_ATS), "ATSFEED");
            Publish("MktSvr", "MKT.PRICE", "{}");
            Assert.Equal(Id, Get(Assert.IsType<MktPrice>(Body(got[0]))));
            // The plain JSON push is expected to deliver a null body, so only the feed form is
            // decoded here.
            Assert.Null(Body(got[1]));
        }

        [Fact]
        public void UserCheckAndForcedLogout()
        {
            var requests = Serve("UserSvr", r =>
            {
                var request = Json(r);
                var parameter = request["parameter"];
                // The reply depends on the request's method. UserCheck returns 2100 only when
                // loginInfo is present, CheckUser returns 0000 only for location SH, and anything
                // else echoes sid, or groupName when sid is absent, as who.
                switch ((string)request["method"])
                {
                    case "UserCheck":
                        return parameter["loginInfo"] != null ? "{\"code\":\"2100\"}" : "{\"code\":\"2101\",\"msg\":\"no login\"}";
                    case "CheckUser":
                        return (string)parameter["location"] == "SH" ? "{\"code\":\"0000\"}" : "{\"code\":\"0003\",\"msg\":\"denied\"}";
                    default:
                        return JsonConvert.SerializeObject(new { code = "0000", who = parameter["sid"] ?? parameter["groupName"] });
                }
            });
            var dal = new ValidationDALServer { SvrId = "UserSvr", Topic = "ATS.USER" };
            var login = dal.CheckUser("trader1", "pw", "Pricing");
            // A 2100 code means the three-argument CheckUser sent method UserCheck with loginInfo.
            // With it, Exception is expected to stay null.
            Assert.Equal("2100", login.Header.Code);
            Assert.Null(login.Header.Exception);
            Assert.Equal("0000", dal.CheckUser("trader1", "pw", "M1", "opr", "G1", "1").Header.Code);
            Atf.Pingo.Utils.Constants.LocalParams.LOCATION_PARAM = "BJ";
            var denied = dal.CheckUser("trader1", "pw", "M1", "opr", "G1", "1");
            // With the location switched to BJ, the service answers 0003 with msg "denied", and
            // that msg is expected in Header.Exception.
            Assert.Equal("denied", denied.Header.Exception);
            Assert.Equal("S9", dal.ForceLogout("S9").Body["who"]);
            // who is expected to come back as desk1, the first name in the list.
            Assert.Equal("desk1", dal.ForceLogout2("Group", new List<string> { "desk1", "desk2" }).Body["who"]);
            // Only the first request's topic is checked, and it is the Topic set on the DAL.
            Assert.Equal("ATS.USER", requests[0].Destination);
        }
    }
}
