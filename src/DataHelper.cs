/*
 * Converts between database nulls and .NET strings in both directions. DBNull read from a data
 * reader becomes null, and blank text headed for a SQL parameter becomes DBNull.Value.
 */
using System;

namespace Exam
{
    public class DataHelper
    {
        public DataHelper()
        {
        }

        /// <summary>
        /// 检查DBNull
        /// </summary>
        public static string CheckNullString(object obj)
        {
            // Any value other than DBNull is cast straight to string, so it must already be a
            // string or null.
            if (obj is System.DBNull)
            {
                return null;
            }
            else
                return (string)obj;
        }
  
        #region 检查空值，空字符防止SQL插入时出错
        /// <summary>
        /// 检查空值，空字符防止SQL插入时出错
        /// </summary>
        /// <param name="text">需要检查的值</param>
        /// <returns>将null值或者空字符（空格）返回为DBNull，否则返回该字符</returns>
        public static object CheckNull(string text)
        {
            // Whitespace-only text also counts as empty, so "  " is stored as NULL rather than as
            // spaces.
            if (text == null || text.Trim().Length <= 0)
            {
                return DBNull.Value;

            }
            return text;
        }
        #endregion

        /// <summary>
        /// 检查是否为Null,用作在datareader取属性时
        /// </summary>
        public static string CheckNull(object obj)
        {
            return CheckNullString(obj);
        }
        public static string CheckNull(System.DBNull obj)
        {
            return null;
        }


    }
}
