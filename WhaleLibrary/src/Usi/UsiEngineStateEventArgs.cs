/*
 * Carries either a state change with its old and new state, or an error that made a state change
 * fail.
 */
using System;

namespace WhaleLibrary.Usi;

public sealed class UsiEngineStateEventArgs : EventArgs
{
	public UsiEngineStateEventArgs(UsiEngineState oldState, UsiEngineState newState)
	{
		OldState = oldState;
		NewState = newState;
	}

	/// <summary>
	/// Here OldState and NewState keep their default values.
	/// </summary>
	public UsiEngineStateEventArgs(Exception error)
	{
		if(error == null) throw new ArgumentNullException(nameof(error));
		Exception = error;
	}

	public UsiEngineState OldState { get; private set; }

	public UsiEngineState NewState { get; private set; }

	public Exception? Exception { get; private set; }
}
