/*
 * Runs the window's file operations through Utils and checks the lines they write. The constructor
 * first sets the shared Parser instance from the first entry of each kind in the shipped
 * configuration, then copies Shop.webtest into a fresh temp folder. Run applies one or more
 * operations, then CleanUpFile and Close, and returns either the rewritten source or its .wtu
 * copy. Many assertions index fixed lines of the result, so they depend on the layout of the
 * sample file.
 */
using System;
using System.IO;
using System.Linq;
using WebTestUtils.DA;
using Xunit;

namespace WebTestUtils.Tests
{
    // The window's operations through Utils, on a copy of Shop.webtest in a temp folder
    public class OperationsTests : IDisposable
    {
        private string folder;
        private string source;
        /// <summary>
        /// Every test reads and changes the same Parser.Instance, so settings made by one test
        /// remain for the next.
        /// </summary>
        private Parser Parser { get { return Parser.Instance; } }

        public OperationsTests()
        {
            // the parser set from the shipped configuration, as the window sets it from its combo boxes
            object[] Args = WindowTests.GetConfiguration();
            // Each cast and [0] needs the configuration to list at least one validator, extractor,
            // webtest plug-in and request plug-in.
            Parser.SetValidationObject(((Validator[])Args[0])[0]);
            Parser.SetExtractionObject(((Extractor[])Args[1])[0]);
            Parser.SetWebtestPlugin(((WebTestPlugIn[])Args[2])[0]);
            Parser.SetRequestPlugin(((RequestPlugIn[])Args[3])[0]);

            folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            source = Path.Combine(folder, "Shop.webtest");
            // The relative path works because GetConfiguration has just set the current directory
            // to the test output folder.
            File.Copy("Shop.webtest", source);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // runs an operation as frmMain.ProcessFiles does: the operation, clean up, close
        private string[] Run(bool Rewrite, Action<Utils> Operation)
        {
            Utils Util = new Utils(source, Rewrite);
            Operation(Util);
            Util.CleanUpFile();
            Util.Close();
            // With Rewrite the source itself is changed; otherwise the result goes to source +
            // ".wtu".
            return File.ReadAllLines(Rewrite ? source : source + ".wtu");
        }

        private static string[] Requests(string[] Lines)
        {
            // The trailing space matches opening request tags only, so </Request> and other tags
            // that start with "Request" are left out.
            return Lines.Where(Line => Line.Contains("<Request ")).ToArray();
        }

        [Fact]
        public void ChangeThinkTimesWritesCopyAndLeavesSource()
        {
            string[] Lines = Run(false, Util => Util.ChangeThinkTimes(9));

            Assert.Equal(3, Requests(Lines).Count(Line => Line.Contains("ThinkTime=\"9\"")));
            // Writing to the copy leaves the source byte for byte the same as the shipped sample.
            Assert.Equal(File.ReadAllText("Shop.webtest"), File.ReadAllText(source));
            // The written copy must not hold an empty line.
            Assert.DoesNotContain("", Lines);
        }

        [Fact]
        public void ChangeTimeoutOnEveryRequest()
        {
            string[] Lines = Run(false, Util => Util.ChangeTimeout(20));

            // The new Timeout is expected directly before the Encoding attribute on each of the
            // three requests.
            Assert.Equal(3, Requests(Lines).Count(Line => Line.Contains("Timeout=\"20\" Encoding")));
        }

        [Fact]
        public void RewriteLeavesNoWorkingFiles()
        {
            string[] Lines = Run(true, Util => Util.ChangeThinkTimes(9));

            Assert.Equal(3, Requests(Lines).Count(Line => Line.Contains("ThinkTime=\"9\"")));
            Assert.Equal(new[] { source }, Directory.GetFiles(folder));
        }

        [Fact]
        public void ChangeURLCounterKeepsHost()
        {
            // The second counter field numbers the counted requests from 00 in file order;
            // logo.gif gets no counter, and the host part stays as it was.
            string[] Lines = Requests(Run(false, Util => Util.ChangeURLCounter(false, 0)));

            Assert.Contains("Url=\"http://localhost/shop/Default.aspx/T00-00-\"", Lines[0]);
            Assert.Contains("Url=\"http://localhost/shop/Login.aspx/T03-01-login\"", Lines[1]);
            Assert.Contains("Url=\"http://localhost/shop/logo.gif\"", Lines[2]);
        }

        [Fact]
        public void ChangeURLCounterWithTestNumber()
        {
            // With the flag true, the given test number, 7, replaces the first field in every
            // counted URL.
            string[] Lines = Requests(Run(false, Util => Util.ChangeURLCounter(true, 7)));

            Assert.Contains("Url=\"http://localhost/shop/Default.aspx/T07-00-\"", Lines[0]);
            Assert.Contains("Url=\"http://localhost/shop/Login.aspx/T07-01-login\"", Lines[1]);
        }

        [Fact]
        public void ChangeURLCounterSkipsDelimitersInPageName()
        {
            // The second argument is the counter written, so 05 becomes 01. With the flag false,
            // T03 stays, and the underscore in my_page does not confuse the parse.
            Assert.Equal("<Request Url=\"http://localhost/my_page.aspx/T03-01-x\">", Parser.ChangeURLCounter("<Request Url=\"http://localhost/my_page.aspx/T03-05-x\">", 1, false, 0));
        }

        [Fact]
        public void FailedOperationThrowsAndKeepsFiles()
        {
            Utils Util = new Utils(source, true);
            Util.ChangeThinkTimes(9);
            // With this sign changed, RegisterRequestPlugin throws, after ChangeThinkTimes has
            // already written its result.
            Parser.REQUEST_CALLBACK_SIGN = "";
            Assert.Throws<Exception>(() => Util.RegisterRequestPlugin());

            // The extra /abc segment after Default.aspx makes ChangeURLCounter throw on this file.
            File.WriteAllText(source, File.ReadAllText("Shop.webtest").Replace("Default.aspx", "Default.aspx/abc"));
            Util = new Utils(source, true);
            Assert.Throws<Exception>(() => Util.ChangeURLCounter(false, 0));

            // the temp file holds what it held before the failed operation, and no working file is left
            Assert.Equal(3, Requests(File.ReadAllLines(source + ".wtu")).Length);
            // The two files are Shop.webtest and Shop.webtest.wtu.
            Assert.Equal(2, Directory.GetFiles(folder).Length);
        }

        [Fact]
        public void AddRulesToSelfClosingRequest()
        {
            // This turns the first request's empty body into a self-closing tag, so the rules must
            // be added to a request with no closing tag.
            File.WriteAllText(source, File.ReadAllText("Shop.webtest").Replace("utf-8\">\n\n    </Request>", "utf-8\" />"));
            string[] Lines = Run(false, Util => { Util.AddTitleValidator(); Util.AddErrorExtractor(); });

            // The self-closing tag is expected to be opened again and given its own </Request>
            // after the inserted rules.
            Assert.Equal("    </Request>", Lines[8]);
            // Two requests get each rule; the remaining request already holds them.
            Assert.Equal(2, Lines.Count(Line => Line.Contains(Parser.TITLE_VALIDATOR)));
            Assert.Equal(2, Lines.Count(Line => Line.Contains(Parser.ERROR_EXTRACTOR)));
        }

        [Fact]
        public void AddTitleValidatorInEachBranch()
        {
            string[] Lines = Run(false, Util => Util.AddTitleValidator());
            string Code = Parser.TITLE_VALIDATOR;

            // new block before </Request>
            Assert.Equal("      <ValidationRules>", Lines[4]);
            // A new block puts the rule and its closing tag on one line, indented eight spaces.
            Assert.Equal("        " + Code + "</ValidationRules>", Lines[5]);
            Assert.Equal("    </Request>", Lines[6]);
            // before the first existing rule
            Assert.Equal("        " + Code + "<ValidationRule Classname=\"Microsoft.VisualStudio.TestTools.WebTesting.Rules.ValidationRuleFindText\" DisplayName=\"Find Text\" />", Lines[9]);
            // a request that holds the sign is left as it is
            Assert.Equal(2, Lines.Count(Line => Line.Contains(Code)));
            // A fixed total line count shows that nothing was added beyond the expected
            // insertions.
            Assert.Equal(24, Lines.Length);
        }

        [Fact]
        public void AddErrorExtractorInEachBranch()
        {
            string[] Lines = Run(false, Util => Util.AddErrorExtractor());
            string Code = Parser.ERROR_EXTRACTOR;

            // new block before </Request>
            Assert.Equal("      <ExtractionRules>", Lines[4]);
            Assert.Equal("        " + Code + "</ExtractionRules>", Lines[5]);
            // before the closing rules tag
            Assert.Equal("      " + Code + "</ExtractionRules>", Lines[12]);
            // a request that holds the sign is left as it is
            Assert.Equal(2, Lines.Count(Line => Line.Contains(Code)));
            Assert.Equal(24, Lines.Length);
        }

        [Fact]
        public void RegisterTestPluginOnTestCase()
        {
            string[] Lines = Run(false, Util => Util.RegisterTestPlugin());

            // Lines[1] is the test case element. Only TestCaseCallbackClass is filled, and
            // RequestCallbackClass stays empty.
            Assert.EndsWith("RequestCallbackClass=\"\" TestCaseCallbackClass=\"WebTestPlugIns.TestCasePlugIn, WebTestPlugIns\">", Lines[1]);
        }

        [Fact]
        public void RegisterRequestPluginOnTestCase()
        {
            string[] Lines = Run(false, Util => Util.RegisterRequestPlugin());

            // This mirrors RegisterTestPluginOnTestCase: only RequestCallbackClass is filled.
            Assert.EndsWith("RequestCallbackClass=\"WebTestPlugIns.RequestPlugIn, WebTestPlugIns\" TestCaseCallbackClass=\"\">", Lines[1]);
        }
    }
}
