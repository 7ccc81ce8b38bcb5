/*
 * Holds the analysis stop condition as change-notifying properties. LimitType picks which limit
 * applies, while the time, node and depth values each keep their own setting, so switching types
 * never loses a value.
 */
using System;
using Ragnarok.ObjectModel;

namespace WhaleLibrary.ViewModel
{
	/// <summary>
	/// 解析で思考を打ち切る条件です。
	/// </summary>
	public sealed class ThinkLimit : NotifyObject
	{
		public ThinkLimit()
		{
			// Starts unlimited; the other three values are defaults ready for when a limit type is
			// chosen.
			LimitType = ThinkLimitType.Infinite;
			TimeSeconds = 10;
			Nodes = 1000000;
			Depth = 20;
		}

		public ThinkLimitType LimitType
		{
			get { return GetValue<ThinkLimitType>(); }
			set { SetValue(value); }
		}

		[DependOn(nameof(LimitType))]
		public bool IsInfinite
		{
			get { return LimitType == ThinkLimitType.Infinite; }
		}

		/// <summary>
		/// 思考時間(秒)です。
		/// </summary>
		public int TimeSeconds
		{
			get { return GetValue<int>(); }
			set { SetValue(value); }
		}

		[DependOn(nameof(TimeSeconds))]
		public TimeSpan Time
		{
			// Derived on each read, e.g. TimeSeconds 10 gives 00:00:10.
			get { return TimeSpan.FromSeconds(TimeSeconds); }
		}

		public long Nodes
		{
			get { return GetValue<long>(); }
			set { SetValue(value); }
		}

		public int Depth
		{
			get { return GetValue<int>(); }
			set { SetValue(value); }
		}
	}
}
