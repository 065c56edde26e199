/*
 * Handles submission of an exam answer sheet. Button1_Click builds one DataTable row per
 * RadioButtonList or CheckBoxList on the form. It registers the respondent through the AddNewUser
 * stored procedure to get a new user id and stamps that id on every row. SqlBulkCopyData then
 * bulk-inserts the rows into tAnswer, and Label1 reports success or a generic error.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;


namespace Exam
{
    public partial class _index : System.Web.UI.Page
    {
        /// <summary>
        /// Read from the "ExamData" connection string whenever the page object is created; the
        /// stored-procedure call and the bulk copy both use it.
        /// </summary>
        protected string connectionString = ConfigurationManager.ConnectionStrings["ExamData"].ConnectionString;
       

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 增加一行答案
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="UserID"></param>
        /// <param name="QuestionID"></param>
        /// <param name="Answer"></param>
        protected void AddRow(ref DataTable dt, int UserID,int QuestionID, string Answer)
        {
            // The table must already have UserID, QuestionID and Answer columns, as built in
            // Button1_Click.
            DataRow dr = dt.NewRow();
            dr["UserID"] = UserID;
            dr["QuestionID"] = QuestionID;
            dr["Answer"] = Answer;
            dt.Rows.Add(dr);
        }

        protected void SqlBulkCopyData(DataTable dt)
        {
            SqlBulkCopy sqlbulkcopy = new SqlBulkCopy(connectionString);
            sqlbulkcopy.DestinationTableName = "tAnswer";

            // Source names are the DataTable columns and destination names are tAnswer columns,
            // which carry an f prefix.
            SqlBulkCopyColumnMapping scm = new SqlBulkCopyColumnMapping();
            scm.DestinationColumn = "fUserID";
            scm.SourceColumn = "UserID";
            sqlbulkcopy.ColumnMappings.Add(scm);

            scm = new SqlBulkCopyColumnMapping();
            scm.DestinationColumn = "fQuestionID";
            scm.SourceColumn = "QuestionID";
            sqlbulkcopy.ColumnMappings.Add(scm);

            scm = new SqlBulkCopyColumnMapping();
            scm.DestinationColumn = "fAnswer";
            scm.SourceColumn = "Answer";
            sqlbulkcopy.ColumnMappings.Add(scm);

            try
            {
                sqlbulkcopy.WriteToServer(dt);
            }
            finally
            {
                // Close runs in finally, so the bulk copy's connection is released even when
                // WriteToServer throws.
                sqlbulkcopy.Close();
            }

        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // Page.IsValid reflects the page's validators; an invalid page writes nothing.
            if (!Page.IsValid)
            {
                return;
            }

            DataTable dt = new DataTable();
            dt.Columns.Add("UserID", typeof(int));
            dt.Columns.Add("QuestionID", typeof(int));
            dt.Columns.Add("Answer", typeof(string));
            // UserID stays 0 while the rows are built, because the real id exists only after
            // AddNewUser runs.
            int UserID=0;

            int QuestionID = 0;
            string Answer = string.Empty;

            // Only direct children of form1 are scanned, so a list inside another container is not
            // visited.
            foreach (System.Web.UI.Control c in form1.Controls)
            {
                if (c is RadioButtonList)
                {
                    // The question number is the control ID without its first character; for
                    // example, "a1" gives 1 and "b2" gives 2.
                    QuestionID =int.Parse (c.ID.Substring (1,c.ID.Length -1));
                    Answer = ((RadioButtonList)c).SelectedValue;
                    AddRow(ref dt,UserID, QuestionID, Answer);


                }
                if (c is CheckBoxList)
                {
                    Answer = string.Empty;
                    QuestionID = int.Parse(c.ID.Substring(1, c.ID.Length - 1));
                    CheckBoxList chk = (CheckBoxList)c;
                    for (int i = 0; i < chk.Items.Count; i++)
                    {
                        if (chk.Items[i].Selected)
                        {
                            // Selected values are joined in list order with no separator, so
                            // selected "A" and "C" give "AC" and no selection gives an empty
                            // string.
                            Answer += chk.Items[i].Value;
                        }
                    }
                    AddRow(ref dt, UserID, QuestionID, Answer);
                }

            }
            string username = txtUserName.Text;
            string phone = txtPhone.Text;
            string idcard = txtIDCard.Text;

            try
            {
                #region 插入用户信息
                string sqlUser = "AddNewUser";
                // Blank text becomes DBNull through DataHelper.CheckNull, and the fourth entry
                // receives the new user's id.
                SqlParameter[] prmUser = {
                                    SqlHelper.MakeInParam("@fUserName", SqlDbType.VarChar, 50,DataHelper.CheckNull(username)),
                                    SqlHelper.MakeInParam("@fPhone", SqlDbType.VarChar, 100,DataHelper.CheckNull(phone)),
                                    SqlHelper.MakeInParam("@fIDCard", SqlDbType.VarChar, 50,DataHelper.CheckNull(idcard)),
                                    SqlHelper.MakeOutParam("@fUserID",SqlDbType.Int,4)
                                     };
                if (prmUser != null)
                {
                    if (prmUser.Length > 0)
                    {
                        using (SqlConnection cnn = new SqlConnection(connectionString))
                        {
                            cnn.Open();
                            SqlCommand sqlcmdUser = new SqlCommand();
                            sqlcmdUser.Connection = cnn;
                            sqlcmdUser.CommandText = sqlUser;
                            sqlcmdUser.CommandType = CommandType.StoredProcedure;
                            SqlHelper.AttachParameters(sqlcmdUser, prmUser);
                            sqlcmdUser.ExecuteNonQuery();

                            // Index 3 is the @fUserID output parameter, which ExecuteNonQuery has
                            // filled.
                            UserID = (int)prmUser[3].Value;
                        }
                    }
                }
                #endregion

                #region 保存答卷

                // Every answer row gets the id, so all of them link to the user just inserted.
                foreach (DataRow dr in dt.Rows)
                {
                    dr["UserID"] = UserID;
                }

                SqlBulkCopyData(dt);
                #endregion
                Label1.Text = "提交答卷成功！ ";
            }
            catch (Exception ex)
            {
                // The full exception goes to trace output, while the user sees only a generic
                // message.
                System.Diagnostics.Trace.TraceError(ex.ToString());
                Label1.Text = "系统错误，请和系统管理员联系！";

            }
        }
    }
}
