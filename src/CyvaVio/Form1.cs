/*
 * Downloads race data through JV-Link, converts each record into a fixed-width line with its key
 * moved to the front, and merges those lines into sorted .dat files under DataPath, one file per
 * period or code group. The constructor and Form1_Shown find the data folder through a settings
 * file in the local application data folder, SetUpdate checks it and loads fdList (the resume
 * point for each dataspec), and SetupMain then runs each JVOpen request through JVOpenLoop and
 * JVReadLoop, where AddBuff batches records and writes them file by file. After the download,
 * SetupMain builds the .idx index files, the KRS files and the babahoseilist output, and only then
 * writes Fromdate.dat. WorkFlag, setupFlag, oddsFlag and the shared index lists link these steps,
 * and CB_Stop is polled throughout so a run can be stopped between records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALTETRA.myClass;
using System.Runtime.InteropServices;

namespace CyvaVio
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Win32 FlashWindowEx from user32. FlashTaskBar is its only caller and fills the
        /// FLASHWINFO struct declared below.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int FlashWindowEx(ref FLASHWINFO pwfi);

        /// <summary>
        /// The one JV-Link object, created in the constructor. JVInit, JVOpen, JVStatus, JVRead and
        /// JVClose all go through it. SetupMain calls JVClose after every request before the next
        /// JVOpen, and also after a stop or error.
        /// </summary>
        private JVDTLabLib.JVLinkClass JVLink;

        //JV-Link取得対象データコード
        private readonly System.Collections.ObjectModel.ReadOnlyCollection<string> JVData_ID = Array.AsReadOnly(new string[] {
"TK","RA","SE","HR","O1","O2","O3","O4","O5","O6","WF","UM","KS","CH","BR","BN","RC","HN","SK","YS"});

        //ディレクトリ名用
        private readonly System.Collections.ObjectModel.ReadOnlyCollection<string> JVData_Directory = Array.AsReadOnly(new string[] {
            "TK","RA","SE","HR","O1","O2","O3","O4","O5","O6","WF","UM","KS","CH","BR","BN","RC","HN","SK",
            "YS","KRS","Time","Tmp"});

        /// <summary>
        /// Record ids whose new or changed lines AddIndexData turns into index keys. These are the
        /// six folders that MakeIndexData and MakeAllIndexData write .idx files into.
        /// </summary>
        private readonly System.Collections.ObjectModel.ReadOnlyCollection<string> JVData_Index = Array.AsReadOnly(new string[] {
            "RA","SE","UM","KS","CH","HN"});

        /// <summary>
        /// File names are appended to the path fields by plain concatenation, so the code that sets
        /// them adds a trailing backslash: here for AppPath, in GetSelectFolder for chosen folders,
        /// and in CheckDataPath for DataPath.
        /// </summary>
        public static string AppPath;
        public static string RootDataPath;
        public static string DataPath;
        /// <summary>
        /// Folder picked in B_New. It is copied into RootDataPath only when B_Start begins the
        /// setup, so cancelling through B_Stop leaves the current RootDataPath as it was.
        /// </summary>
        public static string selectPath;
        public static string localappdataPath;

        /// <summary>
        /// Read from the tagged lines of the settings file in the constructor and written back by
        /// SaveFolderData, so saving a new data folder keeps these two values.
        /// </summary>
        public static string valtetra2Path;
        public static string uexPath;

        /// <summary>
        /// True from StartSetup until StopSetup or EndSetup, and during DataCheck.
        /// Form1_FormClosing refuses to close while it is set, and B_New and B_Folder return at
        /// once.
        /// </summary>
        private bool WorkFlag;
        private bool valtetra2Flag;
        /// <summary>
        /// Set by the constructor when the local folder can't be made, JV-Link is too old, the
        /// settings file can't be read, or a saved install folder is missing. Form1_Shown then
        /// disables B_New and B_Folder and does not call JVInit.
        /// </summary>
        private bool firsterrorFlag;

        /// <summary>
        /// When true, AddBuff, MakeIndexData and UpdateKakoData add one log line for each file they
        /// save.
        /// </summary>
        private bool testFlag;
        /// <summary>
        /// When true, Form1_Shown runs SetUpdate and then DataCheck instead of the normal download.
        /// </summary>
        private bool datacheckFlag;
        /// <summary>
        /// Set in the constructor from the JV-Link version. When false, SetupMain asks for DIFF and
        /// BLOD instead of DIFN and BLDN, and JVDataToVALTETRAData converts the older UM, BR, HN
        /// and SK layouts.
        /// </summary>
        private bool jvversionFlag;

        /// <summary>
        /// True for a first-time setup, including one resumed from Setupfd.dat, and false for an
        /// update from Fromdate.dat. It selects the resume file SaveFromDate writes, whether
        /// AddIndexData collects keys, whether the six index temp files are loaded and saved,
        /// MakeAllIndexData instead of MakeIndexData, and the disk space CheckDriveSpace needs.
        /// </summary>
        private bool setupFlag;
        /// <summary>
        /// Loaded from the first character of Dloption.dat or taken from CB_Odds in B_Start. When
        /// false, JVReadLoop skips O3 to O6 records, and a setup needs 10 GB less free space.
        /// </summary>
        private bool oddsFlag;

        /// <summary>
        /// One JVOpen request, or one saved resume point in fdList. As a struct it is copied on
        /// every assignment, so SetupMain edits its local fd and stores it back only through
        /// UpdateFromDate.
        /// </summary>
        private struct DataSpec_FromDate
        {
            public string dataspec;
            /// <summary>
            /// A 14-digit timestamp read from the resume file, or the range form "start-end" that
            /// SetupMain builds when it splits a long download by year.
            /// </summary>
            public string fromdate;
            public string enddate;
            /// <summary>
            /// Filled by JVOpen. After the records are read it becomes the next fromdate, so the
            /// following run continues from the last file this run received.
            /// </summary>
            public string lastfiletimestamp;
            /// <summary>
            /// JVOpen option. Fresh or stale specs use 4, and SetupMain changes a finished spec to
            /// 1 before saving it as the resume point.
            /// </summary>
            public int option;
            /// <summary>
            /// File count that JVOpen returns through a ref argument. SetupMain passes it to
            /// JVReadLoop as the total for the progress lines, and reads records only when it is
            /// above 0.
            /// </summary>
            public int readcount;
            /// <summary>
            /// enddate, lastfiletimestamp and readcount start empty or zero. Only the spec, option
            /// and start timestamp come from the resume file.
            /// </summary>
            public DataSpec_FromDate(string ds, int o, string fd)
            {
                dataspec = ds;
                fromdate = fd;
                enddate = "";
                lastfiletimestamp = "";
                option = o;
                readcount = 0;
            }
        }
        /// <summary>
        /// At most one entry per dataspec, because UpdateFromDate replaces an entry in place.
        /// SetFromDate loads it, MakeFromDate seeds it, and SaveFromDate writes it out as
        /// 19-character lines.
        /// </summary>
        private List<DataSpec_FromDate> fdList = new List<DataSpec_FromDate>();
        /// <summary>
        /// Set by UpdateFromDate. SetupMain writes Fromdate.dat at the end of a run only when this
        /// is true.
        /// </summary>
        private bool updatefromdateFlag;
        /// <summary>
        /// Cleared at the start of SetupMain and set whenever AddBuff saves a data file.
        /// </summary>
        private bool dataupdateFlag;

        //馬場補正開始年月
        private int babahoseiYM = 202301;

        /// <summary>
        /// Ten spaces, the width of the "HH:mm:ss  " prefix that AddLog and WriteLog put on timed
        /// lines, so lines without a time line up with the rest.
        /// </summary>
        private readonly string spaceText;
        private readonly string lineText="";
        private readonly string mainTitle;
        private readonly string errormessageTitle;

        /// <summary>
        /// Keys gathered from new or changed records during an update. SaveIndexData writes them to
        /// Tmp after every request, and MakeIndexData merges them into the .idx files.
        /// MakeAllIndexData replaces raidxlist with every RA key so MakeKakoData can cover all
        /// races after a setup.
        /// </summary>
        private TStringList raidxlist = new TStringList();
        private TStringList seidxlist = new TStringList();
        private TStringList umidxlist = new TStringList();
        private TStringList ksidxlist = new TStringList();
        private TStringList chidxlist = new TStringList();
        private TStringList hnidxlist = new TStringList();
        /// <summary>
        /// RA keys at or after babahoseiYM whose status character became 7. SetupMain passes them
        /// to Make.MakeBabaDataOld after the download and then deletes BHidx.tmp.
        /// </summary>
        private TStringList babahoseilist = new TStringList();

        /// <summary>
        /// Sums for the whole run, shown by EndSetup. When totalupdateFiles is 0 the final caption
        /// says there was no new data.
        /// </summary>
        private int totalupdateFiles;
        private int totaladdCount;
        private int totalupdateCount;
        private int totaldeleteCount;

        /// <summary>
        /// Sums for one JVReadLoop call, reset at its start. AddBuff logs them after every batch
        /// and adds only that batch's growth to the totals.
        /// </summary>
        private int readupdateFiles;
        private int readaddCount;
        private int readupdateCount;
        private int readdeleteCount;

        /// <summary>
        /// The type argument is not read here. A constructor that returns early leaves
        /// firsterrorFlag set and the path fields empty, and Form1_Shown checks the flag before it
        /// touches JV-Link.
        /// </summary>
        public Form1(int type)
        {
            InitializeComponent();
            JVLink = new JVDTLabLib.JVLinkClass();

            spaceText = "".PadLeft(10, ' ');
            lineText = "".PadLeft(80, '-');
            mainTitle = "馬トモ2EX データダウンローダー";
            errormessageTitle = "エラー";

            testFlag = false;
            datacheckFlag = false;

            // The version property is read as an integer. Anything that doesn't parse becomes 0
            // and is treated as a version older than 4.9.0.
            jvversionFlag = Hanyou.ToIntDef(JVLink.m_JVLinkVersion, 0) >= 490;

            Text = mainTitle;

            WorkFlag = false;
            setupFlag = true;
            oddsFlag = false;

            firsterrorFlag = false;

            AppPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\";
            RootDataPath = "";
            DataPath = "";
            selectPath = "";
            valtetra2Path = "";
            uexPath = "";

            // Folder for the settings file that holds the install and data paths. If it can't be
            // created, the constructor stops here.
            localappdataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Umatomo\\";
            if (Hanyou.MakeDirectory(localappdataPath, true) == false)
            {
                firsterrorFlag = true;
                return;
            }

            // Once today's date string reaches the cutoff written in this condition, a JV-Link
            // older than 4.9.0 stops startup with a message, because the later steps need the
            // newer dataspecs.
            if (Hanyou.ToIntDef(Hanyou.GetDateString(), 0) >= 20230808 && !jvversionFlag)
            {
                MessageBox.Show("JV-Link Ver4.9.0以降のインストールが必要です。\r\nJRA-VANのサイトから、JV-Linkをダウンロードしてください。", mainTitle);
                firsterrorFlag = true;
                return;
            }

            //インストール先をチェックして、データ保存先を設定
            if (System.IO.File.Exists(AppPath + "UEX.exe") == true)
            {
                // UEX.exe is checked first, so it wins when both executables are present. valtetra2Flag
                // only selects the software id passed to JVInit.
                valtetra2Flag = false;
            }
            else if (System.IO.File.Exists(AppPath + "Umatomo2.exe") == true)
            {
                valtetra2Flag = true;
            }
            else
            {
                valtetra2Flag = false;
            }

            // Settings file written by SaveFolderData, one tagged line each for the two install
            // folders and the data folder. A later line with the same tag overrides an earlier
            // one.
            string filename = localappdataPath + "Valtetra2EX_DataPath.dat";
            if(System.IO.File.Exists(filename) == true)
            {
                TStringList strlist = new TStringList();
                if (strlist.LoadFromFile(filename, null) == true)
                {
                    foreach(string sstr in strlist.list)
                    {
                        // The test is Contains, but Remove strips the first n characters, so the
                        // tag must open the line, as SaveFolderData writes it. The counts 10, 11
                        // and 6 are the lengths of the three tags.
                        if (sstr.Contains("[Umatomo2]"))
                        {
                            valtetra2Path = sstr.Remove(0, 10);     //Remove "[Umatomo2]"
                        }
                        else if (sstr.Contains("[UmatomoEX]"))
                        {
                            uexPath = sstr.Remove(0, 11);    //Remove "[UmatomoEX]"
                        }
                        else if (sstr.Contains("[Data]"))
                        {
                            RootDataPath = sstr.Remove(0, 6);      //Remove "[Data]"
                        }
                    }

                    // A saved install folder that no longer exists is cleared and sets
                    // firsterrorFlag, which keeps the download buttons disabled for this session.
                    if(valtetra2Path != "" && System.IO.Directory.Exists(valtetra2Path) == false)
                    {
                        MessageBox.Show("馬トモ２のインストールフォルダが見つかりません。\n" + valtetra2Path +
                        "\n\n馬トモ２を再起動してください。",errormessageTitle);
                        valtetra2Path = "";
                        firsterrorFlag = true;
                    }

                    if (uexPath != "" && System.IO.Directory.Exists(uexPath) == false)
                    {
                        MessageBox.Show("馬トモEXのインストールフォルダが見つかりません。\n" + uexPath +
                        "\n\n馬トモEXを再起動してください。",errormessageTitle);
                        uexPath = "";
                        firsterrorFlag = true;
                    }
                }
                else
                {
                    // An unreadable settings file sets firsterrorFlag, so Form1_Shown stops before
                    // JVInit.
                    MessageReadError(filename);
                    firsterrorFlag = true;
                }
                strlist.Dispose();
            }
            // A missing data folder only clears RootDataPath and does not set firsterrorFlag, so
            // Form1_Shown goes on to ask for New or Folder.
            if (RootDataPath != "" && System.IO.Directory.Exists(RootDataPath) == false)
            {
                MessageBox.Show("データフォルダが存在しません。\n" + RootDataPath + "\n\n新規データセットアップを行うか、正しいフォルダを指定してください。",
                    errormessageTitle);
                RootDataPath = "";
            }

            // Aligns the stop check box to the right edge of the top panel. With the designer
            // sizes, 784 − 72 − 8 puts it at x = 704.
            CB_Stop.Left = P_Top.Width - CB_Stop.Width - 8;
        }

        /// <summary>
        /// Cancels closing while a download or check runs, so the JV-Link session and the
        /// half-written data files are not left behind.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (WorkFlag == true)
            {
                MessageBox.Show("ダウンロード処理中です。\n「中止」をクリックするか、終了までお待ちください。", mainTitle);
                e.Cancel = true;
            }
        }

        private void B_Close_MouseClick(object sender, MouseEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Flashes only the taskbar button (FLASHW_TRAY) count times, with the default rate when
        /// dwTimeout is 0. StopSetup and EndSetup pass FLASHW_ALL, which is 3, as the count, so the
        /// button flashes three times.
        /// </summary>
        private void FlashTaskBar(IntPtr handle, int count)
        {
            FLASHWINFO fInfo = new FLASHWINFO();
            // cbSize must hold the marshalled size of the struct, or FlashWindowEx rejects the
            // call.
            fInfo.cbSize = Convert.ToUInt32(Marshal.SizeOf(fInfo));
            fInfo.hwnd = handle;
            fInfo.dwFlags = FLASHW_TRAY;
            fInfo.uCount = (uint)count;
            fInfo.dwTimeout = 0;
            FlashWindowEx(ref fInfo);
        }

        /// <summary>
        /// Passed by ref to FlashWindowEx, so the field order and types must match the Win32
        /// FLASHWINFO layout.
        /// </summary>
        public struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        /// <summary>
        /// Flag values of the Win32 API. FlashTaskBar uses FLASHW_TRAY as its flag, and the callers
        /// pass FLASHW_ALL as a number of flashes.
        /// </summary>
        public const uint FLASHW_STOP = 0;
        public const uint FLASHW_CAPTION = 1;
        public const uint FLASHW_TRAY = 2;
        public const uint FLASHW_ALL = 3;
        public const uint FLASHW_TIMER = 4;
        public const uint FLASHW_TIMERNOFG = 12;

        /// <summary>
        /// Enables or disables every ButtonEx and CheckBoxEx on the form during a run, and sets the
        /// wait cursor on all open forms. On disable (flag false) each control's current Enabled
        /// state is kept in LastEnabled, and on enable that state comes back, so a button disabled
        /// before the run, such as B_New after a folder was picked, stays disabled. With stopflag
        /// set, only the controls' Stop property changes.
        /// </summary>
        public static void EnabledControls(Form form, bool flag, CustomControl.CheckBoxEx CB, bool stopflag)
        {
            foreach (Control c in Hanyou.GetAllControls(form))
            {
                // Exact type comparison, so only ButtonEx and CheckBoxEx themselves are affected,
                // not types derived from them.
                if (c.GetType() == typeof(CustomControl.ButtonEx))
                {
                    CustomControl.ButtonEx BT = (CustomControl.ButtonEx)c;
                    if (stopflag == true)
                    {
                        BT.Stop = !flag;
                    }
                    else if (c.Parent.Enabled == true)
                    {
                        if (flag == false)
                        {
                            BT.LastEnabled = c.Enabled;
                        }
                        c.Enabled = flag == true ? BT.LastEnabled : false;
                    }
                }
                else if (c.GetType() == typeof(CustomControl.CheckBoxEx))
                {
                    CustomControl.CheckBoxEx CBEx = (CustomControl.CheckBoxEx)c;
                    // Check boxes captioned with the finish or stop captions are skipped. CB_Stop
                    // has the stop caption and is handled through the CB argument instead, so it
                    // stays clickable during a run.
                    if (CBEx.Caption != "終了" && CBEx.Caption != "中止")
                    {
                        if (stopflag == true)
                        {
                            CBEx.Stop = !flag;
                        }
                        else if (c.Parent.Enabled == true)
                        {
                            if (flag == false)
                            {
                                CBEx.LastEnabled = c.Enabled;
                            }
                            c.Enabled = flag == true ? CBEx.LastEnabled : false;
                        }
                    }
                }
            }
            // CB is turned on while the other controls are off, and off again when they come back.
            if (CB != null)
            {
                CB.Enabled = !flag;
            }

            //開いているフォームのマウスカーソルをビジー状態に
            for (int i = 0; i < Application.OpenForms.Count; i++)
            {
                // Wait cursor on every open form while controls are disabled, and the default
                // cursor when they are enabled again.
                Application.OpenForms[i].Cursor = flag == true ? Cursors.Default : Cursors.AppStarting;
            }
        }

        /// <summary>
        /// Appends a row. A timed row starts with "HH:mm:ss" and two spaces; other rows start with
        /// spaceText, which has the same width.
        /// </summary>
        public void AddLog(string str, bool time)
        {
            LG_Log.Add((time == true ? DateTime.Now.ToString("HH:mm:ss") + "  " : spaceText) + str);
        }

        /// <summary>
        /// Overwrites row pos instead of appending. The loops use it to update one progress row in
        /// place, taking the row index from LG_Log.RowCount − 1 right after the AddLog that created
        /// it.
        /// </summary>
        public void WriteLog(string str, bool time, int pos)
        {
            LG_Log.Write((time == true ? DateTime.Now.ToString("HH:mm:ss") + "  " : spaceText) + str, pos);
        }

        private void MessageWriteError(string filename)
        {
            MessageBox.Show("ファイルの書き込みに失敗しました。\n" + filename, errormessageTitle);
        }
        private void MessageReadError(string filename)
        {
            MessageBox.Show("ファイルの読み込みに失敗しました。\n" + filename, errormessageTitle);
        }

        /// <summary>
        /// Logs an exception message one line per row. CRLF is turned into LF first, so a Windows
        /// line break does not leave an empty row.
        /// </summary>
        private void ExceptionError(string str)
        {
            string[] array = str.Replace("\r\n", "\n").Split('\n', '\r');
            foreach (string tmp in array)
            {
                AddLog(tmp, false);
            }
        }

        /// <summary>
        /// Builds "type(code) text" for a failed JV-Link call, for example "JVOpen(-303)" followed
        /// by the service key message. Codes that have no text for their call type, including -502,
        /// -113 and -117 in the JVOpen group, fall back to the generic error text.
        /// </summary>
        public static string JVErrorMessage(string type, int retcode) 
        {
            string str = "";
            switch (type)
            {
                case "JVInit":
                    switch (retcode)
                    {
                        case -103:
                        case -102:
                        case -101:
                            str = "JV-Linkの初期化に失敗しました。";
                            break;
                    }
                    break;
                case "JVOpen":
                case "JVSetUIProperties":
                case "JVRTOpen":
                case "JVMVOpen":
                case "JVMVPlay":
                case "JVMVRead":
                case "JVMVCheck":
                case "JVCourseFile":
                case "JVWatchIvent":
                    switch (retcode)
                    {
                        case -504:
                            str = "サーバーメンテナンス中です。";
                            break;
                        case -503:
                            str = "データエラーが発生しました。処理をやり直してください。";
                            break;
                        case -502:
                            break;
                        case -501:
                            str = "対応しているCD/DVD-ROMが、セットされていません。";
                            break;
                        case -431:
                        case -421:
                        case -413:
                            str = "サーバーエラーが発生しました。";
                            break;
                        case -412:
                            str = "サーバーエラー(403 Forbidden）が発生しました。";
                            break;
                        case -411:
                            str = "サーバーエラー(404 Not Found）が発生しました。";
                            break;
                        case -403:
                        case -402:
                            str = "データエラーが発生しました。処理をやり直してください。";
                            break;
                        case -401:
                            str = "JV-Link内部でエラーが発生しました。";
                            break;
                        case -304:
                            str = "JRAレーシングビュアー連携機能が使用できません。";
                            break;
                        case -303:
                            str = "Data Lab.サービスキーが設定されていません。";
                            break;
                        case -302:
                            str = "Data Lab.サービスキーの有効期限が切れています。";
                            break;
                        case -301:
                            str = "このData Lab.サービスキーは、使用できません。";
                            break;
                        case -211:
                            str = "レジストリ内容が不正です。";
                            break;
                        case -201:
                            str = "JVLinkが初期化されていません。";
                            break;
                        case -202:
                            str = "JVCloseが行われていません。";
                            break;
                        case -203:
                            str = "JVMVOpenが行われていません。";
                            break;
                        case -100:
                            str = "パラメータが不正か、レジストリへの保存に失敗しました。";
                            break;
                        // -111 is worded for the dataspec parameter on JVOpen and for the
                        // movietype parameter on every other call in this group.
                        case -111:
                            if (type == "JVOpen")
                            {
                                str = "dataspecパラメータが不正です。";
                            }
                            else
                            {
                                str = "movietypeパラメータが不正です。";
                            }
                            break;
                        case -112:
                            str = "fromdateパラメータが不正です。";
                            break;
                        case -113:
                            break;
                        case -114:
                            str = "keyパラメータが不正です。";
                            break;

                        case -115:
                            str = "optionパラメータが不正です。";
                            break;
                        case -116:
                            str = "dataspecとoptionパラメータの組み合わせが不正です。";
                            break;
                        case -117:
                            break;
                        case -118:
                            str = "filepathパラメータが不正です。";
                            break;
                    }
                    break;
                case "JVStatus":
                    switch (retcode)
                    {
                        case -502:
                            str = "通信、ディスクエラー等の原因により、ダウンロードに失敗しました。";
                            break;
                        case -203:
                            str = "JVOpenが行われていません。";
                            break;
                        case -201:
                            str = "JVLinkが初期化されていません。";
                            break;
                    }
                    break;
                case "JVRead":
                    switch (retcode)
                    {
                        case -502:
                            str = "通信、ディスクエラー等の原因により、ダウンロードに失敗しました。";
                            break;
                        case -503:
                            str = "ファイルが見つかりません。";
                            break;
                        case -403:
                        case -402:
                        case -401:
                            str = "異常ファイルが見つかりました。ダウンロードをやり直してください。";
                            break;
                        case -203:
                            str = "JVOpenが行われていません。";
                            break;
                        case -201:
                            str = "JVLinkが初期化されていません。";
                            break;
                    }
                    break;
                case "JVClose":
                    break;
            }
            // Any pairing not matched above, including every JVClose code, gets the generic error
            // text.
            if (str == "")
            {
                str = "エラーが発生しました。";
            }
            return type + "(" + retcode.ToString() + ") " + str;
        }

        /// <summary>
        /// Checks that RootDataPath can be written by creating and deleting a "cdp" subfolder. It
        /// returns −1 when the folder is missing, −2 when the probe folder can't be deleted, −3
        /// when it can't be created, and 1 on success.
        /// </summary>
        private int CheckDataPath()
        {
            if (System.IO.Directory.Exists(RootDataPath) == false)
            {
                return -1;
            }
            string tmppath = RootDataPath + "cdp\\";
            // A probe folder left from an earlier run is removed first, so CreateDirectory below
            // really tests write access.
            if (System.IO.Directory.Exists(tmppath) == true)
            {
                try
                {
                    System.IO.Directory.Delete(tmppath);
                }
                catch
                {
                    return -2;
                }
            }

            // Spins until the file system no longer reports the folder, so the create below isn't
            // run against a delete still in progress.
            do { } while (System.IO.Directory.Exists(tmppath) == true);

            try
            {
                System.IO.Directory.CreateDirectory(tmppath);
            }
            catch
            {
                return -3;
            }

            // Spins until the new folder is visible before deleting it again.
            do { } while (System.IO.Directory.Exists(tmppath) == false);

            try
            {
                System.IO.Directory.Delete(tmppath);
            }
            catch
            {
                return -2;
            }

            // DataPath is set only after the probe succeeds. Every data, option and resume file
            // lives under it.
            DataPath = RootDataPath + "Umatomo2EX_Data\\";
            return 1;
        }

        /// <summary>
        /// Creates each folder named in JVData_Directory under DataPath, including KRS, Time and
        /// Tmp, and stops at the first one that fails (CheckCreateDirectory returning −1).
        /// </summary>
        private bool MakeDataFolder()
        {
            foreach (string str in JVData_Directory)
            {
                if (Hanyou.CheckCreateDirectory(DataPath + str) == -1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs CheckDataPath and shows the matching message. −2 and −3 both mean the folder can't
        /// be written, and −1 means it is missing. True only when DataPath was set.
        /// </summary>
        private bool SetDataFolder()
        {
            int retc = CheckDataPath();
            if (retc == -3 || retc == -2)
            {
                MessageBox.Show("データフォルダへの書き込みに失敗しました。\n" + RootDataPath + "\n\nフォルダのアクセス権をご確認ください。",
                    errormessageTitle);
            }
            else if (retc == -1)
            {
                MessageBox.Show("データフォルダが存在しません。\n" + RootDataPath + "\n\n新規データセットアップを行うか、正しいデータフォルダを指定してください。",
                    errormessageTitle);
            }
            return retc > 0;
        }

        /// <summary>
        /// Opens a folder dialog starting in the local application data folder. It returns the
        /// chosen path with a trailing backslash, or "" on cancel, which every caller treats as the
        /// user stopping.
        /// </summary>
        private string GetSelectFolder(string description)
        {
            string appdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string folderpath = "";
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                //フォルダを選択するダイアログを表示する
                folderBrowserDialog.SelectedPath = appdata + "\\Umatomo";
                folderBrowserDialog.Description = description;
                folderBrowserDialog.ShowNewFolderButton = true;
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    folderpath = folderBrowserDialog.SelectedPath +"\\";
                }
            }
            return folderpath;
        }

        /// <summary>
        /// Reads Dloption.dat and sets oddsFlag when the first character of the first line is "1".
        /// It returns false for an empty file or an empty first line, and SetUpdate then reports a
        /// read error.
        /// </summary>
        private bool LoadOption()
        {
            using (TStringList strlist = new TStringList(DataPath + "Dloption.dat", System.Text.Encoding.UTF8))
            {
                if (strlist.list.Count <= 0)
                {
                    return false;
                }
                if (Hanyou.ByteLength(strlist.list[0]) < 1)
                {
                    return false;
                }
                oddsFlag = strlist.list[0].Substring(0, 1) == "1";
            }
            return true;
        }

        /// <summary>
        /// Writes the odds choice as a single line "1" or "0" to Dloption.dat. LoadOption reads it
        /// back on later runs.
        /// </summary>
        private bool SaveOption()
        {

            using (TStringList strlist = new TStringList())
            {
                strlist.list.Add(oddsFlag == true ? "1" : "0");
                if (strlist.SaveToFile(DataPath + "Dloption.dat", System.Text.Encoding.UTF8) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Parses a resume file into fdList. A valid line has 19 characters: a 4-character
        /// dataspec, a 1-digit option and a 14-digit timestamp. For example "RACE1" followed by 14
        /// digits gives dataspec RACE, option 1 and that timestamp. Invalid lines are skipped, so a
        /// broken file can leave fdList empty, which SetUpdate reports as a failure.
        /// </summary>
        private void LoadFromDate(string filename)
        {
            updatefromdateFlag = false;
            fdList.Clear();
            using (TStringList strlist = new TStringList(filename, System.Text.Encoding.UTF8))
            {
                foreach (string str in strlist.list)
                {
                    if (Hanyou.ByteLength(str) != 19)
                    {
                        continue;
                    }
                    string did = str.Substring(0, 4);
                    string time = str.Substring(5, 14);
                    // A non-digit option character becomes 0.
                    int option = Hanyou.ToIntDef(str.Substring(4, 1), 0);
                    // The timestamp must parse as an 8-digit and a 6-digit number. An all-zero
                    // timestamp parses to 0 and is kept, because MakeFromDate writes exactly that
                    // for a fresh setup.
                    if (Hanyou.ToIntDef(time.Substring(0, 8), -1) == -1 ||
                        Hanyou.ToIntDef(time.Substring(8, 6), -1) == -1)
                    {
                        continue;
                    }
                    bool flag = false;
                    // Only the five dataspecs that SetupMain asks for are kept. Any other spec in
                    // the file is dropped.
                    switch (did)
                    {
                        case "TOKU":
                        case "RACE":
                        case "DIFN":
                        case "BLDN":
                        case "YSCH":
                            flag = true;
                            break;
                    }
                    if (flag == true)
                    {
                        fdList.Add(new DataSpec_FromDate(did, option, time));
                    }
                }
            }
        }
        /// <summary>
        /// Writes fdList in the same 19-character form LoadFromDate reads. Setupfd.dat is used
        /// while a first-time setup is unfinished and Fromdate.dat afterwards, and SetFromDate
        /// tells the two states apart by which file exists.
        /// </summary>
        private bool SaveFromDate(bool setup)
        {
            string filename;
            if(setup == true)
            {
                filename = DataPath + "Setupfd.dat";
            }
            else
            {
                filename = DataPath + "Fromdate.dat";
            }

            using (TStringList strlist = new TStringList())
            {
                foreach (DataSpec_FromDate fd in fdList)
                {
                    strlist.list.Add(fd.dataspec + fd.option.ToString() + fd.fromdate);
                }

                if (strlist.SaveToFile(filename, System.Text.Encoding.UTF8) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Replaces the entry with the same dataspec in place, or appends one, so fdList keeps one
        /// entry per spec and its order. Either way it marks that Fromdate.dat must be saved at the
        /// end of the run.
        /// </summary>
        private void UpdateFromDate(DataSpec_FromDate fd)
        {
            for(int i = 0; i < fdList.Count; i++)
            {
                if(fdList[i].dataspec == fd.dataspec)
                {
                    fdList.RemoveAt(i);
                    fdList.Insert(i, fd);
                    updatefromdateFlag = true;
                    return;
                }
            }
            fdList.Add(fd);
            updatefromdateFlag = true;
        }

        /// <summary>
        /// Index in fdList of the entry for ds, or −1. SetupMain skips a dataspec with no entry.
        /// </summary>
        private int GetFromDate(string ds)
        {
            int ret = -1;
            for (int i = 0; i < fdList.Count; i++)
            {
                if (fdList[i].dataspec == ds)
                {
                    ret = i;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Seeds a first-time setup: all five specs with option 4 and an all-zero timestamp.
        /// SetupMain treats the zero date as "download everything" and splits RACE and BLDN into
        /// yearly ranges.
        /// </summary>
        private void MakeFromDate()
        {
            updatefromdateFlag = false;
            fdList.Clear();
            fdList.Add(new DataSpec_FromDate("YSCH", 4, "00000000000000"));
            fdList.Add(new DataSpec_FromDate("DIFN", 4, "00000000000000"));
            fdList.Add(new DataSpec_FromDate("BLDN", 4, "00000000000000"));
            fdList.Add(new DataSpec_FromDate("RACE", 4, "00000000000000"));
            fdList.Add(new DataSpec_FromDate("TOKU", 4, "00000000000000"));
        }

        /// <summary>
        /// Fromdate.dat wins when both files exist, because it is written only after a full run
        /// succeeds. Setupfd.dat alone means a setup was interrupted and resumes with setupFlag
        /// true.
        /// </summary>
        private void SetFromDate()
        {
            if (System.IO.File.Exists(DataPath + "Fromdate.dat"))
            {
                LoadFromDate(DataPath + "Fromdate.dat");
                setupFlag = false;
            }
            else if (System.IO.File.Exists(DataPath + "Setupfd.dat"))
            {
                LoadFromDate(DataPath + "Setupfd.dat");
                setupFlag = true;
            }
            else
            {
                // With neither file there is nothing to resume, and SetUpdate fails on the empty
                // fdList.
                fdList.Clear();
                return;
            }
        }

        //馬トモ2のデータフォルダに、馬トモ2のインストールディレクトリ,馬トモEXのインストールディレクトリ、データディレクトリを保存する
        //初回の新規データダウンロード時と、Folder参照データ指定時に実施
        private bool SaveFolderData()
        {
            using (TStringList strlist = new TStringList())
            {
                strlist.list.Add("[Umatomo2]"+valtetra2Path);
                strlist.list.Add("[UmatomoEX]" + uexPath);
                strlist.list.Add("[Data]"+RootDataPath);
                string filename = localappdataPath +"Valtetra2EX_DataPath.dat";
                if (strlist.SaveToFile(filename, null) == false)
                {
                    MessageWriteError(filename);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// First run after the form appears. It either runs the check mode, stops on a startup
        /// error, or initialises JV-Link and then updates the saved data folder or asks the user to
        /// pick one.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            if(datacheckFlag == true)
            {
                if (SetUpdate() == true)
                {
                    DataCheck();
                }
                return;
            }
            else if (firsterrorFlag == true)
            {
                B_New.Enabled = false;
                B_Folder.Enabled = false;
                return;
            }

            LG_Log.Clear();

            int retc;
            string sid;
            // The software id passed to JVInit depends on which executable the constructor found
            // next to this one.
            if (valtetra2Flag == true)
            {
                sid = "YOUR_SOFTWARE_ID/Umatomo2/Ver2.25";
            }
            else
            {
                sid = "YOUR_SOFTWARE_ID/UmatomoEX/Ver1.30";
            }

            //JV-Link初期化
            retc = JVLink.JVInit(sid);
            // Without a working JVInit no download can run, so both folder buttons are disabled
            // and the log stays empty.
            if (retc != 0)
            {
                MessageBox.Show(JVErrorMessage("JVInit", retc), errormessageTitle);
                B_New.Enabled = false;
                B_Folder.Enabled = false;
                return;
            }

            bool sflag = false;

            //データフォルダが指定されていれば、データセットアップ
            if (RootDataPath != "")
            {
                // SetUpdate clears RootDataPath when the folder can't be used and shows its own
                // message, and this method then goes on to the New/Folder prompt.
                if (SetUpdate() == false)
                {
                    //データ不備の場合、新規データセットアップを促す画面に遷移する
                    sflag = true;
                }
                else
                {
                    // Folders are created again on every update, so a folder deleted by hand since
                    // the last run does not make later writes fail.
                    if (MakeDataFolder() == false)
                    {
                        MessageBox.Show("フォルダの作成に失敗しました。", errormessageTitle);
                        return;
                    }

                    //データ更新開始
                    StartSetup("データ更新開始");

                    //データ更新
                    if (SetupMain() == false)
                    {
                        StopSetup();
                        return;
                    }

                    //データ更新終了
                    EndSetup();
                }
            }
            else
            {
                sflag = true;
            }

            if (sflag == true)
            {
                MessageBox.Show("初期データセットアップを開始します。\nどちらかを選択してください。\n\n"+
                    "[ 新規 ]\n" +
                    "・馬トモ２、馬トモEX どちらも初めてご利用の場合\n" +
                    "・馬トモ２ Ver2.24以前、馬トモEX Ver1.29以前から、バージョンアップを行った場合\n" +
                    "・再セットアップを行う場合\n\n"+
                    "[ フォルダ指定 ]\n" +
                    "・PC、ストレージ間で、データ移行を行う場合", mainTitle);
                // The caption stays until the user starts a setup through B_New or B_Folder.
                P_Info.Caption = "「新規」か「フォルダ指定」を選択してください。";
            }
        }
        /// <summary>
        /// Saves every log row as UTF-8 to a chosen file. The default name carries the current
        /// timestamp, so repeated saves don't overwrite each other.
        /// </summary>
        private void B_SaveLog_MouseClick(object sender, MouseEventArgs e)
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Title = "保存フォルダの選択";
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                saveFileDialog.FileName = "CyvaVio_Log_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    TStringList strlist = new TStringList(LG_Log.ToList().ToArray());
                    if (strlist.SaveToFile(saveFileDialog.FileName, System.Text.Encoding.UTF8) == false)
                    {
                        MessageBox.Show("ファイルの保存に失敗しました。", errormessageTitle);
                    }
                    else
                    {
                        MessageBox.Show("ログを保存しました。" + saveFileDialog.FileName, mainTitle);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the chosen folder and shows P_Setup, where B_Start or B_Stop continues. A folder
        /// that already contains Umatomo2EX_Data is refused, so a new setup never writes over
        /// existing data.
        /// </summary>
        private void B_New_MouseClick(object sender, MouseEventArgs e)
        {
            if(WorkFlag == true)
            {
                return;
            }
            MessageBox.Show("データを保存するフォルダを指定してください。\n\n" +
                "指定したフォルダ内に、「Umatomo2EX_Data」フォルダを作成します。\n" +
                "既に「Umatomo2EX_Data」フォルダが存在するフォルダは、指定できません。", mainTitle);
            string folderpath = GetSelectFolder("データ保存フォルダ");
            if (folderpath == "")
            {
                MessageBox.Show("新規データセットアップを中止しました。", mainTitle);
            }
            else if (System.IO.Directory.Exists(folderpath) == false)
            {
                MessageBox.Show("指定したフォルダが存在しません。", errormessageTitle);
            }
            else if(System.IO.Directory.Exists(folderpath + "Umatomo2EX_Data") == true)
            {
                MessageBox.Show("指定したフォルダ内に、「Umatomo2EX_Data」フォルダが存在します。\n別のフォルダを指定してください。", errormessageTitle);
            }
            else
            {
                selectPath = folderpath;
                // Centres the panel in the client area. With the designer sizes, top is (411 − 85)
                // / 2 = 163 and left is (784 − 400) / 2 = 192.
                P_Setup.Top = (this.ClientSize.Height - P_Setup.Height) / 2;
                P_Setup.Left = (this.ClientSize.Width - P_Setup.Width) / 2;
                // Both buttons stay disabled while P_Setup is shown, so a second folder can't be
                // picked before Start or Stop.
                B_New.Enabled = false;
                B_Folder.Enabled = false;
                P_Setup.Visible = true;
                MessageBox.Show("[ データ保存フォルダ ]\n" + selectPath + "Umatomo2EX_Data\\\n\n" +
                    "使用するデータを選択してください。\nデータ使用の設定を変更するには、再セットアップが必要です。",
                    mainTitle);
            }
        }

        /// <summary>
        /// Uses data already set up elsewhere. The folder must contain Umatomo2EX_Data with a
        /// Fromdate.dat, which means a completed setup, and the update runs at once.
        /// </summary>
        private void B_Folder_MouseClick(object sender, MouseEventArgs e)
        {
            if(WorkFlag == true)
            {
                return;
            }
            MessageBox.Show("馬トモ２ Ver2.25以降、または、馬トモEX Ver1.30以降で\nデータセットアップを行ったフォルダを指定してください。" +
                "\n（フォルダ内に、「Umatomo2EX_Data」が存在するフォルダを指定します。\n「Umatomo2EX_Data」を指定しないように、ご注意ください。）", mainTitle);
            string folderpath = GetSelectFolder("データ保存フォルダ");
            if (folderpath == "")
            {
                MessageBox.Show("フォルダ指定を中止しました。", mainTitle);
            }
            else if (System.IO.Directory.Exists(folderpath) == false)
            {
                MessageBox.Show("指定したフォルダが存在しません。", errormessageTitle);
            }
            else if (System.IO.Directory.Exists(folderpath + "Umatomo2EX_Data") == false
                || System.IO.File.Exists(folderpath + "Umatomo2EX_Data\\Fromdate.dat") == false)
            {
                MessageBox.Show("指定したフォルダ内に、データファイルが存在しません。", errormessageTitle);
            }
            else
            {
                // The new folder is saved to the settings file before it is checked, so the next
                // start uses it even if this update fails.
                RootDataPath = folderpath;
                if (SaveFolderData() == false)
                {
                    StopSetup();
                    return;
                }
                if (SetUpdate() == false)
                {
                    StopSetup();
                    return;
                }
                //データ更新開始
                StartSetup("データ更新開始");

                //ダウンロードを開始
                if (SetupMain() == false)
                {
                    StopSetup();
                    return;
                }

                //データ更新終了
                EndSetup();
            }
        }

        /// <summary>
        /// Gets a data folder ready for an update: sets DataPath, loads the odds option and the
        /// resume points, and checks free disk space. False at any step stops the run. Only a
        /// failed folder check clears RootDataPath.
        /// </summary>
        private bool SetUpdate()
        {
            //データファイルパスを取得
            if(SetDataFolder() == false)
            {
                RootDataPath = "";
                return false;
            }

            //オプション値を取得
            if (System.IO.Directory.Exists(DataPath) == true && LoadOption() == false)
            {
                MessageReadError(DataPath + "Dloption.dat");
                return false;
            }

            SetFromDate();

            // No resume file or no valid line. The message appears only when the data folder
            // exists, because a missing folder was already reported by SetDataFolder.
            if (fdList.Count <= 0)
            {
                if(System.IO.Directory.Exists(DataPath) == true)
                {
                    MessageBox.Show("FROMDATEの読込に失敗しました。", errormessageTitle);
                }
                return false;
            }

            if (CheckDriveSpace() == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Polled by the read loops. It returns true while CB_Stop is checked and logs the stopping
        /// message only the first time breakflag goes from false to true.
        /// </summary>
        private bool SetupStop(ref bool breakflag)
        {
            if (CB_Stop.Checked == true)
            {
                if (breakflag == false)
                {
                    AddLog("中止処理中", false);
                }
                breakflag = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enters the running state: clears and enables CB_Stop, disables the other controls
        /// through EnabledControls and sets WorkFlag last.
        /// </summary>
        private void StartSetup(string str)
        {
            CB_Stop.Checked = false;
            CB_Stop.Enabled = true;
            P_Info.Caption = "データ更新中です。完了までお待ちください。";
            AddLog(str, true);
            AddLog("データ保存フォルダ : " + RootDataPath + "Umatomo2EX_Data\\", false);
            EnabledControls(this, false, CB_Stop, false);
            Text = "更新中 - " + mainTitle;
            WorkFlag = true;
        }

        /// <summary>
        /// Leaves the running state after an error or a stop. B_SaveLog is enabled only when the
        /// log has rows.
        /// </summary>
        private void StopSetup()
        {
            P_Info.Caption = "データ更新を中止しました。";
            AddLog("データ更新 中止", true);
            EnabledControls(this, true, CB_Stop, false);
            B_SaveLog.Enabled = LG_Log.Rows.Count > 0;
            FlashTaskBar(Handle, (int)FLASHW_ALL);
            Text = mainTitle;
            WorkFlag = false;
        }

        /// <summary>
        /// Leaves the running state after a successful run and logs the whole-run totals that
        /// AddBuff added up.
        /// </summary>
        private void EndSetup()
        {
            if (totalupdateFiles > 0)
            {
                P_Info.Caption = "データ更新を終了しました。";
            }
            else
            {
                P_Info.Caption = "新しいデータはありません。";
            }
            LG_Log.Add(lineText);
            AddLog("データ更新　完了", true);
            AddLog(string.Format("合計データ 追加{0, 9}件 更新{1, 9}件 削除{2, 9}件 　{3, 6}ファイル更新",
                totaladdCount, totalupdateCount, totaldeleteCount, totalupdateFiles), false);
            EnabledControls(this, true, CB_Stop, false);
            B_SaveLog.Enabled = LG_Log.Rows.Count > 0;
            FlashTaskBar(Handle, (int)FLASHW_ALL);
            Text = mainTitle;
            WorkFlag = false;
        }

        /// <summary>
        /// Needs 10 GB free for a setup, 20 GB when odds are used, and 5 GB for an update. Free
        /// space is cut down to whole GB by integer division, so 15,000,000,000 bytes counts as 13
        /// GB, which passes the 10 GB check but fails the 20 GB one.
        /// </summary>
        private bool CheckDriveSpace()
        {
            int nec;
            if(setupFlag == true)
            {
                nec = 10 + (oddsFlag == true ? 10 : 0);
            }
            else
            {
                nec = 5;
            }
            // Path root of DataPath, such as "D:\". Its first character names the drive in the
            // messages.
            string prefix = System.IO.Path.GetPathRoot(DataPath);
            if (prefix != null)
            {
                System.IO.DriveInfo driveInfo = new System.IO.DriveInfo(prefix);
                if (driveInfo.IsReady == true)
                {
                    long available = driveInfo.AvailableFreeSpace;
                    long size = driveInfo.TotalSize;
                    if (available > 0)
                    {
                        available /= 1024 * 1024 * 1024;
                    }
                    if (size > 0)
                    {
                        size /= 1024 * 1024 * 1024;
                    }

                    AddLog(prefix.Substring(0, 1) + string.Format("ドライブ空き容量 {0, 6}/{1, 6}GB", available, size), false);
                    if (available < nec)
                    {
                        MessageBox.Show("空き容量が不足しています。\n" + nec.ToString() + "GB以上の空き容量が、必要です。",
                            errormessageTitle);
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show(prefix.Substring(0, 1) + "ドライブの準備ができていません。", errormessageTitle);
                    return false;
                }
            }
            else
            {
                MessageBox.Show("ドライブの準備ができていません。", errormessageTitle);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes strlist to filename after creating its folder if needed, sorting first when
        /// sortflag is set. With deleteflag set, an empty list deletes the file instead and counts
        /// as success; AddBuff uses this for TK files whose lines have all been removed.
        /// </summary>
        public bool SaveStringList(TStringList strlist, string filename, bool sortflag,bool deleteflag = false)
        {

            if (deleteflag == true && strlist.list.Count <= 0)
            {
                if (System.IO.File.Exists(filename) == true)
                {
                    System.IO.File.Delete(filename);
                }
                return true;
            }
            string direc = System.IO.Path.GetDirectoryName(filename);
            if(direc == null)
            {
                return false;
            }
            if (System.IO.Directory.Exists(direc) == false)
            {
                if (Hanyou.CheckCreateDirectory(direc) == -1)
                {
                    return false;
                }
            }

            if (sortflag == true)
            {
                strlist.Sort();
            }

            if (strlist.SaveToFile(filename, null) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closes the setup panel without starting. StopSetup restores the controls through
        /// EnabledControls.
        /// </summary>
        private void B_Stop_MouseClick(object sender, MouseEventArgs e)
        {
            MessageBox.Show("新規データセットアップを中止しました。", mainTitle);
            P_Setup.Visible = false;
            StopSetup();
        }

        /// <summary>
        /// Starts a first-time setup in the folder chosen by B_New. The order matters: the settings
        /// file, data folder, disk space and folders come first, then Dloption.dat and Setupfd.dat
        /// are written, so an interrupted setup is resumed by SetFromDate on the next start.
        /// </summary>
        private void B_Start_MouseClick(object sender, MouseEventArgs e)
        {
            P_Setup.Visible = false;

            if (selectPath != "")
            {
                RootDataPath = selectPath;
            }
            if (SaveFolderData() == false)
            {
                StopSetup();
                return;
            }
            if (SetDataFolder() == false)
            {
                RootDataPath = "";
                return;
            }

            if (CheckDriveSpace() == false)
            {
                StopSetup();
                return;
            }

            //データフォルダを作成
            if (MakeDataFolder() == false)
            {
                MessageBox.Show("フォルダの作成に失敗しました。", errormessageTitle);
                return;
            }

            //データフォルダにオプションファイルを作成
            oddsFlag = CB_Odds.Checked;
            setupFlag = true;

            if (SaveOption() == false)
            {
                MessageWriteError(DataPath + "Dloption.dat");
                StopSetup();
                return;
            }

            // Writes the all-zero resume points to Setupfd.dat, not Fromdate.dat, so the data
            // folder is marked as unfinished until SetupMain writes Fromdate.dat.
            MakeFromDate();
            if (SaveFromDate(true) == false)
            {
                MessageWriteError(DataPath + "Setupfd.dat");
                StopSetup();
                return;
            }

            bool sflag = false;
            // A key that is null, blank or not 17 characters long opens the JV-Link settings
            // dialog so the user can enter one before the first JVOpen.
            if (JVLink.m_servicekey == null)
            {
                sflag = true;
            }
            else if (JVLink.m_servicekey.Trim() == "")
            {
                sflag = true;
            }
            else if(JVLink.m_servicekey.Length != 17)
            {
                sflag = true;
            }

            if (sflag == true)
            {
                MessageBox.Show("JRA-VAN Data Lab.の利用キーを入力してください。", mainTitle);
                JVLink.JVSetUIProperties();
            }

            //データ更新開始
            StartSetup("新規データセットアップ開始");

            MessageBox.Show("新規データセットアップを開始します。\n\n" +
                "スタートキットの確認ダイアログが表示された場合は\n" +
                "「スタートキット(CD/DVD-ROM)を持っていない」を選択してください。", mainTitle);

            //データ更新
            if (SetupMain() == false)
            {
                StopSetup();
                return;
            }

            //データ更新終了
            EndSetup();
        }

        /// <summary>
        /// Runs one full update. It reloads leftover index keys, copies the bundled Time files,
        /// builds the list of JVOpen requests from fdList, downloads and merges each request and
        /// saves its resume point, then builds the index files, the KRS files and the babahoseilist
        /// output, and writes Fromdate.dat. It returns false on any stop or error, and several
        /// failure paths call StopSetup here as well.
        /// </summary>
        private bool SetupMain()
        {
            if (LoadIndexData() == false)
            {
                return false;
            }

            //時系列馬トモの時系列データをコピー
            string tmpfn;
            // Copies each Time\*.dat shipped next to the executable into DataPath\Time, never
            // overwriting a file already there.
            foreach(string fn in Hanyou.GetFile(AppPath, "Time\\*.dat"))
            {
                tmpfn = DataPath + "Time\\" + System.IO.Path.GetFileName(fn);
                if(System.IO.File.Exists(tmpfn)==false)
                {
                    System.IO.File.Copy(fn, tmpfn);
                }
            }
            
            List<DataSpec_FromDate> fromlist = new List<DataSpec_FromDate>();
            // Fixed request order. The order of fdList does not matter, since GetFromDate looks
            // each spec up by name.
            List<string> dslist = new List<string>()
            {
                "YSCH","DIFN","BLDN","RACE","TOKU"
            };

            string todate = "";
            string fromdate;
            todate = Hanyou.GetDateString();
            int i;
            int findex;
            int tmpi;
            foreach(string ds in dslist)
            {
                findex = GetFromDate(ds);
                if(findex >= 0)
                {
                    DataSpec_FromDate fd = new DataSpec_FromDate();
                    // JV-Link older than 4.9.0 knows the two bloodline specs under their older
                    // names. They are renamed back after reading so the resume point is stored
                    // under the name fdList uses.
                    if (jvversionFlag == false)
                    {
                        //JV-Link Ver4.9.0未満
                        if (ds == "DIFN")
                        {
                            fd.dataspec = "DIFF";
                        }
                        else if (ds == "BLDN")
                        {
                            fd.dataspec = "BLOD";
                        }
                        else
                        {
                            fd.dataspec = ds;
                        }
                    }
                    else
                    {
                        fd.dataspec = ds;
                    }

                    fromdate = fdList[findex].fromdate;
                    // Option 4 is used for an all-zero start date or a start date 365 or more days
                    // before today. Otherwise the option saved with the resume point is kept.
                    if (Hanyou.ToIntDef(fromdate.Substring(0, 8), 0) == 0)
                    {
                        fd.option = 4;
                    }
                    else if (Hanyou.GetDays(todate, fromdate.Substring(0, 8)) >= 365)
                    {
                        fd.option =4;
                    }
                    else
                    {
                        fd.option = fdList[findex].option;
                    }
                    // Only RACE and BLDN reach this branch. With option 4 and a start year before
                    // this year, they are split into one request per year so each JVOpen stays
                    // small.
                    if (fd.option == 4 && todate.Substring(0, 4) != fromdate.Substring(0, 4)
                        && ds != "YSCH" && ds != "DIFF" && ds != "DIFN" && ds != "TOKU")
                    {
                        // A zero start date becomes a first range ending with 1986, and the loop
                        // below then starts at 1987. A real start date becomes a first range
                        // ending with its own year.
                        if (fromdate.Substring(0, 4) == "0000")
                        {
                            fd.fromdate = fromdate + "-19869999999999";
                        }
                        else
                        {
                            fd.fromdate = fromdate + "-" + fromdate.Substring(0, 4) + "9999999999";
                        }
                        fromlist.Add(fd);

                        // Adds one whole-year range for each later year up to this year. For a
                        // start in year Y and a current year of Y + 2 this gives three requests:
                        // start to end of Y, all of Y + 1 and all of Y + 2. From a zero start, i
                        // begins at 1 and is raised to 1987.
                        for (i = Hanyou.ToIntDef(fromdate.Substring(0, 4), 0) + 1; i <= Hanyou.ToIntDef(todate.Substring(0, 4), 0); i++)
                        {
                            if (i < 1987)
                            {
                                i = 1987;
                            }
                            fd.fromdate = i.ToString() + "0101000000" + "-" + i.ToString() + "9999999999";
                            fromlist.Add(fd);
                        }
                    }
                    else
                    {
                        fd.fromdate = fromdate;
                        fromlist.Add(fd);
                    }
                }
            }

            // One progress step per JVOpen request.
            PB_Bar.Max = fromlist.Count;
            PB_Bar.Position = 0;
            PB_Bar.Visible = true;
            
            //JRA-VAN Data Lab.に接続
            int cnt = 0;
            bool breakflag = false;
            bool errorflag = false;
            dataupdateFlag = false;
            for (int i2 = 0; i2 < fromlist.Count; i2++)
            {
                DataSpec_FromDate fd = fromlist[i2];
                tmpi =  JVOpenLoop(ref fd, ref breakflag, ref errorflag);
                // JVOpen returning −111 is retried up to four more times, each after a JVClose
                // with the flags cleared.
                if(tmpi == -111)
                {
                    for(int i3 = 1; i3 < 5; i3++)
                    {
                        JVLink.JVClose();
                        breakflag = false;
                        errorflag = false;
                        tmpi = JVOpenLoop(ref fd, ref breakflag, ref errorflag);
                        if (tmpi != -111)
                        {
                            break;
                        }
                    }

                }
                if (breakflag == true || errorflag == true)
                {
                    break;
                }

                // −1 from JVOpenLoop means JVOpen found nothing newer, so this request has no
                // records to read and its resume point stays as it was.
                if (tmpi == -1)
                {
                    //該当データなし
                    AddLog("該当データなし", false);
                }
                else if (tmpi == 0 && fd.readcount > 0)
                {
                    JVReadLoop(fd.readcount, ref breakflag, ref errorflag);
                    if (breakflag == true || errorflag == true)
                    {
                        break;
                    }
                    //インデックスデータを保存
                    if (SaveIndexData() == false)
                    {
                        MessageWriteError(DataPath + "Tmp");
                        errorflag = true;
                        break;
                    }

                    if (fd.dataspec == "DIFF")
                    {
                        fd.dataspec = "DIFN";
                    }
                    else if (fd.dataspec == "BLOD")
                    {
                        fd.dataspec = "BLDN";
                    }

                    // The last file timestamp becomes the new start date, so the next request for
                    // this spec continues after it.
                    fd.fromdate = fd.lastfiletimestamp;

                    // A yearly piece keeps option 4 while more pieces of the same spec follow. The
                    // last piece of the spec, or the last request overall, switches to 1, so the
                    // saved resume point moves to the normal option.
                    if (fd.option == 4)
                    {
                        if(i2 == fromlist.Count - 1)
                        {
                            fd.option = 1;
                        }
                        else if (fromlist.Count > i2 + 1 && fromlist[i2+1].dataspec != fd.dataspec)
                        {
                            fd.option = 1;
                        }
                    }

                    //今回のタイムスタンプを更新
                    UpdateFromDate(fd);

                    if (SaveFromDate(setupFlag) == false)
                    {
                        MessageWriteError(DataPath + (setupFlag == true ? "Setupfd.dat" : "Fromdate.dat"));
                        errorflag = true;
                        break;
                    }
                }

                JVLink.JVClose();

                cnt++;
                PB_Bar.Position = cnt;
            }
            //中止、エラーで抜けた場合もJV-Linkを閉じる
            if (breakflag == true || errorflag == true)
            {
                JVLink.JVClose();
            }
            // From here on the run can't be stopped through CB_Stop, although MakeKakoData and
            // UpdateKakoData still check it.
            CB_Stop.Enabled = false;

            if (breakflag == false && errorflag == false)
            {
                LG_Log.Add(lineText);
                // After a setup, every .dat file is indexed from scratch. After an update, only
                // the keys collected in the index lists are merged in.
                if (setupFlag == true)
                {
                    errorflag = !MakeAllIndexData();
                }
                else
                {
                    errorflag = !MakeIndexData();
                }

                if (errorflag == true)
                {
                    AddLog("インデックスデータの作成に失敗しました。", false);
                    StopSetup();
                    return false;
                }
            }
            // raidxlist holds the RA keys that MakeKakoData turns into KRS lines. After a setup
            // MakeAllIndexData fills it with every race, and after an update it holds only new or
            // changed races.
            if (breakflag == false && errorflag == false && raidxlist.list.Count > 0)
            {
                LG_Log.Add(lineText);
                if (MakeKakoData() == false)
                {
                    AddLog("過去成績データの作成に失敗しました。", false);
                    StopSetup();
                    return false;
                }
            }

            if (breakflag == false && errorflag == false)
            {
                //馬場補正データ作成
                if (babahoseilist.list.Count > 0)
                {
                    LG_Log.Add(lineText);
                    AddLog("馬場補正データ作成開始", true);
                    AddLog("馬場補正データ作成中", false);
                    // The last row is overwritten with the completion message once
                    // Make.MakeBabaDataOld returns.
                    int pos2 = LG_Log.RowCount - 1;
                    Application.DoEvents();
                    if (Make.MakeBabaDataOld(babahoseilist, this, pos2) == false)
                    {
                        AddLog("馬場補正データの作成に失敗しました。", false);
                        StopSetup();
                        return false;
                    }
                    WriteLog("馬場補正データ作成完了", true, pos2);
                }
                string indexfilename;
                // BHidx.tmp is deleted even when babahoseilist was empty, so the next
                // LoadIndexData doesn't load keys that were already handled.
                indexfilename = DataPath + "Tmp\\BHidx.tmp";
                if (System.IO.File.Exists(indexfilename))
                {
                    System.IO.File.Delete(indexfilename);
                }
                
            }

            // Fromdate.dat is written only when some resume point changed. Once it exists,
            // SetFromDate treats the folder as fully set up.
            if (breakflag == false && errorflag == false)
            {
                if(updatefromdateFlag == true)
                {
                    if (SaveFromDate(false) == false)
                    {
                        MessageWriteError(DataPath + "Fromdate.dat");
                        StopSetup();
                        return false;
                    }
                }
            }
            return breakflag == false && errorflag == false;
        }

        /// <summary>
        /// Opens one request and waits until JV-Link has downloaded all its files, polling JVStatus
        /// and CB_Stop between steps. It returns JVOpen's code: 0 for success, −1 for no new data,
        /// and −1 also after an exception, with errorflag set.
        /// </summary>
        private int JVOpenLoop(ref DataSpec_FromDate dsfd,ref bool breakflag, ref bool errorflag)
        {
            int ret = -1;
            int readcount = 0;
            try
            {
                LG_Log.Add(lineText);
                AddLog("JVOpen DATAOPTION : " + dsfd.option + "  DATASPEC : " + dsfd.dataspec  + "  FROMDATE : " + dsfd.fromdate, true);
                Application.DoEvents();
                // The first count is written into dsfd.readcount and later becomes the file total
                // for JVReadLoop. The second, local count is the number of files to download and
                // drives the wait loop below.
                ret = JVLink.JVOpen(dsfd.dataspec, dsfd.fromdate, dsfd.option, ref dsfd.readcount, ref readcount, out dsfd.lastfiletimestamp);
                // −2 from JVOpen is treated as a user stop: CB_Stop is checked so every later loop
                // stops too.
                if (ret == -2)
                {
                    CB_Stop.Checked = true;
                    breakflag = true;
                }
                else if (ret == -1)
                {
                    return ret;
                }
                else if (ret != 0)
                {
                    AddLog("エラー: " + JVErrorMessage("JVOpen", ret), false);
                    errorflag = true;
                    breakflag = true;
                }
                else
                {
                    try
                    {
                        AddLog(string.Format("ダウンロードファイル数: {0, 5}  セットアップファイル数: {1, 5}", readcount, dsfd.readcount), false);

                        int gescnt = 0;
                        if (readcount > 0)
                        {
                            AddLog("ダウンロード開始", true);
                            AddLog("", false);
                        }

                        // JVStatus returns how many files have been downloaded so far. The loop
                        // ends when that number reaches the download count, on a stop, or on a
                        // negative error code.
                        while (gescnt < readcount)
                        {
                            Application.DoEvents();
                            if (SetupStop(ref breakflag) == true)
                            {
                                break;
                            }
                            gescnt = JVLink.JVStatus();
                            if (gescnt < 0)
                            {
                                AddLog("エラー: " + JVErrorMessage("JVStatus", gescnt), false);
                                breakflag = true;
                                break;
                            }
                            if (gescnt < readcount)
                            {
                                // Only the row added by AddLog("") above is rewritten, so the
                                // progress shows as one changing line.
                                WriteLog(string.Format("{0, 5}/{1, 5}　ダウンロード中", gescnt, readcount), false, LG_Log.RowCount - 1);
                            }
                        }
                        if (breakflag == false)
                        {
                            if (readcount > 0)
                            {
                                WriteLog("ダウンロード完了", true, LG_Log.RowCount - 1);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionError(ex.Message);
                        JVLink.JVClose();
                        errorflag = true;
                        breakflag = true;
                        return -1;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionError(ex.Message);
                JVLink.JVClose();
                errorflag = true;
                breakflag = true;
                return -1;
            }
            return ret;
        }

        /// <summary>
        /// Reads every record of the open request, converts it and hands it to AddBuff, which
        /// batches records and writes them into the data files. breakflag and errorflag report a
        /// stop or a failure to SetupMain.
        /// </summary>
        private void JVReadLoop(int readcount, ref bool breakflag, ref bool errorflag)
        {
            try
            {
                readupdateFiles = 0;
                readaddCount = 0;
                readupdateCount = 0;
                readdeleteCount = 0;

                List<string> buffList = new List<string>();

                string str;
                string tmpstr;
                string currbn = "";
                string bn = "";
                string datacode = "";
                bool yflag = false;
                int upd = 0;
                int filecount = 1;
                int buffsize = 102892;
                int updatecount = 0;
                int pos = -1;
                long totalbuffsize = 0;

                // JVRead returns a record length above 0, −1 at the end of each file, 0 after the
                // last file, and an error code below −3.
                while (upd > -3)
                {
                    Application.DoEvents();
                    if (SetupStop(ref breakflag) == true)
                    {
                        break;
                    }

                    string buff;
                    upd = JVLink.JVRead(out buff, out buffsize, out bn);

                    // A record whose id is not in JVData_ID, or an O3 to O6 record when odds are
                    // off, is skipped for the whole file through JVSkip. upd is set to −1 so it is
                    // handled like the end of a file, and yflag keeps the "done" row from being
                    // written.
                    if (bn != "")
                    {
                        datacode = bn.Substring(0, 2);
                        if (JVData_ID.Contains(datacode) == false || (oddsFlag == false && (datacode == "O3"|| datacode == "O4" || datacode == "O5" || datacode == "O6")))
                        {
                            yflag = true;
                            upd = -1;
                            JVLink.JVSkip();
                            AddLog("未使用データ             " + bn, false);
                        }
                    }

                    if (upd > 0)
                    {
                        // A new file name starts a new progress row. pos keeps its index so the
                        // end-of-file branch can rewrite it.
                        if (currbn != bn)
                        {
                            AddLog(string.Format("データ変換中   {0, 4}/{1, 4} {2}({3, 6}件)", filecount, readcount, bn, updatecount), true);
                            pos = LG_Log.RowCount - 1;
                        }
                        updatecount++;
                        currbn = bn;
                        // CR, LF and NUL are removed. A record that is empty after this ends the
                        // read as a stop without an error.
                        str = buff.Replace("\r", "").Replace("\n", "").Replace("\0", "");
                        if (str == "")
                        {
                            breakflag = true;
                            break;
                        }
                        // A record whose converted length is wrong stops the whole run as an
                        // error. JVDataToVALTETRAData has already logged the key and the length.
                        if (JVDataToVALTETRAData(datacode, str, out tmpstr) == false)
                        {
                            breakflag = true;
                            errorflag = true;
                            break;
                        }

                        //一時領域に保存
                        if (tmpstr != "")
                        {
                            if (AddBuff(buffList, tmpstr, ref totalbuffsize) == false)
                            {
                                breakflag = true;
                                errorflag = true;
                                break;
                            }
                        }
                    }
                    else if (upd == -1)
                    {
                        if (yflag == false && pos >= 0)
                        {
                            WriteLog(string.Format("データ変換完了 {0, 4}/{1, 4} {2}({3, 6}件)", filecount, readcount, bn, updatecount), true, pos);
                        }
                        filecount++;
                        updatecount = 0;
                        yflag = false;
                        pos = -1;
                    }
                    else if (upd == 0)
                    {
                        //ファイルの終わり
                        if (AddBuff(buffList, "", ref totalbuffsize) == false)
                        {
                            breakflag = true;
                            errorflag = true;
                            break;
                        }
                        break;
                    }
                    else if (upd < -3)
                    {
                        AddLog("エラー: " + JVErrorMessage("JVRead", upd), false);
                        // For these three codes the damaged file is deleted through JVFiledelete,
                        // and the run stops, so the file can be fetched again.
                        if(upd == -401 || upd == -402 || upd == -403)
                        {
                            JVLink.JVFiledelete(bn);
                        }
                        breakflag = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionError(ex.Message);
                errorflag = true;
                breakflag = true;
            }
        }

        /// <summary>
        /// Converts a raw JV record into the stored layout: the 2-character id, then a key copied
        /// from later in the record, then the rest of the record from character 2. Each input
        /// length is checked, and the result must equal GetJVDataLength. For RA, 1270 input
        /// characters plus a 16-character key give 1286. A record with a wrong input length leaves
        /// str empty and fails the final check, returning false.
        /// </summary>
        private bool JVDataToVALTETRAData(string did, string bstr, out string str)
        {
            str = "";
            if (JVData_ID.Contains(did) == true)
            {
                //JV-Link Ver4.9.0未満の形式は、現行の形式に変換
                int len;
                // Older JV-Link layouts for UM, BR, HN and SK are widened to the current ones by
                // inserting "00" or two spaces where fields grew. If the input length doesn't
                // match, str stays empty, and since the second switch has no case for these ids,
                // the length check below fails.
                if (jvversionFlag == false)
                {
                    switch (did)
                    {
                        // 1575 input characters become 1617: 2 + 10 + 202, fourteen blocks of 3 +
                        // 2 + 41 (644), then 40 + 2 + 70 + 2 + 645 (759).
                        case "UM":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 1575)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 10)//データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 202);
                            for (int i = 0; i < 14; i++)
                            {
                                str += Hanyou.LeftSC(bstr, 204 + (i * 44), 3) + "00"
                                    + Hanyou.LeftSC(bstr, 207 + (i * 44), 41);
                            }
                            str += Hanyou.LeftSC(bstr, 820, 40)
                                + "00" + Hanyou.LeftSC(bstr, 860, 70) + "  "
                                + Hanyou.LeftSC(bstr, 930, 645);
                            break;
                        // 535 input characters become 551: an 8-character key (6 characters plus
                        // "00"), then the original fields with "00" or two spaces inserted after
                        // four of them.
                        case "BR":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 535)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 6) + "00" //データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 15) + "00"
                                + Hanyou.LeftSC(bstr, 17, 70) + "  "
                                + Hanyou.LeftSC(bstr, 87, 70) + "  "
                                + Hanyou.LeftSC(bstr, 157, 70) + "  "
                                + Hanyou.LeftSC(bstr, 227, 308)
                                ;
                            break;
                        // 243 input characters become 259: a widened 10-character key, then the
                        // body with "00" added in three places.
                        case "HN":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 243)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 3) + "00" + Hanyou.LeftSC(bstr, 14, 5)
                                + Hanyou.LeftSC(bstr, 2, 12) + "00" + Hanyou.LeftSC(bstr, 14, 213)
                                + Hanyou.LeftSC(bstr, 227, 3) + "00" + Hanyou.LeftSC(bstr, 230, 8) + "00" + Hanyou.LeftSC(bstr, 238, 5)
                                ;
                            break;
                        // 176 input characters become 216: 2 + 10 + 42 + 2 + 20, then fourteen
                        // blocks of 3 + 2 + 5.
                        case "SK":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 176)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 10)//データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 42)
                                + "00" + Hanyou.LeftSC(bstr, 44, 20);
                            for (int i = 0; i < 14; i++)
                            {
                                str += Hanyou.LeftSC(bstr, 64 + (i * 8), 3) + "00"
                                    + Hanyou.LeftSC(bstr, 67 + (i * 8), 5);
                            }
                            break;
                    }

                }
                else
                {
                    // With JV-Link 4.9.0 or later these four ids already have the current length,
                    // and only the key is moved to the front. For example, UM gives 1607 + 10 =
                    // 1617.
                    switch (did)
                    {
                        case "UM":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 1607)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 10)//データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 1605)
                                ;
                            break;
                        case "BR":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 543)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 8) //データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 541)
                                ;
                            break;
                        case "HN":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 249)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 10)//データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 247)
                                ;
                            break;
                        case "SK":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 206)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 10)//データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 204)
                                ;
                            break;
                    }
                }

                // Ids not converted above, which is all of them with a current JV-Link except UM,
                // BR, HN and SK, are handled here.
                if (str == "")
                {
                    switch (did)
                    {
                        case "TK":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 21655)
                            {
                                break;
                            }
                            // 21655 input characters become 21671 with the 16-character key in
                            // front.
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 16) //データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 21653)
                                ;
                            break;
                        case "RA":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 1270)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 16) //データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 1268)
                                ;
                            //競走条件コードが未設定の場合は、競走名から設定
                            int jyouken = Hanyou.ToIntDef(Hanyou.LeftSC(str, 650, 3), 0);
                            // When the 3-digit field at 650 of the converted line is 0, the code
                            // is taken from the first listed marker found in the 60-character name
                            // field at 48. A name with none of them writes 000 back unchanged.
                            if (jyouken == 0)
                            {
                                string kn = Hanyou.LeftSC(str, 48, 60);
                                if (kn.Contains("Ａ１"))
                                {
                                    jyouken = 508;
                                }
                                else if (kn.Contains("Ａ２"))
                                {
                                    jyouken = 507;
                                }
                                else if (kn.Contains("Ａ３"))
                                {
                                    jyouken = 506;
                                }
                                else if (kn.Contains("Ｂ１"))
                                {
                                    jyouken = 505;
                                }
                                else if (kn.Contains("Ｂ２"))
                                {
                                    jyouken = 504;
                                }
                                else if (kn.Contains("Ｂ３"))
                                {
                                    jyouken = 503;
                                }
                                else if (kn.Contains("Ｃ１"))
                                {
                                    jyouken = 502;
                                }
                                else if (kn.Contains("Ｃ２"))
                                {
                                    jyouken = 501;
                                }
                                else if (kn.Contains("Ｃ３"))
                                {
                                    jyouken = 500;
                                }
                                else if (kn.Contains("中央交流"))
                                {
                                    jyouken = 509;
                                }

                                // The line is rebuilt around the 3-digit field: 650 + 3 + 633 =
                                // 1286 characters, the full RA length again.
                                str = Hanyou.LeftSC(str, 0, 650) + String.Format("{0:D3}", jyouken) + Hanyou.LeftSC(str, 653, 633);
                            }
                            break;
                        case "SE":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 553)
                            {
                                break;
                            }
                            // The 28-character SE key is 16 characters from 11, 10 from 30 and 2
                            // from 28, so 553 + 28 = 581. AddBuff and the index code may ignore
                            // the last two key characters when matching, depending on the
                            // 10-character part.
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 16) //データ作成年月日
                                + Hanyou.LeftSC(bstr, 30, 10)
                                + Hanyou.LeftSC(bstr, 28, 2)
                                + Hanyou.LeftSC(bstr, 2, 551)
                                ;
                            break;
                        case "HR":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 717)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 16) //データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 715)
                                ;
                            break;
                        case "O1":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 960)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 16) //データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 958)
                                ;
                            break;
                        case "O2":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 2040)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 16) //データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 2038)
                                ;
                            break;
                        case "O3":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 2652)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 16) //データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 2650)
                                ;
                            break;
                        case "O4":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 4029)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 16) //データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 4027)
                                ;
                            break;
                        case "O5":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 12291)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 16) //データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 12289)
                                ;
                            break;
                        case "O6":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 83283)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 16) //データ作成年月日
                                + Hanyou.LeftSC(bstr, 2, 83281)
                                ;
                            break;
                        case "KS":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 4171)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 5)
                                + Hanyou.LeftSC(bstr, 2, 4169)
                                ;
                            break;
                        case "CH":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 3860)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 5)
                                + Hanyou.LeftSC(bstr, 2, 3858)
                                ;
                            break;
                        case "BN":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 475)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 6)
                                + Hanyou.LeftSC(bstr, 2, 473)
                                ;
                            break;
                        case "RC":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 499)
                            {
                                break;
                            }
                            // The 29-character RC key is 21 characters from 11 plus 8 from 93, so
                            // 499 + 29 = 528.
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 21)
                                + Hanyou.LeftSC(bstr, 93, 8)
                                + Hanyou.LeftSC(bstr, 2, 497)
                                ;
                            break;
                        case "YS":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 380)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 14)
                                + Hanyou.LeftSC(bstr, 2, 378)
                                ;
                            break;
                        case "WF":
                            len = Hanyou.ByteLength(bstr);
                            if (len != 7213)
                            {
                                break;
                            }
                            str = Hanyou.LeftSC(bstr, 0, 2) //レコード種別ID
                                + Hanyou.LeftSC(bstr, 11, 8)
                                + Hanyou.LeftSC(bstr, 2, 7211)
                            ;
                            break;
                    }
                }

                // Every converted record must have exactly the length GetJVDataLength gives.
                // Otherwise the key and the length are logged, str is cleared and the read stops
                // with an error.
                len = Hanyou.ByteLength(str);
                if (GetJVDataLength(did) != len)
                {
                    AddLog("データ不備 : " + did + " " + GetJVDataCode(did, str) + "(" + len.ToString() + ")", false);
                    str = "";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stored line length for each id, which equals the raw length plus the key length. KRS is
        /// the length of the line MakeKakoData builds, 203 characters, 38 of which are the race
        /// key. Unknown ids return 0.
        /// </summary>
        public int GetJVDataLength(string did)
        {
            int ret = 0;
            switch (did)
            {
                case "TK": ret = 21671; break;
                case "RA": ret = 1286; break;
                case "SE": ret = 581; break;
                case "HR": ret = 733; break;
                case "O1": ret = 976; break;
                case "O2": ret = 2056; break;
                case "O3": ret = 2668; break;
                case "O4": ret = 4045; break;
                case "O5": ret = 12307; break;
                case "O6": ret = 83299; break;
                case "UM": ret = 1617; break;
                case "KS": ret = 4176; break;
                case "CH": ret = 3865; break;
                case "BR": ret = 551; break;
                case "BN": ret = 481; break;
                case "HN": ret = 259; break;
                case "SK": ret = 216; break;
                case "RC": ret = 528; break;
                case "YS": ret = 394; break;
                case "WF": ret = 7221; break;
                case "KRS": ret = 203; break;
            }
            return ret;
        }

        /// <summary>
        /// Key length for each id, as used for file names, matching and indexes. −1 marks an
        /// unknown id, and AddBuff skips records with such ids.
        /// </summary>
        private int GetJVDataCodeLength(string did)
        {
            int ret = -1;
            switch (did)
            {
                case "TK": ret = 16; break;
                case "RA": ret = 16; break;
                case "SE": ret = 28; break;
                case "HR": ret = 16; break;
                case "O1": ret = 16; break;
                case "O2": ret = 16; break;
                case "O3": ret = 16; break;
                case "O4": ret = 16; break;
                case "O5": ret = 16; break;
                case "O6": ret = 16; break;
                case "UM": ret = 10; break;
                case "KS": ret = 5; break;
                case "CH": ret = 5; break;
                case "BR": ret = 8; break;
                case "BN": ret = 6; break;
                case "HN": ret = 10; break;
                case "SK": ret = 10; break;
                case "RC": ret = 29; break;
                case "YS": ret = 14; break;
                case "WF": ret = 8; break;
                case "KRS": ret = 26; break;
            }
            return ret;
        }

        /// <summary>
        /// Returns the key of a stored line for log messages. The key starts at character 2, or at
        /// 0 for KRS, and "" is returned for an unknown id or a line too short to hold the key.
        /// </summary>
        private string GetJVDataCode(string did, string str)
        {
            int len = GetJVDataCodeLength(did);
            if (len == -1)
            {
                return "";
            }
            
            int strl = Hanyou.ByteLength(str);
            int codepos = did == "KRS" ? 0 : 2;

            if (strl < len + codepos)
            {
                return "";
            }

            return Hanyou.LeftSC(str, codepos, len);
        }
        /// <summary>
        /// Maps an id and its key to the .dat file holding it, so each file covers a period or a
        /// code group. For example, an RA key whose first six characters are YYYYMM and whose
        /// characters 8–9 are below 11 goes to RAYYYYMMa.dat (11 or more gives "b"). Years up to
        /// 1985 share RA000000a/b.dat, and an SE line whose kind character is "1" goes to SEnn.dat.
        /// Unknown ids return "", which AddBuff reports as an error.
        /// </summary>
        private string GetDataFileName(string did, string code, string sekubun = " ")
        {
            string str = DataPath + did + "\\";
            switch (did)
            {
                case "TK": str += "TK.dat"; break;
                case "RA":
                case "SE":
                    if (did != "RA" && sekubun == "1")
                    {
                        str += "SEnn.dat";
                    }
                    else
                    {
                        // A missing or non-numeric value at characters 8–9 counts as 11 and goes
                        // to the "b" file.
                        if (Hanyou.ToIntDef(code.Substring(0, 4), 0) <= 1985)
                        {
                            str += did + "000000" + (Hanyou.ToIntDef(code.Substring(8, 2), 11) >= 11 ? "b" : "a") + ".dat";
                        }
                        else
                        {
                            str += did + code.Substring(0, 6) + (Hanyou.ToIntDef(code.Substring(8, 2), 11) >= 11 ? "b" : "a") + ".dat";
                        }
                    }
                    break;
                case "HR": str += did + code.Substring(0, 6) + ".dat"; break;
                case "O1":
                case "O2":
                case "O3":
                case "O4": str += did + code.Substring(0, 6) + ".dat"; break;
                case "O5":
                case "O6": str += did + code.Substring(0, 8) + ".dat"; break;
                case "UM":
                case "KRS":
                    // UM and KRS group years before 1977 into one file and later ones by year plus
                    // character 7 of the key.
                    if (Hanyou.ToIntDef(code.Substring(0, 4), 0) < 1977)
                    {
                        str += did + "00000" + ".dat";
                    }
                    else
                    {
                        str += did + code.Substring(0, 4) + code.Substring(7, 1) + ".dat";
                    }
                    break;
                case "KS": str += did + code.Substring(1, 2) + ".dat"; break;
                case "CH": str += did + code.Substring(1, 2) + ".dat"; break;
                case "BR": str += did + code.Substring(0, 1) + ".dat"; break;
                case "BN": str += did + code.Substring(0, 1) + ".dat"; break;
                case "HN":
                    // HN callers put "1" or "2" in front of the 10-character key, so character 10
                    // is the last key character. This gives files HN1x.dat and HN2x.dat.
                    if (code.Substring(0, 1) == "1")
                    {
                        str += did + "1" + code.Substring(10, 1) + ".dat";
                    }
                    else
                    {
                        str += did + "2" + code.Substring(10, 1) + ".dat";
                    }
                    break;
                case "SK":
                    // SK splits each year into two files depending on whether character 9 of the
                    // key is up to 4 or higher.
                    if (Hanyou.ToIntDef(code.Substring(9, 1), 0) <= 4)
                    {
                        str += did + code.Substring(0, 4) + "0.dat";
                    }
                    else
                    {
                        str += did + code.Substring(0, 4) + "5.dat";
                    }
                    break;
                case "RC": str += did + code.Substring(9, 2) + ".dat"; break;
                case "YS": str += did + code.Substring(0, 4) + ".dat"; break;
                case "WF": str += did + code.Substring(0, 4) + ".dat"; break;
                default: str = ""; break;
            }
            return str;
        }

        /// <summary>
        /// Maps an index line to its .idx file: RA, SE and UM by year (with early years grouped
        /// into one 0000 file), KS and CH into one file each, and HN by characters 50 and 9. The
        /// callers sort index lists by the same fields, so each .idx file is loaded and saved once
        /// per pass. Other ids return "".
        /// </summary>
        private string GetIndexFileName(string did, string idx)
        {
            string index;
            string ret = "";
            switch (did)
            {
                case "RA":
                case "SE":
                    index = Hanyou.LeftSC(idx, 0, 4);
                    if (Hanyou.ToIntDef(index, 0) <= 1985)
                    {
                        ret = DataPath + did + "\\" + did + "0000.idx";
                    }
                    else
                    {
                        ret = DataPath + did + "\\" + did + index + ".idx";
                    }
                    break;
                case "UM":
                    index = Hanyou.LeftSC(idx, 0, 4);
                    if (Hanyou.ToIntDef(index, 0) < 1977)
                    {
                        ret = DataPath + did + "\\" + did + "0000.idx";
                    }
                    else
                    {
                        ret = DataPath + did + "\\" + did + index + ".idx";
                    }
                    break;
                case "KS":
                case "CH":
                    ret = DataPath + did + "\\" + did + ".idx";
                    break;
                case "HN":
                    if (Hanyou.LeftSC(idx, 50, 1) != "2")
                    {
                        ret = DataPath + did + "\\" + did + "1" + Hanyou.LeftSC(idx, 9, 1) + ".idx";
                    }
                    else
                    {
                        ret = DataPath + did + "\\" + did + "2" + Hanyou.LeftSC(idx, 9, 1) + ".idx";
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Builds the index line for one stored record: the key, then chosen fields whose offsets
        /// are shifted by codelength because the key sits in front. An RA index line is 16 + 4 + 6
        /// = 26 characters, and the first 16 are the race code MakeKakoData reads back. Ids without
        /// a case return "".
        /// </summary>
        private string MakeIndexString(string did, string dstr, int codelength)
        {
            string str = "";
            switch (did)
            {
                case "RA":
                    //レースコード【データキー】
                    str = Hanyou.LeftSC(dstr, 2, codelength)
                        + Hanyou.LeftSC(dstr, 28 + codelength, 4)
                        + Hanyou.LeftSC(dstr, 604 + codelength, 6);
                    break;
                case "SE":
                    str = Hanyou.LeftSC(dstr, 2, codelength);
                    break;
                case "UM":
                    //血統登録番号【データキー】
                    str = Hanyou.LeftSC(dstr, 2, codelength)
                        + Hanyou.LeftSC(dstr, 46 + codelength, 18)
                        + Hanyou.LeftSC(dstr, 204 + codelength, 10)
                        + Hanyou.LeftSC(dstr, 250 + codelength, 10)
                        + Hanyou.LeftSC(dstr, 388 + codelength, 10)
                        + Hanyou.LeftSC(dstr, 434 + codelength, 10)
                        + Hanyou.LeftSC(dstr, 802 + codelength, 10)
                        + Hanyou.LeftSC(dstr, 849 + codelength, 5)
                        + Hanyou.LeftSC(dstr, 882 + codelength, 8)
                        + Hanyou.LeftSC(dstr, 982 + codelength, 6)
                        + Hanyou.LeftSC(dstr, 21 + codelength, 1)
                        + Hanyou.LeftSC(dstr, 200 + codelength, 1)
                        ;
                    break;
                case "KS":
                    //騎手コード【データキー】
                    str = Hanyou.LeftSC(dstr, 2, codelength)
                        + Hanyou.LeftSC(dstr, 139 + codelength, 8)
                        ;
                    break;
                case "CH":
                    str = Hanyou.LeftSC(dstr, 2, codelength)
                        + Hanyou.LeftSC(dstr, 105 + codelength, 8)
                        ;
                    break;
                // The 206 offset has no codelength added, unlike the others. The last character
                // copied, from 210, is character 50 of the index line, which GetIndexFileName and
                // AddBuff both use to pick the file.
                case "HN":
                    //繁殖登録番号【データキー】
                    str = Hanyou.LeftSC(dstr, 2, codelength)
                        + Hanyou.LeftSC(dstr, 206, 4)
                        + Hanyou.LeftSC(dstr, 40 + codelength, 36)
                        + Hanyou.LeftSC(dstr, 200 + codelength, 1);
                    break;
            }
            return str;
        }

        /// <summary>
        /// Adds an index line for a new or changed record, only during an update (addflag is
        /// !setupFlag) and only for the ids in JVData_Index. Insert matches on the first cnt
        /// characters, so a key that is already listed is not added a second time.
        /// </summary>
        private void AddIndexData(string did, string dstr, bool addflag)
        {
            if (addflag == false)
            {
                return;
            }
            if (JVData_Index.Contains(did) == false)
            {
                return;
            }

            int cnt = GetJVDataCodeLength(did);
            string str = MakeIndexString(did, dstr, cnt);
            if (str == "")
            {
                return;
            }
            switch (did)
            {
                case "RA":
                    raidxlist.Insert(str, cnt, 0);
                    break;
                case "SE":
                    seidxlist.Insert(str, cnt, 0);
                    break;
                case "UM":
                    umidxlist.Insert(str, cnt, 0);
                    break;
                case "KS":
                    ksidxlist.Insert(str, cnt, 0);
                    break;
                case "CH":
                    chidxlist.Insert(str, cnt, 0);
                    break;
                case "HN":
                    hnidxlist.Insert(str, cnt, 0);
                    break;
            }
        }

        /// <summary>
        /// Reloads the seven lists that SaveIndexData left in Tmp, so keys gathered before an
        /// interrupted run are still merged by the next MakeIndexData. A missing file means an
        /// empty list. A first-time setup, whose indexes MakeAllIndexData rebuilds, keeps only BH.
        /// </summary>
        private bool LoadIndexData()
        {
            string tmpstr;
            string fn;
            TStringList tmpid;
            for (int i = 0; i < 7; i++)
            {
                // During a first-time setup only BH is reloaded. The six key lists are not filled
                // by AddIndexData then, and MakeAllIndexData rebuilds the index files from the
                // .dat files instead.
                if (i < 6 && setupFlag == true)
                {
                    continue;
                }

                switch (i)
                {
                    case 0: tmpstr = "RA"; tmpid = raidxlist; break;
                    case 1: tmpstr = "SE"; tmpid = seidxlist; break;
                    case 2: tmpstr = "UM"; tmpid = umidxlist; break;
                    case 3: tmpstr = "KS"; tmpid = ksidxlist; break;
                    case 4: tmpstr = "CH"; tmpid = chidxlist; break;
                    case 5: tmpstr = "HN"; tmpid = hnidxlist; break;
                    default: tmpstr = "BH"; tmpid = babahoseilist; break;
                }
                fn = DataPath + "Tmp\\" + tmpstr + "idx.tmp";
                if (System.IO.File.Exists(fn))
                {
                    if (tmpid.LoadFromFile(fn, null) == false)
                    {
                        AddLog("ファイル読込失敗 : " + fn, false);
                        return false;
                    }
                }
                else
                {
                    tmpid.list.Clear();
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the seven in-memory lists to Tmp after each downloaded request. An empty list is
        /// not written, so any older file for it is left as it is. A first-time setup writes only BH.
        /// </summary>
        private bool SaveIndexData()
        {
            string tmpstr;
            string fn;
            TStringList tmpid;

            for (int i = 0; i < 7; i++)
            {
                // With setupFlag set, the six key lists are empty anyway, so only the BH list is
                // written.
                if (i < 6 && setupFlag == true)
                {
                    continue;
                }

                switch (i)
                {
                    case 0: tmpstr = "RA"; tmpid = raidxlist; break;
                    case 1: tmpstr = "SE"; tmpid = seidxlist; break;
                    case 2: tmpstr = "UM"; tmpid = umidxlist; break;
                    case 3: tmpstr = "KS"; tmpid = ksidxlist; break;
                    case 4: tmpstr = "CH"; tmpid = chidxlist; break;
                    case 5: tmpstr = "HN"; tmpid = hnidxlist; break;
                    default: tmpstr = "BH"; tmpid = babahoseilist; break;
                }
                if (tmpid.list.Count > 0)
                {
                    fn = DataPath + "Tmp\\" + tmpstr + "idx.tmp";
                    if (SaveStringList(tmpid, fn, false) == false)
                    {
                        AddLog("ファイル書込失敗 : " + fn, false);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Applies only to SEnn.dat. Lines whose 8-digit date at character 2 is today or earlier
        /// are removed, so the file keeps only future entries.
        /// </summary>
        private void DeleteOldSEData(string filename, TStringList savelist)
        {
            if(System.IO.Path.GetFileName(filename) != "SEnn.dat")
            {
                return;
            }
            int today = Hanyou.ToIntDef(Hanyou.GetDateString(),0);
            savelist.Sort();

            for (int i = savelist.list.Count - 1; i >= 0; i--)
            {
                if (Hanyou.ToIntDef(Hanyou.LeftSC(savelist.list[i], 2, 8), 0) <= today)
                {
                    savelist.list.RemoveAt(i);
                }

            }
        }
        /// <summary>
        /// Removes TK lines dated today or earlier, keeping only future entries. When none remain,
        /// AddBuff's SaveStringList call deletes the file.
        /// </summary>
        private void DeleteOldTKData(TStringList savelist)
        {
            int today = Hanyou.ToIntDef(Hanyou.GetDateString(), 0);
            savelist.Sort();
            for (int i = savelist.list.Count - 1; i >= 0; i--)
            {
                if (Hanyou.ToIntDef(Hanyou.LeftSC(savelist.list[i], 2, 8), 0) <= today)
                {
                    savelist.list.RemoveAt(i);
                }

            }
        }

        /// <summary>
        /// Builds KRS lines from the races in raidxlist. For each race whose status character
        /// qualifies, it joins the RA fields into a race key, appends it to every SE line of that
        /// race, and passes the lines to UpdateKakoData one year at a time. RA and SE files are
        /// loaded only when the file name changes, which works because raidxlist is sorted.
        /// </summary>
        private bool MakeKakoData()
        {
            if (raidxlist.list.Count <= 0)
            {
                return true;
            }
            raidxlist.Sort();
            bool updateflag = false;
            bool breakflag = false;
            string fname, sename;
            string rsname = "";
            string sepname = "";
            TStringList kakolist = new TStringList();
            TStringList rspair = new TStringList();
            TStringList sepair = new TStringList();
            int rspos, year;
            int getrow = 0;
            int tmpyear = 0;

            int ralen = GetJVDataLength("RA");
            int selen = GetJVDataLength("SE");

            // Position of the RA status character: 2 for the id plus 16 for the key, so 18.
            int raddp = 2 + GetJVDataCodeLength("RA");

            PB_Bar.Max = raidxlist.list.Count;
            PB_Bar.Position = 0;

            foreach (string idx in raidxlist.list)
            {
                string code, kakostr, racekey;
                code = idx.Substring(0, 16);
                year = Hanyou.ToIntDef(code.Substring(0, 4), 0);

                getrow++;
                // From 1986 on, each new year first writes the lines gathered so far, and years
                // before 1986 collect together until the first such change. Stopping is checked
                // only at these year boundaries.
                if (year >= 1986 && tmpyear != year)
                {
                    UpdateKakoData(kakolist);

                    kakolist.list.Clear();
                    tmpyear = year;
                    AddLog("過去成績データ更新 " + tmpyear + "年", true);
                    System.Windows.Forms.Application.DoEvents();

                    if (CB_Stop.Checked == true)
                    {
                        breakflag = true;
                        break;
                    }
                }
                else if((kakolist.list.Count + 1) % 1000 == 1)
                {
                    PB_Bar.Position = getrow;
                    System.Windows.Forms.Application.DoEvents();
                }
                fname = GetDataFileName("RA", code," ");
                sename = GetDataFileName("SE", code," ");

                if (fname != rsname && System.IO.File.Exists(fname))
                {
                    if (rspair.LoadFromFile(fname, null))
                    {
                        if (rspair.list.Count > 0)
                        {
                            rspair.Sort();
                        }
                    }
                    else
                    {
                        AddLog("ファイル読込失敗 : " + code + " " + System.IO.Path.GetFileName(fname), false);
                        updateflag = true;
                        break;
                    }
                    rsname = fname;
                }
                if (sename != sepname && System.IO.File.Exists(sename))
                {
                    if (sepair.LoadFromFile(sename, null))
                    {
                        if (sepair.list.Count > 0)
                        {
                            sepair.Sort();
                        }
                    }
                    else
                    {
                        AddLog("ファイル読込失敗 : " + code + " " + System.IO.Path.GetFileName(sename), false);
                        updateflag = true;
                        break;
                    }
                    sepname = sename;
                }
                // The RA line is found by its 16-character race code, matched from character 2. A
                // found line with the wrong length stops the run as a data error.
                rspos = rspair.IndexOf(code, 2);
                if (rspos >= 0 && Hanyou.ByteLength(rspair.list[rspos]) != ralen)
                {
                    AddLog("データ不備 : " + code + " " + System.IO.Path.GetFileName(fname), false);
                    updateflag = true;
                    break;
                }
                if (rspos >= 0)
                {
                    string rs = Hanyou.LeftSC(rspair.list[rspos], raddp, 1);
                    // Only races with status 7, A, B, 0 or 9 produce KRS lines. Other statuses are
                    // skipped.
                    if(rs == "7" || rs == "A" || rs == "B" || rs == "0" || rs == "9")
                    {
                        string rsr = rspair.list[rspos];
                        rspos = sepair.IndexOf(code, 2);
                        if (rspos >= 0)
                        {
                            string se;

                            racekey = Hanyou.LeftSC(rsr, 44, 4)
                                + Hanyou.LeftSC(rsr, 620, 6)
                                + Hanyou.LeftSC(rsr, 630, 1)
                                + Hanyou.LeftSC(rsr, 632, 6)
                                + Hanyou.LeftSC(rsr, 650, 3)
                                + Hanyou.LeftSC(rsr, 713, 4)
                                + Hanyou.LeftSC(rsr, 721, 2)
                                + Hanyou.LeftSC(rsr, 725, 2);
                            // A 2-character field at 897 that is 0 or non-numeric is replaced by
                            // the field at 899.
                            if (Hanyou.ToIntDef(Hanyou.LeftSC(rsr, 897, 2), 0) == 0)
                            {
                                racekey += Hanyou.LeftSC(rsr, 899, 2);
                            }
                            else
                            {
                                racekey += Hanyou.LeftSC(rsr, 897, 2);
                            }
                            racekey += Hanyou.LeftSC(rsr, 903, 1);
                            int track = Hanyou.ToIntDef(Hanyou.LeftSC(rsr, 721, 2), 0);
                            // Track codes 1–22, and codes 50 and above with a non-"0" character at
                            // 904, take the character at 904. All others take 905.
                            if ((track > 0 && track < 23) || (track >= 50 && Hanyou.LeftSC(rsr, 904, 1) != "0"))
                            {
                                racekey += Hanyou.LeftSC(rsr, 904, 1);
                            }
                            else
                            {
                                racekey += Hanyou.LeftSC(rsr, 905, 1);
                            }
                            racekey = racekey + Hanyou.LeftSC(rsr, 985, 3) + Hanyou.LeftSC(rsr, 991, 3);

                            // SE lines are sorted, so the race's entries follow the first match
                            // one after another. The loop ends at the first line with a different
                            // race code at characters 2–17.
                            for (int j = rspos; j < sepair.list.Count; j++)
                            {
                                se = sepair.list[j];
                                if (Hanyou.ByteLength(se) != selen)
                                {
                                    AddLog("データ不備 : " + code + " " + System.IO.Path.GetFileName(sename), false);
                                    updateflag = true;
                                    break;
                                }
                                if (sepair.list[j].Substring(2, 16) != code)
                                {
                                    break;
                                }
                                // KRS line layout: characters 0–9 are SE characters 18–27,
                                // followed by the 16-character race code, which together form the
                                // 26-character KRS key. Next come the SE kind character and its
                                // 8-digit date, then the 38-character race key, then fixed SE
                                // fields, 203 characters in all.
                                kakostr = Hanyou.LeftSC(se, 18, 10)
                                    + Hanyou.LeftSC(se, 2, 16)
                                    + Hanyou.LeftSC(se, 30, 9)
                                    + racekey
                                    + Hanyou.LeftSC(se, 55, 3)
                                    + Hanyou.LeftSC(se, 112, 6)
                                    + Hanyou.LeftSC(se, 126, 6)
                                    + Hanyou.LeftSC(se, 316, 3)
                                    + Hanyou.LeftSC(se, 322, 1)
                                    + Hanyou.LeftSC(se, 324, 5)
                                    + Hanyou.LeftSC(se, 334, 8)
                                    + Hanyou.LeftSC(se, 350, 1)
                                    + Hanyou.LeftSC(se, 352, 3)
                                    + Hanyou.LeftSC(se, 359, 5)
                                    + Hanyou.LeftSC(se, 366, 7)
                                    + Hanyou.LeftSC(se, 379, 30)
                                    + Hanyou.LeftSC(se, 418, 31)
                                    + Hanyou.LeftSC(se, 559, 5)
                                    + Hanyou.LeftSC(se, 565, 16)
                                    ;
                                kakolist.list.Add(kakostr);
                            }
                            if (updateflag == true)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            //終了してかつ更新フラグがあれば更新
            if (breakflag == false && updateflag == false)
            {
                // The last year is written only after a clean finish. On a stop or error its
                // collected lines are discarded.
                updateflag = !UpdateKakoData(kakolist);
                PB_Bar.Position = PB_Bar.Max;
            }
            kakolist.Dispose();
            rspair.Dispose();
            sepair.Dispose();
            return breakflag == false && updateflag == false;
        }

        /// <summary>
        /// Merges KRS lines into the KRS .dat files. Character 26 of each line is its kind: 0 or 9
        /// removes the line with the same key, and other values insert it or replace an older one.
        /// JVCheckUpdate is called with date position 27 and kind position 26 to decide which line
        /// wins.
        /// </summary>
        private bool UpdateKakoData(TStringList kakolist)
        {
            if (kakolist.list.Count<=0)
            {
                return true;
            }

            bool errflag = false;
            bool breakflag = false;
            bool updatekaflag = false;
            string fname, kname;
            string skey, kaname = "";
            int kapos;
            int keylen = GetJVDataCodeLength("KRS");
            int tmpadd = 0;
            int tmpupdate = 0;
            int tmpdelete = 0;
            int kcnt = 0;
            TStringList ka = new TStringList();

            // Sorting by characters 0–3 plus character 7 matches how GetDataFileName names KRS
            // files, so each file is loaded and saved once per call.
            kakolist.list = kakolist.list.OrderBy(kk => Hanyou.LeftSC(kk, 0, 4) + Hanyou.LeftSC(kk, 7, 1)).ToList();

            foreach (string k in kakolist.list)
            {
                // Stopping is checked on the 1st, 1001st, 2001st line and so on.
                if ((++kcnt) % 1000 == 1)
                {
                    System.Windows.Forms.Application.DoEvents();
                    if (CB_Stop.Checked == true)
                    {
                        breakflag = true;
                        break;
                    }
                }
                //ファイル名
                skey = k.Substring(0, 26);
                kname = k.Substring(26, 1);

                fname = GetDataFileName("KRS", skey," ");
                // When the file changes, the previous file is saved only if something in it
                // changed, and the next file is then loaded and sorted, or started empty if it
                // doesn't exist yet.
                if (fname != kaname)
                {
                    if (kaname != "" & updatekaflag == true)
                    {
                        if (ka.SaveToFile(kaname, null) == false)
                        {
                            AddLog("ファイル保存失敗 : " + kaname, false);
                            errflag = true;
                            break;
                        }
                        ka.list.Clear();
                        if (testFlag == true)
                        {
                            AddLog(string.Format("過去成績 更新 {0, 6}件 / 追加 {1, 6}件 / 削除 {2, 6}件 {3}",
                                tmpupdate, tmpadd, tmpdelete, System.IO.Path.GetFileName(kaname)), false);
                        }
                    }
                    if (System.IO.File.Exists(fname))
                    {
                        //ファイル読み込み
                        if (ka.LoadFromFile(fname, null))
                        {
                            if (ka.list.Count > 0)
                            {
                                ka.Sort();
                            }
                        }
                        else
                        {
                            AddLog("ファイル読込失敗 : " + skey + " " + System.IO.Path.GetFileName(fname), false);
                            errflag = true;
                            break;
                        }
                    }
                    else
                    {
                        ka.list.Clear();
                    }
                    kaname = fname;
                    updatekaflag = false;
                    tmpadd = 0;
                    tmpupdate = 0;
                }

                if (kname == "0" || kname == "9")
                {
                    //削除データ
                    kapos = ka.IndexOf(skey, 0);
                    if (kapos >= 0)
                    {
                        string kstr = ka.list[kapos];
                        // The existing line is removed only when the deleting line is newer or of
                        // a higher kind, so an older delete does not remove newer data.
                        if (JVCheckUpdate(keylen + 1, keylen, kstr, k))
                        {
                            ka.list.RemoveAt(kapos);
                            updatekaflag = true;
                            tmpdelete++;
                        }
                    }
                }
                else
                {
                    // Insert returns −1 when the line was added, the index of an existing line
                    // with the same 26-character key otherwise, and −2 for malformed input, which
                    // stops the merge.
                    kapos = ka.Insert(k, 26, 0);
                    if (kapos == -2)
                    {
                        AddLog("データ不備 : " + skey + " " + System.IO.Path.GetFileName(fname), false);
                        errflag = true;
                        break;
                    }
                    if (kapos == -1)
                    {
                        updatekaflag = true;
                        tmpadd++;
                    }
                    else if (kapos >= 0)
                    {
                        string kstr = ka.list[kapos];
                        if (JVCheckUpdate(keylen + 1, keylen , kstr, k))
                        {
                            ka.list[kapos] = k;
                            updatekaflag = true;
                            tmpupdate++;
                        }
                    }
                }
            }
            //読込失敗で中断した場合、前のファイルを空で上書きしない
            if (errflag == false && kaname != "" & updatekaflag == true)
            {
                if (ka.SaveToFile(kaname, null) == false)
                {
                    AddLog("ファイル保存失敗 : " + kaname, false);
                    errflag = true;
                }
                if (testFlag == true)
                {
                    AddLog(string.Format("過去成績 更新 {0, 6}件 / 追加 {1, 6}件 / 削除 {2, 6}件 {3}",
                        tmpupdate, tmpadd, tmpdelete, System.IO.Path.GetFileName(kaname)), false);
                }
            }
            ka.Dispose();
            return breakflag == false && errflag == false;
        }

        /// <summary>
        /// Merges the keys collected during an update into the six kinds of .idx files, then
        /// deletes each matching Tmp file. For each id the list is sorted like GetIndexFileName's
        /// grouping, each .idx file is loaded once, changed lines are inserted or replaced, and the
        /// file is saved sorted when it changed.
        /// </summary>
        private bool MakeIndexData()
        {
            string tmpstr, fname, edbn;
            TStringList edlist = new TStringList();
            for (int i = 0; i < 6; i++)
            {
                AddLog("インデックス更新 " + (i + 1).ToString() + "/6", true);

                int updpos = LG_Log.RowCount - 1;
                Application.DoEvents();

                TStringList tmpid;
                switch (i)
                {
                    case 0: tmpstr = "RA"; tmpid = raidxlist; break;
                    case 1: tmpstr = "SE"; tmpid = seidxlist; break;
                    case 2: tmpstr = "UM"; tmpid = umidxlist; break;
                    case 3: tmpstr = "KS"; tmpid = ksidxlist; break;
                    case 4: tmpstr = "CH"; tmpid = chidxlist; break;
                    default: tmpstr = "HN"; tmpid = hnidxlist; break;
                }
                int keylen = GetJVDataCodeLength(tmpstr);
                if (tmpid.list.Count > 0)
                {
                    // HN .idx files are chosen by characters 50 and 9, so the list is ordered by
                    // those two characters. For the other ids a plain sort already groups lines by
                    // file, because their file comes from the leading year or is a single file.
                    if (tmpstr == "HN")
                    {
                        tmpid.list = tmpid.list.OrderBy(ss => Hanyou.LeftSC(ss, 50, 1) + Hanyou.LeftSC(ss, 9, 1)).ToList();
                    }
                    else
                    {
                        tmpid.Sort();
                    }

                    edbn = "";
                    fname = "";
                    bool update = false;

                    int tmpcnt = 0;
                    foreach (string idx in tmpid.list)
                    {
                        tmpcnt++;
                        if (tmpcnt % 1000 == 1 || tmpcnt == tmpid.list.Count)
                        {
                            WriteLog("インデックス更新 " + (i + 1).ToString() + "/6  " + string.Format("{0, 8}", tmpcnt) + "/" + string.Format("{0, 8}", tmpid.list.Count), true, updpos);
                            Application.DoEvents();
                        }
                        //ファイル名
                        edbn = GetIndexFileName(tmpstr, idx);
                        if (edbn != fname)
                        {
                            //変化時にファイルを保存
                            if (update == true && edlist.list.Count > 0 && fname != "")
                            {
                                if (SaveStringList(edlist, fname, true) == false)
                                {
                                    AddLog("ファイル保存失敗 : " + fname, false);
                                    return false;
                                }
                                if (testFlag == true)
                                {
                                    AddLog("ファイル保存 " + System.IO.Path.GetFileName(fname), false);
                                }
                            }
                            //変化時にファイルを読み込み
                            if (System.IO.File.Exists(edbn))
                            {
                                if (edlist.LoadFromFile(edbn, null) == false)
                                {
                                    AddLog("ファイル読込失敗 : " + edbn, false);
                                    return false;
                                }
                                if (edlist.list.Count >= 0)
                                {
                                    edlist.Sort();
                                }
                            }
                            else
                            {
                                edlist.list.Clear();
                            }

                            update = false;
                        }
                        int edpos;
                        // SE lines whose 10-character part at 16 is all zeros match on the full
                        // 28-character key. Others match on the first 26, so the two characters at
                        // the end of the key don't create a second entry.
                        if (tmpstr == "SE")
                        {
                            if (idx.Substring(16, 10) == "0000000000")
                            {
                                edpos = edlist.Insert(idx, keylen, 0);
                            }
                            else
                            {
                                edpos = edlist.Insert(idx, keylen - 2, 0);
                            }
                        }
                        else
                        {
                            edpos = edlist.Insert(idx, keylen, 0);
                        }

                        if (edpos == -2)
                        {
                            AddLog("データ不備 : " + tmpstr + idx + "(" + keylen.ToString() + ")", false);
                            return false;
                        }
                        else if (edpos == -1)
                        {
                            update = true;
                        }
                        else if (edpos >= 0)
                        {
                            edlist.list[edpos] = idx;
                            update = true;
                        }
                        fname = edbn;
                    }
                    //ファイル末尾
                    if (update == true && edlist.list.Count > 0 && fname != "")
                    {
                        if (SaveStringList(edlist, fname, true) == false)
                        {
                            AddLog("ファイル保存失敗 : " + fname, false);
                            return false;
                        }
                        if (testFlag == true)
                        {
                            AddLog("ファイル保存 " + System.IO.Path.GetFileName(fname), false);
                        }
                        edlist.list.Clear();
                    }
                }
                // Once its keys are merged, the Tmp file is deleted, so the next LoadIndexData
                // doesn't merge them again.
                tmpstr = DataPath + "Tmp\\" + tmpstr + "idx.tmp";
                if (System.IO.File.Exists(tmpstr))
                {
                    try
                    {
                        System.IO.File.Delete(tmpstr);
                    }
                    catch
                    {
                        AddLog("ファイル削除失敗 : " + tmpstr, false);
                        return false;
                    }
                }
                // raidxlist (i = 0) is kept because SetupMain passes it on to MakeKakoData. The
                // other five lists are disposed once merged.
                if (i > 0)
                {
                    tmpid.Dispose();
                    tmpid = null;
                }
            }
            edlist.Dispose();
            return true;
        }

        /// <summary>
        /// After a first-time setup, builds the index files from every .dat file in the six folders
        /// instead of from collected keys. Every line is checked for length, turned into an index
        /// line and inserted, then merged exactly as in MakeIndexData. The full RA list is copied
        /// into raidxlist so MakeKakoData builds KRS lines for every race.
        /// </summary>
        private bool MakeAllIndexData()
        {
            string tmpstr, fname, edbn;
            TStringList edlist = new TStringList();
            for (int i = 0; i < 6; i++)
            {
                AddLog("インデックス更新 " + (i + 1).ToString() + "/6", true);
                int updpos = LG_Log.RowCount - 1;
                Application.DoEvents();

                switch (i)
                {
                    case 0: tmpstr = "RA"; break;
                    case 1: tmpstr = "SE"; break;
                    case 2: tmpstr = "UM"; break;
                    case 3: tmpstr = "KS"; break;
                    case 4: tmpstr = "CH"; break;
                    default: tmpstr = "HN"; break;
                }
                int tmplen = GetJVDataLength(tmpstr);
                int keylen = GetJVDataCodeLength(tmpstr);
                TStringList tmpid = new TStringList();
                string[] tmpfiles = Hanyou.GetFile(DataPath + tmpstr + "\\", tmpstr + "*.dat");
                if (tmpfiles.Length>0)
                {
                    int cnt = 0;
                    foreach(string fn in tmpfiles)
                    {
                        if (System.IO.File.Exists(fn))
                        {
                            System.Windows.Forms.Application.DoEvents();
                            cnt++;
                            // The progress row is rewritten on every tenth file.
                            if(cnt % 10==0)
                            {
                                WriteLog("インデックス更新 " + (i + 1).ToString() + "/6" + "(" + string.Format("{0, 4}", cnt) + "/"
                                    + string.Format("{0, 4}", tmpfiles.Length) + ")", true,updpos);
                            }
                            TStringList tmplist = new TStringList(fn, null);
                            if (tmplist.list.Count <= 0)
                            {
                                tmplist.Dispose();
                                tmplist = null;
                            }
                            else
                            {
                                foreach (string dstr in tmplist.list)
                                {
                                    // One line of the wrong length in any file stops the whole
                                    // build as a data error.
                                    if (Hanyou.ByteLength(dstr) != tmplen)
                                    {
                                        AddLog("データ不備 : " + System.IO.Path.GetFileName(fn), false);
                                        tmpid.Dispose();
                                        tmpid = null;
                                        return false;
                                    }
                                    string str = MakeIndexString(tmpstr, dstr, keylen);
                                    if (str != "")
                                    {
                                        tmpid.Insert(str, keylen, 0);
                                    }
                                }
                                tmplist.Dispose();
                                tmplist = null;
                            }
                        }
                    }
                }
                if (tmpid.list.Count > 0)
                {
                    if(tmpstr == "HN")
                    {
                        tmpid.list = tmpid.list.OrderBy(ss => Hanyou.LeftSC(ss, 50, 1) + Hanyou.LeftSC(ss, 9, 1)).ToList();
                    }
                    else
                    {
                        tmpid.Sort();
                    }

                    edbn = "";
                    fname = "";
                    bool update = false;

                    int tmpcnt = 0;
                    foreach (string idx in tmpid.list)
                    {
                        tmpcnt++;
                        if(tmpcnt % 1000 == 1)
                        {
                            WriteLog("インデックス更新 " + (i + 1).ToString() + "/6  " 
                                + string.Format("{0, 8}", tmpcnt) + "/" 
                                + string.Format("{0, 8}", tmpid.list.Count), true, updpos);
                            Application.DoEvents();
                        }
                        //ファイル名
                        edbn = GetIndexFileName(tmpstr, idx);
                        if (edbn != fname)
                        {
                            //変化時にファイルを保存
                            if (update == true && edlist.list.Count > 0 && fname != "")
                            {
                                if (SaveStringList(edlist, fname, true) == false)
                                {
                                    AddLog("ファイル保存失敗 : " + fname, false);
                                    tmpid.Dispose();
                                    tmpid = null;
                                    return false;
                                }
                                if (testFlag == true)
                                {
                                    AddLog("ファイル保存 " + System.IO.Path.GetFileName(fname), false);
                                }
                            }
                            //変化時にファイルを読み込み
                            if (System.IO.File.Exists(edbn))
                            {
                                if (edlist.LoadFromFile(edbn, null) == false)
                                {
                                    AddLog("ファイル読込失敗 : " + edbn, false);
                                    tmpid.Dispose();
                                    tmpid = null;
                                    return false;
                                }
                                if (edlist.list.Count >= 0)
                                {
                                    edlist.Sort();
                                }
                            }
                            else
                            {
                                edlist.list.Clear();
                            }

                            update = false;
                        }
                        int edpos;
                        if (tmpstr == "SE")
                        {
                            if (idx.Substring(16, 10) == "0000000000")
                            {
                                edpos = edlist.Insert(idx, keylen, 0);
                            }
                            else
                            {
                                edpos = edlist.Insert(idx, keylen -2, 0);
                            }
                        }
                        else
                        {
                            edpos = edlist.Insert(idx, keylen, 0);
                        }

                        if (edpos == -2)
                        {
                            AddLog("データ不備 : " + tmpstr + idx + "(" + keylen.ToString() + ")", false);
                            tmpid.Dispose();
                            tmpid = null;
                            return false;
                        }
                        else if (edpos == -1)
                        {
                            update = true;
                        }
                        else if (edpos >= 0)
                        {
                            edlist.list[edpos] = idx;
                            update = true;
                        }
                        fname = edbn;
                    }
                    //ファイル末尾
                    if (update == true && edlist.list.Count > 0 && fname != "")
                    {
                        if (SaveStringList(edlist, fname, true) == false)
                        {
                            AddLog("ファイル保存失敗 : " + fname, false);
                            tmpid.Dispose();
                            tmpid = null;
                            return false;
                        }
                        if (testFlag == true)
                        {
                            AddLog("ファイル保存 " + System.IO.Path.GetFileName(fname), false);
                        }
                        edlist.list.Clear();
                    }
                }
                // The only list kept past this method. SetupMain checks it before calling
                // MakeKakoData.
                if (tmpstr == "RA")
                {
                    raidxlist.list = new List<string>(tmpid.list);
                }
                tmpid.Dispose();
                tmpid = null;
            }
            edlist.Dispose();
            return true;
            }

        /// <summary>
        /// Returns true when str2 should replace str1. A newer 8-digit date at updatepos wins. On
        /// the same date, identical lines give false, a kind 0 line is replaced by a non-0 line, a
        /// non-0 line is not replaced by a kind 0 line, equal kinds give true, a new kind A or B
        /// always wins, and otherwise the higher numeric kind wins. For example, kind 1 against
        /// kind 2 gives true, and 7 against 2 gives false.
        /// </summary>
        private bool JVCheckUpdate(int updatepos, int kubunpos, string str1, string str2)
        {
            int updatedate1 = Hanyou.ToIntDef(Hanyou.LeftS(str1, updatepos, 8), 0);
            int updatedate2 = Hanyou.ToIntDef(Hanyou.LeftS(str2, updatepos, 8), 0);
            string kubun1 = Hanyou.LeftS(str1, kubunpos, 1);
            string kubun2 = Hanyou.LeftS(str2, kubunpos, 1);

            if (updatedate1 != updatedate2)
            {
                return updatedate1 < updatedate2;
            }
            if (str1 == str2)
            {
                return false;
            }
            if (kubun1 == "0" && kubun2 != "0")
            {
                return true;
            }
            if (kubun1 != "0" && kubun2 == "0")
            {
                return false;
            }
            if (kubun1 == kubun2)
            {
                return true;
            }
            if (kubun2 == "A" || kubun2 == "B")
            {
                return true;
            }
            return Hanyou.ToIntDef(kubun1, 0) < Hanyou.ToIntDef(kubun2, 0);
        }

        /// <summary>
        /// Buffers converted records and writes them into the data files in batches. A batch is
        /// written when str is "" (end of read), when the buffer holds at least 10 MiB and 100,000
        /// lines, or when it reaches 50 MiB. Writing sorts the buffer, splits it into runs of the
        /// same id, orders each run by target file, and for each file loads it once, applies
        /// deletes, inserts and replacements, and saves it. It returns false on any file or data
        /// error.
        /// </summary>
        private bool AddBuff(
            List<string> buffList, 
            string str,
            ref long totalbuffsize)
        {
            bool ret = true;
            if (str != "")
            {
                buffList.Add(str);
                totalbuffsize = totalbuffsize + Hanyou.ByteLength(str);
            }
            int tmplen = 10 * 1024 * 1024;
            if (str == "" || (totalbuffsize >= tmplen && buffList.Count >= 100000) || totalbuffsize >= tmplen * 5)
            {
                buffList.Sort();
                TStringList ss = new TStringList();
                string fname;
                string prekey = "";
                string kykey;
                int sspos;
                int keyp = 0;
                int addc = 0;
                int updc = 0;
                int delc = 0;
                int readupd = 0;
                bool babaflag = false;
                bool updateindex = false;
                List<string> tmplist = null;
                //合計には、このバッチの分だけを加える
                int preadd = readaddCount, preupdate = readupdateCount, predelete = readdeleteCount;

                // The sorted buffer is consumed one id at a time. keyp moves past each run, and
                // ids with no known key length are skipped one line at a time.
                while (ret == true && keyp < buffList.Count)
                {
                    System.Windows.Forms.Application.DoEvents();
                    string did = Hanyou.LeftSC(buffList[keyp], 0, 2);
                    int keylen = GetJVDataCodeLength(did);
                    if (keylen == -1)
                    {
                        keyp++;
                        continue;
                    }
                    if (tmplist != null)
                    {
                        tmplist.Clear();
                        tmplist = null;
                    }
                    tmplist = new List<string>();
                    for (int i = keyp; i < buffList.Count; i++)
                    {
                        if (did != Hanyou.LeftSC(buffList[i], 0, 2))
                        {
                            break;
                        }
                        tmplist.Add(buffList[i]);
                        keyp++;
                    }
                    // Each run is ordered by target file name, built the same way as below, so
                    // each .dat file is loaded and saved once per batch. HN takes "2" or "1" from
                    // character 210 and SE takes its kind character at 30.
                    if (did == "HN")
                    {
                        tmplist = tmplist.OrderBy(line => GetDataFileName(did,(Hanyou.LeftSC(line, 210, 1) == "2" ? "2" : "1") + Hanyou.LeftSC(line, 2, keylen),
                            " ")).ToList();
                    }
                    else if(did == "SE")
                    {
                        tmplist = tmplist.OrderBy(line => GetDataFileName(did, Hanyou.LeftSC(line, 2, keylen), 
                            Hanyou.LeftSC(line, 30, 1))).ToList();
                    }
                    else
                    {
                        tmplist = tmplist.OrderBy(line => GetDataFileName(did, Hanyou.LeftSC(line, 2, keylen), " ")).ToList();
                    }
                    foreach (string tstr in tmplist)
                    {
                        // Converted layout used throughout: chars 0–1 are the record id, then
                        // comes a key of keylen characters, then one kind character at 2 +
                        // keylen, then an 8-digit date at 3 + keylen. For RA (keylen 16) the
                        // key is chars 2–17, the kind char is 18 and the date is chars 19–26.
                        kykey = Hanyou.LeftSC(tstr, 2, keylen);
                        babaflag = false;
                        if(did =="HN")
                        {
                            fname = GetDataFileName(did, (Hanyou.LeftSC(tstr, 210, 1) == "2" ? "2" : "1") + kykey, " ");
                        }else if(did =="SE")
                        {
                            fname = GetDataFileName(did, kykey, Hanyou.LeftSC(tstr, 30, 1));
                        }
                        else
                        {
                            fname = GetDataFileName(did, kykey, " ");
                        }
                        if (fname == "")
                        {
                            AddLog("ファイル名取得失敗 : " + did + " " + kykey, false);
                            ret = false;
                            break;
                        }
                        // When the file changes, the previous file is saved if it changed, after
                        // removing old TK or SEnn lines, and the counts for the file just finished
                        // are added to the read totals.
                        if (prekey != fname)
                        {
                            //ファイル切り替え時に保存する
                            if (updateindex == true && ss.list.Count > 0 && prekey != "")
                            {
                                if (did == "TK")
                                {
                                    DeleteOldTKData(ss);
                                }
                                if (did == "SE")
                                {
                                    DeleteOldSEData(prekey, ss);
                                }
                                if (SaveStringList(ss, prekey, true, did == "TK") == false)
                                {
                                    AddLog("ファイル保存失敗 : " + prekey, false);
                                    ret = false;
                                    break;
                                }
                                dataupdateFlag = true;
                                if (testFlag == true)
                                {
                                    AddLog(string.Format("データ詳細A 追加{0, 7}件 更新{1, 7}件 削除{2, 7}件 {3}",
                                        addc, updc, delc, System.IO.Path.GetFileName(prekey)), true);
                                }

                                readupd++;
                            }
                            //ファイル切り替え時に読み込む
                            if (System.IO.File.Exists(fname))
                            {
                                if (ss.LoadFromFile(fname, null) == false)
                                {
                                    AddLog("ファイル読込失敗 : " + fname, false);
                                    ret = false;
                                    break;
                                }
                                if (ss.list.Count >= 0)
                                {
                                    ss.Sort();
                                }

                            }
                            else
                            {
                                ss.list.Clear();
                            }

                            readaddCount += addc;
                            readupdateCount += updc;
                            readdeleteCount += delc;

                            updateindex = false;
                            addc = 0;
                            updc = 0;
                            delc = 0;

                            if ((LG_Log.RowCount + 1) % 10 == 1)
                            {
                                Application.DoEvents();
                            }
                        }
                        // Kind 0 deletes. The stored line with the same key is removed only when
                        // the incoming date at 3 + keylen is the same or later.
                        if (Hanyou.LeftSC(tstr, 2 + keylen, 1) == "0")
                        {
                            //既存データがあれば削除する　※既存より古いデータの場合は何もしない
                            if(did == "SE")
                            {
                                // Same rule as in MakeIndexData: a non-zero 10-character part
                                // means matching on the first 26 characters of the SE key.
                                if(kykey.Substring(16,10) == "0000000000")
                                {
                                    sspos = ss.IndexOf(kykey, 2);
                                }
                                else
                                {
                                    sspos = ss.IndexOf(Hanyou.LeftSC(kykey,0,26), 2);
                                }
                            }
                            else
                            {
                                sspos = ss.IndexOf(kykey, 2);
                            }
                            if (sspos >= 0)
                            {
                                string sss = ss.list[sspos];
                                int t1 = Hanyou.ToIntDef(Hanyou.LeftSC(tstr, 3 + keylen, 8), 0);
                                int t2 = Hanyou.ToIntDef(Hanyou.LeftSC(sss, 3 + keylen, 8), 0);
                                if (t1 >= t2)
                                {
                                    ss.list.RemoveAt(sspos);
                                    updateindex = true;
                                    delc++;
                                }
                            }
                        }
                        else
                        {
                            if (did == "SE")
                            {
                                if (kykey.Substring(16, 10) == "0000000000")
                                {
                                    sspos = ss.Insert(tstr, keylen, 2);
                                }
                                else
                                {
                                    sspos = ss.Insert(tstr, keylen -2, 2);
                                }
                            }
                            else
                            {
                                sspos = ss.Insert(tstr, keylen, 2);
                            }

                            // −2 from Insert means the line couldn't be placed by its key, which
                            // stops the batch.
                            if (sspos == -2)
                            {
                                AddLog("データ不備 : " + did + tstr + "(" + keylen.ToString() + ")", false);
                                ret = false;
                                break;
                            }
                            else if (sspos == -1)
                            {
                                // A new line also goes to the index keys during an update. A new
                                // RA line from 1986 on with status 7 is marked for babahoseilist.
                                AddIndexData(did, tstr, !setupFlag);
                                updateindex = true;
                                addc++;
                                if (did == "RA" && Hanyou.ToIntDef(kykey.Substring(0, 4), 0) >= 1986 && Hanyou.LeftSC(tstr, 18, 1) == "7")
                                {
                                    babaflag = true;
                                }
                            }
                            else if (sspos >= 0)
                            {
                                string strc = ss.list[sspos];
                                // An existing line is replaced only when JVCheckUpdate prefers the
                                // new one. The babahoseilist mark is set whenever the status
                                // changes to 7, even if the line itself was not replaced.
                                if (JVCheckUpdate(3 + keylen, 2 + keylen, strc, tstr))
                                {
                                    ss.list[sspos] = tstr;
                                    updateindex = true;
                                    updc++;
                                    AddIndexData(did, tstr, !setupFlag);
                                }
                                if (did == "RA" && Hanyou.ToIntDef(kykey.Substring(0, 4), 0) >= 1986 && Hanyou.LeftSC(tstr, 18, 1) == "7"
                                    && Hanyou.LeftSC(strc, 18, 1) != "7")
                                {
                                    babaflag = true;
                                }
                            }
                        }
                        //馬場補正対象レースを登録
                        if (babaflag == true && Hanyou.ToIntDef(Hanyou.LeftSC(tstr, 2, 6), 0) >= babahoseiYM)
                        {
                            if (babahoseilist.Insert(kykey, 16, 0) == -2)
                            {
                                AddLog("データ不備 : BH" + kykey, false);
                                ret = false;
                                break;
                            }
                        }
                        // prekey tracks the file of the previous line, so the switch test above
                        // sees the next file change.
                        prekey = fname;
                    }

                    //ファイルデータが残っていたら保存
                    if (updateindex == true && ss.list.Count > 0 && prekey != "")
                    {
                        if (did == "TK")
                        {
                            DeleteOldTKData(ss);
                        }
                        if (did == "SE")
                        {
                            DeleteOldSEData(prekey, ss);
                        }
                        if (SaveStringList(ss, prekey, true, did == "TK") == false)
                        {
                            AddLog("ファイル保存失敗 : " + prekey, false);
                            ret = false;
                        }
                        else
                        {
                            dataupdateFlag = true;
                            if (testFlag == true)
                            {
                                AddLog(string.Format("データ詳細B 追加{0, 7}件 更新{1, 7}件 削除{2, 7}件 {3}",
                                    addc, updc, delc, System.IO.Path.GetFileName(prekey)), true);
                            }
                        }
                        ss.list.Clear();

                        readupd++;
                    }
                }
                ss.Dispose();
                // readupd counts files saved in this batch. The read counters are running sums for
                // the whole JVReadLoop, so the log line shows sums so far.
                readupdateFiles += readupd;
                readaddCount += addc;
                readupdateCount += updc;
                readdeleteCount += delc;

                AddLog(string.Format("データ      追加{0, 7}件 更新{1, 7}件 削除{2, 7}件 　{3, 4}ファイル更新",
                    readaddCount, readupdateCount, readdeleteCount, readupdateFiles), true);

                totalupdateFiles += readupd;

                // Only this batch's growth goes into the totals. If readaddCount was 500 before
                // the batch and 800 after it, totaladdCount grows by 300.
                totaladdCount += readaddCount - preadd;
                totalupdateCount += readupdateCount - preupdate;
                totaldeleteCount += readdeleteCount - predelete;

                //バッファクリア
                buffList.Clear();
                // The buffer and its byte count restart at zero for the next batch.
                totalbuffsize = 0;
            }
            return ret;
        }

        #region "Check"

        /// <summary>
        /// Runs DBCheck with the controls disabled and WorkFlag set, so the form can't be closed
        /// during the check.
        /// </summary>
        private void DataCheck()
        {
            LG_Log.Clear();
            EnabledControls(this, false, CB_Stop, false);
            WorkFlag = true;
            DBCheck();
            EnabledControls(this, true, CB_Stop, false);
            WorkFlag = false;
        }

        /// <summary>
        /// Compares the HN files under a fixed folder with the current data files under DataPath.
        /// Each line not marked deleted is rebuilt into a current key, looked up in the matching
        /// DataPath file, and counted as found, missing or deleted, with per-file and per-folder
        /// totals logged. The switch also covers other folders, but only HN is listed in the loop.
        /// </summary>
        private void DBCheck()
        {
            string path = "D:\\Umatomo3Data\\";

            string dirpath, fname, fn, str, b2, tmpstr;
            TStringList strlist = new TStringList();
            TStringList list = new TStringList();
            long i, e, j, d, skip, totalskip;
            int tmpidx, addp, pnt1;
            string[] files;

            foreach (string dir in new string[] { "HN" })
            {
                System.Windows.Forms.Application.DoEvents();
                if (CB_Stop.Checked == true)
                {
                    break;
                }

                j = 0;
                d = 0;
                totalskip = 0;
                dirpath = path + dir + "\\";
                if (System.IO.Directory.Exists(dirpath) == true)
                {
                    files = Hanyou.GetFile(dirpath, dir + "*.dat");
                    AddLog(string.Format("{0} {1, 4} ", dir, files.Length) + dirpath, false);
                    // Keys start at character 0 in KRS files and at 2 in every other file, and
                    // addp is the key length used to compare a found line.
                    pnt1 = dir == "KRS" ? 0 : 2;
                    addp = GetJVDataCodeLength(dir);
                    foreach (string file in files)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        if (CB_Stop.Checked == true)
                        {
                            break;
                        }
                        if (strlist.LoadFromFile(file, null) == false)
                        {
                            AddLog("読込失敗 " + file, false);
                        }
                        else if (System.IO.Path.GetFileName(file) != "SEnn.dat")
                        {
                            fname = "";
                            i = 0;
                            e = 0;
                            skip = 0;

                            // Lines are ordered by the DataPath file each will be looked up in, so
                            // each target file is loaded once. For HN the key is widened with "00"
                            // after its first three characters, as in the HN conversion.
                            if (dir == "HN")
                            {
                                strlist.list = strlist.list.OrderBy(ss => GetDataFileName(dir, (Hanyou.LeftSC(ss, 107, 1) == "2" ? "2" : "1") + Hanyou.LeftSC(ss, 0, 3) + "00" 
                                + Hanyou.LeftSC(ss, 3, 5), " ")).ToList();
                            }
                            else if (dir == "UM" || dir == "SK")
                            {
                                strlist.list = strlist.list.OrderBy(ss => GetDataFileName(dir, Hanyou.LeftSC(ss, 0, 10), " ")).ToList();
                            }
                            else if (dir == "KRS")
                            {
                                strlist.list = strlist.list.OrderBy(ss => GetDataFileName(dir, Hanyou.LeftSC(ss, 0, 26), " "))
                                    .ToList();
                            }
                            foreach (string idx in strlist.list)
                            {
                                if ((i + 1) % 1000 == 1)
                                {
                                    System.Windows.Forms.Application.DoEvents();
                                    if (CB_Stop.Checked == true)
                                    {
                                        break;
                                    }
                                }
                                switch (dir)
                                {
                                    case "RA":
                                    case "HR":
                                        str = Hanyou.LeftSC(idx, 0, 16);
                                        b2 = Hanyou.LeftSC(idx, 16, 1);
                                        break;
                                    case "O1":
                                    case "O2":
                                    case "O3":
                                    case "O4":
                                    case "O5":
                                    case "O6":
                                        str = Hanyou.LeftSC(idx, 0, 16);
                                        b2 = Hanyou.LeftSC(idx, 24, 1);
                                        break;
                                    case "SE":
                                        str = Hanyou.LeftSC(idx, 0, 28);
                                        b2 = Hanyou.LeftSC(idx, 28, 1);
                                        break;
                                    case "UM":
                                    case "SK":
                                        str = Hanyou.LeftSC(idx, 0, 10);
                                        b2 = Hanyou.LeftSC(idx, 10, 1);
                                        break;
                                    case "HN":
                                        str = (Hanyou.LeftSC(idx, 107, 1) == "2" ? "2" : "1") + Hanyou.LeftSC(idx, 0, 3) + "00" + Hanyou.LeftSC(idx, 3, 5);
                                        b2 = Hanyou.LeftSC(idx, 8, 1);
                                        break;
                                    case "KS":
                                    case "CH":
                                        str = Hanyou.LeftSC(idx, 0, 5);
                                        b2 = Hanyou.LeftSC(idx, 5, 1);
                                        break;
                                    case "WF":
                                        str = Hanyou.LeftSC(idx, 0, 8);
                                        b2 = Hanyou.LeftSC(idx, 8, 1);
                                        break;
                                    case "BN":
                                        str = Hanyou.LeftSC(idx, 0, 6);
                                        b2 = Hanyou.LeftSC(idx, 6, 1);
                                        break;
                                    case "BR":
                                        str = Hanyou.LeftSC(idx, 0, 6) + "00";
                                        b2 = Hanyou.LeftSC(idx, 6, 1);
                                        break;
                                    case "RC":
                                        str = Hanyou.LeftSC(idx, 16, 1) + Hanyou.LeftSC(idx, 0, 16) + Hanyou.LeftSC(idx, 26, 4) + Hanyou.LeftSC(idx, 91, 8);
                                        b2 = Hanyou.LeftSC(idx, 17, 1);
                                        break;
                                    case "YS":
                                        str = Hanyou.LeftSC(idx, 0, 14);
                                        b2 = Hanyou.LeftSC(idx, 14, 1);
                                        break;
                                    case "KRS":
                                        str = Hanyou.LeftSC(idx, 0, 26);
                                        b2 = "";
                                        break;
                                    default:
                                        str = "";
                                        b2 = "";
                                        break;
                                }
                                // Lines whose kind character is "0" are skipped. For KRS, b2 is
                                // empty, so every line is checked.
                                if (str != "" && b2 != "0")
                                {
                                    e++;
                                    d++;
                                    fn = GetDataFileName(dir, str, " ");
                                    if (fname != fn)
                                    {
                                        // A target file that can't be read skips only this line,
                                        // and fname stays on the file loaded before, so the next
                                        // line tries the load again.
                                        if (list.LoadFromFile(fn, null) == false)
                                        {
                                            AddLog("読込失敗 " + System.IO.Path.GetFileName(fn), false);
                                            continue;
                                        }
                                        fname = fn;
                                        list.Sort();
                                    }

                                    if (list.list.Count > 0)
                                    {
                                        if (dir == "HN")
                                        {
                                            // The leading "1" or "2" only chose the file. The
                                            // lookup uses the 10-character HN key.
                                            str = str.Substring(1, 10);
                                        }
                                        tmpidx = list.IndexOf(str, pnt1);
                                        if (tmpidx < 0)
                                        {
                                            // A missing SE line whose 10-character part is all
                                            // zeros is logged separately and not counted as
                                            // expected, so it doesn't cause a count mismatch.
                                            if (dir == "SE" && str.Substring(16, 10) == "0000000000")
                                            {
                                                AddLog("データなし（海外馬登録番号未設定データ） " + str + ":" + System.IO.Path.GetFileName(fn), false);
                                                skip++;
                                                totalskip++;
                                            }
                                            else
                                            {
                                                AddLog("データなし " + str + ":" + System.IO.Path.GetFileName(fn), false);
                                            }
                                        }
                                        else
                                        {
                                            tmpstr = list.list[tmpidx];
                                            if (str != Hanyou.LeftSC(tmpstr, pnt1, addp))
                                            {
                                                AddLog("コード不一致 " + str + ":" + Hanyou.LeftSC(tmpstr, pnt1, addp), false);
                                            }
                                            else if (Hanyou.LeftSC(tmpstr, addp + pnt1, 1) == "0")
                                            {
                                                AddLog("削除データ " + str, false);
                                            }
                                            i++;
                                            j++;
                                        }
                                    }
                                }
                            }
                            // i counts lines found and e − skip the lines expected. When they
                            // differ, the first position where the two sorted lists hold different
                            // keys is logged.
                            AddLog(string.Format("{0, 6}/{1, 6} ", i, (e - skip)) + System.IO.Path.GetFileName(file), false);

                            if (i != e - skip)
                            {
                                AddLog("データ数不一致 ", false);
                                for (int idx = 0; idx < strlist.list.Count; idx++)
                                {
                                    if (list.list.Count <= idx)
                                    {
                                        break;
                                    }
                                    if (Hanyou.LeftSC(strlist.list[idx], pnt1, addp) != Hanyou.LeftSC(list.list[idx], pnt1, addp))
                                    {
                                        AddLog(idx.ToString(), false);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    AddLog(string.Format("{0} {1, 9}/{2, 9} ", dir, j, (d - totalskip)), false);
                }
            }
        }
        #endregion
    }
}
