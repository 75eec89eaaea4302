// Stand-ins for the maker's framework (Atf.Common, Atf.MQ.Imp, Atf.Pingo): logging, the signed-in
// user, JSON, a plain sign-in encoder and the host's interfaces. They are not the real framework.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Newtonsoft.Json;

namespace Atf.Common
{
    public static class LogHelper
    {
        public static void Debug(string message) { Trace.WriteLine(message, "DEBUG"); }
        public static void Info(string message) { Trace.WriteLine(message, "INFO"); }
        public static void Error(string message) { Trace.WriteLine(message, "ERROR"); }
        public static void Error(Exception ex) { Trace.WriteLine(ex.ToString(), "ERROR"); }
    }

    public class UserInfo
    {
        public string SessionId { get; set; }
        public string UserName { get; set; }
        public string Account { get; set; }
        public string Topic { get; set; }
    }

    /// <summary>
    /// The signed-in user; the host fills it in after login.
    /// </summary>
    public static class LocalEnv
    {
        public static UserInfo UserInfo { get; set; } = new UserInfo();
    }
}

namespace Atf.Common.Utils
{
    public static class JsonUtils
    {
        public static string SerializeObject(object o) { return JsonConvert.SerializeObject(o); }
        public static T DeserializeObject<T>(string s) { return JsonConvert.DeserializeObject<T>(s); }
    }
}

namespace Atf.Common.Encrypt
{
    /// <summary>
    /// A plain sign-in stand-in: it encodes the login text into the dictionary it returns, with no key.
    /// </summary>
    public static class EncryptHelper
    {
        public static Dictionary<string, object> getLoginInfo(string loginText)
        {
            return new Dictionary<string, object> { { "loginInfo", Convert.ToBase64String(Encoding.UTF8.GetBytes(loginText)) } };
        }
    }
}

namespace Atf.Common.Core
{
    public interface IBaseData
    {
        void Initialize();
        void Load();
        void UnLoad();
    }
}

namespace Atf.MQ.Imp
{
    public interface IMessageProcessor
    {
        void OnEvent(int nCode);
    }
}

namespace Atf.Pingo.Utils.Constants
{
    public static class LocalParams
    {
        /// <summary>
        /// This client's location; the host sets it.
        /// </summary>
        public static string LOCATION_PARAM { get; set; } = "";
    }
}
