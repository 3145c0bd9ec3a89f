namespace CyvaVio
{
    partial class Form1
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.P_Top = new System.Windows.Forms.Panel();
            this.B_Close = new CustomControl.ButtonEx();
            this.B_New = new CustomControl.ButtonEx();
            this.B_Folder = new CustomControl.ButtonEx();
            this.CB_Stop = new CustomControl.CheckBoxEx();
            this.B_SaveLog = new CustomControl.ButtonEx();
            this.P_Info = new CustomControl.PanelEx();
            this.LG_Log = new CustomControl.ListGrid();
            this.PB_Bar = new CustomControl.ProgressBarEx();
            this.P_Setup = new System.Windows.Forms.Panel();
            this.CB_Odds = new System.Windows.Forms.CheckBox();
            this.B_Start = new CustomControl.ButtonEx();
            this.B_Stop = new CustomControl.ButtonEx();
            this.P_Top.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LG_Log)).BeginInit();
            this.P_Setup.SuspendLayout();
            this.SuspendLayout();
            // 
            // P_Top
            // 
            this.P_Top.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.P_Top.Controls.Add(this.B_Close);
            this.P_Top.Controls.Add(this.B_New);
            this.P_Top.Controls.Add(this.B_Folder);
            this.P_Top.Controls.Add(this.CB_Stop);
            this.P_Top.Controls.Add(this.B_SaveLog);
            this.P_Top.Dock = System.Windows.Forms.DockStyle.Top;
            this.P_Top.Location = new System.Drawing.Point(0, 0);
            this.P_Top.Name = "P_Top";
            this.P_Top.Size = new System.Drawing.Size(784, 50);
            this.P_Top.TabIndex = 100;
            // 
            // B_Close
            // 
            this.B_Close.AutoControlSize = false;
            this.B_Close.BaseHeight = 31;
            this.B_Close.BaseWidth = 150;
            this.B_Close.ButtonColor = System.Drawing.Color.DodgerBlue;
            this.B_Close.ButtonMode = CustomControl.ButtonEx.Mode.Button;
            this.B_Close.Caption = "終了";
            this.B_Close.CenterY = true;
            this.B_Close.Cursor = System.Windows.Forms.Cursors.Hand;
            this.B_Close.DownColor = System.Drawing.Color.DodgerBlue;
            this.B_Close.Font = new System.Drawing.Font("ＭＳ ゴシック", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.B_Close.ForeColor = System.Drawing.Color.White;
            this.B_Close.Location = new System.Drawing.Point(8, 8);
            this.B_Close.Name = "B_Close";
            this.B_Close.ParentControl = this.P_Top;
            this.B_Close.Size = new System.Drawing.Size(150, 31);
            this.B_Close.SizeX = 0D;
            this.B_Close.SizeY = 0D;
            this.B_Close.StringBold = true;
            this.B_Close.TabIndex = 1;
            this.B_Close.MouseClick += new System.Windows.Forms.MouseEventHandler(this.B_Close_MouseClick);
            // 
            // B_New
            // 
            this.B_New.AutoControlSize = false;
            this.B_New.BaseHeight = 31;
            this.B_New.BaseWidth = 150;
            this.B_New.ButtonColor = System.Drawing.Color.DodgerBlue;
            this.B_New.ButtonMode = CustomControl.ButtonEx.Mode.Button;
            this.B_New.Caption = "新規";
            this.B_New.CenterY = true;
            this.B_New.Cursor = System.Windows.Forms.Cursors.Hand;
            this.B_New.DownColor = System.Drawing.Color.DodgerBlue;
            this.B_New.Font = new System.Drawing.Font("ＭＳ ゴシック", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.B_New.ForeColor = System.Drawing.Color.White;
            this.B_New.Location = new System.Drawing.Point(175, 8);
            this.B_New.Name = "B_New";
            this.B_New.ParentControl = this.P_Top;
            this.B_New.Size = new System.Drawing.Size(150, 31);
            this.B_New.SizeX = 0D;
            this.B_New.SizeY = 0D;
            this.B_New.StringBold = true;
            this.B_New.TabIndex = 2;
            this.B_New.MouseClick += new System.Windows.Forms.MouseEventHandler(this.B_New_MouseClick);
            // 
            // B_Folder
            // 
            this.B_Folder.AutoControlSize = false;
            this.B_Folder.BaseHeight = 31;
            this.B_Folder.BaseWidth = 150;
            this.B_Folder.ButtonColor = System.Drawing.Color.DodgerBlue;
            this.B_Folder.ButtonMode = CustomControl.ButtonEx.Mode.Button;
            this.B_Folder.Caption = "フォルダ指定";
            this.B_Folder.CenterY = true;
            this.B_Folder.Cursor = System.Windows.Forms.Cursors.Hand;
            this.B_Folder.DownColor = System.Drawing.Color.DodgerBlue;
            this.B_Folder.Font = new System.Drawing.Font("ＭＳ ゴシック", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.B_Folder.ForeColor = System.Drawing.Color.White;
            this.B_Folder.Location = new System.Drawing.Point(331, 8);
            this.B_Folder.Name = "B_Folder";
            this.B_Folder.ParentControl = this.P_Top;
            this.B_Folder.Size = new System.Drawing.Size(150, 31);
            this.B_Folder.SizeX = 0D;
            this.B_Folder.SizeY = 0D;
            this.B_Folder.StringBold = true;
            this.B_Folder.TabIndex = 3;
            this.B_Folder.MouseClick += new System.Windows.Forms.MouseEventHandler(this.B_Folder_MouseClick);
            // 
            // CB_Stop
            // 
            this.CB_Stop.BaseHeight = 31;
            this.CB_Stop.BaseWidth = 72;
            this.CB_Stop.Caption = "中止";
            this.CB_Stop.CenterY = true;
            this.CB_Stop.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CB_Stop.ForeColor = System.Drawing.Color.Black;
            this.CB_Stop.Fuchi = 0;
            this.CB_Stop.Location = new System.Drawing.Point(696, 11);
            this.CB_Stop.Name = "CB_Stop";
            this.CB_Stop.ParentControl = this.P_Top;
            this.CB_Stop.Size = new System.Drawing.Size(72, 31);
            this.CB_Stop.SizeX = 0D;
            this.CB_Stop.SizeY = 0D;
            this.CB_Stop.TabIndex = 5;
            // 
            // B_SaveLog
            // 
            this.B_SaveLog.AutoControlSize = false;
            this.B_SaveLog.BaseHeight = 31;
            this.B_SaveLog.BaseWidth = 150;
            this.B_SaveLog.ButtonColor = System.Drawing.Color.DodgerBlue;
            this.B_SaveLog.ButtonMode = CustomControl.ButtonEx.Mode.Button;
            this.B_SaveLog.Caption = "ログ保存";
            this.B_SaveLog.CenterY = true;
            this.B_SaveLog.Cursor = System.Windows.Forms.Cursors.Hand;
            this.B_SaveLog.DownColor = System.Drawing.Color.DodgerBlue;
            this.B_SaveLog.Font = new System.Drawing.Font("ＭＳ ゴシック", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.B_SaveLog.ForeColor = System.Drawing.Color.White;
            this.B_SaveLog.Location = new System.Drawing.Point(498, 8);
            this.B_SaveLog.Name = "B_SaveLog";
            this.B_SaveLog.ParentControl = this.P_Top;
            this.B_SaveLog.Size = new System.Drawing.Size(150, 31);
            this.B_SaveLog.SizeX = 0D;
            this.B_SaveLog.SizeY = 0D;
            this.B_SaveLog.StringBold = true;
            this.B_SaveLog.TabIndex = 4;
            this.B_SaveLog.MouseClick += new System.Windows.Forms.MouseEventHandler(this.B_SaveLog_MouseClick);
            // 
            // P_Info
            // 
            this.P_Info.BorderLine = false;
            this.P_Info.ForeColor = System.Drawing.Color.White;
            this.P_Info.Fuchi = 2;
            this.P_Info.GradationEndColor = System.Drawing.Color.RoyalBlue;
            this.P_Info.GradationStartColor = System.Drawing.Color.RoyalBlue;
            this.P_Info.Location = new System.Drawing.Point(12, 60);
            this.P_Info.Name = "P_Info";
            this.P_Info.Size = new System.Drawing.Size(760, 32);
            this.P_Info.StringBold = true;
            this.P_Info.StringCenterV = true;
            this.P_Info.StringLeft = 8;
            this.P_Info.TabIndex = 101;
            // 
            // LG_Log
            // 
            this.LG_Log.AllowUserToAddRows = false;
            this.LG_Log.AllowUserToDeleteRows = false;
            this.LG_Log.AllowUserToResizeColumns = false;
            this.LG_Log.AllowUserToResizeRows = false;
            this.LG_Log.Antialias = false;
            this.LG_Log.AutoGenerateColumns = false;
            this.LG_Log.BackgroundColor = System.Drawing.Color.White;
            this.LG_Log.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.LG_Log.ColumnHeadersVisible = false;
            this.LG_Log.Font = new System.Drawing.Font("ＭＳ ゴシック", 11F);
            this.LG_Log.FontSize = 11;
            this.LG_Log.Location = new System.Drawing.Point(12, 102);
            this.LG_Log.MultiSelect = false;
            this.LG_Log.Name = "LG_Log";
            this.LG_Log.ReadOnly = true;
            this.LG_Log.RowHeadersVisible = false;
            this.LG_Log.RowTemplate.Height = 21;
            this.LG_Log.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.LG_Log.ShowCellToolTips = false;
            this.LG_Log.Size = new System.Drawing.Size(760, 268);
            this.LG_Log.TabIndex = 102;
            this.LG_Log.TopRow = -1;
            // 
            // PB_Bar
            // 
            this.PB_Bar.BackColor = System.Drawing.Color.White;
            this.PB_Bar.BarColor = System.Drawing.Color.OrangeRed;
            this.PB_Bar.BaseHeight = 24;
            this.PB_Bar.BaseWidth = 760;
            this.PB_Bar.BorderWidth = 2;
            this.PB_Bar.ForeColor = System.Drawing.Color.White;
            this.PB_Bar.Location = new System.Drawing.Point(12, 380);
            this.PB_Bar.Name = "PB_Bar";
            this.PB_Bar.ParentControl = this;
            this.PB_Bar.Size = new System.Drawing.Size(760, 24);
            this.PB_Bar.SizeX = 0D;
            this.PB_Bar.SizeY = 0D;
            this.PB_Bar.TabIndex = 103;
            this.PB_Bar.TabStop = false;
            this.PB_Bar.UpdateStep = 1;
            this.PB_Bar.Visible = false;
            // 
            // P_Setup
            // 
            this.P_Setup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.P_Setup.Controls.Add(this.CB_Odds);
            this.P_Setup.Controls.Add(this.B_Start);
            this.P_Setup.Controls.Add(this.B_Stop);
            this.P_Setup.Location = new System.Drawing.Point(206, 100);
            this.P_Setup.Name = "P_Setup";
            this.P_Setup.Size = new System.Drawing.Size(400, 85);
            this.P_Setup.TabIndex = 200;
            this.P_Setup.Visible = false;
            // 
            // CB_Odds
            // 
            this.CB_Odds.AutoSize = true;
            this.CB_Odds.Checked = true;
            this.CB_Odds.CheckState = System.Windows.Forms.CheckState.Checked;
            this.CB_Odds.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.CB_Odds.Location = new System.Drawing.Point(18, 56);
            this.CB_Odds.Name = "CB_Odds";
            this.CB_Odds.Size = new System.Drawing.Size(336, 16);
            this.CB_Odds.TabIndex = 13;
            this.CB_Odds.Text = "過去のワイド、馬単、３連複、３連単オッズデータを使用";
            this.CB_Odds.UseVisualStyleBackColor = true;
            // 
            // B_Start
            // 
            this.B_Start.AutoControlSize = false;
            this.B_Start.BaseHeight = 31;
            this.B_Start.BaseWidth = 100;
            this.B_Start.ButtonColor = System.Drawing.SystemColors.Control;
            this.B_Start.ButtonMode = CustomControl.ButtonEx.Mode.Button;
            this.B_Start.Caption = "開始";
            this.B_Start.CenterY = true;
            this.B_Start.Cursor = System.Windows.Forms.Cursors.Hand;
            this.B_Start.DownColor = System.Drawing.SystemColors.Control;
            this.B_Start.Font = new System.Drawing.Font("ＭＳ ゴシック", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.B_Start.ForeColor = System.Drawing.Color.White;
            this.B_Start.Location = new System.Drawing.Point(17, 13);
            this.B_Start.Name = "B_Start";
            this.B_Start.ParentControl = this.P_Setup;
            this.B_Start.Size = new System.Drawing.Size(100, 31);
            this.B_Start.SizeX = 0D;
            this.B_Start.SizeY = 0D;
            this.B_Start.StringBold = true;
            this.B_Start.TabIndex = 10;
            this.B_Start.MouseClick += new System.Windows.Forms.MouseEventHandler(this.B_Start_MouseClick);
            // 
            // B_Stop
            // 
            this.B_Stop.AutoControlSize = false;
            this.B_Stop.BaseHeight = 31;
            this.B_Stop.BaseWidth = 100;
            this.B_Stop.ButtonColor = System.Drawing.SystemColors.Control;
            this.B_Stop.ButtonMode = CustomControl.ButtonEx.Mode.Button;
            this.B_Stop.Caption = "中止";
            this.B_Stop.CenterY = true;
            this.B_Stop.Cursor = System.Windows.Forms.Cursors.Hand;
            this.B_Stop.DownColor = System.Drawing.SystemColors.Control;
            this.B_Stop.Font = new System.Drawing.Font("ＭＳ ゴシック", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.B_Stop.ForeColor = System.Drawing.Color.White;
            this.B_Stop.Location = new System.Drawing.Point(123, 13);
            this.B_Stop.Name = "B_Stop";
            this.B_Stop.ParentControl = this.P_Setup;
            this.B_Stop.Size = new System.Drawing.Size(100, 31);
            this.B_Stop.SizeX = 0D;
            this.B_Stop.SizeY = 0D;
            this.B_Stop.StringBold = true;
            this.B_Stop.TabIndex = 11;
            this.B_Stop.MouseClick += new System.Windows.Forms.MouseEventHandler(this.B_Stop_MouseClick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 411);
            this.Controls.Add(this.P_Setup);
            this.Controls.Add(this.PB_Bar);
            this.Controls.Add(this.LG_Log);
            this.Controls.Add(this.P_Info);
            this.Controls.Add(this.P_Top);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "馬トモ２EX データダウンローダー";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.P_Top.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.LG_Log)).EndInit();
            this.P_Setup.ResumeLayout(false);
            this.P_Setup.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel P_Top;
        private CustomControl.CheckBoxEx CB_Stop;
        private CustomControl.ButtonEx B_SaveLog;
        private CustomControl.ButtonEx B_Close;
        private CustomControl.ButtonEx B_New;
        private CustomControl.ButtonEx B_Folder;
        private CustomControl.PanelEx P_Info;
        private CustomControl.ListGrid LG_Log;
        private CustomControl.ProgressBarEx PB_Bar;
        private System.Windows.Forms.Panel P_Setup;
        private System.Windows.Forms.CheckBox CB_Odds;
        private CustomControl.ButtonEx B_Start;
        private CustomControl.ButtonEx B_Stop;
    }
}
