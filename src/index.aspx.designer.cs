namespace Exam
{
    public partial class _index
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.RadioButtonList a1;

        protected global::System.Web.UI.WebControls.CheckBoxList b2;

        protected global::System.Web.UI.WebControls.RadioButtonList c3;

        protected global::System.Web.UI.WebControls.TextBox txtUserName;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RFVName;

        protected global::System.Web.UI.WebControls.TextBox txtIDCard;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;

        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;

        protected global::System.Web.UI.WebControls.TextBox txtPhone;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.Button Button1;
    }
}
