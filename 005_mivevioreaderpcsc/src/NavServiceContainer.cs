/*
 * Runs a SyrotorServiceCore as a Windows service. OnStart builds a fresh static core, initializes
 * it for service mode, subscribes to OS session ending and starts it. OnStop stops the core.
 * DoOnStart and DoOnStop let same-assembly code drive this lifecycle directly.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;

using Microsoft.Win32;

using mivevio.reader.api.App.Helpers;

namespace mivevio.reader.pcsc
{
    internal class NavServiceContainer : ServiceBase
    {
        /// <summary>
        /// OnStart sets this to true after the core is initialized and hooked, and OnStop clears
        /// it. It is static, so all instances share it.
        /// </summary>
        private static Boolean ServiceAcInit = false;

        /// <summary>
        /// OnStart replaces this instance before starting, so the initializer's object is never
        /// started here.
        /// </summary>
        static SyrotorServiceCore SrvC = new SyrotorServiceCore();

        private CLArguments commandlineargutemts;
#pragma warning disable IDE0044 // Add readonly modifier
        private System.ComponentModel.IContainer components;
#pragma warning restore IDE0044 // Add readonly modifier

        public NavServiceContainer(CLArguments commandlineargutemts)
        {
            this.commandlineargutemts = commandlineargutemts;
        }

        internal void DoOnStart(string[] args)
        {
            OnStart(args);
        }

        internal void DoOnStop()
        {
            OnStop();
        }

        /// <summary>
        /// Writes core notifications to the debug log as "[Title]: Body".
        /// </summary>
        private static void SrvC_OnNotifyEvent(string Title, string Body)
        {
            Internal.LogDebugMessage(string.Format("[{0}]: {1}", Title, Body), false);
        }

        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            Internal.LogInfoMessage("--------- os shutdown ----------", true);
            // Ending the session stops the core without waiting for the service manager.
            OnStop();
        }

        public NavServiceContainer()
        {
            this.InitializeComponent();
            // This runs after InitializeComponent, so it overrides the name set there.
            ServiceName = Program.SERVICE_NAME;
        }

        protected override void OnStart(string[] args)
        {
            SrvC = null;

            SrvC = new SyrotorServiceCore();
            // The core must be initialized before Start, with RunFromService marking service mode.
            SrvC.Init(RunFromService: true);

            SystemEvents.SessionEnding += new SessionEndingEventHandler(SystemEvents_SessionEnding);

            ServiceAcInit = true;

            SrvC.Start();
        }

        protected override void OnStop()
        {
            SrvC.Stop();
            ServiceAcInit = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "NavServiceContainer";
        }
    }
}
