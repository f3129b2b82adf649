/*
 * Runs the built program from the command line and checks the files it writes. Each test gets a
 * fresh temp folder holding WebTestUtils.exe, Configuration.xml and a copy of Shop.webtest under
 * "w", and Dispose deletes that folder. Run starts the program through mono in that folder and
 * returns its standard output. The tests then read the webtest files that the run left behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace WebTestUtils.Tests
{
    // The built program run with arguments, in a temp copy of its output folder
    public class CommandLineTests : IDisposable
    {
        private string folder;

        public CommandLineTests()
        {
            // xUnit builds a new instance for each test, so every test gets its own random folder
            // and cannot see another test's output.
            folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "w"));
            foreach (string Name in new[] { "WebTestUtils.exe", "Configuration.xml" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Name), Path.Combine(folder, Name));
            }
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Shop.webtest"), Path.Combine(folder, "w", "Shop.webtest"));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string Run(string Arguments)
        {
            ProcessStartInfo Start = new ProcessStartInfo("mono", "WebTestUtils.exe " + Arguments);
            Start.WorkingDirectory = folder;
            Start.UseShellExecute = false;
            Start.RedirectStandardOutput = true;
            using (Process Started = Process.Start(Start))
            {
                // Output is read to the end before waiting, so a full output pipe cannot block the
                // child while this process waits for it to exit.
                string Output = Started.StandardOutput.ReadToEnd();
                Started.WaitForExit();
                return Output;
            }
        }

        [Fact]
        public void ArgumentsChangeFileInsteadOfWindow()
        {
            string Output = Run("-tt5 -to20 -rc -ti7 w/Shop.webtest");
            // Without -r the changed webtest goes to a .wtu copy beside the source.
            string Result = File.ReadAllText(Path.Combine(folder, "w", "Shop.webtest.wtu"));

            Assert.Contains("Changing think times in file w/Shop.webtest to value 5... Done", Output);
            // T07 comes from -ti7, and ThinkTime and Timeout come from -tt5 and -to20.
            Assert.Contains("Url=\"http://localhost/shop/Default.aspx/T07-00-\" ThinkTime=\"5\" Timeout=\"20\"", Result);
            Assert.Contains("Url=\"http://localhost/shop/Login.aspx/T07-01-login\" ThinkTime=\"5\" Timeout=\"20\"", Result);
        }

        [Fact]
        public void PatternWithFolderRewritesItsFiles()
        {
            Run("-r -itv -iee \"w/*.webtest\"");
            string Result = File.ReadAllText(Path.Combine(folder, "w", "Shop.webtest"));

            Assert.Contains("RequestCallbackClass=\"WebTestPlugIns.RequestPlugIn, WebTestPlugIns\" TestCaseCallbackClass=\"WebTestPlugIns.TestCasePlugIn, WebTestPlugIns\"", Result);
            // The split yields one more piece than there are matches, so subtracting one counts
            // the occurrences.
            Assert.Equal(3, Result.Split(new[] { "ValidationRuleRequiredTag" }, StringSplitOptions.None).Length - 1);
            Assert.Equal(3, Result.Split(new[] { "Rules.ExtractText" }, StringSplitOptions.None).Length - 1);
            // After a rewrite the folder holds only the source file, with no .wtu or working file.
            Assert.Equal(new[] { Path.Combine(folder, "w", "Shop.webtest") }, Directory.GetFiles(Path.Combine(folder, "w")));
        }
    }
}
