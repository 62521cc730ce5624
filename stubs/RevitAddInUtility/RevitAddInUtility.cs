// Stand-in for Revit's add-in utility library (namespace Autodesk.RevitAddIns), which ships only
// with Revit. It holds just the members that RevitVersion calls: it finds Revit installs under
// the folder that the environment variable ProgramFiles names, and writes .addin manifests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Autodesk.RevitAddIns
{
    /// <summary>
    /// One application entry of an .addin manifest.
    /// </summary>
    public class RevitAddInApplication
    {
        /// <summary>
        /// Makes an entry from its name, assembly path, add-in id, full class name and vendor id.
        /// </summary>
        public RevitAddInApplication(string name, string assembly, Guid addInId, string fullClassName, string vendorId)
        {
            Name = name;
            Assembly = assembly;
            AddInId = addInId;
            FullClassName = fullClassName;
            VendorId = vendorId;
        }

        /// <summary>
        /// The add-in's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The path of the add-in's assembly.
        /// </summary>
        public string Assembly { get; set; }

        /// <summary>
        /// The add-in's id.
        /// </summary>
        public Guid AddInId { get; set; }

        /// <summary>
        /// The full name of the add-in's application class.
        /// </summary>
        public string FullClassName { get; set; }

        /// <summary>
        /// The add-in vendor's id.
        /// </summary>
        public string VendorId { get; set; }
    }

    /// <summary>
    /// An .addin manifest: the applications it registers.
    /// </summary>
    public class RevitAddInManifest
    {
        /// <summary>
        /// The application entries of this manifest.
        /// </summary>
        public List<RevitAddInApplication> AddInApplications { get; } = new List<RevitAddInApplication>();

        /// <summary>
        /// Writes the manifest as XML to the given path.
        /// </summary>
        public void SaveAs(string path)
        {
            XElement root = new XElement("RevitAddIns");
            foreach (RevitAddInApplication application in AddInApplications)
            {
                root.Add(new XElement("AddIn", new XAttribute("Type", "Application"),
                    new XElement("Name", application.Name),
                    new XElement("Assembly", application.Assembly),
                    new XElement("AddInId", application.AddInId),
                    new XElement("FullClassName", application.FullClassName),
                    new XElement("VendorId", application.VendorId)));
            }
            new XDocument(root).Save(path);
        }
    }

    /// <summary>
    /// One installed Revit release.
    /// </summary>
    public class RevitProduct
    {
        /// <summary>
        /// Describes the release of the given year, installed in the given folder.
        /// </summary>
        public RevitProduct(int year, string installLocation)
        {
            Version = "Revit" + year;
            InstallLocation = installLocation;
            CurrentUserAddInFolder = AddInFolder(Environment.SpecialFolder.ApplicationData, year);
            AllUsersAddInFolder = AddInFolder(Environment.SpecialFolder.CommonApplicationData, year);
        }

        /// <summary>
        /// The release, as "Revit" and its year.
        /// </summary>
        public string Version { get; }

        /// <summary>
        /// The folder that holds Revit.exe.
        /// </summary>
        public string InstallLocation { get; }

        /// <summary>
        /// The current user's add-in folder of this release.
        /// </summary>
        public string CurrentUserAddInFolder { get; }

        /// <summary>
        /// The add-in folder of this release shared by all users.
        /// </summary>
        public string AllUsersAddInFolder { get; }

        private static string AddInFolder(Environment.SpecialFolder root, int year)
        {
            return Path.Combine(Environment.GetFolderPath(root), "Autodesk\\Revit\\AddIns", year.ToString());
        }
    }

    /// <summary>
    /// Finds the Revit releases installed on this machine.
    /// </summary>
    public static class RevitProductUtility
    {
        /// <summary>
        /// Each folder "Revit NNNN" holding Revit.exe under Autodesk in the ProgramFiles folder.
        /// </summary>
        public static List<RevitProduct> GetAllInstalledRevitProducts()
        {
            List<RevitProduct> products = new List<RevitProduct>();
            string programFiles = Environment.GetEnvironmentVariable("ProgramFiles");
            string autodesk = string.IsNullOrEmpty(programFiles) ? null : Path.Combine(programFiles, "Autodesk");
            if (!Directory.Exists(autodesk))
            {
                return products;
            }

            foreach (string folder in Directory.GetDirectories(autodesk, "Revit ????"))
            {
                int year;
                if (int.TryParse(Path.GetFileName(folder).Substring(6), out year) && File.Exists(Path.Combine(folder, "Revit.exe")))
                {
                    RevitProduct product = new RevitProduct(year, folder);
                    Directory.CreateDirectory(product.CurrentUserAddInFolder);
                    products.Add(product);
                }
            }
            return products;
        }
    }
}
