/*
 * Shared window helpers: give a form the app icon, restore its bounds from a settings object and
 * save them when it closes, under keys the caller chooses, and pick a colour with a modal dialog.
 */
namespace WhaleLibrary.View
{
	/// <summary>
	/// ウィンドウ共通の処理を行います。
	/// </summary>
	public static class ViewUtil
	{
		/// <summary>
		/// アイコンをアプリ共通のものにします。フォントはウィンドウのものを使います。
		/// </summary>
		public static void InitializeForm(Form form)
		{
			form.Icon = TheWhale.AppIcon;
		}

		/// <summary>
		/// ウィンドウの位置と大きさを設定から戻し、閉じるときに設定へ保存します。
		/// </summary>
		public static void LoadLocationAndSize(Form form, SettingsBase settings, string locationKey, string sizeKey)
		{
			// 一度も保存されていなければ大きさは空なので、デザイナの値のままにします。
			var size = settings.GetValue<Size>(sizeKey);
			if (!size.IsEmpty)
			{
				// Manual placement is needed, because otherwise WinForms ignores the assigned
				// Location when the form is first shown.
				form.StartPosition = FormStartPosition.Manual;
				form.Location = settings.GetValue<Point>(locationKey);
				form.Size = size;
			}

			form.FormClosed += (_, __) =>
			{
				// 最大化や最小化の状態は別に保存されるので、通常表示のときの位置を保存します。
				var bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
				settings.SetValue(locationKey, bounds.Location);
				settings.SetValue(sizeKey, bounds.Size);
			};
		}

		/// <summary>
		/// 色選択ダイアログを開き、選ばれた色を返します。キャンセル時は元の色を返します。
		/// </summary>
		public static Color SelectColor(Color color)
		{
			using (var dialog = new ColorDialog { Color = color, FullOpen = true })
			{
				return dialog.ShowDialog() == DialogResult.OK ? dialog.Color : color;
			}
		}
	}
}
