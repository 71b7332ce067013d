using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Cimera_Loader_Service
{
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public class CimeraLoaderServerService : global::System.ServiceProcess.ServiceBase
    {

        #region " Component Designer generated code "

        public CimeraLoaderServerService() : base()
        {
            InitializeComponent();
        }

        private global::System.ServiceModel.ServiceHost mzLoaderServerHost;
        private global::System.ServiceModel.ServiceHost mzFileDownloadServerHost;

        private global::System.ComponentModel.IContainer components;

        protected override void OnStart(string[] args)
        {
            ZalvaRen.CimeraLoader.Common.CimeraError rErr;
            try
            {
                if (!global::System.IO.Directory.Exists(global::System.Configuration.ConfigurationManager.AppSettings["Loader_Directory"]))
                {
                    rErr = ZalvaRen.CimeraLoader.Server.CimeraLoaderServerError.CLS002(global::System.Configuration.ConfigurationManager.AppSettings["Loader_Directory"]);
                    LogMessage(ref rErr);
                    global::System.Diagnostics.Process.GetCurrentProcess().Kill();
                }

                mzLoaderServerHost = new global::System.ServiceModel.ServiceHost(typeof(ZalvaRen.CimeraLoader.Server.LoaderServer));

                var lAddress = new Uri("net.tcp://localhost:" + global::System.Configuration.ConfigurationManager.AppSettings["TCPPort"] + "/CimeraLoaderServer");
                var lBinding = new global::System.ServiceModel.NetTcpBinding
                {
                    Security = { Mode = global::System.ServiceModel.SecurityMode.None },
                    MaxReceivedMessageSize = int.MaxValue,
                    MaxBufferSize = int.MaxValue,
                    MaxBufferPoolSize = int.MaxValue
                };
                var lContract = typeof(ZalvaRen.CimeraLoader.Server.ILoaderServer);

                mzLoaderServerHost.AddServiceEndpoint(lContract, lBinding, lAddress);
                mzLoaderServerHost.Open();

                mzFileDownloadServerHost = new global::System.ServiceModel.ServiceHost(typeof(ZalvaRen.CimeraLoader.Server.FileDownloadServer));

                var lStreamAddress = new Uri("net.tcp://localhost:" + (global::System.Configuration.ConfigurationManager.AppSettings["TCPStreamPort"] ?? global::System.Configuration.ConfigurationManager.AppSettings["TCPPort"]) + "/CimeraLoaderServerStream");
                var lStreamBinding = new global::System.ServiceModel.NetTcpBinding
                {
                    Security = { Mode = global::System.ServiceModel.SecurityMode.None },
                    ReceiveTimeout = global::System.TimeSpan.FromMinutes(5),
                    SendTimeout = global::System.TimeSpan.FromMinutes(5),
                    TransferMode = global::System.ServiceModel.TransferMode.StreamedResponse,
                    MaxReceivedMessageSize = int.MaxValue
                };
                var lStreamContract = typeof(ZalvaRen.CimeraLoader.Server.IDownloadFiles);

                mzFileDownloadServerHost.AddServiceEndpoint(lStreamContract, lStreamBinding, lStreamAddress);
                mzFileDownloadServerHost.Open();

                rErr = ZalvaRen.CimeraLoader.Server.CimeraLoaderServerError.CLS003(
                    Conversions.ToInteger(global::System.Configuration.ConfigurationManager.AppSettings["TCPPort"]),
                    global::System.Configuration.ConfigurationManager.AppSettings["Loader_Directory"]);
                LogMessage(ref rErr);
            }
            catch (global::System.Exception ex)
            {
                ProjectData.SetProjectError(ex);
                rErr = ZalvaRen.CimeraLoader.Server.CimeraLoaderServerError.CLS001(ex);
                LogMessage(ref rErr);
                global::System.Diagnostics.Process.GetCurrentProcess().Kill();
                ProjectData.ClearProjectError();
            }
            finally
            {
                rErr = ZalvaRen.CimeraLoader.Server.CimeraLoaderServerError.CLS004();
                LogMessage(ref rErr);
            }

        }

        protected override void OnStop()
        {
            try
            {
                mzLoaderServerHost.Close();
                mzLoaderServerHost = null;
                mzFileDownloadServerHost.Close();
                mzFileDownloadServerHost = null;
            }
            catch (global::System.Exception ex)
            {
                ProjectData.SetProjectError(ex);
                var rErr = ZalvaRen.CimeraLoader.Server.CimeraLoaderServerError.CLS001(ex);
                LogMessage(ref rErr);
                global::System.Diagnostics.Process.GetCurrentProcess().Kill();
                ProjectData.ClearProjectError();
            }

        }

        private void LogMessages(ref ZalvaRen.CimeraLoader.Common.ErrorInfo rzErr)
        {
            foreach (var lErrItem in rzErr.Errors)
            {
                var lErr = lErrItem;
                LogMessage(ref lErr);
            }
        }

        private void LogMessage(ref ZalvaRen.CimeraLoader.Common.CimeraError rzError)
        {
            global::System.Diagnostics.EventLogEntryType lEventType;
            switch (rzError.RC)
            {
                case var lRC when lRC < 4:
                    {
                        lEventType = global::System.Diagnostics.EventLogEntryType.Information;
                        break;
                    }

                case var lRC when lRC >= 8:
                    {
                        lEventType = global::System.Diagnostics.EventLogEntryType.Error;
                        break;
                    }

                default:
                    {
                        lEventType = global::System.Diagnostics.EventLogEntryType.Warning;
                        break;
                    }
            }

            EventLog.WriteEntry(rzError.ToString() + "\r\n" + rzError.Diagnostics, lEventType);

        }

        //Service overrides dispose to clean up the component list.
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components is object)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // The main entry point for the process
        [global::System.MTAThread()]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public static void Main()
        {
            global::System.ServiceProcess.ServiceBase.Run(new global::System.ServiceProcess.ServiceBase[] { new CimeraLoaderServerService() });
        }

        // NOTE: The following procedure is required by the Component Designer
        // It can be modified using the Component Designer.


        [global::System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new global::System.ComponentModel.Container();
            ServiceName = "Service1";
        }

        #endregion

    }
    
    [global::System.ComponentModel.RunInstaller(true)]
    public class LoaderServerInstaller : global::System.Configuration.Install.Installer
    {

        [global::System.Diagnostics.DebuggerNonUserCode()]
        public LoaderServerInstaller(global::System.ComponentModel.IContainer container) : this()
        {
            if (container is object)
            {
                container.Add(this);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        public LoaderServerInstaller() 
        {
            InitializeComponent();
        }

        //Installer overrides Dispose to clean up the component list.
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components is object)
                {
                    components.Dispose();
                }
            }

            finally
            {
                base.Dispose(disposing);
            }
        }

        private global::System.ComponentModel.IContainer components;

        internal virtual global::System.ServiceProcess.ServiceProcessInstaller ServiceProcessInstaller1
        {
            get
            {
                return _ServiceProcessInstaller1;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _ServiceProcessInstaller1 = value;
            }
        }

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("ServiceProcessInstaller1")]
        private global::System.ServiceProcess.ServiceProcessInstaller _ServiceProcessInstaller1;

        internal virtual global::System.ServiceProcess.ServiceInstaller ServiceInstaller1
        {
            get
            {
                return _ServiceInstaller1;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _ServiceInstaller1 = value;
            }
        }

        [global::System.Runtime.CompilerServices.AccessedThroughProperty("ServiceInstaller1")]
        private global::System.ServiceProcess.ServiceInstaller _ServiceInstaller1;

        // NOTE: The following procedure is required by the Component Designer
        // It can be modified using the Component Designer.  
        // Do not modify it using the code editor.
        [global::System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            ServiceProcessInstaller1 = new global::System.ServiceProcess.ServiceProcessInstaller();
            ServiceInstaller1 = new global::System.ServiceProcess.ServiceInstaller();

            // 
            // ServiceProcessInstaller1
            // 
            ServiceProcessInstaller1.Account = global::System.ServiceProcess.ServiceAccount.LocalSystem;
            ServiceProcessInstaller1.Password = null;
            ServiceProcessInstaller1.Username = null;

            // 
            // ServiceInstaller1
            // 
            ServiceInstaller1.ServiceName = "Cimera Loader Server";

            // 
            // LoaderServerInstaller
            // 
            Installers.AddRange(new global::System.Configuration.Install.Installer[] { ServiceProcessInstaller1, ServiceInstaller1 });
        }
    }
}
