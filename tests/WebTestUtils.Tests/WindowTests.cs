/*
 * Helpers and tests for the main window. GetConfiguration loads the shipped configuration the way
 * Main does and is also used by OperationsTests; ShowWindow builds and shows frmMain from that
 * result; Find looks up a control by name. The assembly attribute runs all tests one at a time,
 * because they share the process's current directory, the Parser instance and Windows Forms state.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebTestUtils.Tests
{
    public class WindowTests
    {
        // Program.GetConfiguration on the shipped Configuration.xml, as Main calls it
        internal static object[] GetConfiguration()
        {
            // Relative paths, such as Shop.webtest in OperationsTests, then resolve to the test
            // output folder where the shipped files are.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Program and its GetConfiguration are not public, so they are reached through
            // reflection, with NonPublic and Static binding flags.
            MethodInfo Method = typeof(frmMain).Assembly.GetType("WebTestUtils.Program")
                .GetMethod("GetConfiguration", BindingFlags.NonPublic | BindingFlags.Static);
            // Invoke writes the method's five by-reference results back into this array:
            // validators, extractors, webtest plug-ins, request plug-ins and Config, in the order
            // ShowWindow casts them.
            object[] Args = new object[5];
            Assert.True((bool)Method.Invoke(null, Args));
            return Args;
        }

        internal static frmMain ShowWindow(object[] Args)
        {
            frmMain Form = new frmMain((Validator[])Args[0], (Extractor[])Args[1], (WebTestPlugIn[])Args[2], (RequestPlugIn[])Args[3], (Config)Args[4]);
            Form.Show();
            // Pumps pending messages so the window finishes showing before any control is read.
            Application.DoEvents();
            return Form;
        }

        internal static T Find<T>(Form Form, string Name) where T : Control
        {
            // Searches nested containers too. An unknown name throws IndexOutOfRangeException from
            // [0].
            return (T)Form.Controls.Find(Name, true)[0];
        }

        [Fact]
        public void StartFillsWindowFromConfiguration()
        {
            object[] Args = GetConfiguration();
            using (frmMain Form = ShowWindow(Args))
            {
                Assert.Equal("WebTest Utils", Form.Text);
                Assert.Equal("1", Find<TextBox>(Form, "txtThinkTime").Text);
                Assert.Equal("0", Find<TextBox>(Form, "txtTimeOut").Text);
                Assert.Equal("Title validator", Find<ComboBox>(Form, "cbValidationRules").Text);
                Assert.Equal("Error extractor", Find<ComboBox>(Form, "cbExtractionRules").Text);
                Assert.Equal("WebTest plug-in", Find<ComboBox>(Form, "cbWebTestPlugIns").Text);
                Assert.Equal("Request plug-in", Find<ComboBox>(Form, "cbRequestPlugIns").Text);
                Assert.True(Find<CheckBox>(Form, "chkRegRequestPlugin").Enabled);
            }

            // a kind the configuration lacks leaves its check box disabled
            Args[3] = new RequestPlugIn[0];
            using (frmMain Form = ShowWindow(Args))
            {
                Assert.False(Find<CheckBox>(Form, "chkRegRequestPlugin").Enabled);
                Assert.True(Find<CheckBox>(Form, "chkRegWebPlugin").Enabled);
            }
        }

        [Fact]
        public void AboutOpensAndClosesWithOK()
        {
            using (frmMain Form = ShowWindow(GetConfiguration()))
            {
                string Shown = null;
                // A Windows Forms timer ticks on this thread while the About box runs its message
                // loop, so the handler can find the box, read its label and close it with OK
                // before the btnAbout click returns.
                Timer Timer = new Timer();
                Timer.Interval = 200;
                Timer.Tick += delegate
                {
                    foreach (Form Open in Application.OpenForms)
                    {
                        if (Open is MainAboutBox)
                        {
                            Timer.Stop();
                            Shown = Find<Label>(Open, "lblProduct").Text;
                            Find<Button>(Open, "cmdOK").PerformClick();
                            return;
                        }
                    }
                };
                Timer.Start();
                Find<Button>(Form, "btnAbout").PerformClick();

                // The expected text joins the product name and version with the same "\nVersion "
                // that MainAboutBox builds.
                Assert.Equal("WebTestUtils\nVersion 1.0.0", Shown);
            }
        }

        [Fact]
        public void RepairTestTicksEveryEnabledOperation()
        {
            object[] Args = GetConfiguration();
            Args[3] = new RequestPlugIn[0];
            using (frmMain Form = ShowWindow(Args))
            {
                // The two boxes are blanked to check that the defaults button fills them back in.
                Find<TextBox>(Form, "txtThinkTime").Text = "";
                Find<TextBox>(Form, "txtTimeOut").Text = "";
                Find<Button>(Form, "cmdDefault").PerformClick();

                foreach (string Name in new[] { "chkThinkTime", "chkTimeOut", "chkRequestNumbering", "chkTestNumber",
                    "chkRegValidationRule", "chkRegExtractionRule", "chkRegWebPlugin", "chkRewrite" })
                {
                    Assert.True(Find<CheckBox>(Form, Name).Checked, Name);
                }
                // With no request plug-ins, that check box is disabled and stays unchecked, while
                // every enabled operation is ticked.
                Assert.False(Find<CheckBox>(Form, "chkRegRequestPlugin").Checked);
                Assert.Equal("1", Find<TextBox>(Form, "txtThinkTime").Text);
                Assert.Equal("0", Find<TextBox>(Form, "txtTimeOut").Text);
                // The defaults leave the focus in the test number box.
                Assert.True(Find<TextBox>(Form, "txtTestNumber").Focused);
            }
        }
    }
}
