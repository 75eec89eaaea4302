/*
 * Base class for components that subscribe to message-queue topics, turn pushed messages into
 * AtsMsg objects and send request/response calls. A push flows handler_MQMessage → ProcessMessage
 * → CEDAToAtsMsg (overridden by subclasses) → each filter in Filters → onData, which raises
 * OnDALData. SubScribe and SubScribeWithImage get a handler keyed by svrId and this instance's
 * guid, and attach handler_MQMessage to it once, tracked in the synchronized list al.
 * RequestMessage builds a request body, waits with TimeOut as its limit and decodes the reply into
 * a typed AtsMsg, reporting the outcome in Header.Code.
 */
using Atf.Common;
using Atf.MQIII;
using Ats.DAL.Interface;
using Ats.Foundation.Message;
using Ats.Foundation.Message.Serializer;
using Ats.Foundation.Utils;

using Ats.Foundation.Utils.Filter;
using com.adaptiveMQ2.message;
using com.adaptiveMQ2.utils;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Ats.DAL.CEDA
{
    /// <summary>
    /// 基础数据访问类
    /// </summary>
    public class BaseDALServer : IBaseDALServer
    {
        #region Field of Parameter defined
        /// <summary>
        /// 超时设置，默认30秒
        /// </summary>
        private int timeOut = 30 * 1000;

        /// <summary>
        /// Milliseconds passed to each RequestMessage call as the reply limit; defaults to 30000
        /// (30 × 1000). Each request reads the value when it sends, so a change affects only later
        /// requests.
        /// </summary>
        public int TimeOut
        {
            get { return timeOut; }
            set { this.timeOut = value; }
        }

        /// <summary>
        /// 使用的订阅者
        /// </summary>
        private string guid = Guid.NewGuid().ToString();

        #endregion

        /// <summary>
        /// 定义同步对象
        /// </summary>
        private ArrayList al = ArrayList.Synchronized(new ArrayList());
        /// <summary>
        /// 数据处理的事件
        /// </summary>
        public event OnDataDel OnDALData;

        /// <summary>
        /// Raises OnDALData only when a listener is attached and the converted object is non-null,
        /// so a null result from CEDAToAtsMsg or from a filter is dropped without an event.
        /// </summary>
        protected void onData(object o)
        {
            if (OnDALData != null && o != null)
            {
                this.OnDALData(o);
            }
        }

        private List<IFilter> filters;
        public List<IFilter> Filters
        {
            get
            {
                return filters;
            }
            set
            {
                filters = value;
            }
        }

        /// <summary>
        /// Converts a pushed message, then passes the result through the filters in list order,
        /// each filter receiving the previous one's output, and raises the data event with the
        /// final value.
        /// </summary>
        public void ProcessMessage(Message msg)
        {
            try
            {
                object rt = CEDAToAtsMsg(msg);
                if (filters != null)
                {
                    foreach (IFilter f in Filters)
                    {
                        rt = f.Filter(rt);
                    }
                }
                onData(rt);
            }
            catch (Exception ex)
            {
                // Exceptions from conversion, a filter or an event listener are logged and
                // swallowed here, so they do not reach the handler that delivered the message.
                LogHelper.Error(ex);
            }
        }

        public void SubScribe(string svrId, string[] topics)
        {
            if (topics != null)
            {
                LogHelper.Debug(string.Format("Type:{2},RegisterHandler:[svrId:{0},guid:{1}]", svrId, guid, this.GetType()));
                // The handler is requested for svrId together with this instance's guid, a fresh
                // Guid per object, so separate instances ask with different keys.
                MessageHandler handler = MQIIIManager.Instance.RegisterHandler(svrId, guid);
                bool b = false;
                //不能注册两次同样的Hanlder
                foreach (var h in al)
                {
                    // Items in al are typed object, so == compares references. Finding the same
                    // handler instance sets b, which keeps handler_MQMessage from being attached
                    // twice and each message from being processed twice.
                    if (h == handler)
                    {
                        b = true;
                    }
                }
                if (!b && handler != null)
                {
                    al.Add(handler);
                    handler.MQMessage += new MessageHandler.OnMQMessageDelegate(handler_MQMessage);
                }
                // Topics are subscribed even when the handler was already known, so repeated calls
                // add topics to an existing handler.
                if (handler != null)
                {
                    handler.SubscribeTopics(topics);
                }
            }
        }

        private void handler_MQMessage(string appName, string topic, Message msg)
        {
            ProcessMessage(msg);
        }

        public void UnSubScribe(string svrId, string[] topics)
        {
            if (topics != null)
            {
                // Looks up the handler with the same svrId and guid key used when subscribing and
                // removes only the listed topics; handler_MQMessage stays attached and the handler
                // stays in al.
                MessageHandler handler = MQIIIManager.Instance.RegisterHandler(svrId, guid);
                if (handler != null)
                {
                    handler.UnsubscribeTopics(topics);
                    foreach (string topic in topics)
                    {
                        LogHelper.Info(string.Format("UnSubScribe:{0},{1}",svrId,topic));
                    }
                }
            }
        }

        /// <summary>
        /// Same registration and duplicate check as SubScribe, but subscribes through
        /// handler.subscribe with svrId and signalID, and logs each topic at Info level.
        /// </summary>
        public void SubScribeWithImage(string[] topics,string svrId,string signalID)
        {
            if (topics != null)
            {
                LogHelper.Debug(string.Format("Type:{2},RegisterHandler:[svrId:{0},guid:{1}]", svrId, guid, this.GetType()));
                MessageHandler handler = MQIIIManager.Instance.RegisterHandler(svrId, guid);
                bool b = false;
                //不能注册两次同样的Hanlder
                foreach (var h in al)
                {
                    if (h == handler)
                    {
                        b = true;
                    }
                }
                if (!b && handler != null)
                {
                    al.Add(handler);
                    handler.MQMessage += new MessageHandler.OnMQMessageDelegate(handler_MQMessage);
                }
                if (handler != null)
                {
                    handler.subscribe(topics, svrId, signalID);
                    foreach (string topic in topics)
                    {
                        LogHelper.Info(string.Format("SubScribe:{0},{1}",svrId,topic));
                    }
                }
            }
        }

        /// <summary>
        /// The default conversion returns null, which onData discards; subclasses override it to
        /// decode PARAS into a model object.
        /// </summary>
        public virtual AtsMsg<object> CEDAToAtsMsg(Message msg)
        {
            AtsMsg<object> m = null;
            return m;
        }

        /// <summary>
        /// Debug-logs the destination and each body field as position and value. The walk runs
        /// inside try, so a missing body or a value that is not a CField ends in a logged exception
        /// rather than a thrown one.
        /// </summary>
        protected void doMsg(Message msg)
        {
            LogHelper.Debug(msg?.Destination);
            MessageBody body = msg?.MessageBody;
            try
            {
                IEnumerator i = body.Values;
                while (i.MoveNext())
                {
                    MessageRecord.CField child = i.Current as MessageRecord.CField;
                    LogHelper.Debug(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "rec:[" + child.nPosition.ToString() + "]" + child.oField?.ToString());
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

        }

        /// <summary>
        /// Shorthand with an empty fixType, which makes the full overload skip the
        /// FIXPROPERTIESTYPE field.
        /// </summary>
        protected AtsMsg<T> RequestMessage<T>(string svrId, string topic, string paras, string parasType)
        {
            return RequestMessage<T>(svrId, topic, paras, parasType, "");
        }

        /// <summary>
        /// Sends one synchronous request. Failures inside the try are reported through Header.Code
        /// rather than thrown: "0000" initially, "0007" when requests are not enabled for svrId,
        /// "0005" for a null reply, "0008" for a reply with an EXCEPTION field, "0006" when
        /// anything throws, or the reply's RTRNMSG when RTRNCODE is not 1.
        /// </summary>
        protected AtsMsg<T> RequestMessage<T>(string svrId, string topic, string paras, string parasType, string fixType)
        {
            LogHelper.Info(string.Format("Request ceda:{0},{1}",svrId,topic));
            AtsMsg<T> msg = AtsMsgHelper.CreateAtsMessage<T>();
            msg.Header.Code = "0000";
            msg.Header.Source = svrId;
            string resPara = "";
            try
            {
                if (MQIIIManager.Instance.RequestEnabled(svrId))
                {
                    Message cEDAMsg = new Message();

                    cEDAMsg.SignalID = LocalEnv.UserInfo.SessionId;
                    cEDAMsg.Destination = topic;
                    MessageBody body = cEDAMsg.MessageBody;
                    body.addString((short)Message.MessageTag.MSGTYPE, parasType);

                    //不是期权定价且超过最大字段长度时压缩
                    if (!"OptPricingSvr".Equals(svrId) && paras.Length >= Message.MAX_GROUP_FIELD_LENGTH)
                    {
                        // Unless svrId is "OptPricingSvr", a paras string whose length reaches
                        // Message.MAX_GROUP_FIELD_LENGTH is sent gzipped with ZIPFLAG 1. Shorter
                        // strings, and every OptPricingSvr request, are sent as plain text with
                        // ZIPFLAG 0. For other servers a null paras throws at the length check and
                        // ends as "0006".
                        body.addInt((short)Message.MessageTag.ZIPFLAG, 1);
                        body.addGZIPString((short)Message.MessageTag.PARAS, paras);
                    }
                    else
                    {
                        body.addInt((short)Message.MessageTag.ZIPFLAG, 0);
                        body.addString((short)Message.MessageTag.PARAS, paras);
                    }
                    body.addString((short)Message.MessageTag.SENDTIME, DateTime.Now.ToString("yyyyMMdd HH:mm:ss"));
                    if (!string.IsNullOrEmpty(fixType))
                    {
                        body.addString((short)Message.MessageTag.FIXPROPERTIESTYPE, fixType);
                    }


                    // A null return is handled below as code "0005".
                    Message rMsg = MQIIIManager.Instance.RequestMessage(svrId, cEDAMsg, timeOut);
                    if (rMsg != null)
                    {
                        // An EXCEPTION field ends processing at once with "0008": Body stays unset
                        // and the final result line is not logged.
                        if (rMsg.MessageBody.haseField((short)Message.MessageTag.EXCEPTION)!=0)
                        {
                            msg.Header.Code = "0008";
                            msg.Header.Source = svrId;
                            return msg;
                        }
                        doMsg(rMsg);
                        int zipFlag = 0;
                        string msgType = parasType;
                        if (rMsg.MessageBody.haseField((short)Message.MessageTag.MSGTYPE) != 0)
                        {
                            msgType = rMsg.MessageBody.getString((short)Message.MessageTag.MSGTYPE);
                        }
                        if (rMsg.MessageBody.haseField((short)Message.MessageTag.ZIPFLAG) != 0)
                        {
                            zipFlag = rMsg.MessageBody.getInt((short)Message.MessageTag.ZIPFLAG);
                        }
                        // ZIPFLAG 1 reads a gzipped PARAS string. ZIPFLAG 3 ungzips the blob
                        // field, but only when a BUFFER field exists; otherwise resPara stays
                        // empty. Any other value reads PARAS as plain text. The reply's own
                        // MSGTYPE, when present, has already replaced parasType.
                        if (zipFlag == 1)
                        {
                            resPara = rMsg.MessageBody.getGZIPString((short)Message.MessageTag.PARAS);
                        }
                        else if (zipFlag == 3)
                        {
                            if (rMsg.MessageBody.haseField((short)Message.MessageTag.BUFFER) != 0)
                                resPara = com.adaptiveMQ2.utils.Utils.ungzipByte(rMsg.MessageBody.getBlobField());
                        }
                        else
                        {
                            resPara = rMsg.MessageBody.getString((short)Message.MessageTag.PARAS);
                        }

                        // Without an RTRNMSG field, a failing RTRNCODE leaves the code at "0000"
                        // and only sets Header.Exception. In both cases the body is still
                        // deserialized below.
                        if (rMsg.MessageBody.haseField((short)Message.MessageTag.RTRNCODE) != 0)
                        {
                            //1表示正确，其它错误
                            if (!rMsg.MessageBody.getInt((short)Message.MessageTag.RTRNCODE).Equals(1))
                            {
                                if (rMsg.MessageBody.haseField((short)Message.MessageTag.RTRNMSG) != 0)
                                {
                                    msg.Header.Code = rMsg.MessageBody.getString((short)Message.MessageTag.RTRNMSG);
                                }
                                msg.Header.Exception = resPara;
                            }
                        }
                        LogHelper.Debug("Response ceda msg body:" + resPara);
                        // An empty reply leaves Body at its default. Otherwise msgType selects the
                        // deserializer, and JSON from the three servers named below is parsed with
                        // JsonUtils instead of MsgHelper. A type not listed leaves Body unset.
                        if (!string.IsNullOrEmpty(resPara))
                        {
                            if (msgType == "JSON" || msgType == "JSONLIST")
                            {

                                if ("OptPricingSvr".Equals(svrId) || "OptionBtSvr".Equals(svrId) || "McpSvr".Equals(svrId))
                                {
                                    msg.Body = Atf.Common.Utils.JsonUtils.DeserializeObject<T>(resPara);
                                }
                                else
                                {
                                    msg.Body = MsgHelper.Deserialize<T>(resPara, MsgSerializerType.MSG_SERIALIZE_TYPE_JSON);
                                }
                            }
                            if (msgType == "ATSFEED")
                            {
                                msg.Body = MsgHelper.Deserialize<T>(resPara, MsgSerializerType.MSG_SERIALIZE_TYPE_ATS);
                            }
                            if (msgType == "FIX")
                            {
                                msg.Body = MsgHelper.Deserialize<T>(resPara, MsgSerializerType.MSG_SERIALIZE_TYPE_FIX);
                            }
                            if (msgType == "SQ")
                            {
                                msg.Body = MsgHelper.Deserialize<T>(resPara, MsgSerializerType.MSG_SERIALIZE_TYPE_SQ);
                            }
                            if (msgType == "XML")
                            {
                                LogHelper.Info("FxpeOutput -> "+resPara);
                                msg.Body = XmlHelper.DeXmlSerialize<T>(resPara);
                            }
                        }
                        if (rMsg.MessageBody.haseField((short)Message.MessageTag.SENDTIME) != 0)
                        {
                            msg.Header.SendTime = rMsg.MessageBody.getString((short)Message.MessageTag.SENDTIME);
                        }
                    }
                    else
                    {
                        msg.Header.Code = "0005";
                        msg.Header.Source = svrId;
                    }
                }
                else
                {
                    //该MQ连接不可用
                    msg.Header.Code = "0007";
                    msg.Header.Source = svrId;
                }
            }
            catch (Exception e)
            {
                msg.Header.Code = "0006";
                LogHelper.Error(e);
            }
            // Logs the final code and the raw reply text; resPara is still empty on paths that
            // never read a reply.
            LogHelper.Info(string.Format("Result:{0},{1}", msg.Header.Code, resPara));
            return msg;
        }
    }
}
