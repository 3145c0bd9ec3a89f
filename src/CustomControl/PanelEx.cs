using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALTETRA.GDI;

namespace CustomControl
{
    /// <summary>
    /// 情報パネル: a gradient panel that draws its caption.
    /// </summary>
    public class PanelEx : BaseControl
    {
        /// <summary>
        /// 表示文字. Repaints at once, since callers set it just before long loops.
        /// </summary>
        [DefaultValue(""), Category("Ex"), Description("表示文字"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public new string Caption
        {
            get { return base.Caption; }
            set
            {
                base.Caption = value;
                Refresh();
            }
        }

        [DefaultValue(true), Category("Ex"), Description("外枠描画"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool BorderLine
        {
            get { return FBorderLine; }
            set
            {
                FBorderLine = value;
                Invalidate();
            }
        }
        private bool FBorderLine = true;

        [DefaultValue(0), Category("Ex"), Description("文字縁サイズ"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Fuchi
        {
            get { return FFuchi; }
            set
            {
                FFuchi = value;
                Invalidate();
            }
        }
        private int FFuchi;

        [Category("Ex"), Description("グラデーション開始色"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color GradationStartColor
        {
            get { return FGradationStartColor; }
            set
            {
                FGradationStartColor = value;
                Invalidate();
            }
        }
        private Color FGradationStartColor = Color.White;

        [Category("Ex"), Description("グラデーション終了色"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color GradationEndColor
        {
            get { return FGradationEndColor; }
            set
            {
                FGradationEndColor = value;
                Invalidate();
            }
        }
        private Color FGradationEndColor = Color.White;

        [DefaultValue(false), Category("Ex"), Description("文字上下中央"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool StringCenterV
        {
            get { return FStringCenterV; }
            set
            {
                FStringCenterV = value;
                Invalidate();
            }
        }
        private bool FStringCenterV;

        [DefaultValue(0), Category("Ex"), Description("文字左位置"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int StringLeft
        {
            get { return FStringLeft; }
            set
            {
                FStringLeft = value;
                Invalidate();
            }
        }
        private int FStringLeft;

        public PanelEx()
        {
            ResizeFlag = false;
        }

        protected override void OnPaintBackground(PaintEventArgs pe)
        {
            if (Width <= 0 || Height <= 0)
                return;

            Graphics g = pe.Graphics;
            TGDI.GradationRect(g, 0, 0, Width, Height, FGradationStartColor, FGradationEndColor, true);
            if (FBorderLine)
            {
                g.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (Caption == "" || Width <= 0 || Height <= 0)
                return;

            Graphics g = pe.Graphics;
            FontStyle style = (StringBold ? FontStyle.Bold : FontStyle.Regular) | (StringItalic ? FontStyle.Italic : FontStyle.Regular);
            using (Font fnt = new Font(UseFont ? TGDI.GDIFontName : Font.Name, StringSize, style))
            using (SolidBrush b = new SolidBrush(ForeColor))
            using (SolidBrush bf = new SolidBrush(Color.Black))
            {
                int y = FStringCenterV ? TGDI.GetTextCenter(g, fnt, Caption, Width, Height).Y : 0;
                TGDI.DrawStringEx(g, fnt, FStringLeft, y, Caption, true, b, bf, FFuchi);
            }
        }
    }
}
