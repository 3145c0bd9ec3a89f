/*
 * Builds per-year files of daily turf and dirt time-difference values and per-race pace slots from
 * the monthly RA (race) and SE (runner) files, then merges every year file into TA.dat and PA.dat.
 * MakeBabaDataOld chooses the years and the month-and-course keys, and loads each year's existing
 * T and P files into 11- and 91-character entries held in two shared lists. It then passes each
 * key's races and runners to MakeBabaHoseiOld. That method walks the races day by day. It scores
 * the top-placed runner with BabaHoseiOld, which uses the class, standard-time and threshold
 * tables, and grades the lap split with MakeRacePace and GetZenhan. It inserts each finished day's
 * entries into the shared lists, which are then sorted, joined into one line per year and saved.
 * Combinations the tables do not list produce 0, -1 or 999, and the callers treat these as "no
 * value".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using VALTETRA.myClass;

namespace CyvaVio
{
    /// <summary>
    /// Holds only static methods and no fields. The one state shared between calls is the pair of T
    /// and P TStringList objects: MakeBabaDataOld creates them, and every MakeBabaHoseiOld call it
    /// makes inserts into them.
    /// </summary>
    class Make
    {
        /// <summary>
        /// 馬場補正データ作成
        /// </summary>
        /// <param name="codeList"></param>
        /// <returns></returns>
        public static bool MakeBabaDataOld(TStringList codeList, Form1 form1, int logpos)
        {
            // Creates the Time folder under Form1.DataPath when needed. If that fails, nothing is
            // read or written and the method returns false at once.
            if (Hanyou.MakeDirectory(Form1.DataPath + "Time", false) == false) { return false; }

            // First year processed when no code list is given. When a list is given, the years
            // come from the codes instead and this value is not used.
            int start_year = 1986; //データ作成開始年

            // These four lists are created once and reused. t_str and p_str collect one year's
            // entries and are cleared at the start of each year, while tempra_str and tempse_str
            // are reloaded for every month.
            TStringList p_str = new TStringList();
            TStringList t_str = new TStringList();
            TStringList tempra_str = new TStringList();
            TStringList tempse_str = new TStringList();

            int[] years;
            // With no code list the range runs from 1986 through the clock's year Y, because
            // Range(1986, Y - 1985) yields Y - 1985 values ending at Y. If the year text could not
            // be parsed, ToIntDef gives 0, the count is negative and Enumerable.Range throws
            // ArgumentOutOfRangeException.
            if (codeList == null) { years = Enumerable.Range(start_year, (Hanyou.ToIntDef(DateTime.Now.ToString("yyyy"), 0)) - (start_year - 1)).ToArray(); }
            else
            {
                // With a code list, each code's first four characters are its year. Codes for
                // several days of one year collapse into one entry, so each year is rebuilt once.
                // A code shorter than four characters makes Substring throw.
                years = codeList.list.Select(c => Hanyou.ToIntDef(c.Substring(0, 4), 0)).Distinct().ToArray();
            }
            foreach (int year in years)
            {
                // One progress message per year goes to the log position the caller passed in.
                form1.WriteLog("馬場補正データ作成中(" + year.ToString() + "年)", false, logpos);
                // Per-year output files are named with the letter and four-digit year, such as
                // T1990.dat and P1990.dat. Their nine-character names matter for the length test
                // in the merge step at the end.
                string tfile = Form1.DataPath + "Time\\T" + year.ToString() + ".dat"; //baba
                string pfile = Form1.DataPath + "Time\\P" + year.ToString() + ".dat"; //pace

                string tstr, pstr;

                //既存データ 
                t_str.list.Clear();
                // Existing entries are loaded first so that days this run does not rebuild keep
                // their stored values in the rewritten file.
                if (File.Exists(tfile))
                {
                    TStringList list = new TStringList();
                    // A file that exists but cannot be read ends the whole run with false. Years
                    // processed before it have already been saved by then.
                    if (list.LoadFromFile(tfile, null) == false) { return false; }
                    if (list.list.Count > 0)
                    {
                        tstr = list.list[0];
                        // The T file keeps all its entries on the first line with no separators.
                        // Each entry is 11 characters: T or D, four-digit month-day, two-digit
                        // course and four-digit value. A line whose length is not a multiple of 11
                        // makes the last Substring throw.
                        for (int i = 0; i < tstr.Length; i += 11)
                        {
                            t_str.list.Add(tstr.Substring(i, 11));
                        }
                    }
                }

                // p_str is cleared and refilled the same way from the P file.
                p_str.list.Clear();
                if (File.Exists(pfile))
                {
                    TStringList list = new TStringList();
                    if (list.LoadFromFile(pfile, null) == false) { return false; }
                    if (list.list.Count > 0)
                    {
                        pstr = list.list[0];
                        // Pace entries are 91 characters: an asterisk, month-day, course, and an
                        // 84-character row of twelve 7-character race slots, since 1 + 4 + 2 + 84
                        // = 91.
                        for (int i = 0; i < pstr.Length; i += 91)
                        {
                            p_str.list.Add(pstr.Substring(i, 91));
                        }
                    }
                }

                // Months are handled in order. A month with no keys, or with an empty RA or SE
                // file, is skipped, but a failed load ends the run with false.
                for (int month = 1; month <= 12; month++)
                {
                    string[] jclist;
                    if (codeList == null)
                    {
                        // With no code list, the meeting keys come from this month's race records,
                        // read here. Only records with "7" at offset 18 are used,
                        // and only those whose year and month match this iteration. A key is the
                        // year and month (six characters) plus the two-character course code.
                        if (tempra_str.LoadFromFile(Form1.DataPath + string.Format("RA\\RA{0, 4}{1:D2}a.dat", year, month), null) == false) { return false; }
                        jclist = tempra_str.list.Where(c => c.Substring(18, 1) == "7" && Hanyou.ToIntDef(c.Substring(2, 4), 0) == year && Hanyou.ToIntDef(c.Substring(6, 2), 0) == month).Select(s => s.Substring(2, 6) + s.Substring(10, 2)).Distinct().ToArray();
                    }
                    else
                    {
                        // Keys take code characters 0-5 (year and month) and 8-9 (course) and drop
                        // characters 6-7. A list naming several days of one course in one month
                        // therefore yields a single key, and the whole month is rebuilt for that
                        // course.
                        jclist = codeList.list.Where(c => Hanyou.ToIntDef(c.Substring(0, 4), 0) == year && Hanyou.ToIntDef(c.Substring(4, 2), 0) == month).Select(s => s.Substring(0, 6) + s.Substring(8, 2)).Distinct().ToArray();
                    }

                    // Nothing in this month needs rebuilding.
                    if (jclist.Length == 0)
                    {
                        continue;
                    }


                    // Sorting makes meetings run in key order, which within one month means by
                    // course code.
                    jclist = jclist.OrderBy(s => s).ToArray();

                    // The month's RA file is read again here, in both branches, so tempra_str
                    // holds the whole month before it is filtered per key.
                    string buf = Form1.DataPath + string.Format("RA\\RA{0, 4}{1:D2}a.dat", year, month);
                    if (tempra_str.LoadFromFile(buf, null) == false) { return false; }
                    // A file that loads but has no lines is logged by name and the month is
                    // skipped; the year's files are still written afterwards.
                    if (tempra_str.list.Count <= 0)
                    {
                        form1.AddLog("ファイル読込失敗 :" + Path.GetFileName(buf), false);
                        continue;
                    }
                    // Sorting groups each race's lines together; MakeBabaHoseiOld also sorts its
                    // own subset again.
                    tempra_str.Sort();

                    // Runner lines for the same month come from the SE file, with the same rules
                    // for failure and for an empty file as the RA file.
                    buf = Form1.DataPath + string.Format("SE\\SE{0, 4}{1:D2}a.dat", year, month);
                    if (tempse_str.LoadFromFile(buf, null) == false) { return false; }
                    if (tempse_str.list.Count <= 0)
                    {
                        form1.AddLog("ファイル読込失敗 :" + Path.GetFileName(buf), false);
                        continue;
                    }
                    tempse_str.Sort();

                    foreach (string jc in jclist)
                    {
                        // Lets the window handle pending messages between meetings, so the UI
                        // keeps responding during a long rebuild.
                        System.Windows.Forms.Application.DoEvents();

                        // Each call gets new lists holding only the RA and SE lines whose
                        // characters 2-7 and 10-11 match the key, and the callee disposes them.
                        // t_str and p_str are the same objects on every call, so entries for all
                        // meetings of the year build up in them. The bool result is not checked.
                        MakeBabaHoseiOld(jc, new TStringList(tempra_str.list.Where(s => s.Substring(2, 6) + s.Substring(10, 2) == jc).ToArray()), new TStringList(tempse_str.list.Where(s => s.Substring(2, 6) + s.Substring(10, 2) == jc).ToArray()), t_str, p_str, form1);
                    }

                }

                //馬場前後補正値を併合して必要箇所をリプレース

                //baba
                if (t_str.list.Count > 0)
                {
                    // Sorting orders entries as text: every D entry comes before every T entry,
                    // then by month-day and course. The sorted entries are joined and the list is
                    // replaced by that single line, which is the layout read back at the top of
                    // the year loop.
                    t_str.Sort();
                    string s = "";
                    foreach (string t in t_str.list)
                    {
                        s += t;
                    }
                    t_str.list.Clear();
                    t_str.list.Add(s);

                    // A save failure stops the whole run with false. When t_str is empty this
                    // block is skipped and any existing file stays untouched.
                    if (form1.SaveStringList(t_str, tfile, false, false) == false) return false;
                }

                //pace
                if (p_str.list.Count > 0)
                {
                    // Pace entries all start with an asterisk, so this sort orders them by
                    // month-day and then course before they are joined and saved.
                    p_str.Sort();
                    string s = "";
                    foreach (string p in p_str.list)
                    {
                        s += p;
                    }
                    p_str.list.Clear();
                    p_str.list.Add(s);
                    if (form1.SaveStringList(p_str, pfile, false, false) == false) return false;
                }


            }

            //テキスト形式に変換
            TStringList outdata = new TStringList();
            // After every year has been written, all T files and then all P files in the folder
            // are merged into one file per kind, including years this run did not rebuild.
            TStringList indata = new TStringList();
            // ofs 0 handles the T files into TA.dat and ofs 1 the P files into PA.dat. outdata is
            // cleared for each pass, while indata is simply reloaded for each file.
            for (int ofs = 0; ofs < 2; ofs++)
            {
                outdata.list.Clear();
                // Hanyou.GetFile supplies the candidate paths for the pattern T*.dat or P*.dat in
                // the Time folder.
                foreach (string fpath in Hanyou.GetFile(Form1.DataPath + "Time\\", (ofs == 0 ? "T" : "P") + "*.dat"))
                {
                    string fname = Path.GetFileName(fpath);
                    // Only nine-character names such as T1990.dat pass this test. TA.dat and
                    // PA.dat have six-character names, so a merged file is never read back into
                    // itself.
                    if (fname.Length == 9)
                    {
                        // Characters 1-4 of the name must read as a number of at least 1000. A
                        // non-numeric part gives 0 from ToIntDef, and the file is skipped.
                        if (Hanyou.ToIntDef(fname.Substring(1, 4), 0) >= 1000) //1000年以前は除外
                        {
                            // The load result is not checked. A file whose load leaves indata
                            // empty adds nothing.
                            indata.LoadFromFile(fpath, null);
                            if (indata.list.Count > 0)
                            {
                                // Each merged line is the four-digit year followed by that year
                                // file's whole first line, with its entries still joined together.
                                outdata.list.Add(fname.Substring(1, 4) + indata.list[0]);
                            }
                        }
                    }
                }
                if (outdata.list.Count > 0)
                {
                    // The merged file is written only when at least one year file contributed a
                    // line. Otherwise an earlier TA.dat or PA.dat stays as it was.
                    if (form1.SaveStringList(outdata, Form1.DataPath + "Time\\" + (ofs == 0 ? "T" : "P") + "A.dat", false, false) == false) return false;
                }

            }

            // Reached only when every required load and every save above succeeded.
            return true;
        }

        /// <summary>
        /// 馬場補正データ作成（特定コースデータのみ）（旧版）
        /// </summary>
        /// <param name="raList"></param>
        /// <param name="seList"></param>
        /// <param name="tList"></param>
        /// <param name="pList"></param>
        /// <returns></returns>
        private static bool MakeBabaHoseiOld(string code, TStringList raList, TStringList seList, TStringList tList, TStringList pList, Form1 form1)
        {
            // Both lists cover one month and one course. Sorting puts races in key order, so the
            // day-change logic below sees each day's races together and the SE scan finds a race's
            // runners as one block.
            raList.Sort();
            seList.Sort();

            // Ten-character date-and-course key of a day on which some race's runner count did not
            // match. Once it is set, flushday writes nothing for that day and the day's later
            // races are skipped.
            string notmakedate = ""; //作成しない日
            // Pace row of the day being built. It is reset to 84 spaces at each new day, giving
            // twelve 7-character slots.
            string pstr = "";
            // Date-and-course key (eight date characters plus course) of the day being
            // accumulated. It stays empty until the first accepted race, which stops flushday from
            // writing anything before then.
            string lastdate = "";
            // Course code from characters 6-7 of the key, whose first six characters are the year
            // and month.
            string jyou = code.Substring(6, 2);
            // Per-day counters and best scores for turf and dirt. The -999 set at each new day
            // means no race has given a score yet.
            int traces = 0;//芝レース数カウント用
            int draces = 0;//ダートレース数カウント用
            float ttime = 0;
            float dtime = 0;

            string chakusa, pace, paceslot;
            int agari3f, r_track, horse_count, r_jouken, r_kyori, r_shubetu;
            

            bool dfuritsuflag;
            // Per-day flags, set by qualifying races of 1800m or less and 1600m or less, and by a
            // winner faster than the threshold (tmaxflag, dmaxflag). They feed the write rule in
            // flushday.
            bool t1800flag = false;
            bool d1800flag = false;
            bool t1600flag = false;
            bool d1600flag = false;
            bool tmaxflag = false;
            bool dmaxflag = false;

            // Closure over the locals above that writes the finished day into tList and pList. It
            // runs when a new day starts and once after the loop, so it sees the counters as they
            // stood at the end of lastdate.
            Action flushday = new Action(() =>
            {
                if (lastdate != "")
                {
                    //馬場差造用日付の時は書き込まない
                    if (notmakedate == "" || lastdate != notmakedate)
                    {
                        // A turf value is written for any of four reasons: a threshold-beating
                        // winner that day, at least two qualifying turf races, both the 1800m and
                        // the 1600m flag, or the 1600m flag with a score recorded. One ordinary
                        // turf race alone writes nothing.
                        if (tmaxflag || (traces >= 2) || (t1600flag && t1800flag) || (t1600flag && ttime != -999))
                        {
                            if (tmaxflag)
                            {
                                // A threshold day is stored as the cap value 1000, whatever the
                                // score.
                                ttime = 1000;
                            }
                            else
                            {
                                // The score is multiplied by 100, offset by 1000 and capped at
                                // 1000. For example, -0.5 becomes 950, and any positive score
                                // becomes 1000. The int cast below truncates, so 906.4 is written
                                // as 0906.
                                ttime = ttime * 100f + 1000f;
                                if (ttime > 1000) { ttime = 1000; }
                            }
                            // The entry is T, the month-day from characters 4-7 of lastdate, the
                            // course and the four-digit value: eleven characters. Its first seven
                            // characters identify surface, day and course, and the 7 and 0 passed
                            // to Insert match that length and starting position.
                            tList.Insert("T" + lastdate.Substring(4, 4) + jyou + string.Format("{0:D4}", ((int)ttime)), 7, 0);
                        }

                        if (dmaxflag || (draces >= 2) || (d1600flag && d1800flag) || (d1600flag && dtime != -999))
                        {
                            if (dmaxflag)
                            {
                                dtime = 1000;
                            }
                            else
                            {
                                // Dirt uses the same mapping and then multiplies by 1.05 before
                                // the cap, so a score of -1 gives 900 and then 945. Any dirt value
                                // from about 952.4 upward ends at 1000.
                                dtime = dtime * 100f + 1000f;
                                dtime = (float)(dtime * 1.05); //0.6.7.2作成分に0.005加算（前後半馬場差補正のため）
                                if (dtime > 1000) { dtime = 1000; }
                            }
                            // Dirt entries start with D, so after the yearly sort they come before
                            // the T entries.
                            tList.Insert("D" + lastdate.Substring(4, 4) + jyou + string.Format("{0:D4}", ((int)dtime)), 7, 0);
                        }

                        // The pace row is written only if at least one race slot was filled. Its
                        // entry is an asterisk, month-day, course and the 84-character row.
                        if (pstr.Trim() != "")
                            pList.Insert("*" + lastdate.Substring(4, 4) + jyou + pstr, 7, 0);
                    }
                }
            });


            foreach (string ra_data in raList.list)
            {
                // Lines whose byte length differs from the expected RA record length are ignored,
                // so the fixed offsets below are read only from full-length records.
                if (Hanyou.ByteLength(ra_data) != form1.GetJVDataLength("RA")) { continue; }
                // Races without 7 at offset 18 are not used, neither for scores nor for pace.
                if (Hanyou.LeftSC(ra_data, 18, 1) != "7") { continue; }

                // Sixteen-character race key taken from offset 2. Characters 0-3 are the year, 4-7
                // the month-day, 8-9 the course and 14-15 the race number.
                string racekey = Hanyou.LeftSC(ra_data, 2, 16);
                // The list is sorted, so the first race from a month later than the key's month
                // ends the loop.
                if (Hanyou.ToIntDef(racekey.Substring(0, 6), 0) > Hanyou.ToIntDef(code.Substring(0, 6), 0)) { break; }
                // Races at other courses in the same month are passed over.
                if (racekey.Substring(0, 6) + racekey.Substring(8, 2) != code) { continue; }

                if (racekey.Substring(0, 10) == notmakedate) { continue; } //馬場差造用日付は作成しない


                // Number of runners the race record declares; it is compared below with the count
                // of SE lines found.
                horse_count = Hanyou.ToIntDef(Hanyou.LeftSC(ra_data, 897, 2), 0);

                // First race of a new day: the previous day is flushed before its counters are
                // reset, and only then does lastdate move to the new key.
                if (lastdate != racekey.Substring(0, 10))
                {
                    flushday();
                    // Twelve blank slots of seven characters each.
                    pstr = "".PadLeft(84, ' ');
                    traces = 0;
                    draces = 0;
                    ttime = -999;
                    dtime = -999;
                    t1800flag = false;
                    d1800flag = false;
                    t1600flag = false;
                    d1600flag = false;
                    tmaxflag = false;
                    dmaxflag = false;
                    lastdate = racekey.Substring(0, 10);
                }

                // Runner lines of the current race that pass the 7 test at offset 30.
                List<string> sedata = new List<string>();

                dfuritsuflag = false; //出走取り消し・競走除外あり

                // Finds the first SE line whose race key at offset 2 matches. A race with no
                // runner lines is skipped entirely, and its pace slot stays blank.
                int seindex = seList.IndexOf(racekey, 2);
                if (seindex < 0) { continue; }

                // Runner lines of one race sit together after sorting, so the scan stops at the
                // first line of another race. Lines of the wrong length are skipped without ending
                // the scan.
                for (int st = seindex; st < seList.list.Count; st++)
                {
                    string sestr = seList.list[st];
                    if (Hanyou.ByteLength(sestr) != form1.GetJVDataLength("SE")) { continue; }

                    if (racekey != Hanyou.LeftSC(sestr, 2, 16))
                    {
                        break;
                    }
                    else
                    {
                        // Only runner records with "7" (final results) at offset 30 are counted.
                        if (Hanyou.LeftSC(sestr, 30, 1) == "7")
                        {
                            sedata.Add(sestr);
                        }
                    }
                }
                // A count differing from the declared one marks the whole day. This race is
                // skipped, later races that day are skipped by the key test above, and flushday
                // writes nothing for the day, which also drops races already counted.
                if (horse_count != sedata.Count)
                {
                    dfuritsuflag = true;
                    notmakedate = racekey.Substring(0, 10);
                }

                if (dfuritsuflag) { continue; }

                // Runners are put in horse-number order (offset 56). BabaHoseiOld reorders them by
                // placing itself.
                sedata = sedata.OrderBy(s => Hanyou.LeftSC(s, 56, 2)).ToList();

                // One-character pace grade from the lap times, or a space when no grade could be
                // made.
                pace = MakeRacePace(ra_data);

                // These fields are read at offsets 721, 713, 650 and 632. The rating code tests
                // them as track code (below 23 is turf), distance, condition code and race type.
                r_track = Hanyou.ToIntDef(Hanyou.LeftSC(ra_data, 721, 2), 0);
                r_kyori = Hanyou.ToIntDef(Hanyou.LeftSC(ra_data, 713, 4), 0);
                r_jouken = Hanyou.ToIntDef(Hanyou.LeftSC(ra_data, 650, 3), 0);
                r_shubetu = Hanyou.ToIntDef(Hanyou.LeftSC(ra_data, 632, 2), 0);

                // Only races whose value at offset 901 is at least 5 and whose track code is below
                // 50 are scored. The 7 test repeats the one at the top of the loop.
                if (Hanyou.ToIntDef(Hanyou.LeftSC(ra_data, 901, 2), 0) >= 5 && Hanyou.LeftSC(ra_data, 18, 1) == "7" && r_track < 50)
                {
                    // The result is 9999 when the top-placed runner beat the threshold time, and
                    // 999 when there is no standard, no class value or no usable time. Any other
                    // value is the score in tenths of a second per 100m.
                    float tjikan = BabaHoseiOld(sedata, ra_data);

                    // A threshold result sets the max flag for the surface: track codes 1-22 count
                    // as turf and all others as dirt. Because 9999 is not 999, such a race can
                    // also pass the test below and raise the best score, but flushday writes 1000
                    // for a flagged day anyway.
                    if (tjikan == 9999)
                    {
                        if (r_track > 0 && r_track < 23) { tmaxflag = true; }
                        else { dmaxflag = true; }
                    }

                    // A race qualifies when it is 2000m or shorter, its condition is not 701 or
                    // 702, and it has a real score.
                    if (r_kyori <= 2000 && r_jouken != 701 && r_jouken != 702 && tjikan != 999)
                    {
                        // Races whose pace class is "8" are left out unless the race type is 12
                        // or above.
                        if (pace.Substring(0, 1) != "8" || r_shubetu >= 12)
                        {
                            // Turf races are counted, and a race of 1800m or less sets the 1800m
                            // flag whatever its race type.
                            if (r_track > 0 && r_track < 23) //芝
                            {
                                traces += 1;
                                // Only the day's largest score is kept for each surface.
                                if (ttime < tjikan) { ttime = tjikan; }
                                if (r_kyori <= 1800) { t1800flag = true; }
                                // The 1600m flag needs race type 13 or 14, or type 12 with
                                // condition 999.
                                if (r_kyori <= 1600 && ((r_shubetu >= 13 && r_shubetu <= 14) || (r_shubetu == 12 && r_jouken == 999))) { t1600flag = true; }
                            }
                            else //dart
                            {
                                // Dirt races are counted and flagged the same way as turf races.
                                draces += 1;
                                if (dtime < tjikan) { dtime = tjikan; }
                                if (r_kyori <= 1800) { d1800flag = true; }
                                if (r_kyori <= 1600)
                                {
                                    // The dirt 1600m flag uses the same race-type and condition
                                    // rule as turf.
                                    if ((r_shubetu >= 13 && r_shubetu <= 14) || (r_shubetu == 12 && r_jouken == 999)) { d1600flag = true; }
                                }
                            }
                        }
                    }
                }

                // For every race with a track code below 50, the two smallest nonzero values at
                // offset 418 among the runners go into the race's slot in the pace row, together
                // with the pace grade.
                if (r_track < 50)
                {
                    // 999 marks each of the two positions as still empty.
                    int zen3f = 999;
                    int ato3f = 999;
                    // horse_count equals sedata.Count here, because races with a mismatched count
                    // were skipped above.
                    for (int sedataIndex = 0; sedataIndex < horse_count; sedataIndex++)
                    {
                        // Per-runner values: three digits at offset 418 and three characters at
                        // offset 370.
                        agari3f = Hanyou.ToIntDef(Hanyou.LeftSC(sedata[sedataIndex], 418, 3), 0);
                        chakusa = Hanyou.LeftSC(sedata[sedataIndex], 370, 3);
                        // Zero values are ignored, and so is any runner with T as the first
                        // character at offset 370 and a value of 340 or less.
                        if (agari3f != 0)
                        {
                            if (!(chakusa.Substring(0, 1) == "T" && agari3f <= 340))
                            {
                                // Keeps the smallest value in zen3f and the second smallest in
                                // ato3f. For values 345, 338 and 350, the pair goes 345/999, then
                                // 338/345, and 350 changes nothing.
                                if (zen3f >= agari3f)
                                {
                                    ato3f = zen3f;
                                    zen3f = agari3f;
                                }
                                else if (ato3f >= agari3f)
                                {
                                    ato3f = agari3f;
                                }
                            }
                        }
                    }
                    // The slot is the pace character followed by the two values as three digits
                    // each. A value left at 999 or not above 99 becomes three spaces. Pace 5 with
                    // 338 and 345 gives 5338345, seven characters.
                    paceslot = pace.Substring(0, 1) + (((zen3f != 999) && (zen3f > 99)) ? string.Format("{0:D3}", zen3f) : "   ") + (((ato3f != 999) && (ato3f > 99)) ? string.Format("{0:D3}", ato3f) : "   ");

                    // The slot replaces seven characters at (race number - 1) × 7, so race 3 lands
                    // at positions 14-20. A race number outside 1-12 falls outside the
                    // 84-character row, and Remove throws.
                    pstr = pstr.Remove((Hanyou.ToIntDef(racekey.Substring(14, 2), 0) - 1) * 7, 7);
                    pstr = pstr.Insert((Hanyou.ToIntDef(racekey.Substring(14, 2), 0) - 1) * 7, paceslot);
                }
            } //foreach ra_data



            // Writes the last day, which no later day change would flush.
            flushday();

            // MakeBabaDataOld builds a new pair of lists for each call, and they are released
            // here.
            raList.Dispose();
            seList.Dispose();

            // Every call that completes returns true; a problem shows up only as missing entries.
            return true;
        }


        /// <summary>
        /// クラス区分返し
        /// </summary>
        /// <param name="jouken"></param>
        /// <param name="grade"></param>
        /// <param name="g1flag"></param>
        /// <returns></returns>
        public static int ClassNumber(int jouken, string grade, bool g1flag)
        {
            // Checks run in order and the first match wins, so grade A with g1flag gives 5 before
            // any condition is tested.
            if (grade == "A" && g1flag) { return 5; }
            // Conditions 701-703 give 0 for any grade, apart from the case above.
            if (jouken == 701 || jouken == 702 || jouken == 703) { return 0; }
            // Condition 0 with a grade other than A, B or C has no class and gives -1.
            if (jouken == 0 && grade != "A" && grade != "B" && grade != "C") { return -1; }
            // Condition 999, or grade A, B, C, F, G or H, gives 4. Grade A reaches this test only
            // when g1flag is false.
            if (jouken == 999 || grade == "A" || grade == "B" || grade == "C" || grade == "F" || grade == "G" || grade == "H") { return 4; }
            // Remaining conditions go by range: 1-7 give 1, 8-13 give 2 and 14-98 give 3. So
            // condition 5 gives 1 and condition 16 gives 3, and negative conditions also give 1.
            if (jouken < 8) { return 1; }
            if (jouken < 14) { return 2; }
            if (jouken < 99) { return 3; }
            // Conditions of 99 and above, apart from 701-703 and 999, have no class.
            return -1;
        }

        /// <summary>
        /// 馬場補正値返し（旧版）
        /// </summary>
        /// <param name="sedata"></param>
        /// <param name="rstr"></param>
        /// <returns></returns>

        private static float BabaHoseiOld(List<string> sedata, string rstr)
        {
            // Reads the declared runner count and the race fields at the same offsets
            // MakeBabaHoseiOld uses. sedata must hold at least horse_count lines, which the caller
            // ensures by skipping races with a mismatched count.
            int horse_count, kyori;
            int track, shubetu, jouken;

            horse_count = Hanyou.ToIntDef(Hanyou.LeftSC(rstr, 897, 2), 0);
            // The value at offset 721 is the track code, 713 the distance, 650 the condition
            // code and 632 the race type.
            track = Hanyou.ToIntDef(Hanyou.LeftSC(rstr, 721, 2), 0);
            kyori = Hanyou.ToIntDef(Hanyou.LeftSC(rstr, 713, 4), 0);
            jouken = Hanyou.ToIntDef(Hanyou.LeftSC(rstr, 650, 3), 0);
            shubetu = Hanyou.ToIntDef(Hanyou.LeftSC(rstr, 632, 2), 0);
            // Race key: characters 0-3 give the year for the standard-time table, and 8-9 the
            // course for both tables.
            string rymd = Hanyou.LeftSC(rstr, 2, 16);
            string grade = Hanyou.LeftSC(rstr, 630, 1);

            //全完時計順にソート
            int[] sedataIndex = new int[28];
            int[] chakujun = new int[28];
            int[] umaban = new int[28];
            for (int i = 0; i < horse_count; i++)
            {
                sedataIndex[i] = i;
                chakujun[i] = Hanyou.ToIntDef(Hanyou.LeftSC(sedata[i], 362, 2), 0);
                umaban[i] = Hanyou.ToIntDef(Hanyou.LeftSC(sedata[i], 56, 2), 0);
            }
            // Exchange sort of indexes. Placings ascend, a placing of 0 goes after every nonzero
            // one, and equal placings are ordered by horse number, so sedataIndex[0] is the
            // top-placed runner. For example, placings 2, 0, 1 end as 1, 2, 0.
            for (int i = 0; i < (horse_count - 1); i++)
            {
                for (int j = (i + 1); j < horse_count; j++)
                {
                    if (chakujun[sedataIndex[j]] != 0 && chakujun[sedataIndex[i]] > chakujun[sedataIndex[j]] ||
                       (chakujun[sedataIndex[i]] == 0 && chakujun[sedataIndex[j]] != 0) ||
                       (chakujun[sedataIndex[i]] == chakujun[sedataIndex[j]] && umaban[sedataIndex[i]] > umaban[sedataIndex[j]]))
                        Hanyou.Swap<int>(ref sedataIndex[i], ref sedataIndex[j]);
                }
            }

            //上がり最大許容取得時間
            int tmax = 0;
            // Class bucket for the threshold table. g1flag is passed as true here, so grade A
            // always gives 5.
            int cno2 = ClassNumber(jouken, grade, true);
            // Threshold time in the same units as the runner time field. It stays 0 when the table
            // has no entry for this course, race type, class, surface and distance.
            SetBabaHoseiOldJTime(ref tmax, rymd.Substring(8, 2), shubetu, track, kyori, cno2);

            if (tmax != 0)
            {         // 0=中止などの場合  A1Gの判別できない特別は考慮なし
                // The top-placed runner's time is read as the first digit × 600 plus the next
                // three digits, that is, minutes and tenths of a second. For example, 1345 is 600
                // + 345 = 945.
                string tstr = Hanyou.LeftSC(sedata[sedataIndex[0]], 366, 4);
                int t = (Hanyou.ToIntDef(tstr.Substring(0, 1), 0) * 600) + Hanyou.ToIntDef(tstr.Substring(1, 3), 0);
                // A time below the threshold returns 9999 before any standard time is looked up;
                // an equal time does not. For example, a threshold of 940 against a time of 935
                // returns 9999.
                if (tmax > t)
                {
                    return 9999;
                }
            }



            //標準タイム取得
            float m_time = GetStandardTimeOld(Hanyou.ToIntDef(rymd.Substring(0, 4), 0), kyori, track, rymd.Substring(8, 2));
            if (m_time == default)
            {
                return 999;
            }


            //クラス補正値取得
            float c_hosei = -1;
            // -1 is the not-found marker: the class table assigns only on a match, so a
            // combination it does not cover returns 999.
            SetBabaHoseiOldCHosei(ref c_hosei, shubetu, jouken, track, kyori);
            if (c_hosei == -1)
            {
                return 999;
            }


            //タイム計算
            m_time = m_time + c_hosei;

            // The standard is raised by the class value and then compared with the actual time per
            // 100m.
            float tt = 0;
            int cnt = 0;

            // afteri is 1, so only sedataIndex[0], the top-placed runner, is used. A zero time
            // leaves cnt at 0, and the method returns 999.
            int afteri = 1;
            for (int i = 0; i < afteri; i++)
            {
                string se_tjikan = Hanyou.LeftSC(sedata[sedataIndex[i]], 366, 4);
                int t = ((Hanyou.ToIntDef(se_tjikan.Substring(0, 1), 0) * 600) + Hanyou.ToIntDef(se_tjikan.Substring(1, 3), 0));
                if (t > 0)
                {
                    // The score is the adjusted standard minus the time per 100m. For example,
                    // standard 57.562 plus class 0.56 gives 58.122, and a time of 945 over 1600m
                    // is 945 / 16 = 59.0625. The score is about -0.94, negative because the run
                    // was slower than the standard.
                    tt = tt + (m_time - (t / (kyori / 100f)));
                    cnt = cnt + 1;
                }
            }

            // A score of exactly 0 is also reported as 999.
            if (tt != 0 && cnt > 0)
            {
                tt = tt / cnt;
            }
            else
            {
                return 999;
            }
            return tt;
        }


        /// <summary>
        /// クラス補正値取得（旧版）
        /// </summary>
        /// <param name="chosei"></param>
        /// <param name="shubetu"></param>
        /// <param name="jouken">0924変更</param>
        /// <param name="track"></param>
        /// <param name="kyori"></param>
        private static void SetBabaHoseiOldCHosei(ref float chosei, int shubetu, int jouken, int track, int kyori)
        {
            // flag1 selects the turf tables (track 1-22). Every other track, including 0 and 50
            // and above, uses the second table of each race type.
            bool flag1, flag2;

            flag1 = (track > 0 && track < 23);
            flag2 = (track >= 23 && track < 50);

            // Race type 11 has separate tables for conditions 701/702, 703 and any other nonzero
            // condition. Condition 0 matches none of them and leaves chosei unchanged.
            if (shubetu == 11)
            {
                if (flag1)
                {
                    if (jouken == 701 || jouken == 702)
                    {
                        // Distances not listed leave chosei as it was, which BabaHoseiOld sees as
                        // the -1 marker.
                        switch (kyori)
                        {
                            case 1200: chosei = 1.83f; break;
                            case 1400: chosei = 1.92f; break;
                            case 1600: chosei = 2.06f; break;
                            case 1800: chosei = 1.72f; break;
                            case 2000: chosei = 2.15f; break;
                        }
                    }
                    else if (jouken == 703)
                    {
                        switch (kyori)
                        {
                            case 1200: chosei = 1.75f; break;
                            case 1400: chosei = 1.57f; break;
                            case 1600: chosei = 1.68f; break;
                            case 1700: chosei = 2.67f; break;
                            case 1800: chosei = 1.72f; break;
                            case 2000: chosei = 2.65f; break;
                        }
                    }
                    else if (jouken != 0)
                    {
                        // In race type 11, every other nonzero condition shares this table,
                        // including 999 and the range 1-98.
                        switch (kyori)
                        {
                            case 1200: chosei = 1.08f; break;
                            case 1400: chosei = 1.5f; break;
                            case 1600: chosei = 1.18f; break;
                            case 1700: chosei = 2.17f; break;
                            case 1800: chosei = 1.33f; break;
                            case 2000: chosei = 2.15f; break;
                        }
                    }
                }
                else
                {
                    if (jouken == 701 || jouken == 702)
                    {
                        switch (kyori)
                        {
                            case 1200: chosei = 1.66f; break;
                            case 1400: chosei = 1.71f; break;
                            case 1600: chosei = 2.93f; break;
                            case 1800: chosei = 3.5f; break;
                        }
                    }
                    else if (jouken == 703)
                    {
                        switch (kyori)
                        {
                            case 1200: chosei = 1.41f; break;
                            case 1400: chosei = 1.64f; break;
                            case 1600: chosei = 1.68f; break;
                            case 1700: chosei = 3.35f; break;
                            case 1800: chosei = 2.27f; break;
                        }
                    }
                    else if (jouken != 0)
                    {
                        switch (kyori)
                        {
                            case 1200: chosei = 1.41f; break;
                            case 1400: chosei = 1.21f; break;
                            case 1600: chosei = 1.68f; break;
                            case 1700: chosei = 2.82f; break;
                            case 1800: chosei = 2.27f; break;
                        }
                    }
                }
            }
            else if (shubetu == 12)
            {
                // Race type 12 adds a separate table for conditions 1-7. Conditions 8 and above,
                // other than 701-703, share the last table.
                if (flag1)
                {
                    if (jouken == 701 || jouken == 702)
                    {
                        switch (kyori)
                        {
                            case 1200: chosei = 2; break;
                            case 1400: chosei = 2.14f; break;
                            case 1600: chosei = 2.31f; break;
                            case 1800: chosei = 2.55f; break;
                        }
                    }
                    else if (jouken == 703)
                    {
                        switch (kyori)
                        {
                            case 1200: chosei = 1.16f; break;
                            case 1400: chosei = 1.07f; break;
                            case 1600: chosei = 1.25f; break;
                            case 1700: chosei = 1.7f; break;
                            case 1800: chosei = 0.5f; break;
                            case 2000: chosei = 1.95f; break;
                        }
                    }
                    else if (jouken > 0 && jouken < 8)
                    {
                        switch (kyori)
                        {
                            case 1200: chosei = 1.16f; break;
                            case 1400: chosei = 1.07f; break;
                            case 1600: chosei = 1.18f; break;
                            case 1700: chosei = 1.41f; break;
                            case 1800: chosei = 0.5f; break;
                            case 2000: chosei = 1.7f; break;
                        }
                    }
                    else if (jouken != 0)
                    {
                        switch (kyori)
                        {
                            case 1200: chosei = 0.75f; break;
                            case 1400: chosei = 1.07f; break;
                            case 1600: chosei = 0.37f; break;
                            case 1700: chosei = 1f; break;
                            case 1800: chosei = 0.5f; break;
                            case 2000: chosei = 0.85f; break;
                        }
                    }
                }
                else
                {
                    if (jouken == 701 || jouken == 702)
                    {
                        switch (kyori)
                        {
                            case 1200: chosei = 1.66f; break;
                            case 1400: chosei = 1.21f; break;
                            case 1600: chosei = 2.81f; break;
                            case 1700: chosei = 2.64f; break;
                            case 1800: chosei = 2.22f; break;
                        }
                    }
                    else if (jouken == 703)
                    {
                        switch (kyori)
                        {
                            case 1200: chosei = 1.16f; break;
                            case 1400: chosei = 0.92f; break;
                            case 1600: chosei = 2.06f; break;
                            case 1700: chosei = 1.29f; break;
                            case 1800: chosei = 1.72f; break;
                        }
                    }
                    else if (jouken > 0 && jouken < 8)
                    {
                        switch (kyori)
                        {
                            case 1200: chosei = 0.5f; break;
                            case 1400: chosei = 0.92f; break;
                            case 1600: chosei = 1.12f; break;
                            case 1700: chosei = 1.29f; break;
                            case 1800: chosei = 1.11f; break;
                        }
                    }
                    else if (jouken != 0)
                    {
                        // This table has no 1200m entry, so such races get no class value and no
                        // score.
                        switch (kyori)
                        {
                            case 1400: chosei = 0.78f; break;
                            case 1600: chosei = 0.62f; break;
                            case 1700: chosei = 1.11f; break;
                            case 1800: chosei = 1.11f; break;
                        }
                    }
                }
            }
            else if (shubetu <= 14)
            {
                // Race types 13 and 14, and any type below 11, land in this branch. Types above 14
                // match no branch and get no value.
                if (flag1)
                {
                    // Conditions are split into 1-7, 8-13, 14-998 and 999. 999 gives 0 on turf,
                    // and condition 0 gets nothing.
                    if (jouken > 0 && jouken < 8)
                    {
                        // For example, a turf race of type 13 with condition 5 at 1600m gets 0.56.
                        switch (kyori)
                        {
                            case 1200: chosei = 0.75f; break;
                            case 1400: chosei = 1f; break;
                            case 1600: chosei = 0.56f; break;
                            case 1700: chosei = 0.76f; break;
                            case 1800: chosei = 0.27f; break;
                            case 2000: chosei = 0.7f; break;
                        }
                    }
                    else if (jouken >= 8 && jouken < 14)
                    {
                        switch (kyori)
                        {
                            case 1200: chosei = 0.66f; break;
                            case 1400: chosei = 0.79f; break;
                            case 1600: chosei = 0.18f; break;
                            case 1700: chosei = 0.76f; break;
                            case 1800: chosei = 0.27f; break;
                            case 2000: chosei = 0.5f; break;
                        }
                    }
                    else if (jouken >= 14 && jouken < 999)
                    {
                        switch (kyori)
                        {
                            case 1200: chosei = 0.66f; break;
                            case 1400: chosei = 0.43f; break;
                            case 1600: chosei = 0.18f; break;
                            case 1700: chosei = 0.76f; break;
                            case 1800: chosei = 0.05f; break;
                            case 2000: chosei = 0; break;
                        }
                    }
                    else if (jouken == 999) { chosei = 0; }
                }
                else
                {
                    // Off turf, a 1000m race gets 0 for any condition, even condition 0.
                    if (kyori == 1000) { chosei = 0; }
                    else
                    {
                        if (jouken > 0 && jouken < 8)
                        {
                            switch (kyori)
                            {
                                case 1200: chosei = 1.16f; break;
                                case 1400: chosei = 0.71f; break;
                                case 1600: chosei = 1.37f; break;
                                case 1700: chosei = 0.76f; break;
                                case 1800: chosei = 0.94f; break;
                            }
                        }
                        else if (jouken >= 8 && jouken < 14)
                        {
                            switch (kyori)
                            {
                                case 1200: chosei = 0.41f; break;
                                case 1400: chosei = 0.64f; break;
                                case 1600: chosei = 0.81f; break;
                                case 1700: chosei = 0.47f; break;
                                case 1800: chosei = 0.61f; break;
                            }
                        }
                        else if (jouken >= 14 && jouken < 999)
                        {
                            switch (kyori)
                            {
                                case 1200: chosei = 0.25f; break;
                                case 1400: chosei = 0f; break;
                                case 1600: chosei = 0.56f; break;
                                case 1700: chosei = 0.47f; break;
                                case 1800: chosei = 0.55f; break;
                            }
                        }
                        else if (jouken == 999) { chosei = 0; }
                    }
                }
            }
        }



        /// <summary>
        /// Returns the standard time per 100m for a distance on a track type at a course, or 0
        /// (default) when no entry matches. BabaHoseiOld treats 0 as no standard.
        /// </summary>
        private static float GetStandardTimeOld(int year, int kyori, int track, string jyou)
        {
            // Track codes above 50 first try two tables shared by all courses, one for 52 and one
            // for the rest. A distance missing from them continues to the per-course tables below.
            if (track > 50) //NARデータ
            {
                if (track == 52)
                {
                    switch (kyori)
                    {
                        case 2700: return 64.5f;
                        case 2880: return 65.072f;
                        case 2910: return 65.167f;
                        case 2930: return 65.230f;
                        case 2950: return 65.293f;
                        case 3000: return 65.452f;
                        case 3100: return 65.770f;
                        case 3140: return 65.897f;
                        case 3170: return 65.992f;
                        case 3190: return 66.055f;
                        case 3200: return 66.086f;
                        case 3300: return 66.404f;
                        case 3760: return 67.866f;
                        case 3790: return 67.961f;
                    }

                }
                else
                {
                    // Track codes above 50 other than 52 share this second table.
                    switch (kyori)
                    {
                        case 2710: return 64.000f;
                        case 2750: return 64.100f;
                        case 2770: return 64.150f;
                        case 2800: return 64.225f;
                        case 2850: return 64.350f;
                        case 2890: return 64.450f;
                        case 2900: return 64.475f;
                        case 3030: return 64.800f;
                        case 3170: return 65.150f;
                        case 3180: return 65.175f;
                        case 3210: return 65.250f;
                        case 3250: return 65.350f;
                        case 3300: return 65.475f;
                        case 3350: return 65.600f;
                        case 3370: return 65.650f;
                        case 3380: return 65.675f;
                        case 3390: return 65.700f;
                        case 3800: return 66.725f;
                        case 3900: return 66.975f;
                        case 3930: return 67.050f;
                        case 4100: return 67.475f;
                        case 4250: return 67.850f;
                    }
                }
            }

            // The course code is compared as a number. Courses 1 to 10 have tables, and any other
            // value returns 0.
            switch (Hanyou.ToIntDef(jyou, 0))
            {
                case 1: //札幌
                    // Within a course the split is track below 23, then 23 to 49, then 50 and
                    // above where the course has such a table.
                    if (track < 23)
                    {
                        switch (kyori)
                        {
                            case 1000: return 56.2f;
                            case 1200: return 56.666f;
                            case 1500: return 58.333f;
                            case 1800: return 59.166f;
                            case 2000: return 59.6f;
                            case 2600: return 60.769f;
                        }
                    }
                    else if (track < 50) // NAR路面
                    {
                        // For example, course 1 on a track in the 23-49 range at 1700m gives
                        // 60.235.
                        switch (kyori)
                        {
                            case 1000: return 56.600f;
                            case 1700: return 60.235f;
                            case 2400: return 62.083f;
                        }
                    }
                    break;
                case 2: //函館
                    if (track < 23)
                    {
                        switch (kyori)
                        {
                            case 1000: return 56.3f;
                            case 1200: return 56.833f;
                            case 1800: return 59.444f;
                            case 2000: return 59.65f;
                            case 2600: return 60.769f;
                        }
                    }
                    else if (track < 50) // NAR路面
                    {
                        switch (kyori)
                        {
                            case 1000: return 56.800f;
                            case 1700: return 60.294f;
                            case 2400: return 62.083f;
                        }
                    }
                    break;
                case 3: //福島
                    if (track < 23)
                    {
                        switch (kyori)
                        {
                            case 1000: return 55.5f;
                            case 1200: return 56f;
                            case 1700: return 58f;
                            case 1800: return 58.5f;
                            case 2000: return 59f;
                            case 2600: return 60.384f;
                        }
                    }
                    else if (track < 50) // NAR路面
                    {
                        switch (kyori)
                        {
                            case 1000: return 56.800f;
                            case 1150: return 59.500f;
                            case 1700: return 60.294f;
                            case 2400: return 62.100f;
                        }
                    }
                    else
                    {
                        switch (kyori)
                        {
                            case 2750: return 64.509f;
                            case 2770: return 65.198f;
                            case 3350: return 66.029f;
                            case 3380: return 66.686f;
                        }
                    }
                    break;
                case 4: //新潟
                    // Course 4 first separates tracks 17-22 and 24-49 (except 29) from the rest.
                    // Within that group, track 17 uses the first turf table, 18-22 the second, and
                    // 24-49 the table after them.
                    if ((track < 50) && (track != 23) && track >= 17 && track != 10 && track != 29) //芝区分（NAR意外）
                    {
                        if (track < 23)
                        {
                            if (track == 11 || track == 17) //内柵・外内柵
                            {
                                switch (kyori)
                                {
                                    case 1000: return 56.1f;
                                    case 1200: return 56.333f;
                                    case 1400: return 56.714f;
                                    case 1800: return 58.944f;
                                    case 2000: return 59.5f;
                                }
                            }
                            else
                            {
                                switch (kyori)
                                {
                                    case 1200: return 57.25f;
                                    case 1400: return 58.142f;
                                    case 1600: return 57.25f;
                                    case 2000: return 58.85f;
                                    case 2200: return 59.545f;
                                }
                            }
                        }
                        else if (track >= 50) { }
                        else if (track < 50) //NAR路面
                        {
                            switch (kyori)
                            {
                                case 1000: return 57.000f;
                                case 1200: return 58.916f;
                                case 1700: return 60.823f;
                            }
                        }
                    }
                    else
                    {
                        // The rest at course 4 works as follows. Track 10 at 1000m returns 53.3.
                        // Other tracks below 23, including 10 at other distances, use the next
                        // table, tracks 23 and 29 the one after, and 50 and above the last.
                        if (track == 10 && kyori == 1000) { return 53.3f; }
                        else
                        {
                            if (track < 23)
                            {
                                switch (kyori)
                                {
                                    case 1200: return 56.0f;
                                    case 1400: return 56.714f;
                                    case 1600: return 57.375f;
                                    case 1800: return 57.777f;
                                    case 2000: return 58.750f;
                                    case 2200: return 59.090f;
                                    case 2400: return 59.416f;
                                }
                            }
                            else if (track < 50) //NAR路面
                            {
                                switch (kyori)
                                {
                                    case 1000: return 57.700f;
                                    case 1200: return 58.166f;
                                    case 1700: return 61.176f;
                                    case 1800: return 61.555f;
                                    case 2500: return 62.800f;
                                }
                            }
                            else
                            {
                                switch (kyori)
                                {
                                    case 2850: return 63.649f;
                                    case 2890: return 64.359f;
                                    case 3250: return 64.215f;
                                }
                            }
                        }
                    }
                    break;
                case 5: //東京
                    if (track < 23)
                    {
                        switch (kyori)
                        {
                            case 1400: return 56.928f;
                            case 1600: return 57.562f;
                            case 1800: return 58.277f;
                            case 2000: return 59f;
                            case 2200: return 59.318f;
                            case 2300: return 59.347f;
                            case 2400: return 59.583f;
                            case 2500: return 59.6f;
                            case 3200: return 60.781f;
                            case 3400: return 61.281f;
                        }
                    }
                    else if (track < 50) //NAR路面
                    {
                        switch (kyori)
                        {
                            case 1200: return 57.666f;
                            case 1300: return 58.118f;
                            case 1400: return 58.571f;
                            case 1600: return 59.125f;
                            case 2100: return 60.238f;
                            case 2400: return 61.866f;
                        }
                    }
                    else if (track == 52)
                    {
                        // For course 5, track 52 and other tracks of 50 and above have their own
                        // entries. They are reached only when the shared table at the top had no
                        // match for that distance.
                        switch (kyori)
                        {
                            case 2950: return 66.067f;
                            case 3000: return 66.033f;
                            case 3100: return 66.870f;
                            case 3300: return 66.848f;
                        }
                    }
                    else { if (kyori == 3300) { return 66.363f; } }
                    break;

                case 6: //中山
                    if (track < 23)
                    {
                        switch (kyori)
                        {
                            case 1200: return 55.833f;
                            case 1600: return 57.375f;
                            case 1800: return 58.555f;
                            case 2000: return 59.250f;
                            case 2200: return 59.090f;
                            case 2500: return 59.800f;
                            case 3200: return 61.500f;
                            case 3600: return 61.944f;
                        }
                    }
                    else if (track < 50) //NAR路面
                    {
                        switch (kyori)
                        {
                            case 1000: return 56.500f;
                            case 1200: return 57.583f;
                            case 1800: return 60.944f;
                            case 2400: return 61.666f;
                            case 2500: return 62.466f;
                        }
                    }
                    else if (track == 52)
                    {
                        switch (kyori)
                        {
                            case 2700: return 65.481f;
                            case 2880: return 66.458f;
                            case 3200: return 65.937f;
                            case 3300: return 67.070f;
                        }
                    }
                    else
                    {
                        switch (kyori)
                        {
                            case 2710: return 67.232f;
                            case 3030: return 66.105f;
                            case 3210: return 67.165f;
                            case 3350: return 66.716f;
                            case 3370: return 66.884f;
                            case 4100: return 67.609f;
                            case 4250: return 67.976f;
                        }
                    }
                    break;

                case 7: //名古屋
                    // Course 7 uses one set of tables for race years from 2012 on and another for
                    // earlier years.
                    if (year >= 2012)
                    {
                        if (track < 23)
                        {
                            switch (kyori)
                            {
                                case 1200: return 55.444f;
                                case 1400: return 56.800f;
                                case 1600: return 57.600f;
                                case 2000: return 58.500f;
                                case 2200: return 59.000f;
                            }
                        }
                        else if (track < 50) //NAR路面
                        {
                            switch (kyori)
                            {
                                case 1200: return 57.883f;
                                case 1400: return 58.571f;
                                case 1800: return 60.800f;
                                case 1900: return 61.100f;
                                case 2500: return 62.400f;
                            }
                        }
                        else
                        {
                            switch (kyori)
                            {
                                case 2800: return 63.228f;
                                case 3330: return 63.800f;
                                case 3370: return 63.900f;
                            }
                        }
                    }
                    else
                    {
                        if (track < 23)
                        {
                            switch (kyori)
                            {
                                case 1000: return 55.000f;
                                case 1200: return 55.333f;
                                case 1700: return 57.900f;
                                case 1800: return 58.000f;
                                case 2000: return 58.050f;
                                case 2500: return 59.640f;
                                case 1400: return 56.857f;
                                case 1600: return 57.250f;
                                case 2200: return 58.863f;
                            }
                        }
                        else if (track < 50) //NAR路面
                        {
                            switch (kyori)
                            {
                                case 1000: return 56.500f;
                                case 1600: return 59.600f;
                                case 1700: return 59.764f;
                                case 2300: return 61.304f;
                                case 1200: return 58.166f;
                                case 1400: return 58.800f;
                                case 1800: return 60.888f;
                                case 1900: return 61.100f;
                            }
                        }
                        else
                        {
                            switch (kyori)
                            {
                                case 2800: return 63.728f;
                                case 3330: return 64.300f;
                                case 3370: return 64.300f;
                            }
                        }
                    }
                    break;
                case 8: //京都
                    if (track < 23)
                    {
                        // Courses 8 and 9 split turf again: tracks 11 and 17 use the first table,
                        // and other turf tracks the second.
                        if (track == 11 || track == 17)
                        {
                            switch (kyori)
                            {
                                case 1200: return 55.750f;
                                case 1400: return 56.642f;
                                case 1600: return 57.562f;
                                case 2000: return 58.750f;
                            }
                        }
                        else
                        {
                            switch (kyori)
                            {
                                case 1400: return 56.642f;
                                case 1600: return 57.562f;
                                case 1800: return 58.166f;
                                case 2000: return 58.750f;
                                case 2200: return 58.863f;
                                case 2400: return 59.416f;
                                case 3000: return 60.933f;
                                case 3200: return 61.250f;
                            }
                        }
                    }
                    else if (track < 50) //NAR路面
                    {
                        switch (kyori)
                        {
                            case 1200: return 57.666f;
                            case 1400: return 58.571f;
                            case 1800: return 60.222f;
                            case 1900: return 60.400f;
                        }
                    }
                    else if (track == 52)
                    {
                        switch (kyori)
                        {
                            case 2910: return 65.704f;
                            case 2930: return 67.098f;
                            case 3170: return 65.741f;
                            case 3190: return 67.115f;
                            case 3760: return 67.659f;
                            case 3790: return 67.730f;
                        }
                    }
                    else
                    {
                        switch (kyori)
                        {
                            case 3170: return 66.719f;
                            case 3180: return 67.138f;
                            case 3930: return 66.972f;
                        }
                    }
                    break;

                case 9: //阪神
                    if (track < 23)
                    {
                        if (track == 11 || track == 17)
                        {
                            switch (kyori)
                            {
                                case 1200: return 56.166f;
                                case 1400: return 57.000f;
                                case 1600: return 57.750f;
                                case 2000: return 59.050f;
                                case 2200: return 59.318f;
                                case 2500: return 59.680f;
                                case 3000: return 60.833f;
                            }
                        }
                        else
                        {
                            switch (kyori)
                            {
                                case 1600: return 57.500f;
                                case 1800: return 58.500f;
                                case 2400: return 59.791f;
                                case 2600: return 60.100f;
                            }
                        }
                    }
                    else if (track < 50) //NAR路面
                    {
                        switch (kyori)
                        {
                            case 1200: return 57.833f;
                            case 1400: return 58.357f;
                            case 1800: return 60.722f;
                            case 2000: return 61.329f;
                        }
                    }
                    else
                    {
                        switch (kyori)
                        {
                            case 2970: return 65.892f;
                            case 3110: return 66.005f;
                            case 2930: return 65.955f;
                            case 3000: return 65.433f;
                            case 3170: return 65.425f;
                            case 3800: return 67.921f;
                            case 3900: return 66.615f;
                        }
                    }
                    break;
                case 10: //小倉
                    if (track < 23)
                    {
                        switch (kyori)
                        {
                            case 1000: return 55.300f;
                            case 1200: return 55.416f;
                            case 1700: return 58.058f;
                            case 1800: return 58.222f;
                            case 2000: return 58.750f;
                            case 2600: return 60.384f;
                        }
                    }
                    else if (track < 50) //NAR路面
                    {
                        switch (kyori)
                        {
                            case 1000: return 56.500f;
                            case 1700: return 60.294f;
                            case 2400: return 62.083f;
                        }
                    }
                    else
                    {
                        switch (kyori)
                        {
                            case 2900: return 64.689f;
                            case 3390: return 65.398f;
                        }
                    }
                    break;
            }

            // No table matched: default(float), which is 0.
            return default;
        }


        /// <summary>
        /// Sets tmax to the threshold time for a course, race type, class bucket, surface and
        /// distance, in runner-time units. It assigns only on a matching entry, so otherwise the
        /// caller's 0 stays and the threshold test is skipped.
        /// </summary>
        private static void SetBabaHoseiOldJTime(ref int tmax, string jyou, int shubetu, int track, int kyori, int cno)
        {
            bool flag1, flag2;

            // flag1 means turf (1-22) and flag2 the 23-49 range. Tracks 0 and 50 and above match
            // neither and get no threshold.
            flag1 = (track > 0 && track < 23);
            flag2 = (track >= 23 && track < 50);

            // Course codes are compared as two-character strings, and anything outside 01-10
            // leaves tmax unchanged.
            switch (jyou)
            {
                case "01": //札幌

                    // For courses 01-04, race type 12 has only a class-0 table, so other classes
                    // in type 12 get no threshold. Types 11 and below get none at all.
                    if (shubetu == 12)
                    {
                        if (cno == 0)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 580; break;
                                    case 1200: tmax = 700; break;

                                    case 1800: tmax = 1100; break;
                                    case 2000: tmax = 1230; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 590; break;

                                    case 1700: tmax = 1055; break;
                                }
                            }
                        }

                    }
                    else if (shubetu >= 13 && shubetu <= 14)
                    {
                        // Race types 13 and 14 have a table for each class bucket 1, 2, 3 and
                        // 4-or-above. Bucket 5 from ClassNumber uses the 4-or-above entries, and
                        // buckets 0 and -1 get nothing.
                        if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    // For example, course 01, type 13, class 1, turf, 1000m gives
                                    // 580, that is, 58.0 seconds.
                                    case 1000: tmax = 580; break;
                                    case 1200: tmax = 700; break;
                                    case 1500: tmax = 900; break;
                                    case 1800: tmax = 1090; break;
                                    case 2000: tmax = 1220; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 590; break;
                                    case 1700: tmax = 1050; break;
                                }
                            }
                        }
                        else if (cno == 2)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 580; break;
                                    case 1200: tmax = 695; break;
                                    case 1500: tmax = 900; break;
                                    case 1800: tmax = 1090; break;
                                    case 2000: tmax = 1215; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 590; break;
                                    case 1700: tmax = 1045; break;
                                }
                            }
                        }
                        else if (cno == 3)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 580; break;
                                    case 1200: tmax = 690; break;
                                    case 1500: tmax = 895; break;
                                    case 1800: tmax = 1085; break;
                                    case 2000: tmax = 1210; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 590; break;
                                    case 1700: tmax = 1040; break;
                                }
                            }
                        }
                        else if (cno >= 4)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 575; break;
                                    case 1200: tmax = 690; break;
                                    case 1500: tmax = 890; break;
                                    case 1800: tmax = 1080; break;
                                    case 2000: tmax = 1205; break;
                                }
                            }
                            else if (flag2)
                            {

                                switch (kyori)
                                {
                                    case 1000: tmax = 585; break;
                                    case 1700: tmax = 1035; break;
                                }
                            }

                        }

                    }
                    break;

                case "02": //函舘
                    if (shubetu == 12)
                    {
                        if (cno == 0)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 580; break;
                                    case 1200: tmax = 700; break;

                                    case 1800: tmax = 1105; break;
                                    case 2000: tmax = 1230; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 595; break;

                                    case 1700: tmax = 1055; break;
                                }
                            }
                        }
                    }
                    else if (shubetu >= 13 && shubetu <= 14)
                    {
                        if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 580; break;
                                    case 1200: tmax = 700; break;
                                    case 1800: tmax = 1095; break;
                                    case 2000: tmax = 1220; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 595; break;
                                    case 1700: tmax = 1050; break;
                                }
                            }
                        }
                        else if (cno == 2)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 580; break;
                                    case 1200: tmax = 695; break;
                                    case 1800: tmax = 1090; break;
                                    case 2000: tmax = 1220; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 590; break;
                                    case 1700: tmax = 1050; break;
                                }
                            }
                        }
                        else if (cno == 3)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 580; break;
                                    case 1200: tmax = 690; break;
                                    case 1800: tmax = 1085; break;
                                    case 2000: tmax = 1215; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 590; break;
                                    case 1700: tmax = 1045; break;
                                }
                            }
                        }
                        else if (cno >= 4)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 575; break;
                                    case 1200: tmax = 690; break;
                                    case 1800: tmax = 1085; break;
                                    case 2000: tmax = 1210; break;
                                }
                            }
                            else if (flag2)
                            {

                                switch (kyori)
                                {
                                    case 1000: tmax = 585; break;
                                    case 1700: tmax = 1040; break;
                                }
                            }

                        }

                    }
                    break;
                case "03": //福島
                    if (shubetu == 12)
                    {
                        if (cno == 0)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 580; break;
                                    case 1200: tmax = 700; break;
                                    case 1700: tmax = 1025; break;
                                    case 1800: tmax = 1095; break;
                                    case 2000: tmax = 1220; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 595; break;

                                    case 1700: tmax = 1055; break;
                                }
                            }
                        }
                    }
                    else if (shubetu >= 13 && shubetu <= 14)
                    {
                        if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 580; break;
                                    case 1200: tmax = 695; break;
                                    case 1700: tmax = 1020; break;
                                    case 1800: tmax = 1090; break;
                                    case 2000: tmax = 1215; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 595; break;
                                    case 1700: tmax = 1050; break;
                                }
                            }
                        }
                        else if (cno == 2)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 580; break;
                                    case 1200: tmax = 695; break;
                                    case 1700: tmax = 1015; break;
                                    case 1800: tmax = 1085; break;
                                    case 2000: tmax = 1210; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 590; break;
                                    case 1700: tmax = 1050; break;
                                }
                            }
                        }
                        else if (cno == 3)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 580; break;
                                    case 1200: tmax = 690; break;
                                    case 1700: tmax = 1015; break;
                                    case 1800: tmax = 1080; break;
                                    case 2000: tmax = 1205; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 590; break;
                                    case 1700: tmax = 1045; break;
                                }
                            }
                        }
                        else if (cno >= 4)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 575; break;
                                    case 1200: tmax = 685; break;
                                    case 1700: tmax = 1010; break;
                                    case 1800: tmax = 1080; break;
                                    case 2000: tmax = 1200; break;
                                }
                            }
                            else if (flag2)
                            {

                                switch (kyori)
                                {
                                    case 1000: tmax = 585; break;
                                    case 1700: tmax = 1040; break;
                                }
                            }

                        }
                    }
                    break;
                case "04": //新潟
                    if (shubetu == 12)
                    {
                        if (cno == 0)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 560; break;
                                    case 1200: tmax = 695; break;
                                    case 1400: tmax = 820; break;
                                    case 1600: tmax = 945; break;
                                    case 1800: tmax = 1070; break;
                                    case 2000: tmax = 1210; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 725; break;
                                    case 1800: tmax = 1045; break;
                                }
                            }
                        }
                    }
                    else if (shubetu >= 13 && shubetu <= 14)
                    {
                        if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 555; break;
                                    case 1200: tmax = 695; break;
                                    case 1400: tmax = 820; break;
                                    case 1600: tmax = 940; break;
                                    case 1800: tmax = 1070; break;
                                    case 2000: tmax = 1205; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 720; break;
                                    case 1800: tmax = 1035; break;
                                }
                            }
                        }
                        else if (cno == 2)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 550; break;
                                    case 1200: tmax = 690; break;
                                    case 1400: tmax = 815; break;
                                    case 1600: tmax = 935; break;
                                    case 1800: tmax = 1065; break;
                                    case 2000: tmax = 1200; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 715; break;
                                    case 1800: tmax = 1030; break;
                                }
                            }
                        }
                        else if (cno == 3)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 550; break;
                                    case 1200: tmax = 685; break;
                                    case 1400: tmax = 810; break;
                                    case 1600: tmax = 930; break;
                                    case 1800: tmax = 1060; break;
                                    case 2000: tmax = 1590; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 710; break;
                                    case 1800: tmax = 1025; break;
                                }
                            }
                        }
                        else if (cno >= 4)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 545; break;
                                    case 1200: tmax = 680; break;
                                    case 1400: tmax = 805; break;
                                    case 1600: tmax = 925; break;
                                    case 1800: tmax = 1055; break;
                                    case 2000: tmax = 1590; break;

                                }
                            }
                            else if (flag2)
                            {

                                switch (kyori)
                                {
                                    case 1200: tmax = 710; break;
                                    case 1800: tmax = 1020; break;
                                }
                            }

                        }
                    }
                    break;
                case "05": //東京
                    // From course 05 on, the first branch covers every race type up to 12, not
                    // only 12. Classes 0 and 1 have turf and 23-49 tables, and class 2 or above
                    // has turf tables only.
                    if (shubetu <= 12)
                    {
                        if (cno == 0)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1400: tmax = 825; break;
                                    case 1600: tmax = 950; break;
                                    case 1800: tmax = 1085; break;
                                    case 2000: tmax = 1220; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 725; break;
                                    case 1400: tmax = 855; break;
                                    case 1600: tmax = 980; break;
                                }
                            }
                        }
                        else if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1400: tmax = 820; break;
                                    case 1600: tmax = 945; break;
                                    case 1800: tmax = 1080; break;
                                    case 2000: tmax = 1215; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 720; break;
                                    case 1400: tmax = 850; break;
                                    case 1600: tmax = 975; break;
                                }
                            }
                        }
                        else if (cno >= 2 && flag1)
                        {
                            // For race types up to 12, class 2 or above (including 5) uses this
                            // turf table, and these classes get no threshold on 23-49 tracks.
                            switch (kyori)
                            {
                                case 1400: tmax = 820; break;
                                case 1600: tmax = 935; break;
                                case 1800: tmax = 1075; break;
                                case 2000: tmax = 1210; break;
                            }
                        }
                    }
                    else if (shubetu >= 13 && shubetu <= 14)
                    {
                        if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1400: tmax = 825; break;
                                    case 1600: tmax = 945; break;
                                    case 1800: tmax = 1080; break;
                                    case 2000: tmax = 1210; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 720; break;
                                    case 1400: tmax = 850; break;
                                    case 1600: tmax = 970; break;
                                }
                            }
                        }
                        else if (cno == 2)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1400: tmax = 820; break;
                                    // For example, course 05, type 13, class 2, turf 1600m gives
                                    // 940, so a top-placed time of 935 makes BabaHoseiOld return
                                    // 9999.
                                    case 1600: tmax = 940; break;
                                    case 1800: tmax = 1075; break;
                                    case 2000: tmax = 1205; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 715; break;
                                    case 1400: tmax = 845; break;
                                    case 1600: tmax = 965; break;
                                }
                            }
                        }
                        else if (cno == 3)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1400: tmax = 815; break;
                                    case 1600: tmax = 935; break;
                                    case 1800: tmax = 1070; break;
                                    case 2000: tmax = 1200; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 705; break;
                                    case 1400: tmax = 840; break;
                                    case 1600: tmax = 960; break;
                                }
                            }
                        }
                        else if (cno >= 4)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1400: tmax = 815; break;
                                    case 1600: tmax = 930; break;
                                    case 1800: tmax = 1060; break;
                                    case 2000: tmax = 1190; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 700; break;
                                    case 1400: tmax = 835; break;
                                    case 1600: tmax = 955; break;
                                }
                            }
                        }
                    }
                    break;
                case "06": //中山
                    if (shubetu <= 12)
                    {
                        if (cno == 0)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 700; break;
                                    case 1600: tmax = 955; break;
                                    case 1800: tmax = 1095; break;
                                    case 2000: tmax = 1220; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 725; break;
                                    case 1800: tmax = 1140; break;
                                }
                            }
                        }
                        else if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 695; break;
                                    case 1600: tmax = 950; break;
                                    case 1800: tmax = 1090; break;
                                    case 2000: tmax = 1210; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 720; break;
                                    case 1800: tmax = 1130; break;
                                }
                            }
                        }
                        else if (cno >= 2 && flag1)
                        {
                            switch (kyori)
                            {
                                case 1200: tmax = 690; break;
                                case 1600: tmax = 940; break;
                                case 1800: tmax = 1085; break;
                                case 2000: tmax = 1205; break;
                            }
                        }
                    }
                    else if (shubetu >= 13 && shubetu <= 14)
                    {
                        if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 690; break;
                                    case 1600: tmax = 945; break;
                                    case 1800: tmax = 1085; break;
                                    case 2000: tmax = 1215; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 715; break;
                                    case 1800: tmax = 1125; break;
                                }
                            }
                        }
                        else if (cno == 2)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 685; break;
                                    case 1600: tmax = 940; break;
                                    case 1800: tmax = 1080; break;
                                    case 2000: tmax = 1210; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 710; break;
                                    case 1800: tmax = 1120; break;
                                }
                            }
                        }
                        else if (cno == 3)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 685; break;
                                    case 1600: tmax = 935; break;
                                    case 1800: tmax = 1070; break;
                                    case 2000: tmax = 1205; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 705; break;
                                    case 1800: tmax = 1115; break;
                                }
                            }
                        }
                        else if (cno >= 4)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 680; break;
                                    case 1600: tmax = 930; break;
                                    case 1800: tmax = 1065; break;
                                    case 2000: tmax = 1205; break;
                                }
                            }
                            else if (flag2)
                            {

                                switch (kyori)
                                {
                                    case 1200: tmax = 700; break;
                                    case 1800: tmax = 1110; break;
                                }
                            }

                        }
                    }
                    break;
                case "07": //名古屋
                    if (shubetu <= 12)
                    {
                        if (cno == 0)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 580; break;
                                    case 1200: tmax = 695; break;
                                    case 1800: tmax = 1095; break;
                                    case 2000: tmax = 1220; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 600; break;
                                    case 1700: tmax = 1070; break;
                                }
                            }
                        }
                        else if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 575; break;
                                    case 1200: tmax = 695; break;
                                    case 1800: tmax = 1095; break;
                                    case 2000: tmax = 1215; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 595; break;
                                    case 1700: tmax = 1065; break;
                                }
                            }
                        }
                        else if (cno >= 2 && flag1)
                        {
                            switch (kyori)
                            {
                                case 1200: tmax = 685; break;
                                case 1800: tmax = 1090; break;
                                case 2000: tmax = 1210; break;
                            }
                        }
                    }
                    else if (shubetu >= 13 && shubetu <= 14)
                    {
                        if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 575; break;
                                    case 1200: tmax = 695; break;
                                    case 1800: tmax = 1095; break;
                                    case 2000: tmax = 1215; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 595; break;
                                    case 1700: tmax = 1060; break;
                                }
                            }
                        }
                        else if (cno == 2)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 575; break;
                                    case 1200: tmax = 690; break;
                                    case 1800: tmax = 1090; break;
                                    case 2000: tmax = 1205; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 590; break;
                                    case 1700: tmax = 1055; break;
                                }
                            }
                        }
                        else if (cno == 3)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 570; break;
                                    case 1200: tmax = 685; break;
                                    case 1800: tmax = 1090; break;
                                    case 2000: tmax = 1195; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1700: tmax = 1050; break;
                                }
                            }
                        }
                        else if (cno >= 4)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 570; break;
                                    case 1200: tmax = 675; break;
                                    case 1800: tmax = 1085; break;
                                    case 2000: tmax = 1190; break;
                                }
                            }
                            else if (flag2)
                            {

                                switch (kyori)
                                {
                                    case 1700: tmax = 1045; break;
                                }
                            }

                        }
                    }
                    break;
                case "08": //京都
                    if (shubetu <= 12)
                    {
                        if (cno == 0)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 700; break;
                                    case 1400: tmax = 825; break;
                                    case 1600: tmax = 950; break;
                                    case 1800: tmax = 1080; break;
                                    case 2000: tmax = 1215; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 725; break;
                                    case 1400: tmax = 855; break;
                                    case 1800: tmax = 1125; break;
                                }
                            }
                        }
                        else if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 695; break;
                                    case 1400: tmax = 820; break;
                                    case 1600: tmax = 945; break;
                                    case 1800: tmax = 1075; break;
                                    case 2000: tmax = 1205; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 720; break;
                                    case 1400: tmax = 845; break;
                                    case 1800: tmax = 1120; break;
                                }
                            }
                        }
                        else if (cno >= 2 && flag1)
                        {
                            switch (kyori)
                            {
                                case 1200: tmax = 690; break;
                                case 1400: tmax = 820; break;
                                case 1600: tmax = 940; break;
                                case 1800: tmax = 1075; break;
                                case 2000: tmax = 1195; break;
                            }
                        }
                    }
                    else if (shubetu >= 13 && shubetu <= 14)
                    {
                        if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 690; break;
                                    case 1400: tmax = 820; break;
                                    case 1600: tmax = 950; break;
                                    case 1800: tmax = 1075; break;
                                    case 2000: tmax = 1210; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 710; break;
                                    case 1400: tmax = 845; break;
                                    case 1800: tmax = 1120; break;
                                }
                            }
                        }
                        else if (cno == 2)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 685; break;
                                    case 1400: tmax = 815; break;
                                    case 1600: tmax = 945; break;
                                    case 1800: tmax = 1065; break;
                                    case 2000: tmax = 1205; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 705; break;
                                    case 1400: tmax = 840; break;
                                    case 1800: tmax = 1110; break;
                                }
                            }
                        }
                        else if (cno == 3)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 685; break;
                                    case 1400: tmax = 810; break;
                                    case 1600: tmax = 940; break;
                                    case 1800: tmax = 1060; break;
                                    case 2000: tmax = 1200; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 705; break;
                                    case 1400: tmax = 835; break;
                                    case 1800: tmax = 1110; break;
                                }
                            }
                        }
                        else if (cno >= 4)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 680; break;
                                    case 1400: tmax = 805; break;
                                    case 1600: tmax = 935; break;
                                    case 1800: tmax = 1060; break;
                                    case 2000: tmax = 1195; break;
                                }
                            }
                            else if (flag2)
                            {

                                switch (kyori)
                                {
                                    case 1200: tmax = 700; break;
                                    case 1400: tmax = 835; break;
                                    case 1800: tmax = 1105; break;
                                }
                            }

                        }
                    }
                    break;
                case "09": //阪神
                    if (shubetu <= 12)
                    {
                        if (cno == 0)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 700; break;
                                    case 1400: tmax = 825; break;
                                    case 1600: tmax = 950; break;
                                    case 2000: tmax = 1215; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 725; break;
                                    case 1400: tmax = 850; break;
                                    case 1800: tmax = 1130; break;
                                }
                            }
                        }
                        else if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 695; break;
                                    case 1400: tmax = 825; break;
                                    case 1600: tmax = 945; break;
                                    case 2000: tmax = 1210; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 720; break;
                                    case 1400: tmax = 845; break;
                                    case 1800: tmax = 1125; break;
                                }
                            }
                        }
                        else if (cno >= 2 && flag1)
                        {
                            switch (kyori)
                            {
                                case 1200: tmax = 690; break;
                                case 1400: tmax = 820; break;
                                case 1600: tmax = 940; break;
                                case 2000: tmax = 1200; break;
                            }
                        }
                    }
                    else if (shubetu >= 13 && shubetu <= 14)
                    {
                        if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 695; break;
                                    case 1400: tmax = 820; break;
                                    case 1600: tmax = 945; break;
                                    case 2000: tmax = 1215; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 715; break;
                                    case 1400: tmax = 845; break;
                                    case 1800: tmax = 1120; break;
                                }
                            }
                        }
                        else if (cno == 2)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 690; break;
                                    case 1400: tmax = 820; break;
                                    case 1600: tmax = 940; break;
                                    case 2000: tmax = 1210; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 710; break;
                                    case 1400: tmax = 840; break;
                                    case 1800: tmax = 1115; break;
                                }
                            }
                        }
                        else if (cno == 3)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 685; break;
                                    case 1400: tmax = 815; break;
                                    case 1600: tmax = 935; break;
                                    case 2000: tmax = 1200; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 705; break;
                                    case 1400: tmax = 835; break;
                                    case 1800: tmax = 1110; break;
                                }
                            }
                        }
                        else if (cno >= 4)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 680; break;
                                    case 1400: tmax = 815; break;
                                    case 1600: tmax = 930; break;
                                    case 2000: tmax = 1195; break;
                                }
                            }
                            else if (flag2)
                            {

                                switch (kyori)
                                {
                                    case 1200: tmax = 700; break;
                                    case 1400: tmax = 830; break;
                                    case 1800: tmax = 1105; break;
                                }
                            }

                        }
                    }
                    break;
                case "10": //小倉
                    // For course 10, race types up to 12 have class 0 tables and a class 1 turf
                    // table only. Class 1 on 23-49 tracks and classes 2 or above get no threshold.
                    if (shubetu <= 12)
                    {
                        if (cno == 0)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 580; break;
                                    case 1200: tmax = 690; break;
                                    case 1700: tmax = 1030; break;
                                    case 1800: tmax = 1085; break;
                                    case 2000: tmax = 1220; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 595; break;

                                    case 1700: tmax = 1080; break;
                                }
                            }
                        }
                        else if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 690; break;

                                    case 1800: tmax = 1080; break;
                                    case 2000: tmax = 1215; break;
                                }
                            }

                        }

                    }
                    else if (shubetu >= 13 && shubetu <= 14)
                    {
                        if (cno == 1)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 575; break;
                                    case 1200: tmax = 685; break;
                                    case 1700: tmax = 1020; break;
                                    case 1800: tmax = 1085; break;
                                    case 2000: tmax = 1210; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1000: tmax = 590; break;

                                    case 1700: tmax = 1065; break;
                                }
                            }
                        }
                        else if (cno == 2)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 685; break;

                                    case 1800: tmax = 1080; break;
                                    case 2000: tmax = 1205; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1700: tmax = 1060; break;
                                }
                            }
                        }
                        else if (cno == 3)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 685; break;

                                    case 1800: tmax = 1075; break;
                                    case 2000: tmax = 1200; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1700: tmax = 1055; break;
                                }
                            }
                        }
                        else if (cno >= 4)
                        {
                            if (flag1)
                            {
                                switch (kyori)
                                {
                                    case 1200: tmax = 680; break;

                                    case 1800: tmax = 1070; break;
                                    case 2000: tmax = 1195; break;
                                }
                            }
                            else if (flag2)
                            {
                                switch (kyori)
                                {
                                    case 1700: tmax = 1050; break;
                                }
                            }

                        }
                    }
                    break;
            }
        }


        ///<summary>
        ///ラップからペース変換
        ///</summary>
        private static string MakeRacePace(string rstr)
        {
            // Track and distance are read at the same offsets as in the other methods. Together
            // with the lap-derived halves, they alone decide the grade.
            int track = Hanyou.ToIntDef(Hanyou.LeftSC(rstr, 721, 2), 0);
            int kyori = Hanyou.ToIntDef(Hanyou.LeftSC(rstr, 713, 4), 0);
            string tempstr = "";

            // First-half and second-half times from the lap list; either being 0 gives a blank
            // grade.
            GetZenhan(rstr, out int zenhan, out int kouhan);

            if (zenhan > 0 && kouhan > 0)
            {
                float avg_time = 0;
                // Ratio of first half to second half as a percentage: halves of 470 and 480 give
                // about 97.92.
                float tt = ((float)zenhan / (float)kouhan) * 100;
                // Turf (track below 23) and dirt use separate average ratios per distance. An
                // unlisted distance leaves avg_time at 0 and gives a blank.
                if (track < 23) //芝
                {
                    switch (kyori)
                    {
                        // Turf 2000m has an average of exactly 100, so equal halves there grade 4.
                        case 1000: avg_time = 97.30639f; break;
                        case 1200: avg_time = 94.49036f; break;
                        case 1400: avg_time = 96.69811f; break;
                        case 1500: avg_time = 96.92307f; break;
                        case 1600: avg_time = 97.13114f; break;
                        case 1700: avg_time = 99.23518f; break;
                        case 1800: avg_time = 99.27536f; break;
                        case 2000: avg_time = 100.00000f; break;
                        case 2200: avg_time = 101.33136f; break;
                        case 2300: avg_time = 101.12766f; break;
                        case 2400: avg_time = 101.49456f; break;
                        case 2500: avg_time = 102.07253f; break;
                        case 2600: avg_time = 101.60295f; break;
                        case 3000: avg_time = 102.36813f; break;
                        case 3200: avg_time = 102.01612f; break;
                        case 3600: avg_time = 102.48667f; break;
                    }
                }
                else //ダート
                {
                    switch (kyori)
                    {
                        case 1000: avg_time = 94.85530f; break;
                        // 1150m shares the 1200m average, and 1300m shares the 1400m average.
                        case 1150:
                        case 1200: avg_time = 92.87598f; break;
                        case 1300:
                        case 1400: avg_time = 93.90519f; break;
                        case 1600: avg_time = 94.70588f; break;
                        case 1700: avg_time = 95.12635f; break;
                        case 1800: avg_time = 97.58203f; break;
                        case 1900: avg_time = 97.98000f; break;
                        case 2000: avg_time = 98.38000f; break;
                        case 2100: avg_time = 99.09909f; break;
                        case 2300: avg_time = 98.53528f; break;
                        case 2400: avg_time = 99.35897f; break;
                        case 2500: avg_time = 99.75897f; break;
                    }
                }

                if (avg_time > 0)
                {
                    // The difference from the average is graded in 1.5-point bands centred on 0.
                    // Up to ±0.75 gives 4, and lower digits down to 0 (below -5.25) mean a
                    // relatively quicker first half. Higher digits up to 8 (above 5.25) mean a
                    // relatively slower one. Negative edges are strict and positive ones
                    // inclusive. For example, turf 1600m: 97.92 - 97.13114 is about 0.79, which
                    // grades 5.
                    tt = tt - avg_time;
                    if (tt < -5.250)
                    {
                        tempstr += "0";
                    }
                    else if (tt < -3.750)
                    {
                        tempstr += "1";
                    }
                    else if (tt < -2.250)
                    {
                        tempstr += "2";
                    }
                    else if (tt < -0.750)
                    {
                        tempstr += "3";
                    }
                    else if (tt <= 0.750)
                    {
                        tempstr += "4";
                    }
                    else if (tt <= 2.250)
                    {
                        tempstr += "5";
                    }
                    else if (tt <= 3.750)
                    {
                        tempstr += "6";
                    }
                    else if (tt <= 5.250)
                    {
                        tempstr += "7";
                    }
                    else
                    {
                        tempstr += "8";
                    }
                }
                else
                {
                    // Both failure cases return a single space, so the caller's Substring(0, 1)
                    // always has a character to read.
                    tempstr += " ";
                }
            }
            else
            {
                tempstr += " ";
            }

            return tempstr;
        }

        /// <summary>
        /// Splits the race's lap times into first-half and second-half totals, sharing the lap that
        /// straddles the midpoint according to the distance. Both outputs stay 0 when the distance
        /// fits none of the rules.
        /// </summary>
        private static void GetZenhan(string rstr, out int zenhan, out int kouhan)
        {
            int kyori = Hanyou.ToIntDef(Hanyou.LeftSC(rstr, 713, 4), 0);

            // Up to 25 three-digit laps are read from offset 906 onward. The first 0 or unreadable
            // value ends the list, so count is the number of laps before it.
            int[] ttimei = new int[25];
            zenhan = 0;
            kouhan = 0;
            int count = 0;

            for (int i = 0; i < 25; i++)
            {
                ttimei[i] = Hanyou.ToIntDef(Hanyou.LeftSC(rstr, 906 + (i * 3), 3), 0);
                if (ttimei[i] == 0) { break; }
                count++;
            }

            // For multiples of 200m with an even number of 200m units, the first count/2 laps form
            // the first half. For example, 1600m with eight laps gives four and four.
            if ((kyori % 200) == 0)
            {
                if ((kyori / 200) % 2 == 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (i < (count / 2))
                        {
                            // Laps are multiplied by 10 so that the fractional shares below lose
                            // less to integer division; the totals are divided by 10 again at the
                            // end.
                            zenhan = zenhan + (ttimei[i] * 10);
                        }
                        else
                        {
                            kouhan = kouhan + (ttimei[i] * 10);
                        }
                    }
                }
                else
                {
                    // An odd number of 200m units, such as 1800m, splits the lap at index count/2
                    // equally. With nine laps, laps 0-3 go to the first half, lap 4 half to each,
                    // and laps 5-8 to the second.
                    for (int i = 0; i < count; i++)
                    {
                        if (i == (count / 2))
                        {
                            zenhan = zenhan + ((ttimei[i] * 10) / 2);
                            kouhan = kouhan + ((ttimei[i] * 10) / 2);
                        }
                        else if (i < (count / 2))
                        {
                            zenhan = zenhan + (ttimei[i] * 10);
                        }
                        else
                        {
                            kouhan = kouhan + (ttimei[i] * 10);

                        }
                    }
                }
            }
            else if ((kyori % 100) == 0)
            {
                // For odd multiples of 100m, the share depends on whether (kyori - 100) / 200 is
                // even. When it is, as for 1700m, three quarters of the middle lap go to the first
                // half; otherwise, as for 1500m, one quarter does.
                if (((kyori - 100) / 200) % 2 == 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (i == (count / 2))
                        {
                            // Each quarter is truncated before it is multiplied. A lap of 125
                            // gives 1250 / 4 = 312, so 936 goes to the first half and 312 to the
                            // second, 2 units short of 1250.
                            zenhan = zenhan + ((ttimei[i] * 10) / 4) * 3;
                            kouhan = kouhan + ((ttimei[i] * 10) / 4);
                        }
                        else if (i < (count / 2))
                        {
                            zenhan = zenhan + (ttimei[i] * 10);
                        }
                        else
                        {
                            kouhan = kouhan + (ttimei[i] * 10);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (i == (count / 2))
                        {
                            zenhan = zenhan + ((ttimei[i] * 10) / 4);
                            kouhan = kouhan + ((ttimei[i] * 10) / 4) * 3;
                        }
                        else if (i < (count / 2))
                        {
                            zenhan = zenhan + (ttimei[i] * 10);
                        }
                        else
                        {
                            kouhan = kouhan + (ttimei[i] * 10);
                        }
                    }
                }
            }
            else if ((kyori % 50) == 0)
            {
                // Distances ending in 50, such as 1150m, give one eighth of the middle lap to the
                // first half and seven eighths to the second.
                for (int i = 0; i < count; i++)
                {
                    if (i == (count / 2))
                    {
                        zenhan = zenhan + ((ttimei[i] * 10) / 8);
                        kouhan = kouhan + ((ttimei[i] * 10) / 8) * 7;
                    }
                    else if (i < (count / 2))
                    {
                        zenhan = zenhan + (ttimei[i] * 10);
                    }
                    else
                    {
                        kouhan = kouhan + (ttimei[i] * 10);
                    }
                }
            }
            // Scales both totals back to lap units. When the first half is 0 (no laps, a single
            // lap, or an unmatched distance), neither is scaled, and MakeRacePace then reports a
            // blank.
            if (zenhan > 0)
            {
                zenhan = (zenhan) / 10;
                kouhan = (kouhan) / 10;
            }
        }



    }
}
