/*
 * Draws a score as a picture chosen from an image set, plus a white/black bar and an optional
 * number. Render turns ProgrammableScore into a rate from 0 to 1, which picks both the image and
 * the bar length. The static command opens EvaluationSettingDialog, which writes ImageSetTitle and
 * the two value flags back to this element.
 */
using Ragnarok.Forms;
using Ragnarok.Forms.Input;
using Ragnarok.OpenGL;
using WhaleLibrary.Core;

namespace WhaleLibrary.View.OpenGL;

/// <summary>
/// 評価値を、画像セットの画像と評価値バーと数値で描く要素です。
/// </summary>
/// <remarks>
/// 評価値は先手から見た値で、±<see cref="MaxValue"/>で打ち切ります。
/// 画像セットの画像は、先手が不利なものから有利なものへ評価値に応じて選びます。
/// </remarks>
public sealed class GLEvaluationElement : GLElement
{
	/// <summary>
	/// 引数の評価値要素の設定ダイアログを開くコマンドです。
	/// </summary>
	public static readonly ICommand OpenEvaluationSettingDialog =
		new RelayCommand(ExecuteOpenEvaluationSettingDialog);

	public int MaxValue { get; set; } = 30000;

	public List<ImageSetInfo> ImageSetList { get; set; } = new();

	/// <summary>
	/// 使う画像セットの名前です。
	/// </summary>
	public string ImageSetTitle
	{
		get => GetValue<string>();
		set => SetValue(value);
	}

	public bool IsVisible { get; set; } = true;

	/// <summary>
	/// 評価値の数値を描くかどうかです。
	/// </summary>
	public bool IsVisibleValue
	{
		get => GetValue<bool>();
		set => SetValue(value);
	}

	/// <summary>
	/// 評価値の数値を全角で描くかどうかです。
	/// </summary>
	public bool IsValueFullWidth
	{
		get => GetValue<bool>();
		set => SetValue(value);
	}

	public Score? ProgrammableScore { get; set; }

	public override void Render(Renderer renderer)
	{
		if (!IsVisible)
		{
			return;
		}

		// Without a score the value is 0, so the bar sits at half and no number is drawn.
		var value = ProgrammableScore?.Absolute.Value ?? 0;
		// Example with MaxValue 30000: a value of 15000 gives (15000+30000)/60000 = 0.75. A value
		// of 40000 is clamped first and gives 1.
		var rate = (Math.Max(-MaxValue, Math.Min(MaxValue, value)) + MaxValue) / (2.0 * MaxValue);
		var images = ImageSetList.FirstOrDefault(x => x.Title == ImageSetTitle)?.Bitmaps;
		if (images is { Count: > 0 })
		{
			// With 5 images and rate 0.75 the index is round(3.0) = 3; rates 0 and 1 map to the
			// first and last image.
			var image = images[(int)Math.Round(rate * (images.Count - 1))];
			renderer.DrawImage(image, Transform(0, 0, 1, 1), new RectangleF(0, 0, image.Width, image.Height));
		}

		var bar = Transform(0, 0.9, 1, 0.1);
		renderer.FillRectangle(bar, Color.White);
		renderer.FillRectangle(new RectangleF(bar.X, bar.Y, (float)(bar.Width * rate), bar.Height), Color.Black);

		if (IsVisibleValue && ProgrammableScore is not null)
		{
			// The format puts a plus sign on positive values, so 150 becomes +150, and prints 0
			// without a sign.
			var text = value.ToString("+0;-0;0");
			if (IsValueFullWidth)
			{
				// The fixed shift maps ASCII digits and the sign characters to their full-width
				// forms.
				text = new string(text.Select(c => (char)(c + ('０' - '0'))).ToArray());
			}
			var rect = Transform(0, 0.72, 1, 0.16);
			renderer.DrawText(text, rect, rect.Height * 0.8f, Color.Black, StringAlignment.Center);
		}
	}

	private static void ExecuteOpenEvaluationSettingDialog(object sender, ExecutedRelayEventArgs e)
	{
		try
		{
			using var dialog = new EvaluationSettingDialog((GLEvaluationElement)e.Parameter!);
			dialog.ShowDialog(TheWhale.MainWindow);
		}
		catch (Exception ex)
		{
			DialogUtil.ShowError(ex, "評価値設定ダイアログの表示に失敗しました(￣ω￣;)");
		}
	}
}
