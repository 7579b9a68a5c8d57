/*
 * A command-line driver for EDEK. Main chooses an action from the first argument. The gate, send
 * and upo actions each give EDEK pointers to unmanaged output buffers and 4-byte length cells,
 * then decode each buffer through Read, which uses the length cell to decide how many bytes count.
 * The sign action prints the string that Podpis.Podpisz returns. Exit codes are 0 on success, 1
 * when the send call returns false and 2 for arguments that match no command.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace EDEKDLL.Example
{
    /// <summary>
    /// Does the host program's part: allocates unmanaged buffers, calls EDEK with them and prints
    /// the lengths and bytes that come back.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// 1 &lt;&lt; 20 is 1,048,576 bytes, the capacity of every variable-size output buffer;
        /// Send's signed buffer adds to it.
        /// </summary>
        private const int BufferSize = 1 << 20;

        private static int Main(string[] args)
        {
            // A missing first argument becomes the empty string, which matches no command and
            // falls through to the usage message.
            string command = args.Length > 0 ? args[0] : "";
            if (command == "gate")
                return Gate();
            // Commands that need an operand also check the argument count, so "send" alone prints
            // usage instead of throwing; a missing serial defaults to the empty string.
            if (command == "send" && args.Length > 1)
                return Send(File.ReadAllText(args[1]), args.Length > 2 ? args[2] : "");
            if (command == "upo" && args.Length > 1)
                return Upo(args[1]);
            if (command == "sign" && args.Length > 1)
            {
                Console.WriteLine(new Podpis().Podpisz(args[1]));
                return 0;
            }
            Console.Error.WriteLine("usage: EDEKDLL.Example.exe gate | send FILE [SERIAL] | upo REFID | sign FILE");
            return 2;
        }

        private static int Gate()
        {
            // Read takes the URL's length from the 4-byte urlLen cell after the call, so the
            // printed text is as long as whatever value that cell then holds.
            IntPtr url = Marshal.AllocHGlobal(BufferSize), urlLen = Marshal.AllocHGlobal(4);
            int type = EDEK.GetTypBramki(url, urlLen);
            Console.WriteLine("type: " + type);
            Console.WriteLine("url: " + Read(url, urlLen));
            return 0;
        }

        private static int Send(string declaration, string serial)
        {
            // Both inputs go to unmanaged memory as null-terminated ANSI strings; without a serial
            // argument the certificate pointer still points at an empty string, not IntPtr.Zero.
            IntPtr document = Marshal.StringToHGlobalAnsi(declaration), certificate = Marshal.StringToHGlobalAnsi(serial);
            IntPtr refId = Marshal.AllocHGlobal(BufferSize), refIdLen = Marshal.AllocHGlobal(4);
            IntPtr status = Marshal.AllocHGlobal(4), statusText = Marshal.AllocHGlobal(BufferSize), statusTextLen = Marshal.AllocHGlobal(4);
            // The signed buffer grows with the input: a 1,000-character declaration gives
            // 1,048,576 + 8 × 1,000 = 1,056,576 bytes.
            IntPtr signed = Marshal.AllocHGlobal(BufferSize + 8 * declaration.Length), signedLen = Marshal.AllocHGlobal(4);
            IntPtr usedSerial = Marshal.AllocHGlobal(BufferSize), usedSerialLen = Marshal.AllocHGlobal(4);
            // AllocHGlobal does not clear memory, so the length cells are zeroed first; a cell the
            // call leaves alone then prints as an empty string.
            foreach (IntPtr length in new[] { refIdLen, statusTextLen, signedLen, usedSerialLen })
                Marshal.WriteInt32(length, 0);

            bool result = EDEK.WyslijDeklaracje(document, certificate, refId, refIdLen, status, statusText, statusTextLen,
                signed, signedLen, usedSerial, usedSerialLen);
            Console.WriteLine("result: " + result);
            Console.WriteLine("status: " + Marshal.ReadInt32(status));
            Console.WriteLine("statusOpis: " + Read(statusText, statusTextLen));
            Console.WriteLine("refId: " + Read(refId, refIdLen));
            Console.WriteLine("certyfikat: " + Read(usedSerial, usedSerialLen));
            Console.WriteLine("podpisany: " + Read(signed, signedLen));
            return result ? 0 : 1;
        }

        private static int Upo(string refIdText)
        {
            IntPtr refId = Marshal.StringToHGlobalAnsi(refIdText), status = Marshal.AllocHGlobal(4);
            IntPtr statusText = Marshal.AllocHGlobal(BufferSize), statusTextLen = Marshal.AllocHGlobal(4);
            IntPtr upo = Marshal.AllocHGlobal(BufferSize), upoLen = Marshal.AllocHGlobal(4);
            // The return value of PobierzUPO is not used; the exit code is 0 whatever the status
            // reports.
            EDEK.PobierzUPO(refId, status, statusText, statusTextLen, upo, upoLen);
            Console.WriteLine("status: " + Marshal.ReadInt32(status));
            Console.WriteLine("statusOpis: " + Read(statusText, statusTextLen));
            Console.WriteLine("upo: " + Read(upo, upoLen));
            return 0;
        }

        private static string Read(IntPtr buffer, IntPtr length)
        {
            // The Int32 in the length cell sets the byte count; zero gives an empty string, and a
            // negative value makes the allocation throw OverflowException.
            byte[] bytes = new byte[Marshal.ReadInt32(length)];
            Marshal.Copy(buffer, bytes, 0, bytes.Length);
            // No terminator is sought; exactly the counted bytes are decoded with
            // Encoding.Default.
            return Encoding.Default.GetString(bytes);
        }
    }
}
