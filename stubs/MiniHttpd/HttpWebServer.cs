// Stand-in for the MiniHttpd library: serves the files of one folder on localhost.
using System.IO;
using System.Net;
using System.Threading;

namespace MiniHttpd
{
    public class HttpWebServer
    {
        private readonly HttpListener m_oListener = new HttpListener();

        public HttpWebServer(int i_iPortNo)
        {
            m_oListener.Prefixes.Add("http://localhost:" + i_iPortNo + "/");
        }

        public DriveDirectory Root { get; set; }

        public void Start()
        {
            m_oListener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_oListener.Close();
        }

        private void Serve()
        {
            while (m_oListener.IsListening)
            {
                HttpListenerContext l_oContext;
                try { l_oContext = m_oListener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (System.ObjectDisposedException) { return; }

                string l_sPath = Path.Combine(Root.Path, Path.GetFileName(l_oContext.Request.Url.LocalPath));
                if (File.Exists(l_sPath))
                {
                    byte[] l_aData = File.ReadAllBytes(l_sPath);
                    l_oContext.Response.ContentLength64 = l_aData.Length;
                    l_oContext.Response.OutputStream.Write(l_aData, 0, l_aData.Length);
                }
                else
                    l_oContext.Response.StatusCode = 404;
                l_oContext.Response.Close();
            }
        }
    }
}
