namespace WhaleLibrary.Effect.FlintSharpEx;

/// <summary>
/// パーティクルの画像を読み込むクラスです。
/// </summary>
/// <remarks>
/// パーティクルの描画は作り直していないため、画像を求められることはありません。
/// </remarks>
public sealed class GLImageLoader : FlintSharp.IImageLoader
{
}
