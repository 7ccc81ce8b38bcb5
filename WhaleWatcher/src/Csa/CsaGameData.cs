/*
 * Collects a CSA game header and starting position one line at a time into read-only properties.
 * TryParseCommand routes each line: lines from BEGIN Position to END Position go to a
 * CsaBoardParser kept in a field, whose board becomes StartBoard at END Position. BEGIN Time and
 * END Time markers are skipped, and other lines are read as header items. Time items are
 * multiplied by the TimeUnit current when they are read, so Time_Unit must come first or the
 * default one second applies.
 */
using System;
using System.Text.RegularExpressions;
using WhaleLibrary.Core;
using WhaleLibrary.File.Csa;

namespace WhaleWatcher.Csa
{
public sealed class CsaGameData
{
	public CsaGameData()
	{
		TimeUnit = TimeSpan.FromSeconds(1);
	}
	
	/// <summary>
	/// Takes a number and unit at the end of the value, allowing surrounding whitespace.
	/// </summary>
	private static readonly Regex TimeUnitRegex = new Regex(@"\s*([\d]+)(sec|min)\s*$");
	
	/// <summary>
	/// Set only between BEGIN Position and END Position, and while set every other line goes to it.
	/// </summary>
	private CsaBoardParser parser;
	
	public string ProtocolVersion { get; private set; }
	public string ProtocolMode { get; private set; }
	public string Format { get; private set; }
	public string Declaration { get; private set; }
	public string GameId { get; private set; }
	public string BlackName { get; private set; }
	public string WhiteName { get; private set; }
	
	public Colour MyTurn { get; private set; }
	public bool RematchOnDraw { get; private set; }
	public TimeSpan TimeUnit { get; private set; }
	public TimeSpan LeastTimePerMove { get; private set; }
	public bool TimeRoundup { get; private set; }
	public TimeSpan AllotedTime { get; private set; }
	public TimeSpan ByoyomiTime { get; private set; }
	
	public Board StartBoard { get; private set; }
	
	static int ParseNumber(string value)
	{
		return int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
	}
	
	static bool ParseBool(string value)
	{
		switch (value)
		{
			// Only exact upper-case YES and NO are accepted, although keys match
			// case-insensitively.
			case "YES": return true;
			case "NO": return false;
			default: throw new WhaleWatcherException(value + ": 値が正しくありません。");
		}
	}
	
	static Colour ParseTurn(string value)
	{
		switch (value)
		{
			case "+": return Colour.Black;
			case "-": return Colour.White;
			// Any other value, including empty, yields Colour.None.
			default: return Colour.None;
		}
	}
	
	static TimeSpan ParseTimeUnit(string value)
	{
		Match m = TimeUnitRegex.Match(value);
		if (!m.Success) throw new WhaleWatcherException(value + ": Time_Unitの値が正しくありません。");
		int n = int.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
		// For example "2min" gives n = 2 and t = 60, so 120 seconds.
		int t = m.Groups[2].Value == "sec" ? 1 : (m.Groups[2].Value == "min" ? 60 : 1);
		return TimeSpan.FromSeconds(n * t);
	}
	
	static bool StartsWithIdent(string command, string ident)
	{
		return command.StartsWith(ident, StringComparison.InvariantCultureIgnoreCase);
	}
	
	public bool TryParseCommand(string command)
	{
		// Blank lines are accepted and change nothing.
		if (string.IsNullOrEmpty(command)) return true;
		if (StartsWithIdent(command, "BEGIN Position"))
		{
			// A repeated BEGIN Position drops any partial board by starting a fresh parser.
			parser = new CsaBoardParser();
		}
		else if (StartsWithIdent(command, "END Position"))
		{
			// END Position without BEGIN, or before the parser holds a board, fails and leaves
			// StartBoard unchanged.
			if (parser == null || !parser.HasBoard) return false;
			StartBoard = parser.Board;
			// Clearing the parser sends later lines back to header parsing.
			parser = null;
		}
		else if (StartsWithIdent(command, "BEGIN Time") || StartsWithIdent(command, "END Time"))
		{
		}
		else if (parser != null)
		{
			if (!parser.TryParse(command)) return false;
		}
		else
		{
			// The result is ignored, so unknown or unsplittable header lines still return true.
			ParseHeaderOption(command);
		}
		return true;
	}
	
	bool ParseHeaderOption(string command)
	{
		var pair = CsaUtil.ParseHeaderItem(command, false);
		if (!pair.HasValue) return false;
		var item = pair.Value;
		// The key is matched on the raw line prefix and the value comes from the parsed item; with
		// Time_Unit:1min, Total_Time:10 gives 600 seconds.
		if (StartsWithIdent(command, "Protocol_Version")) ProtocolVersion = item.Value;
		else if (StartsWithIdent(command, "Protocol_Mode")) ProtocolMode = item.Value;
		else if (StartsWithIdent(command, "Format")) Format = item.Value;
		else if (StartsWithIdent(command, "Declaration")) Declaration = item.Value;
		else if (StartsWithIdent(command, "Game_ID")) GameId = item.Value;
		else if (StartsWithIdent(command, "Name+")) BlackName = item.Value;
		else if (StartsWithIdent(command, "Name-")) WhiteName = item.Value;
		else if (StartsWithIdent(command, "Your_Turn")) MyTurn = ParseTurn(item.Value);
		else if (StartsWithIdent(command, "Rematch_On_Draw")) RematchOnDraw = ParseBool(item.Value);
		else if (StartsWithIdent(command, "To_Move")) { }
		else if (StartsWithIdent(command, "Time_Unit")) TimeUnit = ParseTimeUnit(item.Value);
		else if (StartsWithIdent(command, "Least_Time_Per_Move")) LeastTimePerMove = TimeSpan.FromSeconds(TimeUnit.TotalSeconds * ParseNumber(item.Value));
		else if (StartsWithIdent(command, "Time_Roundup")) TimeRoundup = ParseBool(item.Value);
		else if (StartsWithIdent(command, "Total_Time")) AllotedTime = TimeSpan.FromSeconds(TimeUnit.TotalSeconds * ParseNumber(item.Value));
		else if (StartsWithIdent(command, "Byoyomi")) ByoyomiTime = TimeSpan.FromSeconds(TimeUnit.TotalSeconds * ParseNumber(item.Value));
		else return false;
		// Reached only for a known key, including To_Move, which is accepted but not stored.
		return true;
	}
}
}
