using System;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace PelnoNex.ConsoleOut
{
    /// <summary>
    /// Installs (-install) or removes (-remove) the Windows service with the framework's
    /// InstallUtil and shows what it prints. -user, -password, -st, -at, -servicename and
    /// -displayname become /user= /password= /StartType= /AccountType= /ServiceName= /DisplayName=;
    /// without -servicename the program's own names are given.
    /// </summary>
    public class ConsoleForm : Form
    {
        private readonly TextBox output = new TextBox() { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9f) };

        public ConsoleForm(string[] args)
        {
            Text = Program.DSPSERVICE_NAME;
            Icon = Program.DefaultAppIcon;
            Size = new Size(700, 400);
            Controls.Add(output);
            Shown += (s, e) => Run(BuildArguments(args));
        }

        internal static string BuildArguments(string[] args)
        {
            var module = Process.GetCurrentProcess().MainModule.ModuleName;
            if (args.Length == 1 && args[0] == "-remove") return "-u " + module;
            var command = new StringBuilder();
            bool named = false;
            for (int i = 1; i + 1 < args.Length; i++)
            {
                string option = null;
                switch (args[i].ToLower())
                {
                    case "-user": option = "/user="; break;
                    case "-password": option = "/password="; break;
                    case "-st": option = "/StartType="; break;
                    case "-at": option = "/AccountType="; break;
                    case "-servicename": option = "/ServiceName="; named = true; break;
                    case "-displayname": option = "/DisplayName="; break;
                }
                if (option == null) continue;
                command.Append(" " + option + args[++i]);
            }
            if (!named) command.Append(" /ServiceName=\"" + Program.SERVICE_NAME + "\" /DisplayName=\"" + Program.DSPSERVICE_NAME + "\"");
            return command.Append(" " + module).ToString();
        }

        private void Run(string arguments)
        {
            var installUtil = System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory() + "InstallUtil.exe";
            output.AppendText(installUtil + " " + arguments + Environment.NewLine + Environment.NewLine);
            try
            {
                var process = Process.Start(new ProcessStartInfo(installUtil, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true });
                output.AppendText(process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd());
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                output.AppendText(ex.Message);
            }
        }
    }
}
