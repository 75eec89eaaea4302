/*
 * Sets the members every DAL server shares: timeout, OnDALData event, IFilter list, raw Message
 * entry point, topic subscription per server id, and conversion of a bus Message to
 * AtsMsg<object>.
 */
using System.Collections.Generic;
using Ats.Foundation.Message;
using Ats.Foundation.Utils;
using Ats.Foundation.Utils.Filter;
using com.adaptiveMQ2.message;

namespace Ats.DAL.Interface
{
    public interface IBaseDALServer
    {
        int TimeOut { get; set; }
        event OnDataDel OnDALData;
        List<IFilter> Filters { get; set; }
        void ProcessMessage(Message msg);
        void SubScribe(string svrId, string[] topics);
        void UnSubScribe(string svrId, string[] topics);
        void SubScribeWithImage(string[] topics, string svrId, string signalID);
        AtsMsg<object> CEDAToAtsMsg(Message msg);
    }
}
