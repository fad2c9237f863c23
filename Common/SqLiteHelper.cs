/*
 * Runs SQL against one SQLite database file named by the static connection string. Each call
 * creates its own connection, has PrepareCommand open it and load the command text and parameters,
 * then runs one kind of execution. The connection is closed when its using block ends. The methods
 * report failure in different ways: some return an empty result, -1, -99 or false, and others
 * rethrow a plain Exception carrying only the message. ExecuteQueryDataTable and the fill in
 * ExecutePager let exceptions pass through.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace Common
{
    public static class SqLiteHelper
    {
        /// <summary>
        /// The file path is relative to the process's current directory; the forward slash works on
        /// Windows and Mono alike. FailIfMissing=false lets SQLite create the file when it is
        /// absent, and Pooling reuses closed connections.
        /// </summary>
        public static string connectionString = "Data Source=data/dbBHM05106.db;Pooling=true;FailIfMissing=false";

        /// <summary>
        /// Opens the connection if needed and resets the command's text, type, 30-second timeout
        /// and parameters. Only each parameter's name and value are copied, so a DbType set on the
        /// caller's parameter is not carried over. Any exception here, such as a failed open, is
        /// passed on to the caller.
        /// </summary>
        private static void PrepareCommand(SQLiteCommand cmd, SQLiteConnection conn, string sqlStr, params SQLiteParameter[] parameters)
        {
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            cmd.Parameters.Clear();
            cmd.Connection = conn;
            cmd.CommandText = sqlStr;
            cmd.CommandType = CommandType.Text;
            cmd.CommandTimeout = 30;
            if (parameters == null) return;
            foreach (SQLiteParameter parameter in parameters)
            {
                cmd.Parameters.AddWithValue(parameter.ParameterName, parameter.Value);
            }
        }

        public static DataSet ExecuteQueryDataSet(string sqlStr, params SQLiteParameter[] parameters)
        {
            using (var objConn = new SQLiteConnection(connectionString))
            {
                using (var cmd = new SQLiteCommand())
                {
                    var valueDataSet = new DataSet();
                    try
                    {
                        PrepareCommand(cmd, objConn, sqlStr, parameters);
                        // Fill keeps whatever rows it read before an error, and the catch returns
                        // that same DataSet. An error therefore gives an empty or partial result,
                        // not an exception.
                        var sda = new SQLiteDataAdapter(cmd);
                        sda.Fill(valueDataSet);
                        return valueDataSet;
                    }
                    catch (Exception)
                    {
                        return valueDataSet;
                    }
                }
            }
        }

        public static SQLiteDataReader ExecuteReader(string sqlStr, params SQLiteParameter[] parameters)
        {
            // The connection is not wrapped in using, so the returned reader can still be read
            // after the method returns; disposing the reader closes the connection.
            var conn = new SQLiteConnection(connectionString);
            var cmd = new SQLiteCommand();
            try
            {
                PrepareCommand(cmd, conn, sqlStr, parameters);
                var sqLiteDataReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                cmd.Parameters.Clear();
                return sqLiteDataReader;
            }
            catch (SQLiteException e)
            {
                cmd.Dispose();
                conn.Dispose();
                // Only the message survives; the SQLite error code and the inner exception are
                // dropped.
                throw new Exception(e.Message);
            }
        }

        public static DataTable ExecuteQueryDataTable(string cmdText, params SQLiteParameter[] parameters)
        {
            var dt = new DataTable();
            using (var objConn = new SQLiteConnection(connectionString))
            {
                var objCmd = new SQLiteCommand();
                PrepareCommand(objCmd, objConn, cmdText, parameters);
                var objReader = objCmd.ExecuteReader();
                // Load reads the reader to its end before the using block disposes the connection,
                // so the table is complete when it is returned.
                dt.Load(objReader);
            }
            return dt;
        }

        public static DataRow ExecuteQueryDataRow(string cmdText, params SQLiteParameter[] parameters)
        {
            // Returns null when the query fails or finds no rows, because a failed query yields an
            // empty DataSet.
            var varDataSet = ExecuteQueryDataSet(cmdText, parameters);
            if (varDataSet != null && varDataSet.Tables.Count > 0 && varDataSet.Tables[0].Rows.Count > 0)
            {
                return varDataSet.Tables[0].Rows[0];
            }
            else
            {
                return null;
            }
        }

        public static DataSet ExecutePager(ref int recordCount, int pageIndex, int pageSize, string cmdText, string countText, params SQLiteParameter[] parameters)
        {
            //先执行count以获取总记录数
            if (recordCount < 0)
            {
                // recordCount works as a cache: pass a negative value to run countText, then pass
                // the returned count back for later pages to skip the count. If the count query
                // fails, ExecuteScalar returns -99, which becomes the count.
                recordCount = int.Parse(ExecuteScalar(countText, parameters).ToString());
            }

            //执行查询，获取结果集
            var varDataSet = new DataSet();
            using (var objConn = new SQLiteConnection(connectionString))
            {
                var objCmd = new SQLiteCommand();
                PrepareCommand(objCmd, objConn, cmdText, parameters);
                var objSda = new SQLiteDataAdapter(objCmd);
                // Pages are 1-based: pageIndex 3 with pageSize 20 skips 40 rows and loads at most
                // 20 into a table named "result".
                objSda.Fill(varDataSet, (pageIndex - 1) * pageSize, pageSize, "result");
            }
            return varDataSet;
        }

        public static int ExecuteNonQuery(string sqlStr, params SQLiteParameter[] parameters)
        {
            using (var objConn = new SQLiteConnection(connectionString))
            {
                using (var cmd = new SQLiteCommand())
                {
                    try
                    {
                        PrepareCommand(cmd, objConn, sqlStr, parameters);
                        return cmd.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                        objConn.Close();
                        // Any failure gives -1, which is distinct from 0 affected rows.
                        return -1;
                    }
                }
            }
        }

        public static bool ExecSql(string sqlStr, params SQLiteParameter[] parameters)
        {
            bool tag = true;
            using (var objConn = new SQLiteConnection(connectionString))
            {
                using (var objCmd = new SQLiteCommand())
                {
                    PrepareCommand(objCmd, objConn, sqlStr, parameters);
                    // PrepareCommand has already opened the connection, so the transaction can
                    // start. The single statement is committed, or rolled back with false returned
                    // on failure.
                    var objTran = objConn.BeginTransaction();
                    try
                    {
                        objCmd.Transaction = objTran;
                        objCmd.ExecuteNonQuery();
                        objTran.Commit();
                    }
                    catch (Exception)
                    {
                        objTran.Rollback();
                        tag = false;
                    }
                }
            }
            return tag;
        }

        public static object ExecuteScalar(string sqlStr, params SQLiteParameter[] p)
        {
            using (var objConn = new SQLiteConnection(connectionString))
            {
                using (var cmd = new SQLiteCommand())
                {
                    try
                    {
                        PrepareCommand(cmd, objConn, sqlStr, p);
                        return cmd.ExecuteScalar();
                    }
                    catch (Exception)
                    {
                        // Any exception gives -99, while a query returning no rows gives null, so
                        // callers check for both.
                        return -99;
                    }
                }
            }
        }

        public static int ExecuteSql(string sqlString, string content)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                var cmd = new SQLiteCommand(sqlString, connection);
                var myParameter = new SQLiteParameter("@content", DbType.String) { Value = content };
                cmd.Parameters.Add(myParameter);
                try
                {
                    connection.Open();
                    return cmd.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    throw new Exception(e.Message);
                }
                finally
                {
                    cmd.Dispose();
                    connection.Close();
                }
            }
        }

        public static int ExecuteSqlInsertImg(string strSQL, byte[] fs)
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                var cmd = new SQLiteCommand(strSQL, connection);
                var myParameter = new SQLiteParameter("@fs", DbType.Binary) { Value = fs };
                cmd.Parameters.Add(myParameter);
                try
                {
                    connection.Open();
                    return cmd.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    throw new Exception(e.Message);
                }
                finally
                {
                    cmd.Dispose();
                    connection.Close();
                }
            }
        }
    }
}
