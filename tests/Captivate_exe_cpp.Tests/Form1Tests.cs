/*
 * These tests drive Form1 both directly and through the program's real entry point. Start runs
 * Main on the test thread while a Windows Forms timer feeds the running program a list of steps.
 * Answer, Name, Check and Call build those steps; every run through Start first answers the name
 * dialog that comes up. Steps find windows through Application.OpenForms, so tests are not run in
 * parallel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Captivate_exe_cpp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Form1Tests
{
    // The page's folder beside the exe's copy (the tests' exe is the test host's, elsewhere)
    static readonly string s_sDataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

    // Starts the program as Main does, with no argument. At each tick of a timer it tries the next step,
    // and goes on to the one after it when the step returns true; after the last one it ends the program.
    static void Start(params Func<Form1, bool>[] i_aSteps)
    {
        Form1 l_oForm = null;
        Exception l_oError = null;
        int l_iStep = 0;
        var l_oTimer = new System.Windows.Forms.Timer { Interval = 200 };
        l_oTimer.Tick += delegate
        {
            // Main creates the form inside the Invoke below, so it is looked up on each tick until
            // found and then kept.
            l_oForm = l_oForm ?? Application.OpenForms.OfType<Form1>().FirstOrDefault();
            try
            {
                // Once every step has returned true, ExitThread ends the message loop, which lets
                // the Invoke below return.
                if (l_iStep == i_aSteps.Length)
                    Application.ExitThread();
                else if (l_oForm != null && i_aSteps[l_iStep](l_oForm))
                    l_iStep++;
            }
            catch (Exception l_oException)
            {
                // The failure is kept and rethrown after Main returns, on the test's own call
                // stack, so xunit reports it.
                l_oError = l_oException;
                Application.ExitThread();
            }
        };
        l_oTimer.Start();
        // This blocks until the message loop ends; the timer ticks only inside that loop because
        // it belongs to this thread.
        typeof(Form1).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
        l_oTimer.Dispose();
        if (l_oError != null)
            throw l_oError;
    }

    // Answers the open dialog, once it is there
    static Func<Form1, bool> Answer(Action<Form> i_oAnswer)
    {
        return l_oForm =>
        {
            // The dialog is any visible open form other than the course window.
            Form l_oDialog = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f != l_oForm && f.Visible);
            if (l_oDialog != null)
                i_oAnswer(l_oDialog);
            // With no dialog yet the step returns false and is retried 200 ms later.
            return l_oDialog != null;
        };
    }

    static Func<Form1, bool> Name(string i_sName)
    {
        return Answer(d =>
        {
            // Single throws, failing the test, unless the dialog holds exactly one TextBox.
            d.Controls.OfType<TextBox>().Single().Text = i_sName;
            ((Button)d.AcceptButton).PerformClick();
        });
    }

    static Func<Form1, bool> Check(Action<Form1> i_oCheck)
    {
        // A check always returns true, so it runs once, and an exception in it ends the run
        // through Start's catch.
        return l_oForm => { i_oCheck(l_oForm); return true; };
    }

    // Calls the page's method from the message loop, so that a dialog it opens does not stop the timer
    static Func<Form1, bool> Call(Action<Form1> i_oCall)
    {
        // BeginInvoke returns at once, so the step is done and the next tick can answer the modal
        // dialog that the queued call opens.
        return Check(l_oForm => l_oForm.BeginInvoke(new Action(() => i_oCall(l_oForm))));
    }

    static string MessageText(Form i_oMessageBox)
    {
        // The message text has no public property, so it is read from the dialog's nonpublic
        // field.
        return (string)i_oMessageBox.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(i_oMessageBox);
    }

    [Fact]
    public void StartMakesTheCourseWindow()
    {
        // Built without Run, so only the constructor's settings are checked.
        using (Form1 l_oForm = new Form1(8080))
        {
            Assert.Equal("Zalrilix CBT", l_oForm.Text);
            Assert.Equal(FormBorderStyle.None, l_oForm.FormBorderStyle);
            Assert.Equal(FormWindowState.Maximized, l_oForm.WindowState);
            WebBrowser l_oBrowser = l_oForm.Controls.OfType<WebBrowser>().Single();
            Assert.Equal(DockStyle.Fill, l_oBrowser.Dock);
            Assert.Contains("Zalrilix CBT", File.ReadAllText(Path.Combine(s_sDataFolder, "CBT.data")));
        }
    }

    [Fact]
    public void UserNameIsKeptOnlyWhenTheDialogIsClosedWithOK()
    {
        string l_sName = null;
        // The name typed and accepted comes back from the page method.
        Start(Name("Ann"), Check(f => l_sName = f.ReturnUserName_FromWebBrowser()));
        Assert.Equal("Ann", l_sName);
        // Cancelling leaves the name as an empty string rather than null.
        Start(Answer(d => d.DialogResult = DialogResult.Cancel), Check(f => l_sName = f.ReturnUserName_FromWebBrowser()));
        Assert.Equal("", l_sName);
    }

    [Fact]
    public void CloseFromThePageAsksUnlessToldNotTo()
    {
        bool l_bClosed = false;
        // With true, no question is asked and the form is already disposed when the call returns.
        Start(Name(""), Check(f => { f.Close_FromWebBrowser(true); l_bClosed = f.IsDisposed; }));
        Assert.True(l_bClosed);

        string l_sQuestion = null;
        bool l_bOpen = false;
        // Answering No keeps the form, so the final check still runs and finds it undisposed.
        Start(Name(""), Call(f => f.Close_FromWebBrowser(false)),
            Answer(d => { l_sQuestion = MessageText(d); d.DialogResult = DialogResult.No; }),
            Check(f => l_bOpen = !f.IsDisposed));
        Assert.Equal("Are you sure you want to exit?", l_sQuestion);
        Assert.True(l_bOpen);

        l_bOpen = false;
        // Answering Yes closes the form, which ends Application.Run in Main, so the last step
        // never runs and the flag stays false.
        Start(Name(""), Call(f => f.Close_FromWebBrowser(false)),
            Answer(d => d.DialogResult = DialogResult.Yes), Check(f => l_bOpen = true));
        Assert.False(l_bOpen);
    }

    [Fact]
    public void AltF4InTheBrowserCloses()
    {
        // OnPreviewKeyDown is protected, so it is reached by reflection to feed keys to the
        // browser.
        MethodInfo l_oPreviewKeyDown = typeof(Control).GetMethod("OnPreviewKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
        bool l_bOpenAfterF4 = false, l_bClosed = false;
        Start(Name(""), Check(f =>
        {
            WebBrowser l_oBrowser = f.Controls.OfType<WebBrowser>().Single();
            // F4 without Alt must leave the form open.
            l_oPreviewKeyDown.Invoke(l_oBrowser, new object[] { new PreviewKeyDownEventArgs(Keys.F4) });
            l_bOpenAfterF4 = !f.IsDisposed;
            l_oPreviewKeyDown.Invoke(l_oBrowser, new object[] { new PreviewKeyDownEventArgs(Keys.Alt | Keys.F4) });
            l_bClosed = f.IsDisposed;
        }));
        Assert.True(l_bOpenAfterF4);
        Assert.True(l_bClosed);
    }

    [Fact]
    public void TestFromThePageShowsAMessageBox()
    {
        string l_sCaption = null, l_sText = null;
        Start(Name(""), Call(f => f.Test_FromWebBrowser("Hello")),
            Answer(d => { l_sCaption = d.Text; l_sText = MessageText(d); d.DialogResult = DialogResult.OK; }));
        Assert.Equal("Received From WebBrowser", l_sCaption);
        Assert.Equal("Hello", l_sText);
    }

    [Fact]
    public void WebServerServesTheDataFolder()
    {
        // Port 0 makes the system pick a free port; stopping the listener frees it for the server.
        TcpListener l_oFree = new TcpListener(IPAddress.Loopback, 0);
        l_oFree.Start();
        int l_iPort = ((IPEndPoint)l_oFree.LocalEndpoint).Port;
        l_oFree.Stop();
        // No proxy, so requests to localhost go straight to the server.
        WebClient l_oClient = new WebClient { Proxy = null };
        string l_sURL = "http://localhost:" + l_iPort + "/";

        using (Form1 l_oForm = new Form1(8080))
        {
            BindingFlags l_eFlags = BindingFlags.NonPublic | BindingFlags.Instance;
            // The server methods are private and take the port and the folder to serve.
            typeof(Form1).GetMethod("InitializeWebServerForVista", l_eFlags).Invoke(l_oForm, new object[] { l_iPort, s_sDataFolder });
            Assert.Equal(File.ReadAllText(Path.Combine(s_sDataFolder, "CBT.data")), l_oClient.DownloadString(l_sURL + "CBT.data"));
            // A missing file gives a 404 response, which WebClient raises as a WebException.
            WebException l_oMissing = Assert.Throws<WebException>(() => l_oClient.DownloadString(l_sURL + "Missing.data"));
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)l_oMissing.Response).StatusCode);

            typeof(Form1).GetMethod("StopWebServerForVista", l_eFlags).Invoke(l_oForm, null);
            // After the stop nothing listens, so the request fails with no response at all.
            Assert.Null(Assert.Throws<WebException>(() => l_oClient.DownloadString(l_sURL + "CBT.data")).Response);
        }
    }

    [Fact]
    public void StartSimulatorRunsTheFileInItsFolder()
    {
        // The simulator folder is looked for beside the program's assembly.
        string l_sFolder = Path.Combine(Path.GetDirectoryName(typeof(Form1).Assembly.Location), "sim");
        Directory.CreateDirectory(l_sFolder);
        string l_sOut = Path.Combine(l_sFolder, "out.txt");
        File.Delete(l_sOut);
        // The script writes its arguments and working folder to a temporary file and then renames
        // it, so out.txt only appears complete.
        File.WriteAllText(Path.Combine(l_sFolder, "run.sh"), "#!/bin/sh\necho \"$@\" > out.tmp\npwd >> out.tmp\nmv out.tmp out.txt\n");
        Process.Start("chmod", "+x " + Path.Combine(l_sFolder, "run.sh")).WaitForExit();

        using (Form1 l_oForm = new Form1(8080))
            l_oForm.StartSimulator_FromWebBrowser("sim", "run.sh", "one two");

        // Waits up to 100 times 100 ms, about 10 seconds, for the script.
        for (int i = 0; i < 100 && !File.Exists(l_sOut); i++)
            Thread.Sleep(100);
        // "one two" arrives as the script's arguments, and the script runs in the sim folder.
        Assert.Equal(new[] { "one two", l_sFolder }, File.ReadAllLines(l_sOut));
    }
}
