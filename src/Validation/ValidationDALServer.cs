/*
 * Sends user-check and logout requests to SvrId on Topic and returns the reply as a
 * string-to-object dictionary. Each request is a JSON object holding a "method" name and a nested
 * "parameter" dictionary, serialized by MsgHelper and sent through the inherited RequestMessage.
 * The two CheckUser overloads then copy the reply's "code" and "msg" entries into Header.Code and
 * Header.Exception; the logout methods return the reply unchanged.
 */
using Atf.Common;
using Atf.Common.Encrypt;
using Atf.MQIII;
using Ats.DAL.Interface.Validation;
using Ats.Foundation.Message;
using System;
using System.Collections.Generic;


namespace Ats.DAL.CEDA.Validation
{
    public class ValidationDALServer : BaseDALServer, IValidationDALServer
    {
        /// <summary>
        /// 需要处理的消息KEY
        /// </summary>
        public string SvrId { get; set; }

        /// <summary>
        /// 连接服务的主题
        /// </summary>
        public string Topic { get; set; }

        /// <summary>
        /// Builds {method: UserCheck, parameter: {userName, password, moduleName}}, serializes it
        /// and passes that text to EncryptHelper.getLoginInfo. It then sends a new object whose
        /// parameter is the returned dictionary, so the plain parameter text itself is not sent.
        /// </summary>
        public AtsMsg<Dictionary<string, object>> CheckUser(string userName, string userPwd, string moduleName)
        {
            //构建请求消息体
            Dictionary<string, Object> dic = new Dictionary<string, Object>();
            dic.Add("method", "UserCheck");
            Dictionary<string, Object> dic2 = new Dictionary<string, Object>();
            dic2.Add("userName", userName);
            dic2.Add("password", userPwd);
            dic2.Add("moduleName", moduleName);
            dic.Add("parameter", dic2);

            string parasStr = MsgHelper.Serializer(dic);
            //调用加密方法
            Dictionary<string, object> encryptDic = EncryptHelper.getLoginInfo(parasStr);
            //构建最终发送的数据模型
            Dictionary<string, Object> dic3 = new Dictionary<string, Object>();
            dic3.Add("method", "UserCheck");
            dic3.Add("parameter", encryptDic);
            string ps = MsgHelper.Serializer(dic3);

            AtsMsg<Dictionary<string, object>> msg = RequestMessage<Dictionary<string, Object>>(SvrId, Topic, ps, "JSON");
            if (msg.Body != null)
            {
                // A "code" entry replaces the code set by RequestMessage, and a null value becomes
                // an empty string; without the entry the request's code stays.
                if (msg.Body.ContainsKey("code"))
                    msg.Header.Code = msg.Body["code"]?.ToString() ?? "";
                // In this overload "2100" is the code for which "msg" is not copied; any other
                // code, including "0000", takes "msg" as Header.Exception when present.
                if (msg.Header.Code != "2100" && msg.Body.ContainsKey("msg"))
                {
                    msg.Header.Exception =  msg.Body["msg"]?.ToString() ?? "";
                }
            }
            return msg;
        }

        /// <summary>
        /// Sends the parameters as plain JSON with method CheckUser. gId goes out as "ofrGrpId" and
        /// checkAuthority as "checkType", plus a location value from LocalParams.
        /// </summary>
        public AtsMsg<Dictionary<string, object>> CheckUser(string userName, string userPwd, string moduleId, string oprUserName, string gId, string checkAuthority)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("method", "CheckUser");
            Dictionary<string, object> dic1 = new Dictionary<string, object>();
            dic1.Add("userName", userName);
            dic1.Add("userPwd", userPwd);
            dic1.Add("moduleId", moduleId);
            dic1.Add("oprUserName", oprUserName);
            dic1.Add("ofrGrpId", gId);
            dic1.Add("checkType", checkAuthority);
            dic1.Add("location", Atf.Pingo.Utils.Constants.LocalParams.LOCATION_PARAM);
            dic.Add("parameter", dic1);

            string paras = MsgHelper.Serializer(dic);
            LogHelper.Debug(string.Format("CheckUser user: {0}, module: {1}", userName, moduleId));
            AtsMsg<Dictionary<string, object>> msg = RequestMessage<Dictionary<string, Object>>(SvrId, Topic, paras, "JSON");
            if (msg.Body != null)
            {
                // Unlike the other overload, a reply without "code" is given "2010", and "0000" is
                // the code that skips copying "msg".
                if (msg.Body.ContainsKey("code")) 
                {
                    msg.Header.Code = msg.Body["code"]?.ToString() ?? "";
                }
                else
                {
                    msg.Header.Code = "2010";
                }
                if (msg.Header.Code != "0000" && msg.Body.ContainsKey("msg"))
                {
                    msg.Header.Exception = msg.Body["msg"]?.ToString() ?? "";
                }
            }
            else
            {
                // A missing body also becomes "2010", overwriting any code such as "0005" or
                // "0007" set by RequestMessage.
                LogHelper.Error("dic.Body==null");
                msg.Header.Code="2010";
            }
            return msg;
        }


        /// <summary>
        /// 强制某用户退出
        /// </summary>
        /// <param name="sessionId">用户sessionId</param>
        public AtsMsg<Dictionary<string, object>> ForceLogout(string sessionId)
        {
            // Asks the server to log out session sid; the reply is returned without reading code
            // or msg.
            var logoutParas = new Dictionary<string, object> { };
            var logoutParameter = new Dictionary<string, object> { };
            logoutParas.Add("method", "logout");
            logoutParameter.Add("sid", sessionId);
            logoutParas.Add("parameter", logoutParameter);
            var logoutSerializeParas = MsgHelper.Serializer(logoutParas);
            return RequestMessage<Dictionary<String, object>>(SvrId, Topic, logoutSerializeParas, "JSON");
        }

        /// <summary>
        /// 按照账户组强制用户退出
        /// </summary>
        /// <param name="roleType">账户组类型</param>
        /// <param name="parents">账户组名称，取第一个</param>
        /// <returns></returns>
        public AtsMsg<Dictionary<string, object>> ForceLogout2(string roleType, List<string> parents)
        {
            var logoutParas = new Dictionary<string, object> { };
            var logoutParameter = new Dictionary<string, object> { };
            logoutParas.Add("method", "logout2");
            logoutParameter.Add("atsGroupType", roleType);
            // Only the first entry of parents is sent. An empty list throws
            // ArgumentOutOfRangeException and a null list throws NullReferenceException before any
            // request.
            logoutParameter.Add("groupName", parents[0]);
            logoutParas.Add("parameter", logoutParameter);
            var logoutSerializeParas = MsgHelper.Serializer(logoutParas);
            return RequestMessage<Dictionary<String, object>>(SvrId, Topic, logoutSerializeParas, "JSON");
        }

    }
}
