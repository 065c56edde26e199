/*
 * Builds SqlParameter objects for stored-procedure calls and attaches them to a SqlCommand. The
 * sized MakeInParam overload and MakeOutParam both pass through MakeParam, which sets the type, an
 * optional size and the direction. AttachParameters then adds the array to the command and turns
 * unset input values into DBNull.Value, so the provider sends SQL NULL.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Exam
{
    public class SqlHelper
    {

        public SqlHelper()
        {

        }

        /// <summary>
        /// A null array adds nothing and null entries are skipped; only a null command throws.
        /// </summary>
        public static void AttachParameters(SqlCommand command, SqlParameter[] commandParameters)
        {
            if (command == null) throw new ArgumentNullException("command");
            if (commandParameters != null)
            {
                foreach (SqlParameter p in commandParameters)
                {
                    if (p != null)
                    {
                        // 检查未分配值的输入参数,将其分配以DBNull.Value.
                        if ((p.Direction == ParameterDirection.InputOutput || p.Direction == ParameterDirection.Input) && (p.Value == null))
                        {
                            // Output and return-value parameters keep a null Value, because the
                            // server fills them after execution.
                            p.Value = DBNull.Value;
                        }
                        command.Parameters.Add(p);
                    }
                }
            }
        }
        public static SqlParameter MakeInParam(string ParamName, object Value)
        {
            // The parameter type is inferred from the value here, and no size is set.
            return new SqlParameter(ParamName, Value);
        }


        /// <summary>
        /// 生成存储过程参数
        /// </summary>
        /// <param name="ParamName">参数名称</param>
        /// <param name="DbType">参数类型</param>
        /// <param name="Size">参数大小</param>
        /// <param name="Value">参数值</param>
        /// <returns>新的 parameter 对象</returns>
        public static SqlParameter MakeInParam(string ParamName, SqlDbType DbType, int Size, Object Value)
        {
            return MakeParam(ParamName, DbType, Size, ParameterDirection.Input, Value);
        }

        /// <summary>
        /// 生成输出存储过程参数
        /// </summary>
        /// <param name="ParamName">参数名称</param>
        /// <param name="DbType">参数类型</param>
        /// <param name="Size">参数大小</param>
        /// <returns>新的 parameter 对象</returns>
        public static SqlParameter MakeOutParam(string ParamName, SqlDbType DbType, int Size)
        {
            return MakeParam(ParamName, DbType, Size, ParameterDirection.Output, null);
        }

        /// <summary>
        /// 生成存储过程参数
        /// </summary>
        /// <param name="ParamName">参数名称</param>
        /// <param name="DbType">参数类型</param>
        /// <param name="Size">参数大小</param>
        /// <param name="Direction">输入还是输出</param>
        /// <param name="Value">参数值</param>
        /// <returns>新的 parameter 对象</returns>
        public static SqlParameter MakeParam(string ParamName, SqlDbType DbType, Int32 Size, ParameterDirection Direction, Object Value)
        {
            SqlParameter param;

            // A size of zero or less falls back to the constructor without a size. For example,
            // MakeOutParam("@fUserID", SqlDbType.Int, 4) takes the sized branch with 4.
            if (Size > 0)
                param = new SqlParameter(ParamName, DbType, Size);
            else
                param = new SqlParameter(ParamName, DbType);

            param.Direction = Direction;

            // Value is left unassigned only for an Output parameter given null. An Input parameter
            // given null keeps null until AttachParameters swaps it for DBNull.
            if (Direction != ParameterDirection.Output || Value != null)
                param.Value = Value;

            return param;
        }

    }
}
