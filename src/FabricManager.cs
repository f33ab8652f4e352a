/*
 * Every public method builds a fresh attribute dictionary and funnels it through send. send either
 * replaces the event with a login marker or stamps it with the stored user identity before calling
 * Answers.LogCustom. SetUser keeps that identity in static fields read by all later calls.
 */
using System.Collections.Generic;
using Fabric.Answers;

namespace IdleDefense
{
    /// <summary>
    /// Analytics facade over Fabric Answers custom events. Events flagged as needing a login are
    /// replaced by "not_login_send_event" until SetUser gave a user id.
    /// </summary>
    public static class FabricManager
    {
        /// <summary>
        /// A null or empty sUserId counts as not logged in for send.
        /// </summary>
        private static string sUserName;
        private static string sUserId;
        private static string sEmail;

        public static void SetUser(string pUserName, string pUserId, string pEmail)
        {
            sUserName = pUserName;
            sUserId = pUserId;
            sEmail = pEmail;
        }

        public static void LogEvent(string pEventName, bool pNeedLogin = false)
        {
            send(pEventName, new Dictionary<string, object>(), pNeedLogin);
        }

        public static void LogEvent(string pEventName, string pParamName, object pParamValue, bool pNeedLogin = false)
        {
            send(pEventName, new Dictionary<string, object> { { pParamName, pParamValue } }, pNeedLogin);
        }

        /// <summary>
        /// pErrorName is used as the event name itself; errors never require a login.
        /// </summary>
        public static void LogError(string pErrorName, string pWhere, string pStackTrace)
        {
            send(pErrorName, new Dictionary<string, object> { { "where", pWhere }, { "stack_trace", pStackTrace } }, false);
        }

        public static void LogUnExpectedException(string pWhere)
        {
            send("unexpected_exception", new Dictionary<string, object> { { "where", pWhere } }, false);
        }

        /// <summary>
        /// pAttributes is changed in place; each caller passes a new dictionary, so identity keys
        /// never carry over between events.
        /// </summary>
        private static void send(string pEventName, Dictionary<string, object> pAttributes, bool pNeedLogin)
        {
            if (pNeedLogin && string.IsNullOrEmpty(sUserId))
            {
                // The marker has no attributes, so the original event name and its parameters are
                // not sent at all.
                Answers.LogCustom("not_login_send_event", null);
                return;
            }
            // Identity is added whenever a user id exists, even for events that did not ask for
            // login. These keys overwrite a caller parameter of the same name, e.g. LogEvent("x",
            // "user_id", 5) sends sUserId instead of 5.
            if (!string.IsNullOrEmpty(sUserId))
            {
                pAttributes["user_id"] = sUserId;
                pAttributes["user_name"] = sUserName;
                pAttributes["email"] = sEmail;
            }
            Answers.LogCustom(pEventName, pAttributes);
        }
    }
}
