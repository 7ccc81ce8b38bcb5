/*
 * Meant for a using block. Construction makes the container's context current and records it in
 * TheWhale.CurrentContext, and Dispose restores the earlier one, so nested scopes unwind in
 * reverse order.
 */
using OpenTK.Windowing.Common;

namespace WhaleLibrary.View.OpenGL;

/// <summary>
/// スコープの間だけコンテナの描画コンテキストを今のものにし、抜けるときに前のものに戻します。
/// </summary>
public sealed class GLScopedContext : IDisposable
{
	/// <summary>
	/// A field initializer runs before the constructor body, so this captures the context before it
	/// is replaced.
	/// </summary>
	private readonly IGraphicsContext? prevContext = TheWhale.CurrentContext;

	public GLScopedContext(GLContainer container)
	{
		container.MakeCurrent();
		TheWhale.CurrentContext = container.Context;
	}

	public void Dispose()
	{
		TheWhale.CurrentContext = this.prevContext;
		this.prevContext?.MakeCurrent();
	}
}
