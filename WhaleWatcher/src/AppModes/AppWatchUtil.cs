using System;
using System.Net;
using Ragnarok;
using WhaleLibrary.File;
using WhaleLibrary.Model;

namespace WhaleWatcher.AppModes
{
  /// <summary>
  /// 観戦モードで使う棋譜の取得と確認の処理です。
  /// </summary>
  public static class AppWatchUtil
  {
    /// <summary>
    /// ファイルのパス、file: URL、http(s) URL から棋譜のデータを取得します。
    /// 取得できなければ null を返します。
    /// </summary>
    public static byte[]? GetBytes(Uri uri)
    {
      try {
        using var client = new WebClient();
        return client.DownloadData(uri);
      }
      catch (Exception ex) {
        Log.ErrorException(ex, $"'{uri}': 棋譜の取得に失敗しました。");
        return null;
      }
    }

    /// <summary>
    /// 棋譜のデータを読み込みます。読み込めなければ null を返します。
    /// </summary>
    public static MoveNodeTree? LoadKifu(byte[] bytes)
    {
      try {
        return KifuReader.LoadFrom(bytes);
      }
      catch (Exception ex) {
        Log.ErrorException(ex, "棋譜の読み込みに失敗しました。");
        return null;
      }
    }

    /// <summary>
    /// node が、再生中の手順の始まり autoPlayingNode から新しい末端 newTip までの間にあるかを返します。
    /// </summary>
    public static bool IncludeNode(MoveNode node, MoveNode? autoPlayingNode, MoveNode newTip)
    {
      return autoPlayingNode?.GetNodeList(newTip)?.Contains(node) == true;
    }
  }
}
