/*
 * Windows service shell that runs galsarenService.StartService on its own thread and forwards stop
 * and shutdown requests to StopService.
 */
using System.ServiceProcess;
using System.Threading;
using System.ComponentModel;


namespace GALSAREN_Service
{
    public class GALSAREN_Service : System.ServiceProcess.ServiceBase
    {
        private Thread main_thread;
        private galsarenService main = new galsarenService();

        private System.ComponentModel.IContainer components = null;

        public GALSAREN_Service()
        {
            // This call is required by the Windows.Forms Component Designer.
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // OnStart has to return quickly to the service controller, so the long-running work
            // moves to a separate thread.
            main_thread = new Thread(new ThreadStart(main.StartService));
            main_thread.Name = "GALSAREN Main Thread";
            main_thread.SetApartmentState(ApartmentState.STA);
            main_thread.Priority = System.Threading.ThreadPriority.Normal;
            // A foreground thread keeps the process alive until StartService returns.
            main_thread.IsBackground = false;
            main_thread.Start();
        }

        protected override void OnStop()
        {
            // Only signals the worker; main_thread is not joined here.
            main.StopService();
        }

        protected override void OnShutdown()
        {
            main.StopService();

            base.OnShutdown();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // GALSAREN_Service
            // 
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Media Center Control Service";
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
