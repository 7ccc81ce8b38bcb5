/*
 * Carries one engine-reported line of analysis, deriving its value and best move on read from
 * Score and MoveList.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WhaleLibrary.Core;

public sealed class PVInfo
{
    /// <summary>
    /// Reads 0 when Score or its Absolute part is null.
    /// </summary>
    public int Value => Score?.Absolute?.Value ?? 0;
    /// <summary>
    /// Null when MoveList is empty or null.
    /// </summary>
    public Move? Move => MoveList?.FirstOrDefault();

    public string EngineName { get; set; } = "";
    public int Index { get; set; } = -1;
    public int MultiPV { get; set; } = -1;
    public Score? Score { get; set; }
    public string Depth { get; set; } = "";
    public string SelDepth { get; set; } = "";
    public long Nps { get; set; }
    public long Nodes { get; set; }

    public List<Move> MoveList { get; set; } = new List<Move>();

    public TimeSpan AnalyzeTime { get; set; }
    public string? InfoText { get; set; }
}
