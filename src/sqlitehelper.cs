using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;

namespace NewConcept
{
    /// <summary>
    /// SQLite 数据库访问（newconcept.db，位于程序目录）
    /// </summary>
    public static class sqlitehelper
    {
        public static string connStr = "Data Source=" + Path.Combine(Application.StartupPath, "newconcept.db");

        private static SQLiteCommand PrepareCommand(SQLiteConnection conn, CommandType type, string sql, object[] p)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, conn);
            cmd.CommandType = type;
            if (p != null)
            {
                foreach (object param in p)
                {
                    if (param != null)
                    {
                        cmd.Parameters.Add(param);
                    }
                }
            }
            return cmd;
        }

        public static DataTable GetDataTable(string connStr, CommandType type, string sql, params object[] p)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            {
                conn.Open();
                DataTable dt = new DataTable();
                using (SQLiteCommand cmd = PrepareCommand(conn, type, sql, p))
                using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmd))
                {
                    da.Fill(dt);
                }
                return dt;
            }
        }

        public static int ExecuteNonQuery(string connStr, CommandType type, string sql, params object[] p)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            {
                conn.Open();
                using (SQLiteCommand cmd = PrepareCommand(conn, type, sql, p))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// DataTable 转为 {"name":[{列名:值,…}]}
        /// </summary>
        public static string ToJson(DataTable dt, string name)
        {
            return JsonConvert.SerializeObject(new Dictionary<string, DataTable> { { name, dt } });
        }
    }
}
