/*
 * Drives whole jobs of the downloader end to end. Each test builds an App around Form1, starts it,
 * and sets DialogPath before the click whose dialog reads it. It then clicks handlers by name and
 * checks the messages, the info line, the log rows and the files under the data folder. NewSetup
 * is the shared path through 新規 and 開始 that most tests, and RuleTests, begin with; it hands back
 * the App still open, so the caller disposes it with using. Tests that need a later start keep the
 * store and Home of the first App and pass them to a new one, so what the first run wrote on disk
 * is what the next run sees.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing;
using Xunit;

namespace CyvaVio.Tests
{
    /// <summary>
    /// One test a job of ../shared/JOBS.md, through Form1 as Program starts it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Without a subscription, starting alone must give the title, the setup prompt and the
        /// Umatomo folder under Home.
        /// </summary>
        [Fact]
        public void Start_OpensWindowAndPromptsForSetup()
        {
            using (App app = new App(false))
            {
                app.Start();
                Assert.Equal("馬トモ2EX データダウンローダー", app.Form.Text);
                Assert.Contains(app.Messages, m => m.StartsWith("初期データセットアップを開始します。"));
                Assert.Equal("「新規」か「フォルダ指定」を選択してください。", app.Info);
                Assert.True(Directory.Exists(app.Home + "Umatomo"));
            }
        }

        /// <summary>
        /// 新規 → folder dialog → 開始, on the sample store or another.
        /// </summary>
        internal static App NewSetup(bool subscribed, string store = null)
        {
            App app = new App(subscribed, store);
            app.Start();
            // NewDir's path ends in a separator, which is trimmed here so the dialog gives back a
            // bare folder path.
            app.DialogPath = App.NewDir().TrimEnd('/');
            // B_New reads DialogPath, so DialogPath has to be set before this click, and 開始
            // follows only after a folder has been chosen.
            app.Click("B_New_MouseClick");
            app.Click("B_Start_MouseClick");
            return app;
        }

        /// <summary>
        /// With a subscription and the sample store, the setup must write every listed file with
        /// content, then exact values for the count file and the track-correction files.
        /// </summary>
        [Fact]
        public void NewSetup_WritesDataIndexPastResultsAndTrackCorrection()
        {
            using (App app = NewSetup(true))
            {
                foreach (string f in new[] { "RA/RA202404a.dat", "SE/SE202404a.dat", "UM/UM20205.dat", "KS/KS11.dat", "CH/CH10.dat",
                    "HN/HN17.dat", "YS/YS2024.dat", "RA/RA2024.idx", "SE/SE2024.idx", "UM/UM2020.idx", "KS/KS.idx", "CH/CH.idx",
                    "HN/HN17.idx", "Time/P2024.dat", "Time/PA.dat", "Fromdate.dat" })
                {
                    // Passing f as the message makes a failure name the file that is missing or
                    // empty.
                    Assert.True(File.Exists(App.Data(f)) && new FileInfo(App.Data(f)).Length > 0, f);
                }
                Assert.Equal(5, File.ReadAllLines(App.Data("KRS/KRS20205.dat")).Length);
                Assert.Equal("T0407050874", File.ReadAllText(App.Data("Time/T2024.dat")).Trim());
                Assert.Equal("2024T0407050874", File.ReadAllText(App.Data("Time/TA.dat")).Trim());
                // A store file the setup has no use for is only logged by name, and the run still
                // completes.
                Assert.Contains(app.Log, l => l.Contains("未使用データ") && l.Contains("H120240407170000.txt"));
                Assert.Contains(app.Log, l => l.Contains("データ更新　完了"));
                Assert.Equal("データ更新を終了しました。", app.Info);
                CustomControl.ProgressBarEx bar = app.Get<CustomControl.ProgressBarEx>("PB_Bar");
                // Max > 0 keeps an empty bar, where Position and Max are both 0, from passing as
                // full.
                Assert.True(bar.Visible && bar.Max > 0 && bar.Position == bar.Max);
            }
        }

        /// <summary>
        /// With JVLinkClass.Subscribed false, JVOpen answers -303, and the run must stop there
        /// without writing any data.
        /// </summary>
        [Fact]
        public void NewSetup_WithoutSubscription_StopsAtJVOpen()
        {
            using (App app = NewSetup(false))
            {
                Assert.Contains(app.Log, l => l.Contains("JVOpen(-303) Data Lab.サービスキーが設定されていません。"));
                Assert.Contains(app.Log, l => l.Contains("データ更新 中止"));
                // WorkFlag must be back to false, since Close_IsRefusedWhileRunning shows a true
                // flag blocks closing.
                Assert.False(app.Get<bool>("WorkFlag"));
                // The stop box is left disabled, and shows the gray cell of the check-box sheet.
                CustomControl.CheckBoxEx stop = app.Get<CustomControl.CheckBoxEx>("CB_Stop");
                Assert.False(stop.Enabled);
                using (Bitmap b = new Bitmap(stop.Width, stop.Height))
                {
                    stop.DrawToBitmap(b, new Rectangle(0, 0, b.Width, b.Height));
                    // The pixel sits at x 9 and y (Height − 12) / 2; for a control 20 pixels high
                    // that is y 4.
                    Assert.Equal(Color.FromArgb(160, 160, 160).ToArgb(), b.GetPixel(9, (stop.Height - 12) / 2).ToArgb());
                }
                // Only the settings written before the download are there.
                Assert.Equal(new[] { "Dloption.dat", "Setupfd.dat" },
                    Directory.GetFiles(App.Data(""), "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(f => f));
            }
        }

        /// <summary>
        /// Three refusals in one loop: a cancelled dialog (null), a folder that does not exist, and
        /// a folder that already holds Umatomo2EX_Data; each gives its own message.
        /// </summary>
        [Fact]
        public void NewSetup_RefusesCancelledMissingAndUsedFolders()
        {
            using (App app = new App(true))
            {
                app.Start();
                string used = App.NewDir();
                Directory.CreateDirectory(used + "Umatomo2EX_Data");
                foreach (string path in new[] { null, used + "missing", used.TrimEnd('/') })
                {
                    app.DialogPath = path;
                    app.Click("B_New_MouseClick");
                }
                Assert.Contains("新規データセットアップを中止しました。", app.Messages);
                Assert.Contains("指定したフォルダが存在しません。", app.Messages);
                Assert.Contains(app.Messages, m => m.StartsWith("指定したフォルダ内に、「Umatomo2EX_Data」フォルダが存在します。"));
                Assert.False(app.Get<System.Windows.Forms.Panel>("P_Setup").Visible);
                // selectPath is static, so it is read straight from Form1; none of the three
                // refusals may leave a path in it.
                Assert.Equal("", Form1.selectPath);
            }
        }

        /// <summary>
        /// Stopping after 新規 but before 開始 must re-enable both choice buttons and hide the setup
        /// panel.
        /// </summary>
        [Fact]
        public void CancelSetup_RestoresControls()
        {
            using (App app = new App(true))
            {
                app.Start();
                app.DialogPath = App.NewDir().TrimEnd('/');
                app.Click("B_New_MouseClick");
                Assert.False(app.Get<CustomControl.ButtonEx>("B_New").Enabled);
                app.Click("B_Stop_MouseClick");
                Assert.Contains("新規データセットアップを中止しました。", app.Messages);
                Assert.False(app.Get<System.Windows.Forms.Panel>("P_Setup").Visible);
                Assert.True(app.Get<CustomControl.ButtonEx>("B_New").Enabled);
                Assert.True(app.Get<CustomControl.ButtonEx>("B_Folder").Enabled);
                // B_New alone creates no Umatomo2EX_Data in the chosen folder.
                Assert.False(Directory.Exists(app.DialogPath + "/Umatomo2EX_Data"));
            }
        }

        [Fact]
        public void UpdateAtStart_ReplacesNewerRowsThenFindsNothingNew()
        {
            // A copy of the store, since this test adds a file to it.
            string store = App.CopyStore();
            string home;
            using (App setup = NewSetup(true, store))
            {
                // Home is kept so the later Apps start with the settings this setup wrote.
                home = setup.Home;
            }
            // A newer file holds the same race with a later creation date.
            string newer = store + "RACE/RA20240408170000.txt";
            File.Copy(store + "RACE/RA20240407170000.txt", newer);
            App.Patch(newer, 3, "20240408");

            using (App app = new App(true, store, home))
            {
                app.Start();
                Assert.Contains(app.Log, l => l.Contains("データ更新開始"));
                Assert.Contains(app.Log, l => l.Contains("データ更新　完了"));
                Assert.Equal("データ更新を終了しました。", app.Info);
                string[] ra = File.ReadAllLines(App.Data("RA/RA202404a.dat"), Encoding.GetEncoding("Shift_JIS"));
                // Characters 18 to 26 of the row are its kind and date, as in RuleTests' Merge;
                // "720240408" carries the patched date, and Assert.Single shows the newer row
                // replaced the old one instead of being added.
                Assert.Equal("720240408", Assert.Single(ra).Substring(18, 9));
                // Fromdate.dat now holds the newer file's timestamp on its RACE line.
                Assert.Contains("RACE420240408170000", File.ReadAllLines(App.Data("Fromdate.dat")));
            }
            // A third start over the same store must find nothing, because Fromdate.dat moved past
            // the newer file.
            using (App app = new App(true, store, home))
            {
                app.Start();
                Assert.Equal("新しいデータはありません。", app.Info);
            }
        }

        /// <summary>
        /// A fresh empty folder is refused; the folder a finished NewSetup left is accepted, saved
        /// with a [Data] prefix and a trailing backslash, and updated at once, which finds nothing
        /// new.
        /// </summary>
        [Fact]
        public void FolderDesignation_AcceptsOnlyFinishedDataFolderAndUpdates()
        {
            string folder;
            using (App setup = NewSetup(true))
            {
                folder = setup.DialogPath;
            }
            using (App app = new App(true))
            {
                app.Start();
                app.DialogPath = App.NewDir().TrimEnd('/');
                app.Click("B_Folder_MouseClick");
                Assert.Contains("指定したフォルダ内に、データファイルが存在しません。", app.Messages);

                app.DialogPath = folder;
                app.Click("B_Folder_MouseClick");
                Assert.Contains("[Data]" + folder + "\\", File.ReadAllLines(app.Home + "Umatomo/Valtetra2EX_DataPath.dat"));
                Assert.Contains(app.Log, l => l.Contains("JVOpen DATAOPTION"));
                Assert.Contains(app.Log, l => l.Contains("データ更新　完了"));
                Assert.Equal("新しいデータはありません。", app.Info);
                Assert.False(app.Get<bool>("WorkFlag"));
            }
        }

        [Fact]
        public void StopBox_StopsRunAndKeepsProgressForNextRun()
        {
            // A refused setup leaves the data folder, options and Setupfd.dat ready.
            using (App app = NewSetup(false))
            {
                string setupfd = File.ReadAllText(App.Data("Setupfd.dat"));
                // Subscribed is static, so turning it on here lets the direct SetupMain calls
                // below get past JVOpen.
                JVDTLabLib.JVLinkClass.Subscribed = true;
                app.Get<CustomControl.CheckBoxEx>("CB_Stop").Checked = true;
                // With the stop box checked, SetupMain returns false and leaves Setupfd.dat
                // unchanged and no Fromdate.dat, so the next run starts from the same point.
                Assert.False((bool)app.Call("SetupMain"));
                Assert.Contains(app.Log, l => l.Contains("中止処理中"));
                Assert.Equal(setupfd, File.ReadAllText(App.Data("Setupfd.dat")));
                Assert.False(File.Exists(App.Data("Fromdate.dat")));

                app.Get<CustomControl.CheckBoxEx>("CB_Stop").Checked = false;
                // Unchecking the box lets the same form finish the setup it stopped.
                Assert.True((bool)app.Call("SetupMain"));
                Assert.True(File.Exists(App.Data("Fromdate.dat")));
            }

            // A setup that fails after RACE keeps the races for track correction in Tmp, and the
            // next start resumes it and makes the track-correction files.
            string store = App.CopyStore();
            Directory.CreateDirectory(store + "TOKU");
            // A TOKU file whose only record is "TK1" cannot be converted, so the setup fails at
            // TK.
            File.WriteAllText(store + "TOKU/TK20240410000000.txt", "TK1\r\n");
            string home;
            using (App app = NewSetup(true, store))
            {
                home = app.Home;
                Assert.Contains(app.Log, l => l.Contains("データ不備 : TK"));
                // BHidx.tmp in Tmp holds the kept races, and no T2024.dat has been written yet.
                Assert.True(File.Exists(App.Data("Tmp/BHidx.tmp")));
                Assert.False(File.Exists(App.Data("Time/T2024.dat")));
            }
            // With the bad file gone, the next start resumes the setup and finishes the track
            // correction.
            File.Delete(store + "TOKU/TK20240410000000.txt");
            using (App app = new App(true, store, home))
            {
                app.Start();
                Assert.Contains(app.Log, l => l.Contains("データ更新　完了"));
                Assert.Equal("T0407050874", File.ReadAllText(App.Data("Time/T2024.dat")).Trim());
            }
        }

        /// <summary>
        /// A null row is added to the log before saving, to check how an empty row is written.
        /// </summary>
        [Fact]
        public void SaveLog_WritesRowsAsUtf8()
        {
            using (App app = NewSetup(false))
            {
                // A row with no value is saved as an empty line.
                app.Get<CustomControl.ListGrid>("LG_Log").Add(null);
                // Here DialogPath is a file path, which the save dialog gives back.
                app.DialogPath = App.NewDir() + "log.txt";
                app.Click("B_SaveLog_MouseClick");
                Assert.Contains("ログを保存しました。" + app.DialogPath, app.Messages);
                // Reading the file back as UTF-8 must give exactly the log rows, the empty one
                // included.
                Assert.Equal(app.Log, File.ReadAllLines(app.DialogPath, Encoding.UTF8));
                Assert.Equal("", app.Log.Last());
            }
        }

        [Fact]
        public void Close_IsRefusedWhileRunning()
        {
            using (App app = new App(false))
            {
                app.Start();
                // Setting WorkFlag by name makes the form act as if a download were running.
                app.Set("WorkFlag", true);
                app.Click("B_Close_MouseClick");
                Assert.Contains(app.Messages, m => m.StartsWith("ダウンロード処理中です。"));
                Assert.False(app.Form.IsDisposed);

                app.Set("WorkFlag", false);
                app.Click("B_Close_MouseClick");
                // Once the flag is cleared, the same click closes and disposes the form.
                Assert.True(app.Form.IsDisposed);
            }
        }
    }
}
