/*
 * Runs the BLL, DbBodyComposition and SqLiteHelper against a throwaway database. The constructor
 * copies data/dbBHM05106.db from the output folder and points SqLiteHelper's static
 * connectionString at the copy. xUnit builds a new instance for each test, so each test starts
 * from the shipped contents, and the exact lists asserted below only hold if the shipped
 * Body270Info table is empty. Because the connection string is static, every helper call goes
 * wherever it was last set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Bmb05106BLL;
using Bmb05106DAL;
using Bmb05106Models;
using Common;
using Xunit;

namespace Bmb05106Tests
{
    /// <summary>Each test runs on a fresh copy of the shipped database.</summary>
    public class DatabaseTests
    {
        /// <summary>
        /// A GUID in "N" form is 32 hex digits, so each instance gets its own file name in the temp
        /// folder.
        /// </summary>
        private readonly string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");

        public DatabaseTests()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dbBHM05106.db"), copy);
            // Pooling stays on here. Readers_CloseTheirConnection turns it off for its own check.
            SqLiteHelper.connectionString = "Data Source=" + copy + ";Pooling=true;FailIfMissing=false";
        }

        /// <summary>
        /// The segment codes run from 1 to 10, so a value read back as 10 in z100KhzLeftLegEnCode
        /// shows the last column was stored in its own place.
        /// </summary>
        private static Body270Info Info(string userId, double weightKg) => new Body270Info
        {
            UserId = userId, Age = 30, HeightCm = 175, Sex = 1, WeightKg = weightKg, Phase50KHz = 6.5,
            Z20KhzRightArmEnCode = 1, Z20KhzLeftArmEnCode = 2, Z20KhzTrunkEnCode = 3, Z20KhzRightLegEnCode = 4, Z20KhzLeftLegEnCode = 5,
            Z100KhzRightArmEnCode = 6, Z100KhzLeftArmEnCode = 7, Z100KhzTrunkEnCode = 8, Z100KhzRightLegEnCode = 9, Z100KhzLeftLegEnCode = 10,
        };

        [Fact]
        public void Body270Info_AddListFilterDelete()
        {
            var bll = new Body270InfoBll();
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 70.5 as "70,5". Adding under it and reading back 70.5 checks that the
            // weight is stored without the thread's culture. The culture is restored in finally
            // even if the add throws.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE"); // decimal comma
            try { Assert.True(bll.AddBody270Info(Info("u1", 70.5))); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            Assert.True(bll.AddBody270Info(Info("u2", 80)));
            Assert.True(bll.AddBody270Info(Info("u3", 90)));

            var all = bll.GetBody270Infos();
            // Rows come back in the order they were added.
            Assert.Equal(new[] { "u1", "u2", "u3" }, all.Select(i => i.UserId));
            Assert.Equal(70.5, all[0].WeightKg);
            Assert.Equal(6.5, all[0].Phase50KHz);
            Assert.Equal(10u, all[0].Z100KhzLeftLegEnCode);
            // The filter is an SQL condition on column names: only u3's weight of 90 is above 85.
            Assert.Equal(new[] { "u3" }, bll.GetBody270Infos("weightKg > 85").Select(i => i.UserId));
            var table = bll.GetBody270InfoDataSet().Tables[0];
            Assert.Equal(3, table.Rows.Count);
            // The date column is filled even though Info sets no date.
            Assert.NotEqual(DBNull.Value, table.Rows[0]["date"]);
            // SQLite integers reach a DataTable as Int64, hence 10L rather than 10.
            Assert.Equal(10L, table.Rows[0]["z100KhzLeftLegEnCode"]);

            Assert.True(bll.DelBody270Info("u2"));
            // An unknown id gives false rather than an exception. DelBody270InfoAll returns the
            // number of rows removed: 2, once u2 is gone.
            Assert.False(bll.DelBody270Info("nobody"));
            Assert.Equal(2, bll.DelBody270InfoAll());
            Assert.Empty(bll.GetBody270Infos());
        }

        /// <summary>
        /// Takes name and value pairs in turn. An odd number of arguments throws
        /// IndexOutOfRangeException on the last name.
        /// </summary>
        private static BodyComposition Composition(params string[] nameValues)
        {
            var items = new List<DataItem>();
            for (int i = 0; i < nameValues.Length; i += 2)
                items.Add(new DataItem { Name = nameValues[i], Value = nameValues[i + 1] });
            return new BodyComposition { BodyCompositions = items };
        }

        [Fact]
        public void BodyComposition_OneRowPerCall_ColumnsAddedForNewNames()
        {
            var bll = new BodyCompositionBll();
            // A name with double quotes becomes a column name, so the insert must quote
            // identifiers for it to work.
            Assert.True(bll.AddBodyComposition("u1", Composition("weight", "70.5", "body \"fat\"", "12.1")));
            Assert.True(bll.AddBodyComposition("u1", Composition("weight", "71", "body \"fat\"", "12.3")));
            Assert.True(bll.AddBodyComposition("u2", Composition("weight", "60", "bmi", "20.1", "body", "9"))); // "body" lies inside "body \"fat\""

            var rows = SqLiteHelper.ExecuteQueryDataTable("select * from BodyCompositionBody270 order by id").Rows;
            Assert.Equal(3, rows.Count);
            // Values are stored as text, and rows[1] is the second call, not the first.
            Assert.Equal("71", rows[1]["weight"]);
            Assert.Equal("12.3", rows[1]["body \"fat\""]);
            // u2's row has no value for that name, so its cell is NULL.
            Assert.Equal(DBNull.Value, rows[2]["body \"fat\""]);
            Assert.Equal("20.1", rows[2]["bmi"]);
            Assert.Equal("u2", rows[2]["userId"]);
            Assert.Equal("9", rows[2]["body"]);

            // Once the table is gone, AddBodyComposition reports false instead of throwing.
            SqLiteHelper.ExecuteNonQuery("drop table BodyCompositionBody270");
            Assert.False(bll.AddBodyComposition("u1", Composition("weight", "70")));
        }

        [Fact]
        public void DbBodyComposition_Lists()
        {
            new Body270InfoBll().AddBody270Info(Info("u1", 70));
            new Body270InfoBll().AddBody270Info(Info("u2", 80));
            var db = new DbBodyComposition();
            // Called without a filter, GetBody270InfoList gives Body270Info objects. With a filter
            // it gives a DataSet.
            Assert.Equal(new[] { "u1", "u2" }, db.GetBody270InfoList().Select(i => i.UserId));
            var set = db.GetBody270InfoList("userId = 'u2'");
            Assert.Equal("u2", set.Tables[0].Rows.Cast<DataRow>().Single()["userId"]);
            Assert.Equal(10L, set.Tables[0].Rows[0]["z100KhzLeftLegEnCode"]);
        }

        [Fact]
        public void Readers_CloseTheirConnection()
        {
            // With pooling off, closing a connection closes the file. With it on, the pool would
            // keep the file open whatever the readers did.
            SqLiteHelper.connectionString = SqLiteHelper.connectionString.Replace("Pooling=true", "Pooling=false");
            new Body270InfoBll().AddBody270Info(Info("u1", 70));
            Assert.Single(new Body270InfoBll().GetBody270Infos("userId = 'u1'"));
            Assert.Single(new DbBodyComposition().GetBody270InfoList());
            // Assert.Throws passes only for exactly System.Exception, not a subclass of it.
            Assert.Throws<Exception>(() => SqLiteHelper.ExecuteReader("select * from missing"));
            // The files this process holds open, as /proc lists them.
            var ls = Process.Start(new ProcessStartInfo("ls", "-l /proc/" + Process.GetCurrentProcess().Id + "/fd") { RedirectStandardOutput = true, UseShellExecute = false });
            // ls -l on /proc/PID/fd shows each open descriptor's target path. The copy missing
            // from it means every call above, including the failed reader, closed its connection.
            Assert.DoesNotContain(copy, ls.StandardOutput.ReadToEnd());
        }

        [Fact]
        public void SqLiteHelper_CallsAndFailureValues()
        {
            // ExecSql reports success as a bool rather than a row count.
            Assert.True(SqLiteHelper.ExecSql("create table t (id integer primary key, name text, img blob)"));
            Assert.Equal(1, SqLiteHelper.ExecuteNonQuery("insert into t (name) values (@name)", new SQLiteParameter("@name", "a")));
            // ExecuteSql binds its value to the parameter named @content, so the statement must
            // use that name.
            Assert.Equal(1, SqLiteHelper.ExecuteSql("insert into t (name) values (@content)", "b"));
            // ExecuteSqlInsertImg binds the bytes to @fs, and they come back byte for byte from
            // the blob column.
            Assert.Equal(1, SqLiteHelper.ExecuteSqlInsertImg("insert into t (name, img) values ('c', @fs)", new byte[] { 1, 2, 3 }));
            Assert.Equal(3L, SqLiteHelper.ExecuteScalar("select count(*) from t"));
            Assert.Equal(new byte[] { 1, 2, 3 }, SqLiteHelper.ExecuteQueryDataRow("select img from t where name = 'c'")["img"]);
            Assert.Equal(3, SqLiteHelper.ExecuteQueryDataSet("select * from t").Tables[0].Rows.Count);
            Assert.Equal("b", SqLiteHelper.ExecuteQueryDataTable("select name from t where id = @id", new SQLiteParameter("@id", 2)).Rows[0][0]);
            using (var reader = SqLiteHelper.ExecuteReader("select name from t order by id desc"))
            {
                Assert.True(reader.Read());
                Assert.Equal("c", reader.GetString(0));
            }

            int count = -1;
            // Pages count from 1. Page 2 with 2 rows per page covers rows 3 and 4, and only "c" is
            // there. The count query fills count with 3 through ref.
            var page = SqLiteHelper.ExecutePager(ref count, 2, 2, "select name from t order by id", "select count(*) from t");
            Assert.Equal(3, count);
            Assert.Equal("c", page.Tables["result"].Rows.Cast<DataRow>().Single()["name"]);

            // Each helper marks failure its own way: -1 here, -99 from ExecuteScalar, an empty
            // Tables collection, or null.
            Assert.Equal(-1, SqLiteHelper.ExecuteNonQuery("insert into missing values (1)"));
            Assert.Equal(-99, SqLiteHelper.ExecuteScalar("select * from missing"));
            // A scalar query that finds no row gives null, which is not the -99 of a failed query.
            Assert.Null(SqLiteHelper.ExecuteScalar("select name from t where id = 99"));
            Assert.Empty(SqLiteHelper.ExecuteQueryDataSet("select * from missing").Tables);
            Assert.Null(SqLiteHelper.ExecuteQueryDataRow("select * from t where id = 99"));
            // Row id 1 already exists, so the primary key makes this insert fail and ExecSql
            // returns false.
            Assert.False(SqLiteHelper.ExecSql("insert into t (id) values (1)"));
            // Unlike the calls above, ExecuteSql and ExecuteReader throw on a failed statement.
            Assert.Throws<Exception>(() => SqLiteHelper.ExecuteSql("insert into missing values (@content)", "x"));
            Assert.Throws<Exception>(() => SqLiteHelper.ExecuteReader("select * from missing"));
        }
    }
}
