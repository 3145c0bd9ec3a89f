/*
 * Draws a check box from a 12x12 check mark, cut from an embedded bitmap sheet, and an outlined
 * caption, and toggles it with the left mouse button or the Enter key. Painting is split in two:
 * OnPaintBackground may resize the control to fit the caption and fills the background, then
 * OnPaint draws the caption, the check mark and, while the control is hovered or focused, an
 * underline. Property setters, mouse handlers and focus handlers change state and call Invalidate,
 * so each change reaches the screen through these two paint methods. OnChange is raised only from
 * OnMouseDown, which OnKeyDown reuses for Enter.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using VALTETRA.GDI;

namespace CustomControl
{
    /// <summary>
    /// チェックボタン
    /// </summary>
    public class CheckBoxEx : BaseControl
    {
        /// <summary>
        /// チェック状態
        /// </summary>
        [DefaultValue(false), Category("Ex"), Description("チェック状態"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool Checked
        {
            get { return FChecked; }
            // Setting Checked from code only repaints; OnChange is raised only by the mouse or
            // Enter toggle.
            set
            {
                FChecked = value;
                Invalidate();
            }
        }
        private bool FChecked;

        /// <summary>
        /// 文字縁サイズ
        /// </summary>
        [DefaultValue(3), Category("Ex"), Description("文字縁サイズ"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Fuchi
        {
            get { return FFuchi; }
            set
            {
                // Outline width for the caption: 1 or more makes OnPaint use DrawStringPath, and
                // smaller values make it use DrawStringEx with brushes.
                FFuchi = value;
                Invalidate();
            }
        }
        private int FFuchi = 3;

        /// <summary>
        /// 文字縁色
        /// </summary>
        [Category("Ex"), Description("文字縁色"), DefaultValue(typeof(Color), "Black"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color FuchiColor
        {
            get { return FFuchiColor; }
            set
            {
                FFuchiColor = value;
                Invalidate();
            }
        }
        private Color FFuchiColor = Color.Black;

        /// <summary>
        /// 下線色
        /// </summary>
        [DefaultValue(typeof(Color), "Red"), Category("Ex"), Description("下線色"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color UnderLineColor
        {
            get { return FUnderLineColor; }
            set
            {
                FUnderLineColor = value;
                Invalidate();
            }
        }
        private Color FUnderLineColor = Color.Red;

        /// <summary>
        /// 変更時に発生するイベント
        /// </summary>
        public event EventHandler OnChange;
        /// <summary>
        /// Raises OnChange with this control as sender, but only when something has subscribed.
        /// </summary>
        protected virtual void EventChange(EventArgs e)
        {
            if (OnChange != null)
                OnChange(this, e);
        }

        /// <summary>
        /// EnabledControls keeps the enabled state here while it disables the control.
        /// </summary>
        public bool LastEnabled = true;
        /// <summary>
        /// True while the pointer is over the control; together with Focused it decides whether
        /// OnPaint draws the underline.
        /// </summary>
        private bool OnMouseFlag;
        //チェックマーク画像（最初の描画で一度だけ読み込む）
        private static Bitmap bitmap;

        /// <summary>
        /// CheckBoxコンポーネント
        /// </summary>
        public CheckBoxEx()
        {
            // White is the caption color only while enabled; OnPaint draws a disabled caption in
            // gray.
            this.ForeColor = Color.White;
            this.DoubleBuffered = true;

            //ハンドカーソル
            this.Cursor = Cursors.Hand;
        }

        protected override void OnPaintBackground(PaintEventArgs pe)
        {
            // A control with no area has nothing to draw, so the font work and the parent drawing
            // are skipped.
            if (Width <= 0 || Height <= 0)
                return;

            Graphics g = pe.Graphics;

            // With ResizeFlag set, the control sizes itself to the caption on every background
            // paint. For a caption measured at 60x16, the control becomes 88 wide (28 extra for
            // the check mark and margin) and 24 high (1.5 times the text).
            if (ResizeFlag && Caption != string.Empty)
            {
                Font font;
                // This is the same four-way style choice as in OnPaint, so the measured size
                // matches the drawn text.
                string fontname = UseFont ? TGDI.GDIFontName : Font.Name;
                if (StringBold && StringItalic)
                    font = new Font(fontname, StringSize, FontStyle.Bold | FontStyle.Italic);
                else if (StringBold)
                    font = new Font(fontname, StringSize, FontStyle.Bold);
                else if (StringItalic)
                    font = new Font(fontname, StringSize, FontStyle.Italic);
                else
                    font = new Font(fontname, StringSize);

                RectangleF r = TGDI.GetRegions(g, font, Caption);
                Width = (int)r.Width + 28;
                Height = (int)(r.Height * 1.5);
                font.Dispose();
            }

            // The parent is drawn before the optional fill, so the fill covers it when
            // BackGroundDraw is on.
            DrawParentControl(Parent, pe);

            //背景下地
            if (BackGroundDraw)
            {
                using (SolidBrush br = new SolidBrush(BackColor))
                {
                    g.FillRectangle(br, 0, 0, Width, Height);
                }
            }
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            // Heights under 12 cannot hold the 12-pixel check mark, so nothing is drawn.
            if (Width <= 0 || Height < 12)
                return;

            Graphics g = pe.Graphics;

            Font font;
            string fontname = UseFont ? TGDI.GDIFontName : Font.Name;
            if (StringBold && StringItalic)
                font = new Font(fontname, StringSize, FontStyle.Bold | FontStyle.Italic);
            else if (StringBold)
                font = new Font(fontname, StringSize, FontStyle.Bold);
            else if (StringItalic)
                font = new Font(fontname, StringSize, FontStyle.Italic);
            else
                font = new Font(fontname, StringSize);

            // The sheet is read as 12x12 cells, with the column chosen by checked state and the
            // source row by enabled state. The sheet is loaded once, on the first paint.
            if (bitmap == null)
                bitmap = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("CyvaVio.Control.CheckBox.bmp"));
            // rs receives the drawn caption rectangle and StringPointY its top, and both are
            // reused for the underline. The check mark is drawn at x 4, centered vertically: for
            // Height 24 it lands at y 6, using the source cell at x 12 when checked and at y 12
            // when disabled.
            RectangleF rs;
            int StringPointY;

            if (Caption != "")
            {
                // The caption's top comes from centering it in the control, then moving it down
                // one pixel.
                StringPointY = (TGDI.GetTextCenter(g, font, Caption, Width, Height).Y) + 1;

                Color color = Enabled ? ForeColor : Color.Gray;

                //文字
                if (FFuchi >= 1)
                {
                    rs = TGDI.DrawStringPath(g, font, 20, StringPointY, Caption, color, FFuchiColor, FFuchi);
                }
                else
                {
                    using (SolidBrush b = new SolidBrush(color))
                    using (SolidBrush b2 = new SolidBrush(FFuchiColor))
                    {
                        rs = TGDI.DrawStringEx(g, font, 20, StringPointY, Caption, true, b, b2, FFuchi);
                    }
                }
            }
            else
            {
                // With no caption the text rectangle is empty, and a single space is centered only
                // to obtain a Y value.
                rs = new RectangleF(0, 0, 0, 0);
                StringPointY = (TGDI.GetTextCenter(g, font, " ", Width, Height).Y) + 1;
            }

            //チェックマーク画像
            g.DrawImage(bitmap, new Rectangle(4, (Height - 12) / 2, 12, 12), FChecked ? 12 : 0, Enabled ? 0 : 12, 12, 12, GraphicsUnit.Pixel);

            if (Caption != "")
            {
                //マウスオーバー下線
                if (OnMouseFlag || Focused)
                {
                    using (Pen p = new Pen(FUnderLineColor, 1))
                    {
                        // The line runs from x 20 to 4 pixels past the caption width, 2 pixels
                        // below the caption: rs 60x16 at y 5 gives a line at y 23 from 20 to 84.
                        g.DrawLine(p, 20, rs.Height + StringPointY + 2, rs.Width + 24, rs.Height + StringPointY + 2);
                    }
                }
            }

            font.Dispose();
        }


        //イベントオーバーライド関数
        protected override void OnMouseEnter(EventArgs e)
        {
            // While Stop is set, hovering has no effect and MouseEnter is not raised.
            if (Stop) return;

            OnMouseFlag = true;
            this.Invalidate();

            base.OnMouseEnter(e); //イベント呼び出し
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            // The base is called first so MouseLeave still fires; the underline stays while the
            // control is focused, and OnLeave clears it.
            base.OnMouseLeave(e); //イベント呼び出し

            //フォーカス中ならスルー
            if (Focused)
                return;

            OnMouseFlag = false;
            this.Invalidate();
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only a left press toggles; Stop blocks both the toggle and the MouseDown event.
            if (Stop || e.Button != MouseButtons.Left)
                return;

            // The field is flipped directly, bypassing the Checked setter, and the single
            // Invalidate below repaints.
            FChecked = !FChecked;

            //フォーカス
            if (TabStop)
                Focus();

            this.Invalidate();
            // MouseDown handlers already see the new state, and OnChange subscribers run after
            // them.
            base.OnMouseDown(e);

            //変更イベント
            EventChange(EventArgs.Empty);
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Clicks are limited to the left button and are blocked by Stop.
            if (Stop || e.Button != MouseButtons.Left)
                return;

            base.OnMouseClick(e);
        }
        /// <summary>
        /// Because base.OnClick is not called, the Click event is never raised; OnChange is the
        /// notification for toggles.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (Stop)
                return;

            //Enterキー、フォーカスあり
            if (!TabStop || !Focused || e.KeyData != Keys.Return)
            {
                // Any key other than Enter, or Enter while unfocused or with TabStop off, passes
                // through unchanged.
                base.OnKeyDown(e);
                return;
            }

            // Enter replays a left press and click at 0,0, which toggles the box, focuses it and
            // raises OnChange as the mouse would.
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));

            base.OnKeyDown(e); //イベント呼び出し
        }
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e); //イベント呼び出し
            // Gaining focus repaints so that the underline appears, since OnPaint draws it while
            // Focused.
            this.Invalidate();
        }
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e); //イベント呼び出し
            // Losing focus clears the hover flag, so the underline is removed even if the pointer
            // left while the control was focused.
            OnMouseFlag = false;
            this.Invalidate();
        }
    }
}
