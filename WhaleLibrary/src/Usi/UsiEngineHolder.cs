/*
 * Builds engines and brings them to the UsiOk state, either blocking in the static Create or in
 * the background through StartCreate and StartInit. The holder keeps the ready engine and the one
 * still initializing. waitEvent is reset while initialization runs and set by SetEngine, which
 * disposes the previous engine and may raise EngineChanged. GetEngine and WaitEngine block on that
 * event.
 */
using Ragnarok;
using Ragnarok.Forms;
using Ragnarok.ObjectModel;
using System;
using System.Threading;

namespace WhaleLibrary.Usi;

public sealed class UsiEngineChangedEventArgs : EventArgs
{
	public UsiEngineChangedEventArgs(UsiEngine engine, Exception ex)
	{
		Engine = engine;
		Exception = ex;
	}
	public UsiEngine Engine { get; private set; }
	public Exception Exception { get; private set; }
}

public sealed class UsiEngineHolder : NotifyObject
{
	/// <summary>
	/// Starts set, so waiting before any initialization returns at once.
	/// </summary>
	readonly ManualResetEventSlim waitEvent = new ManualResetEventSlim(true);
	UsiEngine engine;
	UsiEngine creatingEngine;
	public static UsiEngine Create(UsiEngineData engineData, string logName)
	{
		if (engineData == null) throw new ArgumentNullException("engineData");
		var engine = UsiEngineCreator.Create(engineData);
		engine.LogName = logName;
		engine.Connect();
		using (var ev = new ManualResetEventSlim())
		{
			Exception? error = null;
			// On failure the callback disposes the engine, and after the wait the error is
			// rethrown wrapped in an AggregateException.
			engine.GoState(UsiEngineState.UsiOk, (_, e) =>
			{
				if (e.Exception != null)
				{
					engine.Dispose();
					engine = null!;
				}
				error = e.Exception;
				ev.Set();
			});
			// On a timeout the engine is disposed, which stops its process, before the exception is thrown.
			if (!ev.Wait(engineData.StateChangeTimeout))
			{
				engine?.Dispose();
				throw new TimeoutException("思考エンジンの初期化がタイムアウトしました。");
			}
			if (error != null) throw new AggregateException(error);
		}
		return engine;
	}

	public event EventHandler<UsiEngineChangedEventArgs>? EngineChanged;

	public UsiEngine GetEngine(bool isWait)
	{
		if (isWait) WaitEngine();
		using (LazyLock())
		{
			return engine;
		}
	}

	void SetEngine(UsiEngine? engine, Exception? ex, bool callEvent)
	{
		using (LazyLock())
		{
			// The replaced engine is disposed under the lock before the new one is stored.
			if (this.engine != null)
			{
				this.engine.Dispose();
				this.engine = null!;
			}
			this.engine = engine!;
			this.creatingEngine = null!;
			waitEvent.Set();
		}
		// Raised outside the lock; in every failing path Engine is null and Exception holds the
		// cause.
		if (callEvent) EngineChanged.SafeRaiseEvent(this, new UsiEngineChangedEventArgs(engine!, ex!));
	}

	public void Disconnect()
	{
		DisconnectCreatingEngine();
		// No event is raised here, but SetEngine sets waitEvent, so waiters are released.
		SetEngine(null, null, false);
	}

	void DisconnectCreatingEngine()
	{
		using (LazyLock())
		{
			if (creatingEngine != null)
			{
				creatingEngine.Disconnect(true);
				creatingEngine = null!;
			}
		}
	}

	public void StartCreate(UsiEngineData engineData, string logName)
	{
		if (engineData == null) throw new ArgumentNullException("engineData");
		try
		{
			var engine = UsiEngineCreator.Create(engineData);
			engine.LogName = logName;
			StartInit(engine);
		}
		catch (Exception ex)
		{
			Util.ThrowIfFatal(ex);
			Log.ErrorException(ex, $"{engineData.Name}: エンジンの作成に失敗しました。");
			// A failed creation still raises EngineChanged, with a null engine and the exception.
			SetEngine(null!, ex, true);
		}
	}

	public void StartInit(UsiEngine engine)
	{
		if (engine == null) throw new ArgumentNullException("engine");
		try
		{
			using (LazyLock())
			{
				if (this.engine != null)
				{
					this.engine.Dispose();
					this.engine = null!;
				}
				DisconnectCreatingEngine();
				creatingEngine = engine;
				creatingEngine.Connect();
				// From here GetEngine(true) and WaitEngine block until the callback or the catch
				// below calls SetEngine.
				waitEvent.Reset();
				creatingEngine.GoState(UsiEngineState.UsiOk, (_, e) =>
				{
					// A callback of an engine that a later StartInit or Disconnect has let go of is dropped.
					using (LazyLock())
					{
						if (creatingEngine != engine) return;
					}
					var callEvt = true;
					if (e.Exception != null)
					{
						if (e.Exception is ObjectDisposedException)
						{
							// 親による Disconnect が起動している場合は EngineChanged を呼ばない
							callEvt = false;
						}
						else
						{
							// This clears creatingEngine, so the SetEngine call below stores null:
							// a connection error, for example, leaves the holder with no engine.
							DisconnectCreatingEngine();
						}
					}
					SetEngine(creatingEngine, e.Exception, callEvt);
				});
			}
		}
		catch (Exception ex)
		{
			Util.ThrowIfFatal(ex);
			Log.ErrorException(ex, $"{engine.Name}: エンジンの作成に失敗しました。");
			DisconnectCreatingEngine();
			SetEngine(null!, ex, true);
		}
	}

	public bool WaitEngine()
	{
		// After 30 seconds an error dialog is shown on the UI thread, but the method still
		// returns.
		if (!waitEvent.Wait(TimeSpan.FromSeconds(30.0)))
		{
			FormsUtil.UIProcess(() => DialogUtil.ShowError("思考エンジンが初期化されずにデッドロックしています。"));
		}
		return engine != null;
	}
}
