/*
 * Stores and reads body measurement records in the SQLite table Body270Info through SqLiteHelper.
 * The insert writes age, height, sex, weight, ten electrode codes taken at 20 kHz and 100 kHz, and
 * a 50 kHz phase. The id and date columns are selected on read but never written here. The DataSet
 * query returns every selected column, while the two list queries map each row to a Body270Info
 * and drop id and date. Each method builds its own statement, and nothing is kept between calls.
 */
using System;
using System.Data;
using System.Text;
using Common;
using Bmb05106Models;
using System.Collections.Generic;
using System.Data.SQLite;

namespace Bmb05106DAL
{
    public class DbBody270Info
    {
        /// <summary>
        /// Returns true only when the insert reports exactly one affected row; any other count
        /// gives false. Exceptions from the helper are not caught here and reach the caller.
        /// </summary>
        public bool AddBody270Info(Body270Info body270Info)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into Body270Info (");
            strSql.Append("userId, age, heightCm, sex, weightKg,");
            strSql.Append("z20KhzRightArmEnCode,   z20KhzLeftArmEnCode,  z20KhzTrunkEnCode,  z20KhzRightLegEnCode, z20KhzLeftLegEnCode, ");
            strSql.Append("z100KhzRightArmEnCode, z100KhzLeftArmEnCode, z100KhzTrunkEnCode, z100KhzRightLegEnCode, z100KhzLeftLegEnCode, ");
            strSql.Append("phase50KHz");
            strSql.Append(") values (");
            // UserId and WeightKg are placeholders here, while Age, HeightCm and Sex are written
            // into the SQL text in their ToString form. The placeholder names must match the names
            // given to the SQLiteParameter objects passed below.
            strSql.Append($"@userId,{body270Info.Age},{body270Info.HeightCm},{body270Info.Sex},@weightKg,");
            // The ten electrode codes are also written as literals, in the same order as the
            // column list: right arm, left arm, trunk, right leg, left leg, first at 20 kHz and
            // then at 100 kHz.
            strSql.Append($"{body270Info.Z20KhzRightArmEnCode},{body270Info.Z20KhzLeftArmEnCode},{body270Info.Z20KhzTrunkEnCode},{body270Info.Z20KhzRightLegEnCode},{body270Info.Z20KhzLeftLegEnCode},");
            strSql.Append($"{body270Info.Z100KhzRightArmEnCode},{body270Info.Z100KhzLeftArmEnCode},{body270Info.Z100KhzTrunkEnCode},{body270Info.Z100KhzRightLegEnCode},{body270Info.Z100KhzLeftLegEnCode},");
            strSql.Append("@phase50KHz");
            strSql.Append(")");
            // Weight and phase are bound as parameters rather than formatted into the text, so the
            // decimal separator of the current culture never enters the SQL.
            int rows = SqLiteHelper.ExecuteNonQuery(strSql.ToString(), new SQLiteParameter("@userId", body270Info.UserId),
                new SQLiteParameter("@weightKg", body270Info.WeightKg), new SQLiteParameter("@phase50KHz", body270Info.Phase50KHz));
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
        /// Deletes every row with this userId but returns true only if exactly one row was removed.
        /// No match gives false. Several records for the same user also give false, even though all
        /// of them are gone.
        /// </summary>
        public bool DelBody270Info(string userId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from Body270Info where userId = @userId");
            int rows = SqLiteHelper.ExecuteNonQuery(strSql.ToString(), new SQLiteParameter("@userId", userId));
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
        /// Empties the table and returns how many rows were removed, which is 0 when the table was
        /// already empty.
        /// </summary>
        public int DelBody270InfoAll()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from Body270Info");
            int rows = SqLiteHelper.ExecuteNonQuery(strSql.ToString());
            return rows;

        }


        /// <summary>
        /// strWhere is appended after "where" as raw SQL, so it must be a complete condition such
        /// as userId = 'u1'. An empty or all-whitespace string returns every row, and a null string
        /// throws on Trim.
        /// </summary>
        public DataSet GetBody270InfoDataSet(string strWhere)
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
        /// Reads every row with no filter and copies columns by name. The id and date columns are
        /// selected but not copied into the objects.
        /// </summary>
        public List<Body270Info> GetBody270InfoList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select id,userId,date, age , heightCm , sex, weightKg, z20KhzRightArmEnCode, z20KhzLeftArmEnCode, z20KhzTrunkEnCode, z20KhzRightLegEnCode, z20KhzLeftLegEnCode,  z100KhzRightArmEnCode, z100KhzLeftArmEnCode, z100KhzTrunkEnCode, z100KhzRightLegEnCode,z100KhzLeftLegEnCode, phase50KHz ");
            strSql.Append(" from Body270Info ");
            SQLiteDataReader reader = SqLiteHelper.ExecuteReader(strSql.ToString()); 
            List<Body270Info> body270Infos = new List<Body270Info>(); 
            // The direct casts need userId to hold text and phase50KHz to come back as a double,
            // so a NULL in either throws InvalidCastException. Convert.ToUInt32 also throws on
            // NULL, and throws OverflowException on a negative value.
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
            // The reader is closed once every row has been copied, since the returned list no
            // longer depends on it.
            reader.Close();
            return body270Infos;
        }
        /// <summary>
        /// Uses the same mapping as the overload without arguments. strWhere is handled as in
        /// GetBody270InfoDataSet: blank means no filter, and null throws.
        /// </summary>
        public List<Body270Info> GetBody270InfoList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select id,userId,date, age , heightCm , sex, weightKg, z20KhzRightArmEnCode, z20KhzLeftArmEnCode, z20KhzTrunkEnCode, z20KhzRightLegEnCode, z20KhzLeftLegEnCode,  z100KhzRightArmEnCode, z100KhzLeftArmEnCode, z100KhzTrunkEnCode, z100KhzRightLegEnCode,z100KhzLeftLegEnCode, phase50KHz ");
            strSql.Append(" from Body270Info ");
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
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
