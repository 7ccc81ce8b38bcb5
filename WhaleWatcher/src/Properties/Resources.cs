/*
 * Exposes the embedded PNG images as bitmaps. Each property's name is also the image's file name
 * under the WhaleWatcher.Resources resource path.
 */
namespace WhaleWatcher.Properties;

/// <summary>
/// アイコンなどの画像リソースです。画像は Resources フォルダからアセンブリに埋め込んであります。
/// </summary>
internal static class Resources
{
    /// <summary>
    /// Every access loads a new Bitmap, so a caller that keeps the image should read the property
    /// once.
    /// </summary>
    internal static Bitmap exclamation => Load(nameof(exclamation));
    internal static Bitmap information => Load(nameof(information));
    internal static Bitmap flag_red => Load(nameof(flag_red));
    internal static Bitmap move_goto_first => Load(nameof(move_goto_first));
    internal static Bitmap move_undo_continue => Load(nameof(move_undo_continue));
    internal static Bitmap move_undo => Load(nameof(move_undo));
    internal static Bitmap move_pause => Load(nameof(move_pause));
    internal static Bitmap move_redo => Load(nameof(move_redo));
    internal static Bitmap move_redo_continue => Load(nameof(move_redo_continue));
    internal static Bitmap move_goto_last => Load(nameof(move_goto_last));
    internal static Bitmap move_arrow => Load(nameof(move_arrow));
    internal static Bitmap refresh_small => Load(nameof(refresh_small));

    /// <summary>
    /// The resource name is built from the given name, e.g. move_undo reads
    /// WhaleWatcher.Resources.move_undo.png.
    /// </summary>
    private static Bitmap Load(string name) =>
        new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream($"WhaleWatcher.Resources.{name}.png")!);
}
