/*
 * Holds one CSA server's connection settings, serialized in a fixed member order. PortNumber
 * parses Port with int.Parse, so an empty or non-numeric entry throws.
 */
using System.Runtime.Serialization;

namespace WhaleWatcher.Model;

/// <summary>
/// CSAサーバーへの接続設定です。
/// </summary>
[Serializable]
[DataContract]
public sealed class CsaConnectData
{
    /// <summary>
    /// サーバーのアドレスを取得または設定します。
    /// </summary>
    [DataMember(Order = 1)]
    public string Host { get; set; } = string.Empty;

    /// <summary>
    /// サーバーのポートを、ダイアログで入力された文字列のまま取得または設定します。
    /// </summary>
    [DataMember(Order = 2)]
    public string Port { get; set; } = string.Empty;

    /// <summary>
    /// ポートを数値で取得します。
    /// </summary>
    public int PortNumber => int.Parse(Port);

    [DataMember(Order = 3)]
    public string LoginName { get; set; } = string.Empty;

    [DataMember(Order = 4)]
    public string Password { get; set; } = string.Empty;

    /// <summary>
    /// Shallow copy; every member is a string, so assigning to the copy leaves the original
    /// unchanged.
    /// </summary>
    public CsaConnectData Clone() => (CsaConnectData)MemberwiseClone();
}
