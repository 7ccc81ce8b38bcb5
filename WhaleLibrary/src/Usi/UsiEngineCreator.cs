/*
 * Maps a data record's engine type to one of three engine classes; a null record throws.
 */
using System;
using WhaleLibrary.Usi.Engine;

namespace WhaleLibrary.Usi;

public static class UsiEngineCreator
{
	public static UsiEngine Create(UsiEngineData engineData)
	{
		if (engineData == null) throw new ArgumentNullException(nameof(engineData));
		switch(engineData.EngineType)
		{
		case UsiEngineType.Null:
			return new UsiNullEngine();

		case UsiEngineType.Player:
			return new UsiPlayerEngine(engineData);

		// Any type other than Null or Player builds a computer engine.
		default:
			return new UsiComputerEngine(engineData);
		}
	}
}
