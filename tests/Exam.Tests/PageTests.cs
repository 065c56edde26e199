using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Exam.Tests
{
    // Through nginx on 127.0.0.1:8080 and fastcgi-mono-server4, which run.sh starts before the tests.
    public class PageTests
    {
        /// <summary>
        /// Shared by both tests and by Submit, so the user agent set in the static constructor
        /// applies to every request.
        /// </summary>
        static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };

        // A browser's agent, for whom the validators render.
        static PageTests() => Http.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 Chrome/120.0");

        [Fact]
        public async Task PageShowsTheQuestionsTheFieldsAndTheButton()
        {
            string page = await Http.GetStringAsync("");
            foreach (string id in new[] { "a1_3", "b2_3", "c3_3", "txtUserName", "RFVName", "txtIDCard", "RequiredFieldValidator2", "RegularExpressionValidator1", "txtPhone", "RequiredFieldValidator3", "Button1" })
                Assert.Contains("id=\"" + id + "\"", page);
        }

        [Fact]
        public async Task SubmittingStoresTheSheetAndADatabaseDownShowsTheError()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Runs from the test assembly's folder so that SqlServer.exe is found there, and
            // writes into a folder that does not yet exist.
            var database = Process.Start(new ProcessStartInfo("mono", "SqlServer.exe " + folder) { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                // Retries the connection every 200 ms. The filter lets the 51st failure escape, so
                // startup gets about 10 seconds before the test fails.
                for (int tries = 0; ; tries++)
                    try
                    {
                        new TcpClient("127.0.0.1", 1433).Close();
                        break;
                    }
                    catch (SocketException) when (tries < 50)
                    {
                        Thread.Sleep(200);
                    }
                Assert.Contains("提交答卷成功！", await Submit("13800138000"));
                // An empty phone must not succeed, and the file checks below show that it added no
                // rows.
                Assert.DoesNotContain("提交答卷成功！", await Submit(""));
            }
            finally
            {
                database.Kill();
                database.WaitForExit();
            }
            Assert.Equal(new[] { "1\t张三\t13800138000\t11010519491231002X" }, File.ReadAllLines(Path.Combine(folder, "tUser.tsv")));
            // Each answer row is fUserID, fQuestionID, fAnswer. The two ticked boxes of b2 arrive
            // as the single answer AC.
            Assert.Equal(new[] { "1\t1\tB", "1\t2\tAC", "1\t3\tD" }, File.ReadAllLines(Path.Combine(folder, "tAnswer.tsv")));
            Directory.Delete(folder, true);
            Assert.Contains("系统错误，请和系统管理员联系！", await Submit("13800138000"));
        }

        // Posts the form as a browser does: its hidden fields, a1=B, b2=A and C, c3=D, and the respondent.
        static async Task<string> Submit(string phone)
        {
            string page = await Http.GetStringAsync("");
            // Collects the hidden ASP.NET fields, whose names start with two underscores, with
            // their values as rendered. Without them the postback would not be taken as one.
            var form = Regex.Matches(page, "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"").Cast<Match>()
                .Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[2].Value)).ToList();
            // b2$0 and b2$2 tick the first and third boxes of b2. Button1 is posted so that the
            // click is raised.
            form.AddRange(new Dictionary<string, string> { ["a1"] = "B", ["b2$0"] = "A", ["b2$2"] = "C", ["c3"] = "D", ["txtUserName"] = "张三", ["txtIDCard"] = "11010519491231002X", ["txtPhone"] = phone, ["Button1"] = "提交" });
            return await (await Http.PostAsync("index.aspx", new FormUrlEncodedContent(form))).Content.ReadAsStringAsync();
        }
    }
}
