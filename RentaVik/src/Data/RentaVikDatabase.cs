/*
 * Local SQLite store built on sqlite-net's async connection. It creates one table per model type
 * when constructed, then offers query, insert, update and delete helpers for exercise samples, the
 * member, machines, schedule items and three kinds of exercise parameters. Reads wait on the async
 * query and return plain lists or objects, while writes return the pending Task for the caller to
 * await. The exercise section also derives figures from stored samples: a VO2max estimate from the
 * samples nearest 110 and 150 bpm, four ascending interval watt levels from heart-rate targets,
 * and a 0–100 score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using RentaVik.Models.Exercise;
using RentaVik.Models.ExParam;
using RentaVik.Models.Machine;
using RentaVik.Models.Member;
using RentaVik.Models.Schedule;
using RentaVik.Consts;

namespace RentaVik.Data
{
    public class RentaVikDatabase
    {
        /// <summary>
        /// Single connection used by every method. All tables below live in the file passed to the
        /// constructor.
        /// </summary>
        readonly SQLiteAsyncConnection database;

        public RentaVikDatabase(string dbPath)
        {
            // The second argument is sqlite-net's storeDateTimeAsTicks flag, so DateTime columns
            // are stored as tick counts.
            database = new SQLiteAsyncConnection(dbPath, true);

            // Each table creation is waited on synchronously, so the whole schema exists before
            // the constructor returns and before any method here can run.
            database.CreateTableAsync<ExerciseData>().Wait();
            database.CreateTableAsync<Member>().Wait();
            database.CreateTableAsync<MachineModel>().Wait();
            database.CreateTableAsync<ScheduleItem>().Wait();
            database.CreateTableAsync<ExParam_Interval>().Wait();
            database.CreateTableAsync<ExParam_Power>().Wait();
            database.CreateTableAsync<ExParam_ExTest>().Wait();
        }

        #region 運動數據 ExerciseData
        /// <summary>
        /// 取得最後運動記錄編號
        /// </summary>
        /// <returns></returns>
        public int GetLastestExLogSeq()
        {
            // Loads every exercise row into memory and takes the highest LogSeq, then returns that
            // value plus one. For example, stored sequences 0..4 give 5, while an empty table
            // gives -1.
            List<ExerciseData> ExerciseDatas = database.Table<ExerciseData>().ToListAsync().Result;
            if (ExerciseDatas.OrderByDescending(x => x.LogSeq).Take(1).FirstOrDefault() is ExerciseData LastExData)
                return (LastExData.LogSeq + 1);
            else
                return -1;
        }

        /// <summary>
        /// 取得會員所有運動紀錄編號
        /// </summary>
        /// <param name="memberID"></param>
        /// <returns></returns>
        public List<int> GetAllLogSeqByMember(string memberID)
        {
            // Filters by member in SQL, then projects LogSeq and removes duplicates in memory,
            // because many sample rows share one LogSeq. The order follows the rows as they are
            // returned.
            return database.Table<ExerciseData>().Where(x => x.MemberID.Equals(memberID)).ToListAsync().Result.Select(x => x.LogSeq).Distinct().ToList();
        }

        /// <summary>
        /// 取得特定速度或阻力和心率
        /// </summary>
        /// <param name="logSeq"></param>
        /// <param name="targetHR"></param>
        /// <returns></returns>
        public List<ExerciseData> GetDataForVO2Max(int logSeq, int targetHR)
        {
            // Picks the one sample of the session whose heart rate is closest to targetHR,
            // skipping rows whose Status is B or E. Ties go to the higher heart rate, then the
            // higher watt. Only Heartrate and Watt are selected, so the other fields of the
            // returned object stay at their defaults.
            List<ExerciseData> LastData = database.QueryAsync<ExerciseData>($"SELECT Heartrate,Watt FROM [ExerciseData] WHERE [LogSeq] = {logSeq} AND [Status] NOT IN ('B','E') ORDER BY ABS(Heartrate - {targetHR}) ASC,Heartrate DESC,Watt DESC LIMIT 1", new object[] { }).Result;
            // When nothing matches, a list holding one default-constructed row is returned.
            // Callers can then always read element [0] without a count check.
            if (LastData.Count == 0)
                return new List<ExerciseData> { new ExerciseData() };
            else
                return LastData;
        }

        /// <summary>
        /// 計算最大攝氧量
        /// </summary>
        /// <returns></returns>
        public double CountVO2Max(int logSeq, int hrMax, double weight)
        {
            // Both lookups go through the static App.Database instance, not this object.
            ExerciseData ex1 = App.Database.GetDataForVO2Max(logSeq, 110)[0];

            ExerciseData ex2 = App.Database.GetDataForVO2Max(logSeq, 150)[0];

            // A zero heart rate on either sample ends the estimate with 0. This also keeps the
            // heart-rate ratio below from dividing by zero.
            if (ex2.Heartrate == 0 || ex1.Heartrate == 0)
                return 0;

            // Each point's uptake is estimated as 1.8 × watt / weight + 7. For example, 150 W at
            // weight 75 gives 1.8 × 2 + 7 = 10.6.
            double vo2Max2 = (1.8 * ex2.Watt / weight) + 7;
            // Worked example: ex1 is 110 bpm at 100 W, ex2 is 150 bpm at 150 W, weight is 75 and
            // hrMax is 190. Then vo2Max1 = 9.4 and vo2Max2 = 10.6. The ratio 1.128, divided by
            // 1.364, is about 0.827, and times 40 that is about 33.1. The result is 43.7 after
            // rounding to one decimal.
            double vo2Max1 = (1.8 * ex1.Watt / weight) + 7;

            // The heart rate ratio is computed in floating point, so 150/110 gives about 1.36.
            // The estimate then extrapolates from the 150-bpm point up to hrMax.
            return Math.Round(vo2Max2 + (vo2Max2 / vo2Max1) / ((double)ex2.Heartrate / ex1.Heartrate) * (hrMax - ex2.Heartrate), 1);
        }

        /// <summary>
        /// 計算間歇運動瓦特
        /// </summary>
        /// <returns>低 中低 中高 高</returns>
        public string CountIntervalWatt(int logSeq, int hrMax, int hrRest)
        {
            List<int> targetHR = new List<int>();
            // Builds four target heart rates at 20%, 40%, 60% and 85% of the range between hrRest
            // and hrMax. For example, hrRest 60 and hrMax 190 give 86, 112, 138 and 170.5, and the
            // int cast below truncates 170.5 to 170.
            double[] targetHRRatio1 = { hrRest + (hrMax - hrRest) * 0.2, hrRest + (hrMax - hrRest) * 0.4, hrRest + (hrMax - hrRest) * 0.6, hrRest + (hrMax - hrRest) * 0.85 };
            foreach (double defaultHR in targetHRRatio1)
            {
                targetHR.Add((int)defaultHR);
            }

            List<int> newWatt = new List<int>();

            for (int i = 0; i < targetHR.Count; i++)
            {
                // For each target, takes the watt of the session sample whose heart rate is
                // nearest to it, using only rows with RPE above 1. Ties go to the higher heart
                // rate, then the higher watt.
                List<ExerciseData> LastData = database.QueryAsync<ExerciseData>($"SELECT Watt FROM [ExerciseData] WHERE [LogSeq] = {logSeq} AND [RPE] > 1 ORDER BY ABS(Heartrate - {targetHR[i]}) ASC,Heartrate DESC,Watt DESC LIMIT 1", new object[] { }).Result;
                if (LastData.Count > 0)
                    newWatt.Add(LastData[0].Watt);
                else
                    newWatt.Add(new ExerciseData().Watt);
            }

            // Forces the levels to rise strictly. Any watt not above the one before it becomes
            // that watt + 2, working left to right so each change carries forward. For example,
            // 80, 80, 75, 120 becomes 80, 82, 84, 120.
            for (int i = 1; i < newWatt.Count; i++)
            {
                if (newWatt[i] <= newWatt[i - 1])
                    newWatt[i] = newWatt[i - 1] + 2;
            }


            // Always holds four watts; a query that found no row contributes a default row's
            // watt.
            return newWatt[0] + "," + newWatt[1] + "," + newWatt[2] + "," + newWatt[3];
        }

        /// <summary>
        /// 計算分數(0-100)
        /// </summary>
        /// <returns></returns>
        public int CountScore(double VO2Max, int age, int gender)
        {
            // Gets a list for the given age and gender from CustomLists. Only its last entry is
            // used, as the value that scores 100.
            List<double> VO2MaxList = CustomLists.VO2MaxList(age, gender);
            double max = VO2MaxList[VO2MaxList.Count - 1];
            // The ratio is scaled to a percentage and truncated by the int cast. For example,
            // VO2Max 43.7 against a last entry of 50 gives 87.4, which becomes 87. Anything above
            // 100 is clamped to 100.
            int result = (int)((VO2Max / max) * 100);
            if (result > 100)
                result = 100;
            return result;
        }

        /// <summary>
        /// 取得運動明細
        /// </summary>
        /// <returns></returns>
        public List<ExerciseData> GetExerciseDatasAsync(int logSeq)
        {
            // Blocks until every sample of one session is loaded. GetExSummaryValue uses this for
            // its averages.
            return database.Table<ExerciseData>().Where(x => x.LogSeq == logSeq).ToListAsync().Result;
        }

        /// <summary>
        /// 取得運動統計值
        /// </summary>
        /// <returns></returns>
        public List<ExSummaryItem>  GetExSummaryValue(int logSeq)
        {

            // Loads the whole table and keeps the session row with the largest Statusseconds. That
            // row's own fields supply the time, distance, calories and METs entries.
            List<ExerciseData> ExerciseDatas = database.Table<ExerciseData>().ToListAsync().Result;
            // If the session has no rows, exerciseData is null and reading Statusseconds throws.
            // Average over an empty list would also throw.
            ExerciseData exerciseData = ExerciseDatas.Where(x => x.LogSeq == logSeq).OrderByDescending(x => x.Statusseconds).Take(1).FirstOrDefault() as ExerciseData;

            List<ExerciseData> fullData =GetExerciseDatasAsync(logSeq);
            TimeSpan t = TimeSpan.FromSeconds(exerciseData.Statusseconds);
            return new List<ExSummaryItem>
            {
                new ExSummaryItem
                {
                    // Titles are fixed display labels. Each average below is taken over every
                    // sample of the session and rounded with Convert.ToInt32, which rounds halves
                    // to even, so 2.5 becomes 2.
                    Title = "運動時間",
                    Value=string.Format("{0:D2}:{1:D2}",t.Minutes,t.Seconds)
                },
                 new ExSummaryItem
                {
                    Title = "距離",
                    Value=string.Format("{0} m",exerciseData.Distance)
                },
                  new ExSummaryItem
                {
                    Title = "卡路里",
                    Value=string.Format("{0} kcal",exerciseData.Calories)
                },
                   new ExSummaryItem
                {
                    Title = "消耗METs",
                    Value=string.Format("{0}",exerciseData.TotalMets)
                },
                   new ExSummaryItem
                {
                    Title = "平均心率",
                    Value=string.Format("{0} bpm",Convert.ToInt32(fullData.Select(x => x.Heartrate).Average()))
                },
                     new ExSummaryItem
                {
                    Title = "平均速度",
                    Value=string.Format("{0} km/h",Convert.ToInt32(fullData.Select(x => x.Speed).Average()))
                },
                      new ExSummaryItem
                {
                    Title = "平均轉速",
                    Value=string.Format("{0} rpm",Convert.ToInt32(fullData.Select(x => x.RPM).Average()))
                },
                       new ExSummaryItem
                {
                    Title = "平均瓦特",
                    Value=string.Format("{0} watt",Convert.ToInt32(fullData.Select(x => x.Watt).Average()))
                },
                        new ExSummaryItem
                {
                    Title = "平均阻力",
                    Value=string.Format("{0}",Convert.ToInt32(fullData.Select(x => x.Loads).Average()))
                }

            };
        }

        /// <summary>
        /// 新增運動數據
        /// </summary>
        /// <param name="ExerciseData"></param>
        /// <returns></returns>
        public Task<int> InsertExerciseDataAsync(ExerciseData ExerciseData)
        {
            // Returns the pending insert; the Task's result is the number of rows added.
            return database.InsertAsync(ExerciseData);
        }

        /// <summary>
        /// 刪除全部
        /// </summary>
        /// <returns></returns>
        public Task<int> DeleteExerciseDatasAsync()
        {
            // Empties the whole ExerciseData table for every member and every session.
            return database.DeleteAllAsync<ExerciseData>();
        }

        /// <summary>
        ///刪除特定編號
        /// </summary>
        /// <param name="logSeq"></param>
        /// <returns></returns>
        public Task<int> DeleteExerciseDatasByLogSeqAsync(int logSeq)
        {
            // Removes every sample that belongs to one session.
            return database.Table<ExerciseData>().DeleteAsync(x => x.LogSeq == logSeq);
        }

        /// <summary>
        ///刪除特定編號之後
        /// </summary>
        /// <param name="logSeq"></param>
        /// <returns></returns>
        public Task<int> DeleteExerciseDatasAfterLogSeqAsync(int logSeq)
        {
            // Removes this session and every session with a higher LogSeq.
            return database.Table<ExerciseData>().DeleteAsync(x => x.LogSeq >= logSeq);
        }
        #endregion

        #region 會員 Member
        /// <summary>
        /// 取得資料
        /// </summary>
        /// <returns></returns>
        public Member GetMemberAsync()
        {
            // Returns the first stored Member row, or null if the table is empty. With several
            // rows stored, only that first one is ever returned here.
            return database.Table<Member>().FirstOrDefaultAsync().Result;
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="Member"></param>
        /// <returns></returns>
        public Task<int> InsertMemberDataAsync(Member Member)
        {
            return database.InsertAsync(Member);
        }

        /// <summary>
        /// 刪除資料
        /// </summary>
        /// <returns></returns>
        public Task<int> DeleteMemberDatasAsync()
        {
            return database.DeleteAllAsync<Member>();
        }

        public Task<int> UpdateMemberDatasAsync(Member Member)
        {
            // sqlite-net matches the stored row by the model's primary key.
            return database.UpdateAsync(Member);
        }
        #endregion

        #region 器材 MachineModel
        /// <summary>
        /// 取得資料
        /// </summary>
        /// <returns></returns>
        public List<MachineModel> GetMachineModelsAsync()
        {
            // Blocks until every machine row has been read.
            return database.Table<MachineModel>().ToListAsync().Result;
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="MachineModel"></param>
        /// <returns></returns>
        public Task<int> InsertMachineModelAsync(MachineModel MachineModel)
        {
            return database.InsertAsync(MachineModel);
        }

        /// <summary>
        /// 刪除特定資料
        /// </summary>
        /// <param name="MachineModel"></param>
        /// <returns></returns>
        public Task<int> DeleteMachineModelAsync(MachineModel MachineModel)
        {
            // The row is matched by the object's primary key.
            return database.DeleteAsync(MachineModel);
        }

        /// <summary>
        /// 刪除全部資料
        /// </summary>
        /// <returns></returns>
        public Task<int> DeleteMachinesModelAsync()
        {
            return database.DeleteAllAsync<MachineModel>();
        }

        /// <summary>
        /// 更新資料
        /// </summary>
        /// <returns></returns>
        public Task<int> UpdateMachineModelAsync(MachineModel MachineModel)
        {
            return database.UpdateAsync(MachineModel);
        }
        #endregion

        #region 課表
        /// <summary>
        /// 取得指定會員課表
        /// </summary>
        /// <returns></returns>
        public List<ScheduleItem> GetScheduleItemsAsync(string memberID)
        {
            // Returns only this member's items, sorted by ascending Order.
            return database.Table<ScheduleItem>().Where(x => x.MemberID.Equals(memberID)).OrderBy(x => x.Order).ToListAsync().Result;
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="ScheduleItem"></param>
        /// <returns></returns>
        public Task<int> InsertScheduleItemAsync(ScheduleItem ScheduleItem)
        {
            return database.InsertAsync(ScheduleItem);
        }

        /// <summary>
        /// 刪除特定資料
        /// </summary>
        /// <param name="ScheduleItem"></param>
        /// <returns></returns>
        public Task<int> DeleteScheduleItemAsync(ScheduleItem ScheduleItem)
        {
            return database.DeleteAsync(ScheduleItem);

        }

        /// <summary>
        /// 依器材刪除
        /// </summary>
        /// <param name="machineGuid"></param>
        /// <returns></returns>
        public Task<int> DeleteScheduleItemsByMachineAsync(Guid machineGuid)
        {
            // Removes every schedule item that refers to the given machine, across all members.
            return database.Table<ScheduleItem>().DeleteAsync(x => x.MachineGuid == machineGuid);

        }
        /// <summary>
        /// 刪除全部資料
        /// </summary>
        /// <returns></returns>
        public Task<int> DeleteScheduleItemsAsync()
        {
            return database.DeleteAllAsync<ScheduleItem>();
        }

        /// <summary>
        /// 更新資料
        /// </summary>
        /// <param name="ScheduleItem"></param>
        /// <returns></returns>
        public Task<int> UpdateScheduleItemAsync(ScheduleItem ScheduleItem)
        {
            return database.UpdateAsync(ScheduleItem);
        }

        /// <summary>
        /// 更新資料
        /// </summary>
        /// <param name="ScheduleItems"></param>
        /// <returns></returns>
        public Task<int> UpdateScheduleItemAsync(List<ScheduleItem> ScheduleItems)
        {
            // sqlite-net updates each item by primary key and, by default, runs the whole list in
            // one transaction.
            return database.UpdateAllAsync(ScheduleItems);
        }

        /// <summary>
        /// 找會員最早的課表紀錄時間
        /// </summary>
        /// <param name="memberID"></param>
        /// <returns></returns>
        public string GetOldestScLogTimeAsync(string memberID)
        {
            // Returns the LogTime of the first row in the order SQLite returns them, with no sort
            // applied.
            List<ScheduleItem> scheduleItems = database.Table<ScheduleItem>().Where(x => x.MemberID.Equals(memberID)).ToListAsync().Result;

            if (scheduleItems.Count > 0)
                return scheduleItems[0].LogTime;
            else
                return DateTime.Now.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// 找最後課表序號
        /// </summary>
        /// <returns></returns>
        public int GetLastestScOrderAsync()
        {
            List<ScheduleItem> ScheduleItems = database.Table<ScheduleItem>().ToListAsync().Result;
            // The next Order is the highest existing Order plus one, taken across all members'
            // items. Orders 0..3 give 4, and an empty table gives 0.
            if (ScheduleItems.OrderByDescending(x => x.Order).Take(1).FirstOrDefault() is ScheduleItem item)
                return (item.Order + 1);
            else
                return 0;
        }
        #endregion

        #region 運動參數_間歇模式
        /// <summary>
        /// 取得ExParam_Interval資料
        /// </summary>
        /// <returns></returns>
        public List<ExParam_Interval> GetExParam_IntervalsAsync(string memberID, bool searchHistory)
        {
            // Filters by member and by the history flag, newest Id first.
            return database.Table<ExParam_Interval>().Where(x => x.MemberID.Equals(memberID) && x.IsHistory == searchHistory).OrderByDescending(x => x.Id).ToListAsync().Result;
        }

        /// <summary>
        /// 取得ExParam_Interval
        /// </summary>
        /// <returns></returns>
        public ExParam_Interval GetExParam_IntervalAsync(int paramId)
        {
            // Returns null when no row has this Id.
            return database.Table<ExParam_Interval>().Where(x => x.Id == paramId).FirstOrDefaultAsync().Result;
        }

        /// <summary>
        /// 新增ExParam_Interval
        /// </summary>
        /// <param name="exParam"></param>
        /// <returns></returns>
        public Task<int> InsertExParam_IntervalAsync(ExParam_Interval exParam)
        {
            return database.InsertAsync(exParam);
        }

        /// <summary>
        /// 刪除ExParam_Interval
        /// </summary>
        /// <param name="exParam"></param>
        /// <returns></returns>
        public Task<int> DeleteExParam_IntervalAsync(ExParam_Interval exParam)
        {
            return database.DeleteAsync(exParam);
        }

        /// <summary>
        /// 刪除全部ExParam_Intervals
        /// </summary>
        /// <returns></returns>
        public Task<int> DeleteExParam_IntervalsAsync()
        {
            return database.DeleteAllAsync<ExParam_Interval>();
        }

        /// <summary>
        /// 更新ExParam_Interval
        /// </summary>
        /// <param name="exParam"></param>
        /// <returns></returns>
        public Task<int> UpdateExParam_IntervalAsync(ExParam_Interval exParam)
        {
            return database.UpdateAsync(exParam);
        }
        #endregion

        #region 運動參數_功率模式
        /// <summary>
        /// 取得ExParam_Power資料
        /// </summary>
        /// <returns></returns>
        public List<ExParam_Power> GetExParam_PowersAsync(string memberID, bool searchHistory, bool isRower)
        {
            // Same filters as the interval query, plus the rower flag, newest Id first.
            return database.Table<ExParam_Power>().Where(x => x.MemberID.Equals(memberID) && x.IsHistory == searchHistory && x.IsRower == isRower).OrderByDescending(x => x.Id).ToListAsync().Result;
        }

        /// <summary>
        /// 取得ExParam_Power
        /// </summary>
        /// <returns></returns>
        public ExParam_Power GetExParam_PowerAsync(int paramId)
        {
            // Returns null when no row has this Id.
            return database.Table<ExParam_Power>().Where(x => x.Id == paramId).FirstOrDefaultAsync().Result;
        }

        /// <summary>
        /// 新增ExParam_Power
        /// </summary>
        /// <param name="exParam"></param>
        /// <returns></returns>
        public Task<int> InsertExParam_PowerAsync(ExParam_Power exParam)
        {
            return database.InsertAsync(exParam);
        }

        /// <summary>
        /// 刪除ExParam_Power
        /// </summary>
        /// <param name="exParam"></param>
        /// <returns></returns>
        public Task<int> DeleteExParam_PowerAsync(ExParam_Power exParam)
        {
            return database.DeleteAsync(exParam);
        }

        /// <summary>
        /// 刪除全部ExParam_Powers
        /// </summary>
        /// <returns></returns>
        public Task<int> DeleteExParam_PowersAsync()
        {
            return database.DeleteAllAsync<ExParam_Power>();
        }

        /// <summary>
        /// 更新ExParam_Power
        /// </summary>
        /// <param name="exParam"></param>
        /// <returns></returns>
        public Task<int> UpdateExParam_PowerAsync(ExParam_Power exParam)
        {
            return database.UpdateAsync(exParam);
        }
        #endregion

        #region 運動參數_體能測驗
        /// <summary>
        /// 取得ExParam_ExTest資料
        /// </summary>
        /// <returns></returns>
        public List<ExParam_ExTest> GetExParam_ExTestsAsync(string memberID, bool searchHistory, bool isRower)
        {
            // Filters by member, history flag and rower flag, newest Id first.
            return database.Table<ExParam_ExTest>().Where(x => x.MemberID.Equals(memberID) && x.IsHistory == searchHistory && x.IsRower == isRower).OrderByDescending(x => x.Id).ToListAsync().Result;
        }

        /// <summary>
        /// 取得ExParam_ExTest
        /// </summary>
        /// <returns></returns>
        public ExParam_ExTest GetExParam_ExTestAsync(int paramId)
        {
            // Returns null when no row has this Id.
            return database.Table<ExParam_ExTest>().Where(x => x.Id == paramId).FirstOrDefaultAsync().Result;
        }

        /// <summary>
        /// 新增ExParam_ExTest
        /// </summary>
        /// <param name="exParam"></param>
        /// <returns></returns>
        public Task<int> InsertExParam_ExTestAsync(ExParam_ExTest exParam)
        {
            return database.InsertAsync(exParam);
        }

        /// <summary>
        /// 刪除ExParam_ExTest
        /// </summary>
        /// <param name="exParam"></param>
        /// <returns></returns>
        public Task<int> DeleteExParam_ExTestAsync(ExParam_ExTest exParam)
        {
            return database.DeleteAsync(exParam);
        }

        /// <summary>
        /// 刪除全部ExParam_ExTests
        /// </summary>
        /// <returns></returns>
        public Task<int> DeleteExParam_ExTestsAsync()
        {
            return database.DeleteAllAsync<ExParam_ExTest>();
        }

        /// <summary>
        /// 更新ExParam_ExTest
        /// </summary>
        /// <param name="exParam"></param>
        /// <returns></returns>
        public Task<int> UpdateExParam_ExTestAsync(ExParam_ExTest exParam)
        {
            return database.UpdateAsync(exParam);
        }
        #endregion

    }
}
