/*
 * Stand-in for the analytics SDK (SensorsAnalytics): prints each call and what it is given to the
 * console. Not the real SDK; nothing is sent anywhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SensorsAnalytics
{
    public static class SensorsDataAPI
    {
        static string Format(Dictionary<string, object> properties)
        {
            return "{" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
        }

        public static void Login(string loginId)
        {
            Console.WriteLine("[analytics] Login " + loginId);
        }

        public static void RegisterSuperProperties(Dictionary<string, object> superProperties)
        {
            Console.WriteLine("[analytics] RegisterSuperProperties " + Format(superProperties));
        }

        public static void ProfileSet(Dictionary<string, object> properties)
        {
            Console.WriteLine("[analytics] ProfileSet " + Format(properties));
        }

        public static void Track(string eventName, Dictionary<string, object> properties)
        {
            Console.WriteLine("[analytics] Track " + eventName + " " + Format(properties));
        }
    }
}
