using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CustomControl
{
    /// <summary>
    /// 進捗バー: draws Position/Max of its width in BarColor.
    /// </summary>
    public class ProgressBarEx : BaseControl
    {
        [DefaultValue(100), Category("Ex"), Description("最大値"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Max
        {
            get { return FMax; }
            set
            {
                FMax = value;
                Refresh();
            }
        }
        private int FMax = 100;

        /// <summary>
        /// 現在値. Repaints at once, since callers set it inside long loops.
        /// </summary>
        [DefaultValue(0), Category("Ex"), Description("現在値"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Position
        {
            get { return FPosition; }
            set
            {
                FPosition = value;
                Refresh();
            }
        }
        private int FPosition;

        [Category("Ex"), Description("バー色"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color BarColor
        {
            get { return FBarColor; }
            set
            {
                FBarColor = value;
                Invalidate();
            }
        }
        private Color FBarColor = Color.Blue;

        [DefaultValue(1), Category("Ex"), Description("枠幅"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int BorderWidth
        {
            get { return FBorderWidth; }
            set
            {
                FBorderWidth = value;
                Invalidate();
            }
        }
        private int FBorderWidth = 1;

        [DefaultValue(1), Category("Ex"), Description("更新単位")]
        public int UpdateStep { get; set; } = 1;

        public ProgressBarEx()
        {
            ResizeFlag = false;
        }

        protected override void OnPaintBackground(PaintEventArgs pe)
        {
            if (Width <= 0 || Height <= 0)
                return;

            Graphics g = pe.Graphics;
            using (SolidBrush b = new SolidBrush(BackColor))
            {
                g.FillRectangle(b, 0, 0, Width, Height);
            }
            // Max 0 draws an empty bar; Position is clipped to 0..Max.
            if (FMax > 0)
            {
                int w = (int)((long)(Width - FBorderWidth * 2) * Math.Max(0, Math.Min(FPosition, FMax)) / FMax);
                using (SolidBrush b = new SolidBrush(FBarColor))
                {
                    g.FillRectangle(b, FBorderWidth, FBorderWidth, w, Height - FBorderWidth * 2);
                }
            }
            if (FBorderWidth > 0)
            {
                using (Pen p = new Pen(Color.Gray, FBorderWidth))
                {
                    p.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                    g.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
                }
            }
        }
    }
}
