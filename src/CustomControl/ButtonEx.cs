/*
 * Draws and drives a clickable control that acts as a momentary button, a toggling down-button, a
 * check box or a passive panel, depending on ButtonMode. OnPaintBackground paints the face from
 * ButtonColor or DownColor and the shared flags FDown and OnMouseFlag. The face can be flat,
 * rounded or raised ("D3"), with a solid or gradient fill. OnPaint then draws the caption on top,
 * plus a check glyph in CheckBox mode. The mouse, keyboard and focus handlers only change FDown
 * and OnMouseFlag and repaint, and every property setter stores its value and calls Invalidate, so
 * all visual change goes through the two paint methods.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Reflection;
using VALTETRA.GDI;
using VALTETRA.myClass;

namespace CustomControl
{
    /// <summary>
    /// Caption, Stop, ResizeFlag, BackGroundDraw, UseFont, StringSize, StringBold, StringItalic and
    /// DrawParentControl are not declared in this class, so they are inherited members that both
    /// paint methods and the handlers read.
    /// </summary>
    public class ButtonEx : BaseControl
    {
        #region "プロパティ"
        /// <summary>
        /// Only the flat, square branch of OnPaintBackground reads FBorderLine; the rounded and D3
        /// faces draw their black outline whatever this is set to.
        /// </summary>
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
        [Description("外枠描画")]
        [DefaultValue(true)]
        [Category("Ex")]
        public bool BorderLine
        {
            get
            {
                return FBorderLine;
            }
            set
            {
                FBorderLine = value;
                Invalidate();
            }
        }
        private bool FBorderLine = true;

        /// <summary>
        /// When true, a red rectangle is drawn over the whole control, but only while it has focus,
        /// TabStop is true and the mode is not Panel.
        /// </summary>
        [DefaultValue(false)]
        [Description("フォーカス時外枠描画")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
        [Category("Ex")]
        public bool FocusLine
        {
            get
            {
                return FFocusLine;
            }
            set
            {
                FFocusLine = value;
                Invalidate();
            }
        }
        private bool FFocusLine = false;

        /// <summary>
        /// This is the normal face colour. OnPaint also uses it, shifted by 16, as the caption
        /// outline brush while hovered when Fuchi is 0.
        /// </summary>
        [DefaultValue(typeof(Color), "Blue")]
        [Category("Ex")]
        [Description("ボタン色")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
        public Color ButtonColor
        {
            get
            {
                return FButtonColor;
            }
            set
            {
                FButtonColor = value;
                Invalidate();
            }
        }
        private Color FButtonColor = Color.Blue;

        /// <summary>
        /// Used only while FDown is true in DownButton mode. If it equals ButtonColor, the face is
        /// filled solid with it and the gradient, gray and hover colours are not applied to that
        /// fill.
        /// </summary>
        [DefaultValue(typeof(Color), "White")]
        [Category("Ex")]
        [Description("押下時色")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
        public Color DownColor
        {
            get
            {
                return FDownColor;
            }
            set
            {
                FDownColor = value;
                Invalidate();
            }
        }
        private Color FDownColor = Color.White;

        /// <summary>
        /// Values of 1 or more are passed as the outline width to TGDI.DrawStringPath. Zero or
        /// negative values send the caption through TGDI.DrawStringEx instead.
        /// </summary>
        [Description("文字縁サイズ")]
        [Category("Ex")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
        [DefaultValue(3)]
        public int Fuchi
        {
            get
            {
                return FFuchi;
            }
            set
            {
                FFuchi = value;
                Invalidate();
            }
        }
        private int FFuchi = 3;

        [DefaultValue(typeof(Color), "Black")]
        [Category("Ex")]
        [Description("文字縁色")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
        public Color FuchiColor
        {
            get
            {
                return FFuchiColor;
            }
            set
            {
                FFuchiColor = value;
                Invalidate();
            }
        }
        private Color FFuchiColor = Color.Black;

        /// <summary>
        /// Auto selects a four-stop TGDI gradient from the face colour. Normal selects a two-colour
        /// gradient of the face colour shifted by +48 and -48. Any other value fills solid.
        /// </summary>
        [DefaultValue(GradationType.None)]
        [Category("Ex")]
        [Description("グラデーションタイプ")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
        public GradationType Gradation
        {
            get
            {
                return FGradation;
            }
            set
            {
                FGradation = value;
                Invalidate();
            }
        }
        private GradationType FGradation = GradationType.None;

        /// <summary>
        /// Muki.Tate selects the gradient branches commented as top-to-bottom; any other value
        /// takes the side-to-side branch with different shifts and stop positions.
        /// </summary>
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
        [Description("グラデーション方向")]
        [DefaultValue(typeof(VALTETRA.myClass.Muki), "Tate")]
        [Category("Ex")]
        public Muki GradationMuki
        {
            get
            {
                return FGradationMuki;
            }
            set
            {
                FGradationMuki = value;
                Invalidate();
            }
        }
        private Muki FGradationMuki = Muki.Tate;

        /// <summary>
        /// Button presses only while held; DownButton and CheckBox flip FDown on each press; Panel
        /// ignores mouse and Enter-key input.
        /// </summary>
        [DefaultValue(false)]
        [Category("Ex")]
        [Description("ボタンモード")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
        public Mode ButtonMode
        {
            get
            {
                return FButtonMode;
            }
            set
            {
                FButtonMode = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Left uninitialised, so it starts as Mode.Button, the enum's zero value.
        /// </summary>
        private Mode FButtonMode;

        /// <summary>
        /// Setting this only repaints and raises no event. In Button mode the mouse-up,
        /// mouse-click, mouse-leave and focus-leave handlers reset it to false.
        /// </summary>
        [Category("Ex")]
        [DefaultValue(false)]
        [Description("ダウン、チェック状態")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
        public bool Down
        {
            get
            {
                return FDown;
            }
            set
            {
                FDown = value;
                Invalidate();
            }
        }
        bool FDown;

        [Category("Ex")]
        [DefaultValue(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
        [Description("角丸ボタン")]
        public bool RoundButton
        {
            get
            {
                return FRoundButton;
            }
            set
            {
                FRoundButton = value;
                Invalidate();
            }
        }
        bool FRoundButton = false;

        /// <summary>
        /// In CheckBox mode the background ignores this, but OnPaint still raises the caption by
        /// one pixel whenever it is true.
        /// </summary>
        [Description("立体ボタン")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        [Category("Ex")]
        public bool D3Button
        {
            get
            {
                return FD3Button;
            }
            set
            {
                FD3Button = value;
                Invalidate();
            }
        }
        bool FD3Button = false;
        #endregion
        #region "変数"
        /// <summary>
        /// True while the pointer is over the control in any mode except Panel. It shifts the face
        /// colour by 32 and, with Fuchi 0, selects the hover outline colour for the caption.
        /// </summary>
        bool OnMouseFlag = false;
        public bool LastEnabled = true;
        //チェックマーク画像（最初の描画で一度だけ読み込む）
        static Bitmap checkImage;
        #endregion
        /// <summary>
        /// The Font set here supplies only its name, and only when UseFont is false, because both
        /// paint methods build their own font from StringSize and the bold and italic flags; 128 is
        /// passed as the GDI character set.
        /// </summary>
        public ButtonEx()
        {
            Width = 100;
            Height = 32;
            Cursor = Cursors.Hand;
            Font = new Font(TGDI.GDIFontName, 14, FontStyle.Bold, GraphicsUnit.Point, 128);
        }
        #region "デザイン"
        /// <summary>
        /// The numeric values are explicit, so Mode.Button is also the default of an unassigned
        /// field.
        /// </summary>
        public enum Mode
        {
            Button = 0,
            DownButton = 1,
            CheckBox = 2,
            Panel = 3
        }

        /// <summary>
        /// The steps run in a fixed order. First the height may be fitted to the caption, then
        /// DrawParentControl paints behind, then the method may stop early. Otherwise it picks the
        /// face colour, fills one of three face styles (D3, flat rounded, flat square) and finally
        /// adds the optional focus rectangle.
        /// </summary>
        protected override
        void OnPaintBackground(PaintEventArgs pe)
        {
            // Several rectangles below use Width - 1 and Height - 4, which would go to zero or
            // negative on a collapsed control.
            if (Width <= 0 || Height <= 0)
                return;

            Graphics g = pe.Graphics;
            // Fits the control to its caption: a measured text height of 20 gives Height =
            // (int)(20 * 1.5) = 30. An empty caption leaves the height unchanged.
            if (ResizeFlag && Caption != string.Empty)
            {
                Font fnt;
                // This font choice matches the one in OnPaint, so the height measured here is the
                // height of the text drawn there.
                string FontName = UseFont ? TGDI.GDIFontName : Font.Name;

                if (StringBold && StringItalic)
                    fnt = new Font(FontName, StringSize, FontStyle.Bold | FontStyle.Italic);
                else if (StringBold)
                    fnt = new Font(FontName, StringSize, FontStyle.Bold);
                else if (StringItalic)
                    fnt = new Font(FontName, StringSize, FontStyle.Italic);
                else
                    fnt = new Font(FontName, StringSize);

                var size = TGDI.GetRegions(g, fnt, Caption);
                Height = (int)(size.Height * 1.5);
                fnt.Dispose();

            }

            // Called before any face drawing, so anything the face leaves uncovered, such as the
            // corners outside a rounded path or the whole control when BackGroundDraw is false,
            // shows what DrawParentControl drew.
            DrawParentControl(Parent, pe);

            // Returning here also skips the focus rectangle, which is drawn at the end of this
            // method.
            if (!BackGroundDraw)
                return;

            // Precedence: disabled gray beats the hover shift, and DownColor applies only to a
            // pressed DownButton. A pressed control in Button mode keeps ButtonColor, and a
            // hovered one gets ButtonColor shifted by 32.
            Color col = (FDown && FButtonMode == Mode.DownButton) ?
                          FDownColor : FButtonColor;
            if (!Enabled)
                col = Color.Gray;
            else if (OnMouseFlag)
                col = TGDI.ChangeColor(col, 32);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The raised style first fills a black block offset 3 pixels down, then draws the face
            // either at y = 0 or, when pressed, at y = 3. With Height 32 the block spans y 3 to 31
            // and a raised face spans y 0 to 28, leaving a black strip below; a pressed face
            // covers the block.
            if (FD3Button && FButtonMode != Mode.CheckBox)
            {

                if (FRoundButton)
                {
                    Rectangle Rct = new Rectangle(0, 3, this.Width - 1, this.Height - 4);
                    GraphicsPath gp = TGDI.GetRoundRect(Rct, 5);

                    g.FillPath(Brushes.Black, gp);
                    gp.Dispose();
                    // Same size as the black block; only the top edge moves with FDown.
                    Rct = new Rectangle(0, FDown ? 3 : 0, this.Width - 1, this.Height - 4);
                    gp = TGDI.GetRoundRect(Rct, 5);
                    // This check is repeated in all three face branches. When it is true, the
                    // solid DownColor fill replaces both the gradient and col.
                    if (FDown && FButtonMode == Mode.DownButton && FDownColor == FButtonColor)
                    {
                        using (SolidBrush b = new SolidBrush(FDownColor))
                        {
                            g.FillPath(b, gp);
                        }
                    }
                    else if (FGradation == GradationType.Auto)
                    {
                        if (GradationMuki == Muki.Tate)
                        {//画面上下方向にグラデーション
                            TGDI.GradationPath4(g, gp, Rct, col, 0, -32, -64, -32, 0.5f, 0.5f, true);
                        }
                        else
                        {//画面左右方向にグラデーション
                            TGDI.GradationPath4(g, gp, Rct, col, -64, 0, 0, -64, 0.3f, 0.7f, false);
                        }
                    }
                    else if (FGradation == GradationType.Normal)
                    {
                        TGDI.GradationPath(g, gp, Rct,
                            TGDI.ChangeColor(col, 48),
                            TGDI.ChangeColor(col, -48),
                            (GradationMuki == Muki.Tate));
                    }
                    else
                    {
                        using (SolidBrush b = new SolidBrush(col))
                        {
                            g.FillPath(b, gp);
                        }

                    }
                    // Bevel lines: top and left in the face colour, bottom and right in the face
                    // colour shifted by -32, with each y coordinate following the 3-pixel press
                    // offset.
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.DrawPath(Pens.Black, gp);
                    Pen prP = new Pen(col, 1);
                    // With Width 100 and not pressed, the top highlight runs from (4,1) to (95,1);
                    // when pressed it moves down to y = 4.
                    g.DrawLine(prP, 4, FDown ? 4 : 1, Width - 5, FDown ? 4 : 1);
                    g.DrawLine(prP, 1, FDown ? 6 : 3, 1, Height - (FDown ? 4 : 6));
                    prP.Dispose();

                    prP = new Pen(TGDI.ChangeColor(col, -32), 1);
                    g.DrawLine(prP, 4, Height - (FDown ? 2 : 5), Width - 5, Height - (FDown ? 2 : 5));
                    g.DrawLine(prP, Width - 2, FDown ? 6 : 3, Width - 2, Height - (FDown ? 4 : 6));
                    prP.Dispose();
                    gp.Dispose();

                }
                else
                {
                    // Square version of the raised style, using the same 3-pixel shadow and press
                    // offset as the rounded branch.
                    Rectangle Rct = new Rectangle(0, 3, this.Width - 1, this.Height - 4);

                    g.FillRectangle(Brushes.Black, Rct);
                    Rct = new Rectangle(0, FDown ? 3 : 0, this.Width - 1, this.Height - 4);
                    if (FDown && FButtonMode == Mode.DownButton && FDownColor == FButtonColor)
                    {
                        using (SolidBrush b = new SolidBrush(FDownColor))
                        {
                            g.FillRectangle(b, Rct);
                        }
                    }
                    else if (FGradation == GradationType.Auto)
                    {
                        if (GradationMuki == Muki.Tate)
                        {//画面上下方向にグラデーション
                            TGDI.GradationRect4(g, Rct.Left, Rct.Top, Rct.Width, Rct.Height, col, 0, -32, -64, -32, 0.5f, 0.5f, true);
                        }
                        else
                        {//画面左右方向にグラデーション
                            TGDI.GradationRect4(g, Rct.Left, Rct.Top, Rct.Width, Rct.Height, col, -64, 0, 0, -64, 0.3f, 0.7f, false);
                        }
                    }
                    else if (FGradation == GradationType.Normal)
                    {
                        TGDI.GradationRect(g, Rct.Left, Rct.Top, Rct.Width, Rct.Height,
                            TGDI.ChangeColor(col, 48),
                            TGDI.ChangeColor(col, -48),
                            (GradationMuki == Muki.Tate));
                    }
                    else
                    {
                        using (SolidBrush b = new SolidBrush(col))
                        {
                            g.FillRectangle(b, Rct);
                        }

                    }
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    Pen pen = new Pen(Color.Black);
                    // Pressed: y 3 with height Height-4. Raised: y 0 with height Height-1. Both
                    // end at the bottom pixel row, so the outline matches whichever face position
                    // was drawn.
                    g.DrawRectangle(pen, 0, FDown ? 3 : 0, Width - 1, Height - (FDown ? 4 : 1));
                    pen.Dispose();
                    pen = new Pen(col, 1);
                    g.DrawLine(pen, 1, FDown ? 4 : 1, Width - 2, FDown ? 4 : 1);
                    g.DrawLine(pen, 1, FDown ? 4 : 1, 1, Height - (FDown ? 2 : 5));
                    pen.Dispose();

                    pen = new Pen(TGDI.ChangeColor(col, -32), 1);
                    g.DrawLine(pen, 1, Height - (FDown ? 2 : 5), Width - 2, Height - (FDown ? 2 : 5));
                    g.DrawLine(pen, Width - 2, FDown ? 4 : 1, Width - 2, Height - (FDown ? 2 : 5));
                    pen.Dispose();
                }
            }
            else if (FRoundButton)
            {
                Rectangle Rct = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
                GraphicsPath gp = TGDI.GetRoundRect(Rct, 5);
                if (FDown && FButtonMode == Mode.DownButton && FDownColor == FButtonColor)
                {
                    using (SolidBrush b = new SolidBrush(FDownColor))
                    {
                        g.FillPath(b, gp);
                    }
                }
                else if (FGradation == GradationType.Auto)
                {
                    if (GradationMuki == Muki.Tate)
                    {//画面上下方向にグラデーション
                        TGDI.GradationPath4(g, gp, Rct, col, 0, -32, -64, -32, 0.5f, 0.5f, true);
                    }
                    else
                    {//画面左右方向にグラデーション
                        TGDI.GradationPath4(g, gp, Rct, col, -64, 0, 0, -64, 0.3f, 0.7f, false);
                    }
                }
                else if (FGradation == GradationType.Normal)
                {
                    TGDI.GradationPath(g, gp, Rct,
                        TGDI.ChangeColor(col, 48),
                        TGDI.ChangeColor(col, -48),
                        (GradationMuki == Muki.Tate));
                }
                else
                {
                    using (SolidBrush b = new SolidBrush(col))
                    {
                        g.FillPath(b, gp);
                    }

                }
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawPath(Pens.Black, gp);
                // The bevel colours swap when pressed (except in CheckBox mode), so the top-left
                // goes darker and the bottom-right lighter, which makes a pressed face look sunk.
                Pen prP = (FDown && FButtonMode != Mode.CheckBox) ? new Pen(TGDI.ChangeColor(col, -32), 1) :
                    new Pen(TGDI.ChangeColor(col, 32), 1);
                g.DrawLine(prP, 4, 1, Width - 6, 1);
                g.DrawLine(prP, 1, 4, 1, Height - 6);
                prP.Dispose();
                prP = (FDown && FButtonMode != Mode.CheckBox) ? new Pen(TGDI.ChangeColor(col, 32), 1) :
                    new Pen(TGDI.ChangeColor(col, -32), 1);
                g.DrawLine(prP, 4, Height - 2, Width - 4, Height - 2);
                g.DrawLine(prP, Width - 2, 4, Width - 2, Height - 6);
                prP.Dispose();
                gp.Dispose();
            }
            else
            {
                // Flat square face starting at (1,1), which leaves the outer pixel ring for the
                // border lines below.
                if (FDown && FButtonMode == Mode.DownButton && FDownColor == FButtonColor)
                {
                    using (SolidBrush b = new SolidBrush(FDownColor))
                    {
                        g.FillRectangle(b, 1, 1, Width - 2, Height - 2);
                    }
                }
                else if (FGradation == GradationType.Auto)
                {
                    if (GradationMuki == Muki.Tate)
                    {//画面上下方向にグラデーション
                        TGDI.GradationRect4(g, 1, 1, Width - 2, Height - 1, col, 0, -32, -64, -32, 0.5f, 0.5f, true);
                    }
                    else
                    {//画面左右方向にグラデーション
                        TGDI.GradationRect4(g, 1, 1, Width - 2, Height - 1, col, -64, 0, 0, -64, 0.3f, 0.7f, false);
                    }
                }
                else if (FGradation == GradationType.Normal)
                {
                    TGDI.GradationRect(g, 1, 1, Width - 2, Height - 1,
                        TGDI.ChangeColor(col, 48),
                        TGDI.ChangeColor(col, -48),
                        (FGradationMuki == Muki.Tate));
                }
                else
                {
                    using (SolidBrush b = new SolidBrush(col))
                    {
                        g.FillRectangle(b, 1, 1, Width - 2, Height - 1);
                    }

                }
                // Draws a black frame, then overdraws the same edges in the face colour shifted by
                // -112. An inner bevel at ±48 follows; it swaps when pressed, except in CheckBox
                // mode, where FDown means checked rather than pressed.
                if (FBorderLine)
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    Pen prP = new Pen(Color.Black);
                    g.DrawRectangle(prP, 0, 0, Width - 1, Height - 1);
                    prP.Dispose();
                    prP = new Pen(TGDI.ChangeColor(col, -112), 1);
                    g.DrawLine(prP, 0, 0, Width - 1, 0);
                    g.DrawLine(prP, Width - 1, 0, Width - 1, Height - 1);
                    g.DrawLine(prP, 0, 0, 0, Height - 1);
                    g.DrawLine(prP, 0, Height - 1, Width - 1, Height - 1);
                    prP.Dispose();
                    prP = (FDown && FButtonMode != Mode.CheckBox) ? new Pen(TGDI.ChangeColor(col, -48), 1) :
                        new Pen(TGDI.ChangeColor(col, 48), 1);
                    g.DrawLine(prP, 1, 1, Width - 2, 1);
                    g.DrawLine(prP, 1, 1, 1, Height - 2);
                    prP.Dispose();
                    prP = (FDown && FButtonMode != Mode.CheckBox) ? new Pen(TGDI.ChangeColor(col, 48), 1) :
                        new Pen(TGDI.ChangeColor(col, -48), 1);
                    g.DrawLine(prP, 1, Height - 2, Width - 2, Height - 2);
                    g.DrawLine(prP, Width - 2, 1, Width - 2, Height - 2);
                    prP.Dispose();
                }
            }

            // Drawn last so the red rectangle sits on top of every face style.
            if (FFocusLine && Focused && TabStop && FButtonMode != Mode.Panel)
            {
                using (Pen pPen = new Pen(Color.Red))
                {
                    g.DrawRectangle(pPen, 0, 0, Width - 1, Height - 1);
                }
            }
        }

        /// <summary>
        /// Draws the caption over the face painted by OnPaintBackground. An empty caption returns
        /// at once, so no check glyph is drawn either.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            if (Caption == "") return;
            if (Width <= 0 || Height <= 0)
                return;

            Graphics g = pe.Graphics;
            Font fnt;
            string FontName = UseFont ? TGDI.GDIFontName : Font.Name;

            if (StringBold && StringItalic)
                fnt = new Font(FontName, StringSize, FontStyle.Bold | FontStyle.Italic);
            else if (StringBold)
                fnt = new Font(FontName, StringSize, FontStyle.Bold);
            else if (StringItalic)
                fnt = new Font(FontName, StringSize, FontStyle.Italic);
            else
                fnt = new Font(FontName, StringSize);
            // TGDI.GetTextCenter supplies the start point for centred text; raised buttons lift it
            // one pixel to sit on the taller visible face.
            Point P = TGDI.GetTextCenter(g, fnt, Caption, Width, Height);
            if (FD3Button)
                P.Y -= 1;
            int LeftPos = 0;
            // The check glyph needs Height above 12 and Width above 20. Otherwise CheckBox mode
            // falls back to centred text with no glyph. The glyph is 12x12 at x = 8 with vertical
            // offset (Height - 12) / 2, which is 10 when Height is 32, and the text starts at x =
            // 28.
            if (FButtonMode == Mode.CheckBox && Height > 12 && Width > 20)
            {
                //チェックモード
                LeftPos = 28;
                // Loaded from an embedded resource on first use and kept in the static field, so
                // every instance shares the one bitmap.
                if (checkImage == null)
                    checkImage = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("CyvaVio.Control.CheckBox.bmp"));
                // Picks a 12x12 cell of the sheet: the column at x 12 when checked, the row at y
                // 12 when disabled, and (0,0) for an unchecked, enabled box.
                int defx = FDown ? 12 : 0;
                int defy = Enabled ? 0 : 12;
                g.DrawImage(checkImage, new Rectangle(8, (Height - 12) / 2, 12, 12), defx, defy, 12, 12, GraphicsUnit.Pixel);
            }
            else
                LeftPos = P.X;
            int TopPos = P.Y + 1;
            // Pressed text follows the face. Flat buttons shift it by (1,1). Raised buttons shift
            // it down by 3, matching the face's 3-pixel drop, so the net offset is +3 after the
            // earlier -1 and +1.
            if (FDown && FButtonMode != Mode.CheckBox)
            {//押しているボタンは、文字の位置をずらす
                LeftPos += FD3Button ? 0 : 1;
                TopPos += FD3Button ? 3 : 1;
            }

            if (FFuchi >= 1)//縁取りあり
            {
                TGDI.DrawStringPath(g, fnt, LeftPos, TopPos, Caption, ForeColor, FFuchiColor, FFuchi);
            }
            else
            {
                using (SolidBrush bc = new SolidBrush(ForeColor))
                {
                    // Only Fuchi values of 0 or below reach here. With Fuchi exactly 0 and the
                    // pointer over the control, this brush is ButtonColor shifted by 16; otherwise
                    // it is FuchiColor.
                    using (SolidBrush bfc = new SolidBrush(
                        (OnMouseFlag && FFuchi == 0) ?
                        TGDI.ChangeColor(FButtonColor, 16) : FFuchiColor))
                    {
                        TGDI.DrawStringEx(g, fnt, LeftPos, TopPos
                    , Caption, true, bc, bfc, FFuchi);
                    }
                }
            }
            // The font is created on every paint, so it is released here rather than kept.
            fnt.Dispose();
        }

        #endregion


        #region "イベント"
        /// <summary>
        /// When Stop is set, the method returns before base.OnMouseEnter, so MouseEnter subscribers
        /// are not notified either. Panel mode raises the event but gets no hover colour.
        /// </summary>
        protected override
        void OnMouseEnter(System.EventArgs e)
        {
            if (Stop) return;
            base.OnMouseEnter(e);
            if (FButtonMode == Mode.Panel) return;
            OnMouseFlag = true;
            Invalidate();
        }

        /// <summary>
        /// No Stop check here, so hover is always cleared. In Button mode, moving off while holding
        /// the mouse releases the pressed look.
        /// </summary>
        protected override
        void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            if (FButtonMode == Mode.Panel) return;
            if (FButtonMode == Mode.Button)
            {
                FDown = false;
            }
            OnMouseFlag = false;
            Invalidate();
        }

        /// <summary>
        /// Toggle modes flip on the press itself, not on release. Button mode simply goes down and
        /// is released by MouseUp, MouseClick or MouseLeave.
        /// </summary>
        protected override
        void OnMouseDown(MouseEventArgs e)
        {
            if (Stop || e.Button != MouseButtons.Left) return;
            base.OnMouseDown(e);
            if (FButtonMode == Mode.Panel) return;
            FDown = FButtonMode == Mode.Button ? true : !FDown;
            Invalidate();
        }

        protected override
        void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            base.OnMouseUp(e);
            // Only Button mode releases on mouse-up; DownButton and CheckBox keep the state set in
            // OnMouseDown.
            if (FButtonMode == Mode.Button && FDown)
            {
                FDown = false;
                Invalidate();
            }
        }

        /// <summary>
        /// Refresh paints the released state immediately, before base.OnMouseClick raises
        /// MouseClick to handlers.
        /// </summary>
        protected override
        void OnMouseClick(MouseEventArgs e)
        {
            if (Stop || e.Button != MouseButtons.Left) return;
            if (FButtonMode == Mode.Button && FDown)
            {
                FDown = false;
                Refresh();
            }
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Because base.OnClick is not called, Click subscribers are not notified from here.
        /// MouseClick, which the Enter key also triggers, is the event that carries activation.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
        }

        /// <summary>
        /// Enter while focused, with TabStop set, acts like a left click at (0,0). In Button mode,
        /// OnMouseClick clears FDown again and refreshes, so the net result is the MouseClick
        /// event. In the toggle modes the flipped state remains.
        /// </summary>
        protected override
        void OnKeyDown(KeyEventArgs e)
        {
            if (Stop)
                return;
            if (TabStop && Focused && e.KeyData == Keys.Enter)
            {
                if (FButtonMode == Mode.Panel)
                    return;
                FDown = FButtonMode == Mode.Button ? true : !FDown;
                Invalidate();
                OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                base.OnKeyDown(e);
            }
            else
                base.OnKeyDown(e);
        }

        /// <summary>
        /// Repaints on focus so the FocusLine rectangle can appear. The redraw happens only when
        /// TabStop is set, which OnPaintBackground also requires for that rectangle.
        /// </summary>
        protected override
        void OnEnter(System.EventArgs e)
        {//GotFocus
            base.OnEnter(e);
            if (TabStop)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// On focus loss, Button mode drops any pressed state. Hover is cleared unless the control
        /// still reports focus with TabStop set, and the repaint removes the focus rectangle. Panel
        /// mode returns before any of this.
        /// </summary>
        protected override
        void OnLeave(System.EventArgs e)
        {
            if (FButtonMode == Mode.Panel) return;
            if (FButtonMode == Mode.Button)
            {
                FDown = false;
            }
            if (!Focused || !TabStop)
                OnMouseFlag = false;
            Invalidate();
            base.OnLeave(e);
        }
        #endregion
    }
}
