/*
 * Wraps an Updater that reads an app cast and exposes the application name, installed version and,
 * once an update is found, the latest version and release notes link as observable properties.
 * When an update is detected, it stops the Updater from taking its own next step and asks the user
 * on the UI thread whether to open the download page. Start and Stop pass straight to the Updater.
 */
using System;
using System.Windows.Forms;
using Ragnarok;
using Ragnarok.ObjectModel;
using Ragnarok.Forms;
using Ragnarok.Forms.Input;
using Ragnarok.Update;
using WhaleLibrary.Command;

namespace WhaleLibrary.Model
{
	public class WhaleUpdater : NotifyObject
	{
		private readonly Updater updater;

		public WhaleUpdater(string appCastUri, string downloadPage)
		{
			// The detection handler is attached here, before Start, so no detection is missed.
			var updater = new Updater(appCastUri);
			updater.UpdateDetected += updater_UpdateDetected;

			DownloadPage = downloadPage;

			AssemblyTitle = updater.ApplicationConfig.ApplicationName;
			InstalledVersion = updater.ApplicationConfig.InstalledVersion;

			this.updater = updater;
		}

		public Downloader Downloader
		{
			get { return updater.Downloader; }
		}

		public string AssemblyTitle
		{
			get { return GetValue<string>(nameof(AssemblyTitle))!; }
			private set { SetValue(nameof(AssemblyTitle), value); }
		}

		public string DownloadPage
		{
			get { return GetValue<string>(nameof(DownloadPage))!; }
			private set { SetValue(nameof(DownloadPage), value); }
		}

		public string? LatestVersion
		{
			get { return GetValue<string?>(nameof(LatestVersion)); }
			private set { SetValue(nameof(LatestVersion), value); }
		}

		public string? InstalledVersion
		{
			get { return GetValue<string?>(nameof(InstalledVersion)); }
			private set { SetValue(nameof(InstalledVersion), value); }
		}

		public string? ReleaseNotesLink
		{
			get { return GetValue<string?>(nameof(ReleaseNotesLink)); }
			private set { SetValue(nameof(ReleaseNotesLink), value); }
		}

		public Exception? DownloadError
		{
			get { return GetValue<Exception?>(nameof(DownloadError)); }
			private set { SetValue(nameof(DownloadError), value); }
		}

		void updater_UpdateDetected(object? sender, UpdateDetectedEventArgs e)
		{
			LatestVersion = e.LatestVersion.Version;
			ReleaseNotesLink = e.LatestVersion.ReleaseNotesLink;
			// NextAction is set to None so the Updater takes no step of its own, and the user is
			// only offered the download page.
			e.NextAction = NextUpdateAction.None;
			// The dialog is marshalled to the UI thread because detection may be raised from
			// another thread.
			FormsUtil.UIProcess(() =>
			{
				string nl = Environment.NewLine;
				if (MessageBox.Show(AssemblyTitle + "の更新が確認されました。" + nl + nl + "ダウンロードページに行きアプリケ―ションのダウンロードを行いますか？", "更新確認",
					MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
				{
					CommandUtil.ExecuteCommand(LibCommands.OpenLink, DownloadPage);
				}
			});
		}

		public void Start()
		{
			updater.Start();
		}

		public void Stop()
		{
			updater.Stop();
		}
	}
}
