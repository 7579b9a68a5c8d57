using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EDEKDLL.Tests
{
    public class GateTypeTests
    {
        private static int GetTypBramki(out string url)
        {
            IntPtr buffer = Marshal.AllocHGlobal(1024), length = Marshal.AllocHGlobal(4);
            try
            {
                int type = EDEK.GetTypBramki(buffer, length);
                byte[] bytes = new byte[Marshal.ReadInt32(length)];
                Marshal.Copy(buffer, bytes, 0, bytes.Length);
                url = Encoding.Default.GetString(bytes);
                return type;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                Marshal.FreeHGlobal(length);
            }
        }

        [Fact]
        public void GetTypBramki_UsesTestGateOnlyWhenIniSaysDebugT()
        {
            string url;
            try
            {
                File.Delete("EDEK.ini");
                Assert.Equal(0, GetTypBramki(out url));
                Assert.Equal("https://bramka.e-deklaracje.mf.gov.pl/uslugi/dokumenty/", url);

                File.WriteAllText("EDEK.ini", "[CONFIG]\r\ndebug=N\r\n");
                Assert.Equal(0, GetTypBramki(out url));

                File.WriteAllText("EDEK.ini", "[other]\ndebug=N\n[config]\n Debug = T \n");
                Assert.Equal(1, GetTypBramki(out url));
                Assert.Equal("https://test-bramka.edeklaracje.gov.pl/uslugi/dokumenty/", url);
            }
            finally
            {
                File.Delete("EDEK.ini");
            }
        }
    }
}
