/*
 * Runs the program's entry point on a temporary file and captures its console output, expecting
 * the year from UTF-16 text "Format: NNNN" hidden in binary bytes, or an empty line when there is
 * none.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace RevitVersion.Tests
{
    public class ProgramTests
    {
        private static string Run(byte[] content)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, content);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Console.Out is restored and the file deleted in finally, even if the entry point
                // throws.
                typeof(AddInManager).Assembly.EntryPoint.Invoke(null, new object[] { new[] { path } });
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(path);
            }
            return output.ToString();
        }

        [Fact]
        public void PrintsTheYearThatSavedTheFile()
        {
            byte[] binary = { 0, 1, 2, 0xFF, 0xFE, 7 };
            byte[] text = Encoding.Unicode.GetBytes("Format: 2018");
            // Layout: 6 binary bytes, then 24 bytes of UTF-16 text (12 characters), then the same
            // 6 bytes again, 36 bytes in all.
            byte[] file = new byte[binary.Length * 2 + text.Length];
            binary.CopyTo(file, 0);
            text.CopyTo(file, binary.Length);
            binary.CopyTo(file, binary.Length + text.Length);

            Assert.Equal("2018" + Environment.NewLine, Run(file));
            Assert.Equal(Environment.NewLine, Run(binary));
        }
    }
}
