/*
 * xUnit tests that register in-process service lambdas on the shared MQIIIManager.Instance under a
 * server id, then call a DAL server with that SvrId and check the header code, exception and
 * decoded body it returns. Push tests register a capture on a DAL server, subscribe it to topics
 * and publish text to them through the Bus helpers, then compare what was captured. The codec
 * tests work on MsgHelper alone, with no service in between. Most tests use their own server id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Atf.MQIII;
using Ats.DAL.CEDA.DealMatch;
using Ats.DAL.CEDA.PABSvr;
using Ats.DAL.CEDA.Pricing;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Foundation.Utils.Filter;
using Ats.Model.DataManager.StaticData;
using Ats.Model.DealMatch;
using Ats.Model.Pricing;
using com.adaptiveMQ2.message;
using Xunit;
using static Ats.DAL.CEDA.Tests.Bus;

namespace Ats.DAL.CEDA.Tests
{
    /// <summary>
    /// The rules the services rest on: BaseDALServer.RequestMessage, the push pipeline and the feed codec.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test case, so SignIn runs before every test, not
        /// once per class.
        /// </summary>
        public RuleTests()
        {
            SignIn();
        }

        /// <summary>
        /// The lambda gets the request Message and returns the reply, or null. Connect must come
        /// before reqAmount so that a service is there to answer; the request always carries
        /// {"amount":1}.
        /// </summary>
        private static AtsMsg<Dictionary<string, object>> Ask(string svrId, Func<Message, Message> service, int timeOut = 30000)
        {
            MQIIIManager.Instance.Connect(svrId, service);
            var dal = new PABServerDALServer { SvrId = svrId, TimeOut = timeOut };
            return dal.reqAmount(new Dictionary<string, object> { { "amount", 1 } });
        }

        [Fact]
        public void RequestMessageAnswersItsOwnCodes()
        {
            // The service sleeps for 500 ms against a 50 ms TimeOut, so the reply is late and the
            // code is 0005, the same code a null reply gives.
            Assert.Equal("0005", Ask("SlowSvr", r => { Thread.Sleep(500); return Reply("{}"); }, 50).Header.Code);
            Assert.Equal("0005", Ask("MuteSvr", r => null).Header.Code);
            // A reply typed SQ and a reply whose JSON is cut short at "{" both give 0006.
            Assert.Equal("0006", Ask("SqSvr", r => Reply("{}", "SQ")).Header.Code);
            Assert.Equal("0006", Ask("BadSvr", r => Reply("{", "JSON")).Header.Code);
            // After Close, BadSvr has no service, so the next request gets 0007 rather than a
            // decode error.
            MQIIIManager.Instance.Close("BadSvr");
            Assert.Equal("0007", new PABServerDALServer { SvrId = "BadSvr" }.reqAmount(new Dictionary<string, object>()).Header.Code);
            // The body holds valid JSON, yet the EXCEPTION tag alone turns the code into 0008 and
            // leaves Body null.
            var failed = Ask("FailSvr", r =>
            {
                var reply = Reply("{\"amount\":2}");
                reply.MessageBody.addString((short)Message.MessageTag.EXCEPTION, "boom");
                return reply;
            });
            Assert.Equal("0008", failed.Header.Code);
            Assert.Null(failed.Body);
        }

        /// <summary>
        /// With RTRNCODE 1 the code is 0000 and Exception stays null. With 0, RTRNMSG "E042"
        /// becomes the code and the raw PARAS text becomes Exception. In both cases the body is
        /// still decoded.
        /// </summary>
        [Theory]
        [InlineData(1, "0000", null)]
        [InlineData(0, "E042", "{\"amount\":2}")]
        public void ReturnCodeOtherThanOneCarriesItsMessage(int returnCode, string code, string exception)
        {
            var msg = Ask("RtrnSvr", r =>
            {
                var reply = Reply("{\"amount\":2}");
                reply.MessageBody.addInt((short)Message.MessageTag.RTRNCODE, returnCode);
                reply.MessageBody.addString((short)Message.MessageTag.RTRNMSG, "E042");
                return reply;
            });
            Assert.Equal(code, msg.Header.Code);
            Assert.Equal(exception, msg.Header.Exception);
            // JSON integers come back as long, hence 2L and not 2.
            Assert.Equal(2L, msg.Body["amount"]);
        }

        [Theory]
        [InlineData("LongSvr", 1)]
        [InlineData("OptPricingSvr", 0)]
        public void LongRequestsAreGzippedExceptForOptionPricing(string svrId, int zipFlag)
        {
            // A text of exactly MAX_GROUP_FIELD_LENGTH characters is sent. LongSvr sees ZIPFLAG 1
            // and OptPricingSvr sees 0, but both echo it back intact.
            string text = new string('x', Message.MAX_GROUP_FIELD_LENGTH);
            // requests collects each Message the service received, so the first request's ZIPFLAG
            // can be read after the call.
            var requests = Serve(svrId, r => Paras(r));
            var dal = new PABServerDALServer { SvrId = svrId };
            Assert.Equal(text, dal.reqAmount(new Dictionary<string, object> { { "text", text } }).Body["text"]);
            Assert.Equal(zipFlag, requests[0].MessageBody.getInt((short)Message.MessageTag.ZIPFLAG));
        }

        [Fact]
        public void ZippedRepliesAreUnzipped()
        {
            // ZIPFLAG 1 means PARAS holds gzip text, and the body decodes to amount 3.
            var gzipped = Ask("ZipSvr", r =>
            {
                var reply = new Message();
                reply.MessageBody.addInt((short)Message.MessageTag.ZIPFLAG, 1);
                reply.MessageBody.addGZIPString((short)Message.MessageTag.PARAS, "{\"amount\":3}");
                return reply;
            });
            // ZIPFLAG 3 means the JSON is a gzip blob field, and the body decodes to amount 4.
            var blob = Ask("BlobSvr", r =>
            {
                var reply = new Message();
                reply.MessageBody.addInt((short)Message.MessageTag.ZIPFLAG, 3);
                reply.MessageBody.addBlobField(com.adaptiveMQ2.utils.Utils.gzipString("{\"amount\":4}"));
                return reply;
            });
            // ZIPFLAG 3 with no blob gives a null body, even though a plain PARAS is present.
            var noBlob = Ask("NoBlobSvr", r =>
            {
                var reply = Reply("{\"amount\":5}");
                reply.MessageBody.addInt((short)Message.MessageTag.ZIPFLAG, 3);
                return reply;
            });
            Assert.Equal(3L, gzipped.Body["amount"]);
            Assert.Equal(4L, blob.Body["amount"]);
            Assert.Null(noBlob.Body);
        }

        [Theory]
        [InlineData("JSON", "J")]
        [InlineData("ATSFEED", "A")]
        [InlineData("FIX", "F")]
        [InlineData("XML", "X")]
        [InlineData(null, "J")]
        [InlineData("CSV", "")]
        public void ReplyIsDecodedByItsType(string type, string expected)
        {
            // Code is set to the expected letter, so the ATSFEED and FIX payloads decode to "A"
            // and "F". XML carries "X" in its markup. The JSON payload gives "J" for JSON and for
            // a missing MSGTYPE, while CSV yields an empty string.
            var answer = new DealMatchInfoResponse { Code = expected };
            // FIX replies are built with the ATSFEED serializer, since the test expects that text
            // to decode under the FIX type as well.
            string payload = type == "ATSFEED" || type == "FIX" ? MsgHelper.Serializer(answer, MsgSerializerType.ATSFEED)
                : type == "XML" ? "<DealMatchInfoResponse><Code>X</Code></DealMatchInfoResponse>"
                : "{\"Code\":\"J\"}";
            MQIIIManager.Instance.Connect("TypeSvr", r =>
            {
                var reply = new Message();
                // With type null the MSGTYPE tag is left out, which tests the default decoding.
                if (type != null)
                    reply.MessageBody.addString((short)Message.MessageTag.MSGTYPE, type);
                reply.MessageBody.addString((short)Message.MessageTag.PARAS, payload);
                return reply;
            });
            Assert.Equal(expected, new DealMatchInfoDALServer { SvrId = "TypeSvr" }.RequestDealMatchInfo("{}"));
        }

        /// <summary>
        /// Step adapts a lambda to IFilter so a test can build a filter chain inline.
        /// </summary>
        private class Step : IFilter
        {
            private readonly Func<object, object> step;
            public Step(Func<object, object> step) { this.step = step; }
            public object Filter(object o) { return step(o); }
        }

        [Fact]
        public void PushesPassOneHandlerAndTheFiltersInOrder()
        {
            // Three subscriptions on one server each deliver a push once. The filters run in list
            // order: the first maps the body to its type name and the second appends "!", giving
            // "OfrRate!".
            var dal = new PricingDALServer { SvrId = "PipeSvr" };
            var got = Capture(dal);
            dal.SubScribe("PipeSvr", new[] { "OFR.A" });
            dal.SubScribe("PipeSvr", new[] { "OFR.B" });
            dal.SubScribeWithImage(new[] { "OFR.C" }, "PipeSvr", "S1");
            // Filters are assigned after subscribing, yet they still apply to later pushes.
            dal.Filters = new List<IFilter>
            {
                new Step(o => Body(o).GetType().Name),
                new Step(o => o + "!")
            };
            Publish("PipeSvr", "OFR.A", "{}");
            Publish("PipeSvr", "OFR.C", "{}");
            // After UnSubScribe, the next OFR.A push is not captured. That leaves three results,
            // from A, C and B, in that order.
            dal.UnSubScribe("PipeSvr", new[] { "OFR.A" });
            Publish("PipeSvr", "OFR.A", "{}");
            Publish("PipeSvr", "OFR.B", "{}");
            Assert.Equal(new object[] { "OfrRate!", "OfrRate!", "OfrRate!" }, got);
        }

        [Fact]
        public void FailingOrNullPushesAreDropped()
        {
            // The first push is malformed ("{") and is dropped without stopping later pushes. Only
            // the second push is captured, because a filter returning null drops the third.
            var dal = new PricingDALServer { SvrId = "DropSvr" };
            var got = Capture(dal);
            dal.SubScribePricing(new[] { "OFR.A" });
            Publish("DropSvr", "OFR.A", "{");
            Publish("DropSvr", "OFR.A", "{}");
            dal.Filters = new List<IFilter> { new Step(o => null) };
            Publish("DropSvr", "OFR.A", "{}");
            // A plain BaseDALServer subscribed to the same topic captures nothing.
            var plain = new BaseDALServer();
            var plainGot = Capture(plain);
            plain.SubScribe("DropSvr", new[] { "OFR.A" });
            Publish("DropSvr", "OFR.A", "{}");
            Assert.IsType<OfrRate>(Body(got[0]));
            Assert.Single(got);
            Assert.Empty(plainGot);
        }

        [Fact]
        public void DecodersGiveAnEmptyMessageForANullMessage()
        {
            // Each of these DAL servers, given a null message, returns a message whose Body is
            // null.
            var decoders = new BaseDALServer[]
            {
                new APS.APSDALServer(), new ALGO.ALGODALServer(), new BilateralOrderSvr.BilateralOrderSvrDALServer(),
                new BilateralOrderSvr.BilateralOrderMnuSvrDALServer(), new CrossingOrderSvr.CrossingOrderSvrDALServer(),
                new CrossingOrderSvr.OpenCloseSvrDALServer(), new Admin.SystemMsgDALServer(), new GarlaLinSvr.GarlaLinSvrDALServer(),
                new MarginSvr.MarginSvrDALServer(), new OptionSvr.OptionBtSvrDALService(), new PositionWarningSvr.PositionWarningDALServer(),
                new PricingSvr.SimulatePricingSvrDALServer(), new QuoteSvr.QuoteSvrDALServer(), new RateInternal.RateInternalDALServer(),
                new RiskMonitorSvr.RiskMonitorSvrDALServer(), new SettlementSvr.SettlementSvrDALServer(),
                new StoplosslimitSvr.StoplosslimitSvrDALServer(), new StoplosslimitSvr.MktPriceSvrDALServer(),
            };
            Assert.All(decoders, d => Assert.Null(d.CEDAToAtsMsg(null).Body));
        }

        [Theory]
        [InlineData(MsgSerializerType.ATSFEED)]
        [InlineData(MsgSerializerType.FIX)]
        [InlineData(MsgSerializerType.MSG_SERIALIZE_TYPE_ATS)]
        [InlineData(MsgSerializerType.MSG_SERIALIZE_TYPE_FIX)]
        public void FeedTextCarriesTheMarkerHeaderAndBody(MsgSerializerType type)
        {
            // Every one of the four serializer types writes the ATSFEEDMEESAGEVERSION marker. The
            // text decodes as ATSFEED with a header, and also by its own type.
            string text = MsgHelper.Serializer(new CalendarReq { term = "1M" }, type);
            Assert.Contains("ATSFEEDMEESAGEVERSION", text);
            AtsMsg<CalendarReq> msg = MsgHelper.DeserializeToATSMessage<CalendarReq>(text, MsgSerializerType.ATSFEED);
            Assert.NotNull(msg.Header);
            Assert.Equal("1M", msg.Body.term);
            Assert.Equal("1M", MsgHelper.Deserialize<CalendarReq>(text, type).term);
        }

        [Fact]
        public void FeedCodecRefusesPlainJsonAndSq()
        {
            // JSON output has no marker. Feeding it to the ATSFEED decoder raises FormatException,
            // and SQ is refused in both directions with NotSupportedException.
            string json = MsgHelper.Serializer(new CalendarReq { term = "1M" }, MsgSerializerType.MSG_SERIALIZE_TYPE_JSON);
            Assert.DoesNotContain("ATSFEEDMEESAGEVERSION", json);
            Assert.Equal("1M", MsgHelper.Deserialize<CalendarReq>(json, MsgSerializerType.JSON).term);
            Assert.Throws<FormatException>(() => MsgHelper.Deserialize<CalendarReq>(json, MsgSerializerType.ATSFEED));
            Assert.Throws<NotSupportedException>(() => MsgHelper.Serializer(json, MsgSerializerType.MSG_SERIALIZE_TYPE_SQ));
            Assert.Throws<NotSupportedException>(() => MsgHelper.Deserialize<CalendarReq>(json, MsgSerializerType.MSG_SERIALIZE_TYPE_SQ));
        }
    }
}
