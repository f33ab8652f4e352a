// Stand-in for Fabric Answers analytics: custom events go to the log instead of the service.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
        {
            string attributes = customAttributes == null ? "" : string.Join(", ", customAttributes.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Answers.LogCustom " + eventName + " {" + attributes + "}");
        }
    }
}
