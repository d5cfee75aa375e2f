/*
 * Shape of the events file: a list of seen-event records, each a name and a start time, serialised
 * with camelCase property names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace MidBoss.Events
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class EventsJson
    {
        public IList<Event> Events { get; set; }

        [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
        public class Event
        {
            public string Name { get; set; }
            public DateTime StartTime { get; set; }
        }
    }
}
