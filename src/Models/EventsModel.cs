using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

/// <summary>
/// Automatic analytics events (db_events), by id: an event is reported once when its counter (Type) reaches Count,
/// within Days days of the first start (0: any time).
/// </summary>
[Serializable]
public class EventsModel : DataModel
{
    public const string FileName = "Events.save";

    [JsonProperty("events")]
    public Dictionary<string, EventModel> Events = new Dictionary<string, EventModel>();

    public override bool CheckValid()
    {
        return Events != null && Events.Count > 0;
    }

    protected override long GetVersion(VersionsModel versions)
    {
        return versions.Events;
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        RemoveNullValues(Events);
    }

    [Serializable]
    public class EventModel
    {
        /// <summary>Name of the event reported to analytics.</summary>
        [JsonProperty("event_id")]
        public string EventId;

        /// <summary>The counter watched (name or number of GameEnums.AutoEventsType).</summary>
        [JsonProperty("type")]
        public GameEnums.AutoEventsType Type;

        /// <summary>The counter's value at which the event is reported.</summary>
        [JsonProperty("count")]
        public int Count;

        /// <summary>Only within this many days of the first start; 0: any time.</summary>
        [JsonProperty("days")]
        public int Days;
    }
}
