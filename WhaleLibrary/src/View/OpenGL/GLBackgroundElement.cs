/*
 * Keeps the background effect and cross-fades to a new one. AddBackgroundEffect moves the current
 * effect to prev and restarts the fade clock. DoEnterFrame then advances both effects until the
 * fade time has passed, and drops prev after that. The effects do their own drawing.
 */
using Ragnarok.Extra.Effect;
using Ragnarok.OpenGL;

namespace WhaleLibrary.View.OpenGL;

/// <summary>
/// 背景のエフェクトを持ち、新しい背景に切り替えるときは前の背景と重ねて入れ替える要素です。
/// </summary>
public sealed class GLBackgroundElement : GLElement
{
	/// <summary>
	/// 入れ替えの時間を指定されなかったときの時間です。
	/// </summary>
	private static readonly TimeSpan DefaultFadeDuration = TimeSpan.FromSeconds(1);

	private EffectObject? current;
	private EffectObject? prev;
	private TimeSpan fadeDuration;
	private TimeSpan fadeElapsed;

	/// <summary>
	/// 背景を切り替えます。今と同じ名前の背景なら何もしません。nullなら背景を消します。
	/// </summary>
	public void AddBackgroundEffect(EffectObject? effect, TimeSpan? duration)
	{
		if (effect is not null && this.current is not null && effect.Name == this.current.Name)
		{
			return;
		}

		// Calling again during a fade throws away the older prev at once, so only the two latest
		// backgrounds are kept. With null, the old background keeps running until the fade ends.
		this.prev = this.current;
		this.current = effect;
		this.fadeDuration = duration ?? DefaultFadeDuration;
		this.fadeElapsed = TimeSpan.Zero;
	}

	public override void DoEnterFrame(TimeSpan elapsedTime)
	{
		this.current?.DoEnterFrame(elapsedTime);
		this.prev?.DoEnterFrame(elapsedTime);
		this.fadeElapsed += elapsedTime;
		// With the default 1 second, prev is dropped on the first frame at which the summed frame
		// times reach 1 s. A zero duration drops it on the next frame.
		if (this.fadeElapsed >= this.fadeDuration)
		{
			this.prev = null;
		}
	}

	/// <summary>
	/// 背景はエフェクトが描くので、この要素自体は何も描きません。
	/// </summary>
	public override void Render(Renderer renderer)
	{
	}
}
