// Stand-in for the Ragnarok library (the maker's own, not available): effect objects.
// The effect renderer is not rebuilt: an effect lives its time and draws nothing.
using System;
using System.Collections.Generic;

namespace Ragnarok.Extra.Effect
{
    /// <summary>
    /// 寿命を持つエフェクトです。描画は行いません。
    /// </summary>
    public class EffectObject
    {
        /// <summary>
        /// エフェクトの名前を取得または設定します。
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// エフェクトの寿命を取得または設定します。nullなら外されるまで残ります。
        /// </summary>
        public TimeSpan? Duration { get; set; }

        /// <summary>
        /// エフェクトに渡された引数を名前ごとに取得または設定します。
        /// </summary>
        public IReadOnlyDictionary<string, object?> Arguments { get; set; } = new Dictionary<string, object?>();

        /// <summary>
        /// 開始からの経過時間を取得します。
        /// </summary>
        public TimeSpan Elapsed { get; private set; }

        /// <summary>
        /// 寿命が尽きたかどうかを取得します。
        /// </summary>
        public bool IsFinished => Duration != null && Elapsed >= Duration.Value;

        /// <summary>
        /// 1フレーム分、時間を進めます。
        /// </summary>
        public void DoEnterFrame(TimeSpan elapsed)
        {
            Elapsed += elapsed;
        }
    }

    /// <summary>
    /// 将棋盤上のエフェクトです。
    /// </summary>
    public class ShogiObject : EffectObject
    {
        /// <summary>
        /// エフェクトが使う効果音のマネージャを取得または設定します。
        /// </summary>
        public IEffectSoundManager? SoundManager { get; set; }
    }

    /// <summary>
    /// エフェクトが効果音を鳴らすためのマネージャです。
    /// </summary>
    public interface IEffectSoundManager
    {
    }
}
