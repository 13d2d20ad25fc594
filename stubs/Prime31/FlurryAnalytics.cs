// Stands in for the Flurry analytics service: events are logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public static class FlurryAnalytics
    {
        public static void logEvent(string aEventName, Dictionary<string, string> aParameters)
        {
            string parameters = aParameters == null ? string.Empty : string.Join(", ", aParameters.Select(p => p.Key + "=" + p.Value));
            Debug.Log("FlurryAnalytics: " + aEventName + " {" + parameters + "}");
        }
    }
}
