/*
 * Presents a single-column, read-only, headerless list of strings on a DataGridView, paints each
 * cell itself and keeps the view at the bottom when rows arrive while the bottom is shown. Rows
 * are added one at a time with Add or Write, or collected in rowsBuff by BuffAdd and WriteBuff and
 * moved to the grid in one AddRange by BuffSet, which runs automatically once RowsBuffSize is
 * reached. The first add creates the only column, and SetSize then derives the row height and
 * column width from the font. VisibleRowCount feeds both the bottom check and the mouse-drag
 * selection.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

namespace CustomControl
{
    /// <summary>
    /// リスト
    /// </summary>
    public class ListGrid : DataGridView
    {
        /// <summary>
        /// オーナードロー
        /// </summary>
        [DefaultValue(true), Category("Ex"), Description("オーナードロー"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool OwnerDraw
        {
            get { return FOwnerDraw; }
            set
            {
                FOwnerDraw = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// When true, OnCellPainting replaces the grid's default cell drawing.
        /// </summary>
        private bool FOwnerDraw = true;

        /// <summary>
        /// フォントサイズ
        /// </summary>
        [DefaultValue(12), Category("Ex"), Description("フォントサイズ"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int FontSize
        {
            get { return FFontSize; }
            set
            {
                FFontSize = value;

                // The control font is replaced with the GDI font at the new size; row height is
                // recomputed by SetSize only when the column is first created.
                this.Font = new Font(VALTETRA.GDI.TGDI.GDIFontName, FFontSize);

                this.Invalidate();
            }
        }
        private int FFontSize = 12;

        /// <summary>
        /// アンチエイリアス
        /// </summary>
        [DefaultValue(true), Category("Ex"), Description("アンチエイリアス"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool Antialias
        {
            get { return FAntialias; }
            set
            {
                // FAntialias is passed to TGDI.DrawStringEx for every painted cell.
                FAntialias = value;

                this.Invalidate();
            }
        }
        private bool FAntialias = true;

        /// <summary>
        /// 先頭行
        /// </summary>
        [DefaultValue(0), Category("Ex"), Description("先頭行"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int TopRow
        {
            get { return this.FirstDisplayedScrollingRowIndex; }
            set
            {
                // Values at or past the row count, and any value while there are no columns, are
                // ignored without error.
                if (Rows.Count <= value)
                    return;

                if (this.Columns.Count <= 0)
                    return;

                this.FirstDisplayedScrollingRowIndex = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// バッファサイズ上限
        /// </summary>
        [DefaultValue(0), Category("Ex"), Description("バッファサイズ上限(0 = 上限なし)"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int RowsBuffSize
        {
            get { return FRowsBuffSize; }
            set
            {
                // Negative limits are ignored; 0 means BuffAdd never flushes on its own, so
                // BuffSet must be called.
                if (value >= 0)
                    FRowsBuffSize = value;
            }
        }
        private int FRowsBuffSize;

        /// <summary>
        /// Rows waiting for BuffSet: they are built against this grid's columns but are not yet in
        /// Rows.
        /// </summary>
        private List<DataGridViewRow> rowsBuff = new List<DataGridViewRow>();

        public ListGrid()
           : base()
        {
            // The GDI font is set here so it applies before FontSize is ever assigned.
            this.Font = new Font(VALTETRA.GDI.TGDI.GDIFontName, FFontSize);
        }

        protected override void InitLayout()
        {
            base.InitLayout();

            //ダブルバッファ
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;

            //本体
            AutoGenerateColumns = false;
            // InitLayout fixes the list's look: no headers, no editing, adding, deleting or
            // resizing, single selection and vertical scrolling only.
            AllowUserToAddRows = false;
            ReadOnly = true;
            AllowUserToResizeColumns = false;
            AllowUserToResizeRows = false;
            AllowUserToDeleteRows = false;
            AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            RowHeadersVisible = false;
            ColumnHeadersVisible = false;
            MultiSelect = false;
            ShowCellToolTips = false;
            // Vertical-only scrolling matches SetSize, which fits the column to the width minus
            // the vertical scroll bar.
            ScrollBars = ScrollBars.Vertical;
            BackgroundColor = Color.White;
        }

        private void SetSize()
        {
            // Without a column there is nothing to size.
            if (this.Columns.Count <= 0)
                return;

            using (Graphics g = Graphics.FromHwnd(this.Handle))
            using (Font myFont = new Font(VALTETRA.GDI.TGDI.GDIFontName, this.Font.Size))
            {
                RectangleF rsf = VALTETRA.GDI.TGDI.GetRegions(g, myFont, "0");

                // Row height is the measured height of "0" in the GDI font plus 4, so a 16-pixel
                // glyph gives 20-pixel rows; it is set on RowTemplate, which Rows.Add uses for new
                // rows.
                RowTemplate.Height = (int)rsf.Height + 4;
            }

            // The single column fills the control minus the vertical scroll bar width, so the text
            // fits without horizontal scrolling.
            Columns[0].Width = this.Width - SystemInformation.VerticalScrollBarWidth;
        }

        /// <summary>
        /// 文字列を追加する
        /// </summary>
        public void Add(string str)
        {
            //カラムがない場合は追加
            if (ColumnCount <= 0)
            {
                // The first Add creates the one text column that every method writes to, then
                // sizes it.
                DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
                column.ReadOnly = true;
                column.Resizable = DataGridViewTriState.False;
                column.SortMode = DataGridViewColumnSortMode.NotSortable;

                Columns.Add(column);

                SetSize();
            }

            //一番下にあるか
            int rowIndex = Rows.Add(); //追加
            // The count is taken after the new row is added. The list scrolls when TopRow plus the
            // visible rows is within 2 of that count: with TopRow 10, 8 visible and 20 rows, 18
            // lies between 18 and 20, so TopRow moves to 19.
            int visibleCount = VisibleRowCount();
            if (this.TopRow + visibleCount >= this.Rows.Count - 2 && this.TopRow + visibleCount <= this.Rows.Count)
                this.TopRow = this.Rows.Count - 1;

            //1列目
            Rows[rowIndex].Cells[0].Value = str;
        }

        /// <summary>
        /// 最後の行にセットする
        /// </summary>
        public void Write(string str)
        {
            //カラムがない場合は追加
            if (ColumnCount <= 0 || RowCount <= 0)
            {
                // With no column or no rows there is no last row to overwrite, so the text becomes
                // a new row.
                Add(str);
                return;
            }

            //1列目
            Rows[RowCount - 1].Cells[0].Value = str;
        }

        /// <summary>
        /// 指定行にセットする
        /// </summary>
        public void Write(string str, int row)
        {
            //カラムがない場合は追加
            if (ColumnCount <= 0 || RowCount <= 0)
            {
                // The same fallback as Write(str); otherwise row must be an existing row index.
                Add(str);
                return;
            }

            //1列目
            Rows[row].Cells[0].Value = str;
        }

        /// <summary>
        /// Writeのバッファ版
        /// </summary>
        public bool WriteBuff(object[] cells)
        {
            // With no column the call reports success without buffering; with an empty buffer
            // there is no row to replace, so it returns false.
            if (ColumnCount <= 0)
                return true;
            else if (rowsBuff.Count <= 0)
                return false;

            DataGridViewRow addRow = new DataGridViewRow();

            // The row is built against this grid's columns and replaces the last buffered row, not
            // a row already shown.
            addRow.CreateCells(this);
            addRow.SetValues(cells);

            //置き換える
            rowsBuff[rowsBuff.Count - 1] = addRow;

            return true;
        }

        /// <summary>
        /// Addのバッファ版
        /// </summary>
        public bool BuffAdd(object[] cells)
        {
            //カラムがない場合は追加
            if (ColumnCount <= 0)
            {
                DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
                column.ReadOnly = true;
                column.Resizable = DataGridViewTriState.False;
                column.SortMode = DataGridViewColumnSortMode.NotSortable;

                Columns.Add(column);

                SetSize();
            }

            //追加行を作成
            DataGridViewRow addRow = new DataGridViewRow();

            //追加情報をセット
            addRow.CreateCells(this);
            // SetValues fills the cells in column order from the array.
            addRow.SetValues(cells);

            //キューに追加
            rowsBuff.Add(addRow);

            //バッファサイズ制限がある場合
            if (FRowsBuffSize > 0 && rowsBuff.Count >= FRowsBuffSize)
            {
                // Reaching the limit flushes at once: with RowsBuffSize 3, the first two BuffAdd
                // calls return false, and the third calls BuffSet and returns true.
                BuffSet();

                return true;
            }

            return false;
        }

        /// <summary>
        /// バッファしたListをセットする
        /// </summary>
        public void BuffSet()
        {
            //セットするものがない場合は終了
            if (rowsBuff.Count <= 0)
                return;

            //表示サイズ/最終行が見えてるか
            int visibleCount = VisibleRowCount();
            // The bottom check uses the row count before AddRange, so a view showing the bottom
            // follows the new rows.
            bool bottomFlag = (TopRow + visibleCount >= this.Rows.Count - 2 && TopRow + visibleCount <= this.Rows.Count);

            //列を書き込む                
            this.Rows.AddRange(rowsBuff.ToArray());

            //リストをクリア
            rowsBuff.Clear();

            //最下位に移動
            if (bottomFlag)
                this.TopRow = this.Rows.Count - 1;
        }

        /// <summary>
        /// バッファ行数を返す。
        /// </summary>
        public int GetBuffCount()
        {
            return rowsBuff.Count;
        }

        /// <summary>
        /// 全てクリアする
        /// </summary>
        public bool Clear()
        {
            if (this.RowCount < 0) return true;

            try
            {
                // DataSource is cleared before the rows; an exception from either step is reported
                // as false.
                this.DataSource = null;
                Rows.Clear();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 1列部分定義リストに変換する
        /// </summary>
        public List<string> ToList()
        {
            List<string> ret = new List<string>();

            if (this.RowCount < 0) return ret;

            // Convert.ToString turns a null cell value into an empty string.
            for (int i = 0; i < this.RowCount; i++)
                ret.Add(Convert.ToString(Rows[i].Cells[0].Value));

            return ret;
        }

        /// <summary>
        /// 表示している行数を返す。TopRowは含まず。
        /// </summary>
        public int VisibleRowCount()
        {
            // Counts rows that fit completely, starting from row 0 and the header height if shown,
            // adding row heights until the total exceeds the client height minus any horizontal
            // scroll bar. With height 100 and 24-pixel rows, the totals 24, 48, 72 and 96 fit and
            // 120 stops, giving 4.
            int gridHeight = this.ClientSize.Height;
            int Size = ColumnHeadersVisible ? ColumnHeadersHeight : 0;

            if (this.HorizontalScrollBar.Visible)
                gridHeight -= this.HorizontalScrollBar.Height;
            if (gridHeight < Size)
                return 0;

            int retVal = 0;
            for (int i = 0; i < this.RowCount; i++)
            {
                Size += Rows[i].Height;
                if (gridHeight < Size)
                    break;

                retVal++;
            }

            return retVal;
        }

        /// <summary>
        /// 指定した座標の文字列を返す
        /// </summary>
        public string Get(int col, int row)
        {
            //ヘッダ
            if (row < 0 && ColumnHeadersVisible)
                return Columns[col].HeaderCell.Value.ToString();

            // A negative column reads the row header when row headers are shown.
            if (col < 0 && RowHeadersVisible)
                return Rows[row].HeaderCell.Value.ToString();

            //バグ封じ
            if (ColumnCount <= col || RowCount <= row)
                return "";

            // Indexes past the last column or row have already returned an empty string, and a
            // null cell value returns one too.
            if (Rows[row].Cells[col].Value == null)
                return "";

            return Rows[row].Cells[col].Value.ToString();
        }

        protected override void OnCellMouseMove(DataGridViewCellMouseEventArgs e)
        {
            // While the left button is held over column 0, the current cell follows the pointer,
            // limited to row indexes below TopRow plus the visible count.
            base.OnCellMouseMove(e);

            //フォーカスを下に
            if (e.Button == MouseButtons.Left && e.ColumnIndex == 0 && e.RowIndex < this.TopRow + this.VisibleRowCount())
                CurrentCell = this[e.ColumnIndex, e.RowIndex];
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);

            // With OwnerDraw off, the grid's own drawing from the base call stands.
            if (!FOwnerDraw)
                return;

            if (e.ColumnIndex > ColumnCount || e.RowIndex > RowCount)
                return;

            // Each cell is filled with the selection color or white, and its text is drawn in
            // black with the GDI font, 2 pixels in from the cell's top-left.
            int x = e.CellBounds.X;
            int y = e.CellBounds.Y;

            //背景
            using (SolidBrush b = new SolidBrush((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected ? VALTETRA.GDI.TGDI.DefaultSelectColor : Color.White))
            {
                e.Graphics.FillRectangle(b, e.CellBounds);
            }

            //文字列
            if (e.Value != null)
            {
                string str = e.Value.ToString();

                using (Font myFont = new Font(VALTETRA.GDI.TGDI.GDIFontName, this.Font.Size))
                {
                    VALTETRA.GDI.TGDI.DrawStringEx(e.Graphics, myFont, x + 2, y + 2, str, FAntialias, Brushes.Black, Brushes.Black, 0);
                }
            }

            // Handled stops the grid from painting the cell again over this drawing.
            e.Handled = true;
        }
    }
}
