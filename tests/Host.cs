using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace EDEKDLL.Tests
{
    /// <summary>Calls EDEK as the host program does, with unmanaged buffers, and reads back what came.</summary>
    internal static class Host
    {
        public class Sent
        {
            public bool Result;
            public int Status;
            public string StatusText, RefId, Serial, Signed;
        }

        /// <summary>With signedBuffers false, passes null for the optional signed-document buffers.</summary>
        public static Sent Send(string declaration, string serial, bool signedBuffers = true)
        {
            IntPtr[] buffers = new IntPtr[9];
            for (int i = 0; i < buffers.Length; i++)
            {
                buffers[i] = Marshal.AllocHGlobal(1 << 16);
                Marshal.WriteInt32(buffers[i], 0);
            }
            IntPtr document = Marshal.StringToHGlobalAnsi(declaration), certificate = Marshal.StringToHGlobalAnsi(serial);
            try
            {
                Sent sent = new Sent();
                sent.Result = EDEK.WyslijDeklaracje(document, certificate, buffers[0], buffers[1], buffers[2], buffers[3], buffers[4],
                    signedBuffers ? buffers[5] : IntPtr.Zero, signedBuffers ? buffers[6] : IntPtr.Zero, buffers[7], buffers[8]);
                sent.RefId = Read(buffers[0], buffers[1]);
                sent.Status = Marshal.ReadInt32(buffers[2]);
                sent.StatusText = Read(buffers[3], buffers[4]);
                sent.Signed = Read(buffers[5], buffers[6]);
                sent.Serial = Read(buffers[7], buffers[8]);
                return sent;
            }
            finally
            {
                foreach (IntPtr buffer in buffers)
                    Marshal.FreeHGlobal(buffer);
                Marshal.FreeHGlobal(document);
                Marshal.FreeHGlobal(certificate);
            }
        }

        public static int GetUpo(string refIdText, out string statusText, out string upo)
        {
            IntPtr refId = Marshal.StringToHGlobalAnsi(refIdText), status = Marshal.AllocHGlobal(4);
            IntPtr text = Marshal.AllocHGlobal(1 << 16), textLen = Marshal.AllocHGlobal(4);
            IntPtr upoBuffer = Marshal.AllocHGlobal(1 << 16), upoLen = Marshal.AllocHGlobal(4);
            try
            {
                EDEK.PobierzUPO(refId, status, text, textLen, upoBuffer, upoLen);
                statusText = Read(text, textLen);
                upo = Read(upoBuffer, upoLen);
                return Marshal.ReadInt32(status);
            }
            finally
            {
                foreach (IntPtr buffer in new[] { refId, status, text, textLen, upoBuffer, upoLen })
                    Marshal.FreeHGlobal(buffer);
            }
        }

        private static string Read(IntPtr buffer, IntPtr length)
        {
            byte[] bytes = new byte[Marshal.ReadInt32(length)];
            Marshal.Copy(buffer, bytes, 0, bytes.Length);
            return Encoding.Default.GetString(bytes);
        }

        /// <summary>Runs certmgr on a file under tests/data, into the stores under $XDG_CONFIG_HOME.</summary>
        public static void Certmgr(string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo("certmgr", arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(PemTests.Data("x")),
            }))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
        }

        /// <summary>Answers the next window that opens (until stop) with its OK (accept) or Cancel button.</summary>
        public static Thread Answer(bool accept, CancellationToken stop = default(CancellationToken))
        {
            Thread thread = new Thread(() =>
            {
                for (int i = 0; i < 300 && !stop.IsCancellationRequested; i++)
                {
                    Thread.Sleep(100);
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible);
                    if (form != null)
                    {
                        form.Invoke(new Action(() => (accept ? form.AcceptButton : form.CancelButton).PerformClick()));
                        return;
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
