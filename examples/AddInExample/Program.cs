/*
 * Registers the add-in assembly named on the command line with AddInManager under the given start
 * type, then prints each .addin manifest in the current product's per-user folder.
 */
using System;
using System.IO;
using Autodesk.RevitAddIns;

namespace RevitVersion.AddInExample
{
    class Program
    {
        static void Main(string[] args)
        {
            // A tool that debugs an add-in first removes what its last one-session start registered.
            AddInManager.CheckCancelAddin();

            // args[0] must match a StartType name exactly, or Enum.Parse throws.
            StartType type = (StartType)Enum.Parse(typeof(StartType), args[0]);
            string name = args[1];
            RevitAddInApplication application = new RevitAddInApplication(name, Path.GetFullPath(name + ".dll"),
                Guid.NewGuid(), name + ".App", "Example");
            AddInManager.StartRevit(type, application);

            foreach (string file in Directory.GetFiles(AddInManager.GetCurrentProduct().CurrentUserAddInFolder, "*.addin"))
            {
                Console.WriteLine(Path.GetFileName(file));
            }
        }
    }
}
