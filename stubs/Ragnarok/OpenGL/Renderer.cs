// Stand-in for the Ragnarok library's OpenGL layer (the maker's own, not available): a renderer that
// paints image quads, filled rectangles, lines and text with System.Drawing instead of OpenGL.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace Ragnarok.OpenGL
{
    /// <summary>
    /// 論理画面の座標で描画を行います。
    /// </summary>
    /// <remarks>
    /// 座標と大きさは描画先に合わせてここで拡大します(GDI+の実装によってはDrawImageが座標変換を無視するため)。
    /// 画像はテクスチャの代わりに描画向きの形式(32bppPArgb)に写したものを持ち、
    /// <see cref="DeleteTextures"/>で捨てます。
    /// </remarks>
    public sealed class Renderer
    {
        private readonly Dictionary<Bitmap, Bitmap> textures = new Dictionary<Bitmap, Bitmap>();
        private Graphics? graphics;
        private float scaleX = 1;
        private float scaleY = 1;

        /// <summary>
        /// 描画先を設定し、論理画面の大きさから描画先の大きさへ拡大するようにします。
        /// </summary>
        public void Begin(Graphics graphics, Size targetSize, Size screenSize)
        {
            this.graphics = graphics;
            this.scaleX = (float)targetSize.Width / screenSize.Width;
            this.scaleY = (float)targetSize.Height / screenSize.Height;
            graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
            graphics.PixelOffsetMode = PixelOffsetMode.Half;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
        }

        /// <summary>
        /// 画像の一部(ピクセル単位)を矩形に、不透明度をかけて描きます。
        /// </summary>
        public void DrawImage(Bitmap bitmap, RectangleF dest, RectangleF source, double opacity = 1.0)
        {
            using var attributes = new ImageAttributes();
            if (opacity < 1.0)
            {
                attributes.SetColorMatrix(new ColorMatrix { Matrix33 = (float)opacity });
            }
            // 描画先は矩形で渡します(libgdiplusは3点で渡すと、元画像の左上が原点でないときに大きさを誤ります)。
            Target.DrawImage(GetTexture(bitmap), Rectangle.Round(Scale(dest)),
                source.X, source.Y, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
        }

        /// <summary>
        /// 矩形を塗りつぶします。
        /// </summary>
        public void FillRectangle(RectangleF rect, Color color)
        {
            using var brush = new SolidBrush(color);
            Target.FillRectangle(brush, Scale(rect));
        }

        /// <summary>
        /// 線を描きます。
        /// </summary>
        public void DrawLine(PointF from, PointF to, Color color, float width)
        {
            using var pen = new Pen(color, width * this.scaleY) { StartCap = LineCap.Round, EndCap = LineCap.Round };
            Target.DrawLine(pen, Scale(from), Scale(to));
        }

        /// <summary>
        /// 文字を矩形の中に、縦は中央、横は指定の位置に揃えて描きます。
        /// </summary>
        public void DrawText(string text, RectangleF rect, float size, Color color, StringAlignment alignment)
        {
            using var font = new Font(FontFamily.GenericSansSerif, size * this.scaleY, GraphicsUnit.Pixel);
            using var brush = new SolidBrush(color);
            using var format = new StringFormat { Alignment = alignment, LineAlignment = StringAlignment.Center };
            Target.DrawString(text, font, brush, Scale(rect), format);
        }

        /// <summary>
        /// 持っているテクスチャをすべて捨てます。
        /// </summary>
        public void DeleteTextures()
        {
            foreach (var texture in this.textures.Values)
            {
                texture.Dispose();
            }
            this.textures.Clear();
        }

        private Graphics Target =>
            this.graphics ?? throw new InvalidOperationException("Beginが呼ばれていません。");

        private PointF Scale(PointF point) => new PointF(point.X * this.scaleX, point.Y * this.scaleY);

        private RectangleF Scale(RectangleF rect) =>
            new RectangleF(rect.X * this.scaleX, rect.Y * this.scaleY, rect.Width * this.scaleX, rect.Height * this.scaleY);

        private Bitmap GetTexture(Bitmap bitmap)
        {
            if (!this.textures.TryGetValue(bitmap, out var texture))
            {
                texture = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppPArgb);
                using (var g = Graphics.FromImage(texture))
                {
                    g.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                }
                this.textures.Add(bitmap, texture);
            }
            return texture;
        }
    }
}
