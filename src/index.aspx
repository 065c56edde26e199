<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="index.aspx.cs" Inherits="Exam._index" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>答卷</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>1. 您每天上网多久？</p>
        <asp:RadioButtonList ID="a1" runat="server">
            <asp:ListItem Value="A">A. 1小时以下</asp:ListItem>
            <asp:ListItem Value="B">B. 1至3小时</asp:ListItem>
            <asp:ListItem Value="C">C. 3至6小时</asp:ListItem>
            <asp:ListItem Value="D">D. 6小时以上</asp:ListItem>
        </asp:RadioButtonList>
        <p>2. 您用什么上网？（多选）</p>
        <asp:CheckBoxList ID="b2" runat="server">
            <asp:ListItem Value="A">A. 台式机</asp:ListItem>
            <asp:ListItem Value="B">B. 笔记本</asp:ListItem>
            <asp:ListItem Value="C">C. 手机</asp:ListItem>
            <asp:ListItem Value="D">D. 平板</asp:ListItem>
        </asp:CheckBoxList>
        <p>3. 您的年龄？</p>
        <asp:RadioButtonList ID="c3" runat="server">
            <asp:ListItem Value="A">A. 18岁以下</asp:ListItem>
            <asp:ListItem Value="B">B. 18至30岁</asp:ListItem>
            <asp:ListItem Value="C">C. 31至50岁</asp:ListItem>
            <asp:ListItem Value="D">D. 50岁以上</asp:ListItem>
        </asp:RadioButtonList>
        <p>姓名：<asp:TextBox ID="txtUserName" runat="server" />
            <asp:RequiredFieldValidator ID="RFVName" runat="server" ControlToValidate="txtUserName" ErrorMessage="请填写姓名" /></p>
        <p>身份证号：<asp:TextBox ID="txtIDCard" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtIDCard" ErrorMessage="请填写身份证号" />
            <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txtIDCard" ValidationExpression="\d{17}[\dX]|\d{15}" ErrorMessage="身份证号格式不对" /></p>
        <p>电话：<asp:TextBox ID="txtPhone" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtPhone" ErrorMessage="请填写电话" /></p>
        <asp:Label ID="Label1" runat="server" />
        <p><asp:Button ID="Button1" runat="server" Text="提交" OnClick="Button1_Click" /></p>
    </form>
</body>
</html>
