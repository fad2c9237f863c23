/*
 * Saves a user's computed body composition into the SQLite table BodyCompositionBody270, whose
 * columns grow to fit the result. Each item's Name becomes a text column, added by ALTER TABLE the
 * first time that name appears. The add method first checks and extends the schema for every item,
 * then inserts one row holding the userId and all item values as parameters. Both read methods
 * query Body270Info, not BodyCompositionBody270, and return either a DataSet or a list of
 * Body270Info objects.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Text;
using Common;
using Bmb05106Models;
using System.Collections.Generic;
using System.Linq;

namespace Bmb05106DAL
{
    public class DbBodyComposition
    {
        /// <summary>
        /// The column name as SQLite quotes an identifier: in double quotes, with any quote inside
        /// doubled. The existence check, the alter and the insert all use this one form.
        /// </summary>
        private static string Quoted(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        /// <summary>
        /// Returns true only when the insert affects exactly one row. The insert names every item's
        /// column, so those columns must exist first; that is why the schema loop runs before the
        /// insert.
        /// </summary>
        public bool AddBodyComposition(string userid, BodyComposition bodyComposition)
        {
            StringBuilder strSql = new StringBuilder();

            foreach (var item in bodyComposition.BodyCompositions)
            { 
                strSql.Clear();
                // sqlite_master keeps the CREATE TABLE text of BodyCompositionBody270, and SQLite
                // rewrites that text for each added column. A LIKE match on the quoted name
                // therefore tells whether the column exists; for Name Fat the pattern is %"Fat"%.
                // LIKE ignores ASCII case here, as SQLite identifiers do.
                strSql.Append("select * from sqlite_master  where name='BodyCompositionBody270' and sql like @columnPattern");
                DataSet dataSet = SqLiteHelper.ExecuteQueryDataSet(strSql.ToString(), new SQLiteParameter("@columnPattern", "%" + Quoted(item.Name) + "%"));
                // A column is added only when the query ran and returned a table with no rows. A
                // null DataSet, or one with no tables, skips the alter.
                if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count == 0)
                { 
                
                    strSql.Clear();
                    // New columns are declared text whatever the type of the item's value.
                    strSql.Append("alter table BodyCompositionBody270  add column " + Quoted(item.Name) + " text");
                    SqLiteHelper.ExecuteNonQuery(strSql.ToString());
                }
            }

            strSql.Clear();
            strSql.Append("insert into BodyCompositionBody270 (userId");
            var parameters = new List<SQLiteParameter> { new SQLiteParameter("@userId", userid) };
            // Column i and parameter @value i are appended in the same loop, so names and values
            // stay paired. For items Fat then Water the statement becomes insert into
            // BodyCompositionBody270 (userId, "Fat", "Water") values (@userId, @value0, @value1).
            // An empty list inserts userId alone.
            for (int i = 0; i < bodyComposition.BodyCompositions.Count; i++)
            {
                strSql.Append(", " + Quoted(bodyComposition.BodyCompositions[i].Name));
                parameters.Add(new SQLiteParameter("@value" + i, bodyComposition.BodyCompositions[i].Value));
            }
            strSql.Append(") values (" + string.Join(", ", parameters.Select(p => p.ParameterName)) + ")");
            int rows = SqLiteHelper.ExecuteNonQuery(strSql.ToString(), parameters.ToArray());
            if (rows == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads Body270Info, not the composition table. strWhere is raw SQL placed after "where";
        /// blank means no filter, and null throws on Trim.
        /// </summary>
        public DataSet GetBody270InfoList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select id,userId,date, age , heightCm , sex, weightKg, z20KhzRightArmEnCode, z20KhzLeftArmEnCode, z20KhzTrunkEnCode, z20KhzRightLegEnCode, z20KhzLeftLegEnCode,  z100KhzRightArmEnCode, z100KhzLeftArmEnCode, z100KhzTrunkEnCode, z100KhzRightLegEnCode,z100KhzLeftLegEnCode, phase50KHz ");
            strSql.Append(" from Body270Info ");
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            return SqLiteHelper.ExecuteQueryDataSet(strSql.ToString());
        }
        /// <summary>
        /// Maps every Body270Info row, leaving out id and date. A NULL in userId, phase50KHz or any
        /// integer column throws during the cast or the conversion.
        /// </summary>
        public List<Body270Info> GetBody270InfoList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select id,userId,date, age , heightCm , sex, weightKg, z20KhzRightArmEnCode, z20KhzLeftArmEnCode, z20KhzTrunkEnCode, z20KhzRightLegEnCode, z20KhzLeftLegEnCode,  z100KhzRightArmEnCode, z100KhzLeftArmEnCode, z100KhzTrunkEnCode, z100KhzRightLegEnCode,z100KhzLeftLegEnCode, phase50KHz ");
            strSql.Append(" from Body270Info ");
            SQLiteDataReader reader = SqLiteHelper.ExecuteReader(strSql.ToString());
            List<Body270Info> body270Infos = new List<Body270Info>();
            while (reader.Read())
            {
                body270Infos.Add(new Body270Info()
                {
                    UserId = (String)reader["userId"],
                    Phase50KHz = (double)reader["phase50KHz"],
                    Age = Convert.ToUInt32(reader["age"]),
                    HeightCm = Convert.ToUInt32(reader["heightCm"]),
                    Sex = Convert.ToUInt32(reader["sex"]),
                    WeightKg = Convert.ToDouble(reader["weightKg"]),
                    Z20KhzRightArmEnCode = Convert.ToUInt32(reader["z20KhzRightArmEnCode"]),
                    Z20KhzLeftArmEnCode = Convert.ToUInt32(reader["z20KhzLeftArmEnCode"]),
                    Z20KhzTrunkEnCode = Convert.ToUInt32(reader["z20KhzTrunkEnCode"]),
                    Z20KhzRightLegEnCode = Convert.ToUInt32(reader["z20KhzRightLegEnCode"]),
                    Z20KhzLeftLegEnCode = Convert.ToUInt32(reader["z20KhzLeftLegEnCode"]),
                    Z100KhzRightArmEnCode = Convert.ToUInt32(reader["z100KhzRightArmEnCode"]),
                    Z100KhzLeftArmEnCode = Convert.ToUInt32(reader["z100KhzLeftArmEnCode"]),
                    Z100KhzTrunkEnCode = Convert.ToUInt32(reader["z100KhzTrunkEnCode"]),
                    Z100KhzRightLegEnCode = Convert.ToUInt32(reader["z100KhzRightLegEnCode"]),
                    Z100KhzLeftLegEnCode = Convert.ToUInt32(reader["z100KhzLeftLegEnCode"])

                });
            }
            reader.Close();
            return body270Infos;
        }
    }
}
