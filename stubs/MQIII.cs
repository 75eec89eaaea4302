// Stand-in for the maker's bus manager (Atf.MQIII): an in-process bus. It is not the real one.
// The host connects a service id with a function that answers its requests, closes it, and
// publishes pushes on a service id and topic to the handlers subscribed to that topic.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.adaptiveMQ2.message;

namespace Atf.MQIII
{
    public enum MQIIIEventStatus
    {
        CONNECTED,
        CLOSED
    }

    public class MessageHandler
    {
        public delegate void OnMQMessageDelegate(string appName, string topic, Message msg);

        public event OnMQMessageDelegate MQMessage;

        private readonly HashSet<string> topics = new HashSet<string>();

        internal string SvrId { get; set; }

        public void SubscribeTopics(string[] topics)
        {
            lock (this.topics) this.topics.UnionWith(topics);
        }

        public void UnsubscribeTopics(string[] topics)
        {
            lock (this.topics) this.topics.ExceptWith(topics);
        }

        public void subscribe(string[] topics, string svrId, string signalID)
        {
            SubscribeTopics(topics);
        }

        internal void Deliver(string topic, Message msg)
        {
            bool subscribed;
            lock (topics) subscribed = topics.Contains(topic);
            if (subscribed)
            {
                MQMessage?.Invoke(SvrId, topic, msg);
            }
        }
    }

    public class MQIIIManager
    {
        public static MQIIIManager Instance { get; } = new MQIIIManager();

        public event Action<string, MQIIIEventStatus> MQConnectionEvent;

        private readonly ConcurrentDictionary<string, Func<Message, Message>> services = new ConcurrentDictionary<string, Func<Message, Message>>();
        private readonly ConcurrentDictionary<string, MessageHandler> handlers = new ConcurrentDictionary<string, MessageHandler>();

        public MessageHandler RegisterHandler(string svrId, string guid)
        {
            return handlers.GetOrAdd(svrId + "/" + guid, key => new MessageHandler { SvrId = svrId });
        }

        public bool RequestEnabled(string svrId)
        {
            return svrId != null && services.ContainsKey(svrId);
        }

        /// <summary>
        /// Hands the request to the connected service; no answer within timeOut milliseconds gives null.
        /// </summary>
        public Message RequestMessage(string svrId, Message msg, int timeOut)
        {
            Task<Message> answer = Task.Run(() => services[svrId](msg));
            return answer.Wait(timeOut) ? answer.Result : null;
        }

        public void Connect(string svrId, Func<Message, Message> service)
        {
            services[svrId] = service;
            MQConnectionEvent?.Invoke(svrId, MQIIIEventStatus.CONNECTED);
        }

        public void Close(string svrId)
        {
            if (services.TryRemove(svrId, out _))
            {
                MQConnectionEvent?.Invoke(svrId, MQIIIEventStatus.CLOSED);
            }
        }

        public void Publish(string svrId, string topic, Message msg)
        {
            msg.Destination = topic;
            foreach (MessageHandler handler in handlers.Values.Where(h => h.SvrId == svrId).ToList())
            {
                handler.Deliver(topic, msg);
            }
        }
    }
}
