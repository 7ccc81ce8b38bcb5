/*
 * Maps one game record from JSON onto this class through Newtonsoft attributes, with the
 * JSON-ignored properties deriving display text, player colours, time spans and nullable
 * timestamps from the raw fields. Load parses the text as an array and keeps its first element.
 * Each derived value is recomputed on every read, and nothing is cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Ragnarok;
using Ragnarok.ObjectModel;
using Ragnarok.Utility;

namespace WhaleLibrary.File.Json;

public sealed class JsonGame
{
    #region Method

    /// <summary>
    /// Expects a JSON array of games and returns its first element. An empty array gives null, and
    /// any exception while parsing is logged and also gives null, so callers must check for null.
    /// </summary>
    public static JsonGame Load(string jsonText)
    {
        try
        {
            return JsonUtil.Deserialize<List<JsonGame>>(jsonText).FirstOrDefault();
        }
        catch (Exception ex)
        {
            Log.ErrorException(ex, "JSONから対局情報の作成に失敗しました。");
            return null;
        }
    }

    #endregion

    #region Property

    [JsonProperty("_id")]
    public string Id { get; set; }

    [JsonProperty("starttime")]
    public DateTime StartTime { get; set; } = DateTime.MinValue;

    [JsonProperty("event")]
    public string EventName { get; set; }

    [JsonProperty("player1")]
    public string Player1 { get; set; }

    [JsonProperty("player2")]
    public string Player2 { get; set; }

    [JsonProperty("end_mark")]
    public string EndMark { get; set; }

    [JsonIgnore]
    public string EndMarkText
    {
        get
        {
            // With a start time of 14:00 and a local clock of 13:30, this returns "対局開始前". After
            // the start time, an empty end mark reads as "対局中" and any other end mark is returned
            // unchanged.
            if ((StartTime != DateTime.MinValue) && (DateTime.Now < StartTime))
                return "対局開始前";

            return String.IsNullOrEmpty(EndMark) ? "対局中" : EndMark;
        }
    }

    [JsonProperty("side")]
    public string Side { get; set; }

    /// <summary>
    /// Only the exact value "先手" makes Player1 black. Any other value, including null, makes
    /// Player2 black, and WhitePlayer mirrors this rule.
    /// </summary>
    [JsonIgnore]
    public string BlackPlayer => (Side == "先手") ? Player1 : Player2;

    [JsonIgnore]
    public string WhitePlayer => (Side == "先手") ? Player2 : Player1;

    [JsonProperty("gametype")]
    public string TimeType { get; set; }

    [JsonProperty("timelimit")]
    public int AllotedMinutes { get; set; }

    /// <summary>
    /// For example, 360 minutes gives a span of 6 hours.
    /// </summary>
    [JsonIgnore]
    public TimeSpan AllotedTime => TimeSpan.FromMinutes(AllotedMinutes);

    [JsonProperty("countdown")]
    public int ByoyomiSeconds { get; set; }

    [JsonIgnore]
    public TimeSpan ByoyomiTime => TimeSpan.FromSeconds(ByoyomiSeconds);

    /// <summary>
    /// Null, empty or unparseable text gives null instead of throwing. Parsing uses the current
    /// culture and is repeated on every read.
    /// </summary>
    private static DateTime? ToDateTime(string str) => DateTime.TryParse(str, out var dateTime) ? dateTime : null;

    [JsonProperty("lunchtime_start")]
    public string LunchStartTimeText { get; set; }

    [JsonIgnore]
    public DateTime? LunchStartTime => ToDateTime(LunchStartTimeText);

    [JsonProperty("lunchtime_end")]
    public string LunchEndTimeText { get; set; }

    [JsonIgnore]
    public DateTime? LunchEndTime => ToDateTime(LunchEndTimeText);

    [JsonProperty("dinnertime_start")]
    public string DinnerStartTimeText { get; set; }

    [JsonIgnore]
    public DateTime? DinnerStartTime => ToDateTime(DinnerStartTimeText);

    [JsonProperty("dinnertime_end")]
    public string DinnerEndTimeText { get; set; }

    [JsonIgnore]
    public DateTime? DinnerEndTime => ToDateTime(DinnerEndTimeText);

    [JsonProperty("stoptime_start")]
    public string BreakStartTimeText { get; set; }

    [JsonIgnore]
    public DateTime? BreakStartTime => ToDateTime(BreakStartTimeText);

    [JsonProperty("stoptime_end")]
    public string BreakEndTimeText { get; set; }

    [JsonIgnore]
    public DateTime? BreakEndTime => ToDateTime(BreakEndTimeText);

    /// <summary>
    /// The "_2" fields follow the same text-plus-parsed pattern for a second set of lunch and
    /// dinner windows.
    /// </summary>
    [JsonProperty("lunchtime_start_2")]
    public string LunchStartTimeText2 { get; set; }

    [JsonIgnore]
    public DateTime? LunchStartTime2 => ToDateTime(LunchStartTimeText2);

    [JsonProperty("lunchtime_end_2")]
    public string LunchEndTimeText2 { get; set; }

    [JsonIgnore]
    public DateTime? LunchEndTime2 => ToDateTime(LunchEndTimeText2);

    [JsonProperty("dinnertime_start_2")]
    public string DinnerStartTimeText2 { get; set; }

    [JsonIgnore]
    public DateTime? DinnerStartTime2 => ToDateTime(DinnerStartTimeText2);

    [JsonProperty("dinnertime_end_2")]
    public string DinnerEndTimeText2 { get; set; }

    [JsonIgnore]
    public DateTime? DinnerEndTime2 => ToDateTime(DinnerEndTimeText2);

    /// <summary>
    /// Starts as an empty list, so a record with no "kif" key still yields a list rather than null.
    /// </summary>
    [JsonProperty("kif")]
    public List<JsonMove> JsonMoveList { get; set; } = new();

    #endregion
}
