/*
 * Prints the Revit year from the file named by the first argument, by decoding its bytes as UTF-16
 * text and matching a 20xx year after "Autodesk Revit " or "Format: "; an empty line is printed
 * when nothing matches.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace RevitVersion
{
    class Program
    {
        static void Main(string[] args)
        {
            string path = args[0];
            string pattern = @"((?<=Autodesk Revit )20\d{2})|((?<=Format: )20\d{2})";

            string revitVersion = string.Empty;

            using FileStream fsSource = new FileStream(path: path, FileMode.Open, FileAccess.Read);
            // Passes starting at byte offsets 0 to 19 decode text at both odd and even alignments
            // and shift the 2000-byte chunk boundaries.
            for (int i = 0; i < 20; i++)
            {
                byte[] bytes = new byte[2000];
                fsSource.Seek(i, SeekOrigin.Begin);
                int count;
                while ((count = fsSource.Read(bytes, 0, bytes.Length)) != 0)
                {
                    var text = System.Text.Encoding.Unicode.GetString(bytes, 0, count);
                    Regex regex = new Regex(pattern);

                    var match = regex.Match(text);

                    if (match.Success)
                    {
                        // Each match overwrites the last, so the year printed is the final one
                        // found.
                        revitVersion = match.ToString();
                    }

                }
            }

            Console.WriteLine(revitVersion);
        }
    }
}
