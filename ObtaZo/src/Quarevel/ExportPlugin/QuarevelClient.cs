using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;

namespace Quarevel.ExportPlugin
{
    // The automation pipe. Quarevel Pro started with -fromClient serves the named pipe
    // "QuarevelAutomation" (Quarevel.Forms.Utils.AutomationClientHandler). UTF-8 text, one command a
    // line; the program answers every command with one line.
    //
    //   set <name> <value>         keeps a property; the value is the rest of the line
    //                              (true/false, numbers in invariant culture)           -> OK
    //   tonemap <n>                followed by n lines, one source file each: merge them
    //                              into an HDR image and tone map it                    -> OK | FAIL <reason>
    //   waitevent <state> <event>  blocks until the program reports <event> for <state>
    //                              (e.g. "waitevent ToneMapping Save")                  -> <event> | CANCEL | FAIL <reason>
    //                              CANCEL and FAIL answer whatever step they come from.
    //   quit                       the program closes                                   -> OK
    //   anything else                                                                   -> FAIL <reason>

    /// <summary>
    /// Talks to Quarevel Pro on the automation pipe, starting the program when no instance serves
    /// the pipe yet.
    /// </summary>
    public class QuarevelClient : IDisposable
    {
        private const string AppExeName = "QuarevelPro.exe";
        private const int ProbeTimeout = 500;
        private const int StartTimeout = 60000;

        private readonly string pipeName;
        private readonly string exePath;
        private readonly string arguments;
        private NamedPipeClientStream pipe;
        private StreamReader reader;
        private StreamWriter writer;
        private bool destructorSendsQuit;

        /// <param name="exePath">QuarevelPro.exe, or the folder that holds it.</param>
        public QuarevelClient(string pipeName, string exePath, string arguments)
        {
            this.pipeName = pipeName;
            this.exePath = Directory.Exists(exePath) ? Path.Combine(exePath, AppExeName) : exePath;
            this.arguments = arguments;
        }

        ~QuarevelClient()
        {
            Dispose(false);
        }

        /// <summary>
        /// When set, disposing (or finalizing) the client asks the program to quit.
        /// </summary>
        public void SetDestructorSendsQuit(bool sendsQuit)
        {
            destructorSendsQuit = sendsQuit;
        }

        public void DoSetCmd(string name, object value, bool checkReply)
        {
            string text = value is bool ? ((bool)value ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
            Send("set " + name + " " + text, "OK", checkReply);
        }

        public void DoToneMapCmd(IEnumerable<string> files, bool checkReply)
        {
            string[] list = files.ToArray();
            StringBuilder command = new StringBuilder("tonemap " + list.Length);
            foreach (string file in list)
            {
                command.Append('\n').Append(file);
            }
            Send(command.ToString(), "OK", checkReply);
        }

        /// <summary>
        /// Blocks until the program reports eventName for stateName; a cancel throws a
        /// CommandException "CANCEL".
        /// </summary>
        public void DoWaitEventCmd(string stateName, string eventName, bool checkReply)
        {
            Send("waitevent " + stateName + " " + eventName, eventName, checkReply);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (pipe == null)
            {
                return;
            }
            if (destructorSendsQuit)
            {
                try
                {
                    Send("quit", "OK", false);
                }
                catch (HandleException)
                {
                    // the program has already gone
                }
            }
            pipe.Dispose();
            pipe = null;
        }

        /// <summary>
        /// Sends one command and returns the program's answer; with checkReply, an answer other
        /// than expectedReply throws a CommandException.
        /// </summary>
        private string Send(string command, string expectedReply, bool checkReply)
        {
            Connect();
            string reply;
            try
            {
                writer.Write(command + "\n");
                writer.Flush();
                reply = reader.ReadLine();
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                throw new HandleException(e.Message, e);
            }
            if (reply == null)
            {
                throw new HandleException("Quarevel Pro closed the connection", null);
            }
            if (checkReply && reply != expectedReply)
            {
                throw new CommandException(reply.StartsWith("FAIL ") ? reply.Substring(5) : reply);
            }
            return reply;
        }

        private void Connect()
        {
            if (pipe != null)
            {
                return;
            }
            NamedPipeClientStream client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
            try
            {
                try
                {
                    client.Connect(ProbeTimeout);
                }
                catch (TimeoutException)
                {
                    // No instance serves the pipe: start one and wait for it to open the pipe.
                    Process.Start(new ProcessStartInfo(exePath, arguments) { UseShellExecute = false });
                    client.Connect(StartTimeout);
                }
            }
            catch (Exception e) when (e is IOException || e is TimeoutException || e is Win32Exception || e is InvalidOperationException)
            {
                client.Dispose();
                throw new HandleException(string.Format("cannot reach {0} on pipe {1}: {2}", exePath, pipeName, e.Message), e);
            }
            UTF8Encoding encoding = new UTF8Encoding(false);
            pipe = client;
            reader = new StreamReader(client, encoding);
            writer = new StreamWriter(client, encoding);
        }
    }
}
