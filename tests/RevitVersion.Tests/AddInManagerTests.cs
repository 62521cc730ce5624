/*
 * Checks how AddInManager registers add-ins for the Revit 2017 product found in the folders under
 * stubs/ProgramFiles. A Start registration lasts only until the next CheckCancelAddin, while
 * StartAuto ones stay and Cancel removes what Attach wrote. AddFile and ClearFile write and delete
 * manifests. The static constructor redirects the per-user folders and ProgramFiles once for the
 * whole process, before any test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.RevitAddIns;
using Xunit;

// The tests share one Revit product, one add-in folder and one config file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RevitVersion.Tests
{
    public class AddInManagerTests
    {
        static AddInManagerTests()
        {
            // A fresh GUID folder for each run keeps manifests from earlier runs out; on Unix,
            // .NET takes the per-user ApplicationData folder from XDG_CONFIG_HOME, so the add-in
            // folders land here.
            string home = Path.Combine(Path.GetTempPath(), "RevitVersion.Tests", Guid.NewGuid().ToString());
            foreach (string name in new[] { "XDG_CONFIG_HOME", "XDG_DATA_HOME" })
            {
                string folder = Directory.CreateDirectory(Path.Combine(home, name)).FullName;
                Environment.SetEnvironmentVariable(name, folder);
            }

            DirectoryInfo root = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test output folder to the repository root; without a
            // stubs/ProgramFiles above it, root becomes null and the type initializer fails.
            while (!Directory.Exists(Path.Combine(root.FullName, "stubs", "ProgramFiles")))
            {
                root = root.Parent;
            }
            Environment.SetEnvironmentVariable("ProgramFiles", Path.Combine(root.FullName, "stubs", "ProgramFiles"));
        }

        private static RevitAddInApplication Application(string name)
        {
            return new RevitAddInApplication(name, "/addins/" + name + ".dll", Guid.NewGuid(), name + ".App", "Tests");
        }

        private static string Manifest(string name)
        {
            return Path.Combine(AddInManager.GetCurrentUserAddInFolder(Version.Revit2017), name + ".addin");
        }

        [Fact]
        public void StartRegistersForOneSession()
        {
            AddInManager.StartRevit(StartType.Start, Application("OneSession"));
            Assert.Contains("<FullClassName>OneSession.App</FullClassName>", File.ReadAllText(Manifest("OneSession")));

            AddInManager.CheckCancelAddin();
            Assert.False(File.Exists(Manifest("OneSession")));

            // The flag is cleared: a later registration of the same name stays.
            AddInManager.StartRevit(StartType.Attach, Application("OneSession"));
            AddInManager.CheckCancelAddin();
            Assert.True(File.Exists(Manifest("OneSession")));
        }

        [Fact]
        public void StartAutoRegistersForGood()
        {
            // Unlike Start, a StartAuto manifest survives CheckCancelAddin.
            AddInManager.StartRevit(StartType.StartAuto, Application("ForGood"));
            AddInManager.CheckCancelAddin();
            Assert.True(File.Exists(Manifest("ForGood")));
        }

        [Fact]
        public void CancelRemovesWhatAttachWrote()
        {
            AddInManager.StartRevit(StartType.Attach, Application("Attached"));
            Assert.True(File.Exists(Manifest("Attached")));

            AddInManager.StartRevit(StartType.Cancel, Application("Attached"));
            Assert.False(File.Exists(Manifest("Attached")));
        }

        [Fact]
        public void AddFileReplacesAndClearFileSkipsBlankFolders()
        {
            RevitProduct product = AddInManager.GetCurrentProduct();
            Assert.Equal(AddInManager.GetAllUsersAddInFolder(Version.Revit2017), product.AllUsersAddInFolder);

            AddInManager.AddFile(product, "Text", "<RevitAddIns>first</RevitAddIns>");
            // A second AddFile with the same name overwrites the first content rather than
            // appending to it.
            AddInManager.AddFile(product, "Text", "<RevitAddIns/>");
            Assert.Equal("<RevitAddIns/>", File.ReadAllText(Manifest("Text")));

            // The blank entry is skipped without error, and the file in the real folder is
            // deleted.
            AddInManager.ClearFile(new List<string> { " ", product.CurrentUserAddInFolder }, "Text");
            Assert.False(File.Exists(Manifest("Text")));
        }
    }
}
