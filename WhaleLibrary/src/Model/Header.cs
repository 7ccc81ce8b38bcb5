/*
 * Stores game-record header items in the NotifyObject value store, keyed by property name. A
 * locked list tracks which keys have been set, so Keys reports only items that were actually
 * assigned. Typed properties and the string indexer both go through Set, which registers the key
 * before storing the value. Overwrite makes this header mirror another header's key set. Bind ties
 * the two player names to the settings in both directions.
 */
namespace WhaleLibrary.Model {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Ragnarok.ObjectModel;

    /// <summary>
    /// 棋譜のヘッダ情報です。各項目はプロパティ名をキーとして保持します。
    /// </summary>
    public sealed class Header : NotifyObject {
        /// <summary>
        /// Keys in the order they were first set. It is guarded by LazyLock.
        /// </summary>
        private readonly List<string> keys = new List<string>();

        /// <summary>
        /// キーを指定してヘッダ項目を取得または設定します。
        /// </summary>
        public string this[string key] {
            // Unset or null items read as an empty string. Other types are converted with
            // ToString; for example, a 10-minute TimeSpan reads "00:10:00".
            get { return GetValue<object>(key)?.ToString() ?? ""; }
            set { this.Set(value, key); }
        }

        /// <summary>
        /// 値が設定されているキーの一覧です。
        /// </summary>
        public IEnumerable<string> Keys {
            // Returns a snapshot copy, which lets Overwrite remove keys while enumerating the
            // result.
            get { using (this.LazyLock()) return this.keys.ToList(); }
        }

        public string BlackName { get => GetValue<string>(); set => this.Set(value); }
        public string WhiteName { get => GetValue<string>(); set => this.Set(value); }
        public string TimeType { get => GetValue<string>(); set => this.Set(value); }
        public TimeSpan AllotedTime { get => GetValue<TimeSpan>(); set => this.Set(value); }
        public TimeSpan ByoyomiTime { get => GetValue<TimeSpan>(); set => this.Set(value); }
        public DateTime? LunchStartTime { get => GetValue<DateTime?>(); set => this.Set(value); }
        public DateTime? LunchEndTime { get => GetValue<DateTime?>(); set => this.Set(value); }
        public DateTime? LunchStartTime2 { get => GetValue<DateTime?>(); set => this.Set(value); }
        public DateTime? LunchEndTime2 { get => GetValue<DateTime?>(); set => this.Set(value); }
        public DateTime? DinnerStartTime { get => GetValue<DateTime?>(); set => this.Set(value); }
        public DateTime? DinnerEndTime { get => GetValue<DateTime?>(); set => this.Set(value); }
        public DateTime? DinnerStartTime2 { get => GetValue<DateTime?>(); set => this.Set(value); }
        public DateTime? DinnerEndTime2 { get => GetValue<DateTime?>(); set => this.Set(value); }
        public DateTime? BreakStartTime { get => GetValue<DateTime?>(); set => this.Set(value); }
        public DateTime? BreakEndTime { get => GetValue<DateTime?>(); set => this.Set(value); }

        /// <summary>
        /// CallerMemberName fills the key with the calling property's name, so the BlackName setter
        /// stores under "BlackName". The indexer passes its key explicitly.
        /// </summary>
        private void Set(object? value, [CallerMemberName] string key = null!) {
            using (this.LazyLock()) {
                if (!this.keys.Contains(key))
                    this.keys.Add(key);
            }
            SetValue<object?>(key, value);
        }

        /// <summary>
        /// 与えられたヘッダの項目をすべてこのヘッダに上書きし、与えられたヘッダにない項目は消します。
        /// </summary>
        public void Overwrite(Header header) {
            if (header == null)
                throw new ArgumentNullException(nameof(header));
            // Keys the source lacks are set to null and unregistered. Removal inside this loop is
            // allowed because Keys returned a copy.
            foreach (var key in this.Keys.Except(header.Keys)) {
                SetValue<object?>(key, null);
                using (this.LazyLock()) this.keys.Remove(key);
            }
            // Values are copied as objects, so typed items such as TimeSpan keep their type.
            foreach (var key in header.Keys)
                this.Set(header.GetValue<object>(key), key);
        }

        /// <summary>
        /// 対局者名を設定の対局者名と結び付け、どちらかが変わったらもう一方にも反映します。
        /// </summary>
        public void Bind(SettingsBase settings) {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));
            // Initial values come from settings before either handler is attached, so this first
            // copy is not written back.
            this.BlackName = settings.AS_BlackPlayerName;
            this.WhiteName = settings.AS_WhitePlayerName;
            // Neither handler is ever removed, so the header and these settings stay linked for as
            // long as both live.
            this.PropertyChanged += (_, e) => {
                if (e.PropertyName == nameof(BlackName))
                    settings.AS_BlackPlayerName = this.BlackName;
                else if (e.PropertyName == nameof(WhiteName))
                    settings.AS_WhitePlayerName = this.WhiteName;
            };
            settings.PropertyChanged += (_, e) => {
                if (e.PropertyName == nameof(settings.AS_BlackPlayerName))
                    this.BlackName = settings.AS_BlackPlayerName;
                else if (e.PropertyName == nameof(settings.AS_WhitePlayerName))
                    this.WhiteName = settings.AS_WhitePlayerName;
            };
        }
    }
}
