// Stands in for the analytics service: events are logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RRPlugin
{
    public class RRAnalytics
    {
        public void LogEventWithParameters(string aEventName, Dictionary<string, string> aParameters)
        {
            string parameters = aParameters == null ? string.Empty : string.Join(", ", aParameters.Select(p => p.Key + "=" + p.Value));
            Debug.Log("RRAnalytics: " + aEventName + " {" + parameters + "}");
        }
    }
}
