/*
 * Unit tests of DataHelper and SqlHelper that need no database. Null or blank strings become
 * DBNull when sent, and DBNull read back as an object becomes null. A parameter gets a size only
 * when one above zero is given. AttachParameters skips null entries and fills in DBNull only for
 * inputs that have no value.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace Exam.Tests
{
    public class HelperTests
    {
        [Fact]
        public void CheckNullSendsBlankTextAsDBNull()
        {
            Assert.Equal(DBNull.Value, DataHelper.CheckNull((string)null));
            Assert.Equal(DBNull.Value, DataHelper.CheckNull("   "));
            Assert.Equal("张三", DataHelper.CheckNull("张三"));
        }

        [Fact]
        public void ValuesReadAsObjectGiveNullForDBNull()
        {
            object dbNull = DBNull.Value, text = "张三";
            Assert.Null(DataHelper.CheckNullString(dbNull));
            Assert.Null(DataHelper.CheckNull(dbNull));
            Assert.Equal("张三", DataHelper.CheckNullString(text));
            Assert.Equal("张三", DataHelper.CheckNull(text));
        }

        [Fact]
        public void MakeParamSetsTheSizeOnlyAboveZero()
        {
            Assert.Equal(50, SqlHelper.MakeParam("@p", SqlDbType.VarChar, 50, ParameterDirection.Input, DBNull.Value).Size);
            Assert.Equal(0, SqlHelper.MakeParam("@p", SqlDbType.VarChar, 0, ParameterDirection.Input, DBNull.Value).Size);
        }

        [Fact]
        public void AttachParametersGivesDBNullToUnsetInputsOnly()
        {
            var input = new SqlParameter("@in", SqlDbType.VarChar);
            var output = SqlHelper.MakeOutParam("@out", SqlDbType.Int, 4);
            var command = new SqlCommand();
            // The null entry is skipped, so three entries give two parameters. The input had no
            // value and gets DBNull, while the output parameter keeps null.
            SqlHelper.AttachParameters(command, new[] { input, null, output });
            Assert.Equal(2, command.Parameters.Count);
            Assert.Equal(DBNull.Value, input.Value);
            Assert.Null(output.Value);
            // A null command is rejected at once with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => SqlHelper.AttachParameters(null, new SqlParameter[0]));
        }
    }
}
