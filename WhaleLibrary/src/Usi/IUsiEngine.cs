namespace WhaleLibrary.Usi;

/// <summary>
/// USIプロトコルで指し手を考える思考エンジンを表します。
/// </summary>
public interface IUsiEngine
{
}
