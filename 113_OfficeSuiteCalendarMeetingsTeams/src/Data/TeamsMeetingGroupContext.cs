/*
 * Describes the chat thread and message a meeting is tied to: thread and message IDs, a privacy
 * flag, a numeric type and two ulong IDs. ToString gives a compact text summary.
 */
using System;

using Newtonsoft.Json;


namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    public class TeamsMeetingGroupContext
    {
        /// <summary>
        /// Static, with value 1, shared process-wide and never serialized, since Newtonsoft.Json
        /// skips static members.
        /// </summary>
        public static uint BroadcastMeetingType = 1;

        [JsonProperty(PropertyName = "threadId")]
        public string ThreadId { get; set; }


        /// <summary>
        /// Defaults to true, so a payload without isprivate produces a private context.
        /// </summary>
        [JsonProperty(PropertyName = "isprivate")]
        public bool IsPrivate { get; set; } = true;


        [JsonProperty(PropertyName = "type")]
        public uint Type { get; set; }


        [JsonProperty(PropertyName = "mid")]
        public ulong MId { get; set; }


        [JsonProperty(PropertyName = "rid")]
        public ulong RId { get; set; }


        [JsonProperty(PropertyName = "messageId")]
        public string MessageId { get; set; }


        [JsonProperty(PropertyName = "uid")]
        public string Uid { get; set; }


        [JsonProperty(PropertyName = "additionalMessageId")]
        public string AdditionalMessageId { get; set; }

        /// <summary>
        /// Uid is left out, and null strings print as empty; for example:
        /// ThreadId=t,MessageId=m,AdditionalMessageId=,IsPrivate=True,Type=1,Mid=5,Rid=6.
        /// </summary>
        public override string ToString()
        {
            return string.Format("ThreadId={0},MessageId={1},AdditionalMessageId={2},IsPrivate={3},Type={4},Mid={5},Rid={6}", ThreadId, MessageId, AdditionalMessageId, IsPrivate, Type, MId, RId);
        }
    }
}
