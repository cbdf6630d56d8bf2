/*
 * Syncs one lesson's word-test records from the server into the local SQLite table word_break,
 * then recomputes how far the user has passed in the book. The click handler clears the lesson's
 * local rows, fetches the server record with an MD5-signed GET, and stores each returned entry. It
 * then reads back the highest lessonId and compares that unit's correct answers with its word
 * count in talk_show_words to set passNums in levelsNumber. sendScore signs the current wordList
 * with a different field order and posts it as JSON. Both methods rely on the form's uid and
 * series fields being set first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using NewConcept.common;

namespace NewConcept
{
    public partial class newconcept : Form
    {
        private void pictureBox39_Click(object sender, EventArgs e)
        {
            // Shows the busy icon while the sync runs; the normal icon is restored at the end.
            this.pictureBox39.Image = Image.FromFile(Application.StartupPath + "/image/greenT.png");

            //服务器保留，本地清除记录
            string sql2 = "DELETE FROM word_break WHERE lesson =" + series;
            // The delete runs before the download, so the lesson's local rows end up being only
            // what the server returns, with no duplicates from earlier syncs.
            sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, sql2, null);
            // The signature includes today's date in yyyy-MM-dd form, so a sign computed on one
            // day differs from the next day's.
            String datex = DateTime.Now.ToString("yyyy-MM-dd");
            System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
            String signText = uid + series + "2W100" + datex;
            // Leading and trailing spaces are trimmed, and the text is encoded with the system
            // default code page before hashing.
            byte[] signBytes = Encoding.Default.GetBytes(signText.Trim());
            byte[] signHash = md5.ComputeHash(signBytes);
            // BitConverter gives pairs like "AB-CD"; removing dashes and lowercasing yields a
            // 32-character lowercase hex digest.
            String sign = BitConverter.ToString(signHash).Replace("-", "").ToLower();
            Console.WriteLine("sign---" + sign);
            String path1 = "http://daxue.quabetix.cn/ecollege/getExamDetailNew.jsp?appId=100&uid=" + login.uid + "&lesson=" + series + "&TestMode=W&mode=2&sign="+sign+"&format=json";
            JObject json8 = HttpUtils.str_to_json(HttpUtils.Get(path1, Encoding.GetEncoding("utf-8")));
            Console.WriteLine("joPass---" + json8);
            // Any result other than 1 skips the inserts, so the table stays empty for this lesson,
            // and the pass calculation below works on no rows.
            if ((int)json8["result"] == 1)
            {
                Console.WriteLine("----");
                Console.WriteLine(json8["totalRight"]);
                int totalRight = (int) json8["totalRight"];
                int totalWrong = (int) json8["totalWrong"];
                // totalRight is used as the loop bound, so it must not exceed the length of
                // dataRight, or indexing past the array throws.
                for (int i = 0; i < totalRight; i++)
                {
                    String TestId = (string) json8["dataRight"][i]["TestId"];
                    String score = (string) json8["dataRight"][i]["score"];
                    String userAnswer = (string) json8["dataRight"][i]["userAnswer"];
                    String testMode = (string) json8["dataRight"][i]["testMode"];
                    String LessonId = (string) json8["dataRight"][i]["LessonId"];
                    String testTime = (string) json8["dataRight"][i]["testTime"];
                    String Lesson = (string) json8["dataRight"][i]["Lesson"];
                    // The insert names no columns, so the seven values must follow the table's
                    // column order exactly.
                    String insertSql = "INSERT INTO word_break VALUES(@TestId,@score,@userAnswer,@testMode,@LessonId,@testTime,@Lesson)";
                    try
                    {
                        int dbnumrs = sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, insertSql,
                            new SQLiteParameter[]
                            {
                                new SQLiteParameter("@TestId", TestId),
                                new SQLiteParameter("@score", score),
                                new SQLiteParameter("@userAnswer", userAnswer),
                                new SQLiteParameter("@testMode", testMode),
                                new SQLiteParameter("@LessonId", LessonId),
                                new SQLiteParameter("@testTime", testTime),
                                new SQLiteParameter("@Lesson", Lesson)
                            });
                    }
                    catch
                    {
                        // A failed insert only logs and the loop continues, so one bad row does
                        // not stop the rest of the sync.
                        Console.WriteLine("插入失败");
                    }
                }

                // Wrong answers go into the same table as right ones; they are told apart later
                // only by the score column.
                for (int i = 0; i < totalWrong; i++)
                {
                    String TestId = (string) json8["dataWrong"][i]["TestId"];
                    String score = (string) json8["dataWrong"][i]["score"];
                    String userAnswer = (string) json8["dataWrong"][i]["userAnswer"];
                    String testMode = (string) json8["dataWrong"][i]["testMode"];
                    String LessonId = (string) json8["dataWrong"][i]["LessonId"];
                    String testTime = (string) json8["dataWrong"][i]["testTime"];
                    String Lesson = (string) json8["dataWrong"][i]["Lesson"];
                    String insertSql = "INSERT INTO word_break VALUES(@TestId,@score,@userAnswer,@testMode,@LessonId,@testTime,@Lesson)";
                    try
                    {
                        int dbnumrs = sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, insertSql,
                            new SQLiteParameter[]
                            {
                                new SQLiteParameter("@TestId", TestId),
                                new SQLiteParameter("@score", score),
                                new SQLiteParameter("@userAnswer", userAnswer),
                                new SQLiteParameter("@testMode", testMode),
                                new SQLiteParameter("@LessonId", LessonId),
                                new SQLiteParameter("@testTime", testTime),
                                new SQLiteParameter("@Lesson", Lesson)
                            });
                    }
                    catch
                    {
                        Console.WriteLine("插入失败");
                    }
                }
            }
            
            
            
            // The highest lessonId stored for this lesson is taken as the candidate passed unit.
            String selSql = "SELECT MAX(lessonId) AS pass FROM word_break WHERE lesson = " + series;
            DataTable selTable = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, selSql, null);
            String selText = sqlitehelper.ToJson(selTable, "data");
            Console.WriteLine("selText---" + selText);

            JObject selJot = HttpUtils.str_to_json(selText);
            // This guards the case where the lesson has no rows, and MAX gives no value to convert
            // to an int.
            if (selJot["data"][0]["pass"].ToString().Length > 0)
            {
                Console.WriteLine(selJot["data"][0]["pass"]);
                int pass = (int) selJot["data"][0]["pass"];
                String selSql2 = "SELECT count(score)AS right FROM word_break WHERE lesson = " + series +
                                 " and score=1 and lessonId=" + pass;
                DataTable selTable2 = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, selSql2, null);
                String selText2 = sqlitehelper.ToJson(selTable2, "data");
                Console.WriteLine("selText---" + selText2);

                JObject selJot2 = HttpUtils.str_to_json(selText2);
                // Counts only rows with score=1 in the candidate unit, so wrong answers inserted
                // above do not add to it.
                int right = (int) selJot2["data"][0]["right"];
                // talk_show_words gives the total number of words in that unit, used as the
                // denominator.
                String selSql3 = "SELECT count(1) AS old FROM talk_show_words WHERE book_id=" + series + " and unit_id=" +
                                 pass;
                DataTable selTable3 = sqlitehelper.GetDataTable(sqlitehelper.connStr, CommandType.Text, selSql3, null);
                String selText3 = sqlitehelper.ToJson(selTable3, "data");
                Console.WriteLine("selText---" + selText3);

                JObject selJot3 = HttpUtils.str_to_json(selText3);
                int old = (int) selJot3["data"][0]["old"];

                // Both counts are cast to double, so the ratio is fractional rather than integer
                // division.
                double ftemp = (double) right / (double) old;
                Console.WriteLine("ftemp---" + ftemp);
                // The comparison is strictly greater. With 9 right of 10 words, 0.9 passes and
                // passNums becomes pass. With 8 of 10, 0.8 fails and passNums becomes pass - 1. If
                // old is 0, the ratio is Infinity (counted as a pass) or NaN when right is also 0
                // (counted as a fail).
                if (ftemp > 0.8)
                {
                    string updateSql = "UPDATE levelsNumber SET passNums = " + pass + " WHERE bookID =" + series;
                    int res1 = sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, updateSql, null);
                }
                else
                {
                    int pass2 = pass - 1;
                    string updateSql = "UPDATE levelsNumber SET passNums = " + pass2 + " WHERE bookID =" + series;
                    int res2 = sqlitehelper.ExecuteNonQuery(sqlitehelper.connStr, CommandType.Text, updateSql, null);
                }
            }

            MessageBox.Show("学习记录同步完成");
            this.pictureBox39.Image = Image.FromFile(Application.StartupPath + "/image/tongbu.png");
            // The level display refreshes only after levelsNumber has been updated.
            displayLevel();
        }


        //上传测试结果
        public void sendScore()
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            // This signature orders its parts differently from the sync request and uses the date
            // field instead of computing today's date.
            String q = uid + "100" + series + "EXAM_SIGN_SECRET" + date;
            byte[] b = Encoding.Default.GetBytes(q.Trim());
            byte[] s = md5.ComputeHash(b);
            String post = BitConverter.ToString(s).Replace("-", "").ToLower();
            Console.WriteLine("sign---" + post);

            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("DeviceId", "26B72FD4-4BD0-4F0B-A8F6-B4F335492C48");
            dict.Add("appId", 100);
            dict.Add("format", "json");
            dict.Add("lesson", series);
            dict.Add("mode", 2);
            // scoreList is always sent as an empty array; the results travel in testList.
            dict.Add("scoreList", new ArrayList());
            dict.Add("sign", post);
            // wordList is serialized as it stands at call time, so it must already hold the test
            // results.
            dict.Add("testList", wordList);
            dict.Add("uid", uid);
            JavaScriptSerializer js1 = new JavaScriptSerializer();
            String json2 = js1.Serialize(dict);
            String url2 = "http://daxue.quabetix.cn/ecollege/updateExamRecordNew.jsp";

            // The server reply is only written to the console; nothing checks whether the upload
            // succeeded.
            String json5 = HttpPostJson(url2, json2);
            Console.WriteLine(json5);
        }

        protected override void Dispose(bool disposing)
        {
            // Follows the standard Windows Forms dispose pattern: the components container is
            // released only on an explicit dispose, and the base form is always disposed.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
