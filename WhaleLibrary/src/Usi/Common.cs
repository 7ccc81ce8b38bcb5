/*
 * Passes data between engine-communication code and its listeners. One class is an event argument
 * that wraps a single think report, where a null report means the reports were cleared. The other
 * is a data-contract-serializable record of an executable's path, working directory and arguments.
 */
using System;
using WhaleLibrary.Core;
using System.Runtime.Serialization;

namespace WhaleLibrary.Usi
{
	public sealed class UsiThinkReportEventArgs : EventArgs
	{
		public UsiThinkReportEventArgs(UsiThinkReport report)
		{
			this.AddedReport = report;
		}

		public UsiThinkReport AddedReport { get; private set; }

		public bool IsCleared
		{
			get { return (this.AddedReport == null); }
		}
	}

	[Serializable()]
	[DataContract()]
	public sealed class UsiConnectData
	{
		public UsiConnectData() { }

		public UsiConnectData(string filepath, string workingDir = null, string arguments = null)
		{
			this.ExeFilePath = filepath;
			this.ExeWorkingDir = workingDir;
			this.ExeArguments = arguments;
		}

		public UsiConnectData Clone()
		{
			// MemberwiseClone makes a shallow copy, but all three properties are immutable
			// strings, so the copy can be edited without affecting the original.
			return (UsiConnectData)this.MemberwiseClone();
		}

		/// <summary>
		/// Member order starts at 2. IsRequired makes deserialization fail when the element is
		/// absent.
		/// </summary>
		[DataMember(Order = 2, IsRequired = true)]
		public string ExeFilePath
		{
			get;
			set;
		}

		[DataMember(Order = 3, IsRequired = true)]
		public string ExeWorkingDir
		{
			get;
			set;
		}

		[DataMember(Order = 4, IsRequired = true)]
		public string ExeArguments
		{
			get;
			set;
		}
	}
}
