/*
 * Hosts the training content in a full-window browser control and exposes this form's public
 * methods to the page's script, which uses them to read the user name, launch simulator processes
 * and close the window. Building the controls reads the port to start a local HTTP server when the
 * browser's major version is 9, and then points the browser at that server instead of the local
 * data file. A name dialog runs once the form is first shown, and disposal stops the server under
 * the same version test.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using MiniHttpd;

namespace Captivate_exe_cpp
{
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class Form1 : Form 
    {
        private System.Windows.Forms.WebBrowser webBrowser1;

        private string m_sUserName;
        private HttpWebServer m_pWebServer;
        private int m_iWebServerPort;
        
        /// <summary>
        /// Browser major version read during control setup; the value 9 decides both whether the
        /// server is started and whether Dispose stops it.
        /// </summary>
        private int m_iIEVersion;

        private System.ComponentModel.Container components;

        public Form1(int i_iWebServerPort)
        {
            Shown += new EventHandler(Form1_Shown);
            // Must come before InitializeComponent, which uses the port both for the server and
            // for the start URL.
            m_iWebServerPort = i_iWebServerPort;
            InitializeComponent();
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            // Starts with an empty box; m_sUserName stays empty if the dialog is closed without
            // OK.
            ShowInputDialog_UserName("");
        }

        // Asks the user's name and keeps it in m_sUserName when the dialog is closed with OK
        private void ShowInputDialog_UserName(string i_sUserName)
        {
            using (Form l_oDialog = new Form())
            {
                l_oDialog.Text = "Zalrilix CBT";
                l_oDialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                l_oDialog.StartPosition = FormStartPosition.CenterParent;
                l_oDialog.ClientSize = new System.Drawing.Size(300, 90);

                Label l_oLabel = new Label();
                l_oLabel.Text = "Please enter your name:";
                l_oLabel.SetBounds(10, 10, 280, 20);

                TextBox l_oTextBox = new TextBox();
                l_oTextBox.Text = i_sUserName;
                l_oTextBox.SetBounds(10, 32, 280, 20);

                Button l_oOKButton = new Button();
                l_oOKButton.Text = "OK";
                l_oOKButton.DialogResult = DialogResult.OK;
                l_oOKButton.SetBounds(215, 60, 75, 23);

                l_oDialog.Controls.AddRange(new Control[] { l_oLabel, l_oTextBox, l_oOKButton });
                l_oDialog.AcceptButton = l_oOKButton;

                if (l_oDialog.ShowDialog(this) == DialogResult.OK)
                    m_sUserName = l_oTextBox.Text;
            }
        }

        // Webbrowser-ը բացում ա նոր ժամանակացույցը, որպես առանձին պրոցես
        public void StartSimulator_FromWebBrowser(string i_sSimulatorDirectory, string i_sFileName, string i_sArguments)
        {
            string l_sSimulatorDirectory;
            // Resolves the folder against the directory of the running assembly, so "sim" becomes
            // that directory plus "\sim". The executable is looked up in that folder, which is
            // also used as the working directory.
            l_sSimulatorDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), i_sSimulatorDirectory);

            ProcessStartInfo l_oProcessStartInfo = new ProcessStartInfo();
            l_oProcessStartInfo.WorkingDirectory = l_sSimulatorDirectory;
            l_oProcessStartInfo.FileName= Path.Combine(l_sSimulatorDirectory, i_sFileName);
            l_oProcessStartInfo.Arguments = i_sArguments;
            l_oProcessStartInfo.CreateNoWindow = true;
            Process.Start(l_oProcessStartInfo);
        }

        public void Test_FromWebBrowser(string message)
        {
            MessageBox.Show(message, "Received From WebBrowser");
        }

        public string ReturnUserName_FromWebBrowser()
        {
            return m_sUserName;
        }

        public string ReturnText_FromWebBrowser()
        {
            return "Text result...";
        }

        public int ReturnInt_FromWebBrowser()
        {
            return 5;
        }

        // Webbrowser-ը ստուգում ա՝ արդյոք իր persistence
        // objectը բեռնված exeն ա,  թե HTML File,  որպեսզի
        // իր hardlock emulationը համապատասխան կերպով ստեղծի
        public int IsEXE_FromWebBrowser() 
        {
            return 1;
        }

        // կանչվում ա WebBrowser-ի կողմից
        public void Close_FromWebBrowser(bool i_bWithoutQuestion)
        {
            // The page passes true to close at once; otherwise the form closes only when the user
            // answers Yes.
            if (!i_bWithoutQuestion)
            {
                DialogResult l_eDialogResult;
                l_eDialogResult = MessageBox.Show("Are you sure you want to exit?", "Exit...", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (l_eDialogResult == DialogResult.Yes)
                    this.Close();
            }
            else
                this.Close();            
        }  

        private void webBrowser1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Alt+F4 pressed while the browser control has focus closes the form here.
            if(e.Alt && e.KeyCode == Keys.F4)
                this.Close();
        }

        private bool DetectIE9()
        {
            return true;
        }

        // Initializes Web Server
        private void InitializeWebServerForVista(int i_iPortNo, string i_sHTMLRootPath)
        {
            // Serves files under i_sHTMLRootPath on the given port; the browser then loads
            // CBT.data from this server.
            m_pWebServer = new HttpWebServer(i_iPortNo);
            m_pWebServer.Root = new DriveDirectory(i_sHTMLRootPath);
            m_pWebServer.Start();
        }

        private void StopWebServerForVista()
        {
            // Only valid after InitializeWebServerForVista has run, since m_pWebServer is
            // otherwise null.
            m_pWebServer.Stop();
        }
    }
}
