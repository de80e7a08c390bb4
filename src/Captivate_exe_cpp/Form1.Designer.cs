using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace Captivate_exe_cpp
{
    public partial class Form1 : Form 
    {
        private void InitializeComponent()
        {
        
            m_sUserName = "";

            webBrowser1 = new System.Windows.Forms.WebBrowser();
            m_iIEVersion = webBrowser1.Version.Major;
            if (m_iIEVersion == 9)
            {
                InitializeWebServerForVista(m_iWebServerPort, System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + @"\data");
            }

            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.Margin = new System.Windows.Forms.Padding(0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "Zalrilix CBT";
            this.webBrowser1.ScrollBarsEnabled = false;
            this.webBrowser1.Size = new System.Drawing.Size(1097, 780);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;
            this.webBrowser1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.webBrowser1_PreviewKeyDown);
            this.webBrowser1.AllowWebBrowserDrop = false;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.ObjectForScripting = this;       // JavaScript invokes C# methods
            this.webBrowser1.ScriptErrorsSuppressed = true;  // Disables showing javascript errors

            if (m_iIEVersion != 9)
            {
                webBrowser1.Url = new System.Uri(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + @"\data\CBT.data", System.UriKind.Absolute);
            }
            else
            {
                string l_sData_PathNameWebServer;
                l_sData_PathNameWebServer = "http://localhost:" + m_iWebServerPort + @"/CBT.data";
                webBrowser1.Url = new System.Uri(l_sData_PathNameWebServer);
            }

            // 
            // Form1
            // 
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1097, 780);
            this.Controls.Add(this.webBrowser1);
            this.Name = "Zalrilix CBT";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Zalrilix CBT";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
           }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }

                    if (m_iIEVersion == 9)
                    {
                        StopWebServerForVista();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

    }

  
}
