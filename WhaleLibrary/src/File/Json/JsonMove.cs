/*
 * Maps one JSON move record onto the library's shogi types by turning raw fields into derived
 * values that the Move getter combines. MoveCount gives the side to move, PieceTypeStr gives the
 * piece kind, the optional coordinates give the squares, and the optional "prmt" flag gives
 * promotion. The JSON-bound properties are plain settable values, and every derived property is
 * recomputed on each read.
 */
using Newtonsoft.Json;
using Ragnarok.Utility;
using System;
using WhaleLibrary.Core;

namespace WhaleLibrary.File.Json
{
    public sealed class JsonMove
    {
        [JsonProperty("num")]
        public int MoveCount { get; set; } = 0;

        [JsonProperty("time")]
        public long UnixTime { get; set; } = 0; // ms

        /// <summary>
        /// UnixTime is in milliseconds, so it is divided by 1000.0 to get fractional seconds, e.g.
        /// 1500 becomes 1.5.
        /// </summary>
        [JsonIgnore]
        public DateTime DateTime => TimeUtil.UnixTimeToDateTime(UnixTime / 1000.0);

        [JsonProperty("spend")]
        public int DurationSeconds { get; set; } = 0;

        [JsonIgnore]
        public TimeSpan Duration => TimeSpan.FromSeconds(DurationSeconds);

        /// <summary>
        /// Odd move numbers are Black and even ones White, so move 1 is Black and move 2 is White;
        /// a count of 0 also gives White.
        /// </summary>
        [JsonIgnore]
        public Colour Colour => (MoveCount % 2 == 1) ? Colour.Black : Colour.White;

        [JsonProperty("type")]
        public string? PieceTypeStr { get; set; }

        /// <summary>
        /// A null or unrecognised type string gives Piece.None, which the Move getter treats as a
        /// resignation.
        /// </summary>
        [JsonIgnore]
        public Piece PieceType => PieceTypeStr switch
        {
            "FU" => Piece.Pawn,
            "KYO" => Piece.Lance,
            "KEI" => Piece.Knight,
            "GIN" => Piece.Silver,
            "KIN" => Piece.Gold,
            "KAKU" => Piece.Bishop,
            "HI" => Piece.Rook,
            "OU" => Piece.King,
            "NFU" => Piece.ProPawn,
            "NKYO" => Piece.ProLance,
            "NKEI" => Piece.ProKnight,
            "NGIN" => Piece.ProSilver,
            "NKAKU" => Piece.Horse,
            "NHI" => Piece.Dragon,
            _ => Piece.None
        };

        [JsonIgnore]
        public Piece Piece => PieceUtil.With(PieceType, Colour);

        [JsonProperty("toX")]
        public int? DstFile { get; set; } = null;

        [JsonProperty("toY")]
        public int? DstRank { get; set; } = null;

        /// <summary>
        /// Gives Square.Empty when either coordinate is missing or SquareUtil.Validate rejects the
        /// pair.
        /// </summary>
        [JsonIgnore]
        public Square DstSquare => (DstFile.HasValue && DstRank.HasValue && SquareUtil.Validate(DstFile.Value, DstRank.Value)) ?
            SquareUtil.Create(DstFile.Value, DstRank.Value) : Square.Empty;

        [JsonProperty("frX")]
        public int? SrcFile { get; set; } = null;

        [JsonProperty("frY")]
        public int? SrcRank { get; set; } = null;

        /// <summary>
        /// A missing or invalid source gives Square.Empty, which the Move getter treats as a drop.
        /// </summary>
        [JsonIgnore]
        public Square SrcSquare => (SrcFile.HasValue && SrcRank.HasValue && SquareUtil.Validate(SrcFile.Value, SrcRank.Value)) ?
            SquareUtil.Create(SrcFile.Value, SrcRank.Value) : Square.Empty;

        [JsonProperty("prmt")]
        public bool? IsPromotedNullable { get; set; } = null;

        [JsonIgnore]
        public bool IsPromoted => IsPromotedNullable ?? false;

        [JsonIgnore]
        public Move Move
        {
            get
            {
                if (PieceType == Piece.None) { return Move.CreateSpecial(SpecialMoveType.Resign, Colour); }
                // When the promotion flag is set, the move is built from the unpromoted form of
                // the piece, with the promote flag passed on separately.
                var type = IsPromoted ? PieceUtil.Unpromote(Piece) : Piece;
                // With no source square this becomes a drop onto DstSquare, even if DstSquare is
                // also empty.
                if (SquareUtil.IsEmpty(SrcSquare)) { return Move.CreateDrop(type, DstSquare); }
                return Move.CreateMove(type, SrcSquare, DstSquare, IsPromoted);
            }
        }
    }
}
