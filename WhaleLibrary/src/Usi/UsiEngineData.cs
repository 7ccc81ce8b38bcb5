/*
 * Holds one engine's serializable settings. CreateNull, CreatePlayer and CreateEngine build the
 * three kinds, and FromEngine copies a computer engine's name, author, options, timeout and
 * priority through Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using WhaleLibrary.Usi.Engine;

namespace WhaleLibrary.Usi;

/// <summary>
/// Members serialize in Order value order, so ConnectData (10) comes last.
/// </summary>
[Serializable]
[DataContract]
public sealed class UsiEngineData
{
	public static UsiEngineData CreateNull()
	{
		return new UsiEngineData
		{
			Id = Guid.Empty,
			EngineType = UsiEngineType.Null,
			Name = "なし",
			Author = string.Empty,
		};
	}

	public static UsiEngineData CreatePlayer()
	{
		return new UsiEngineData
		{
			Id = UsiPlayerEngine.PlayerGuid,
			EngineType = UsiEngineType.Player,
			Name = "あなた",
			Author = "あなた",
		};
	}

	/// <summary>
	/// Without an id a fresh Guid is made; name and author stay empty until Update fills them.
	/// </summary>
	public static UsiEngineData CreateEngine(UsiConnectData connectData, Guid? id = null)
	{
		return new UsiEngineData
		{
			Id = id.HasValue ? id.Value : Guid.NewGuid(),
			EngineType = UsiEngineType.Computer,
			Name = string.Empty,
			Author = string.Empty,
			ConnectData = connectData,
		};
	}

	public static UsiEngineData FromEngine(UsiComputerEngine cengine)
	{
		if (cengine == null) throw new ArgumentNullException(nameof(cengine));
		// Passing the engine's Id keeps the record tied to the same engine.
		var data = CreateEngine(cengine.ConnectData, cengine.Id);
		data.Update(cengine);
		return data;
	}

	private UsiEngineData()
	{
		ConnectData = new UsiConnectData { };
		OptionList = new List<UsiOptionMin>();
		// Taken from the static default at construction, so later changes to that default affect
		// only new records.
		StateChangeTimeout = DefaultStateChangeTimeout;
		IsLowPriority = true;
	}

	/// <summary>
	/// The copy is shallow and shares OptionList and ConnectData with the original.
	/// </summary>
	public UsiEngineData Clone()
	{
		return (UsiEngineData)MemberwiseClone();
	}
	[DataMember(Order = 1, IsRequired = true)]
	public Guid Id { get; private set; }
	[DataMember(Order = 2, IsRequired = true)]
	public UsiEngineType EngineType { get; private set; }
	[DataMember(Order = 3, IsRequired = true)]
	public string Name { get; set; }
	[DataMember(Order = 4, IsRequired = true)]
	public string Author { get; set; }
	[DataMember(Order = 10, IsRequired = true)]
	public UsiConnectData ConnectData { get; set; }
	[DataMember(Order = 7, IsRequired = true)]
	public List<UsiOptionMin> OptionList { get; set; }
	[DataMember(Order = 9, IsRequired = true)]
	public TimeSpan StateChangeTimeout { get; set; }
	[DataMember(Order = 8, IsRequired = true)]
	public bool IsLowPriority { get; set; }
	public static TimeSpan DefaultStateChangeTimeout { get; set; } = TimeSpan.FromSeconds(60.0);
	public UsiOptionMin? PonderOption
	{
		get
		{
			// Both name and option type must match the standard ponder option; null if no entry
			// does.
			return OptionList.FirstOrDefault(e => e.Name == UsiOption.USI_Ponder.Name && e.OptionType == UsiOption.USI_Ponder.OptionType);
		}
	}
	public bool UsePonder
	{
		get
		{
			var po = PonderOption;
			// Only the exact string "true" counts; a missing option gives false.
			return po != null && po.Value == "true";
		}
	}
	public void Update(UsiComputerEngine cengine)
	{
		if (cengine == null) throw new ArgumentNullException(nameof(cengine));
		Name = cengine.Name;
		Author = cengine.Author;
		// A new list replaces the old one, dropping options the engine no longer has.
		OptionList = cengine.OptionList.Select(e => new UsiOptionMin(e)).ToList();
		StateChangeTimeout = cengine.StateChangeTimeout;
		IsLowPriority = cengine.IsLowPriority;
	}
	public override string ToString()
	{
		return Name;
	}
}
