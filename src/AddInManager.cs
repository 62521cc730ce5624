/*
 * Registers a Revit add-in by writing a .addin manifest into the current user's add-in folder for
 * the product chosen by VersionManager, removes such manifests again, and launches Revit. Start
 * attaches the manifest, launches Revit, then records a cancel flag in a per-assembly config file.
 * A later call to CheckCancelAddin reads that flag, deletes the named manifest from the current
 * user folder and empties the config file, so the add-in is loaded for that one launch. StartAuto
 * skips the flag so the manifest stays, and Cancel removes the manifest from both the user and
 * all-users folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.RevitAddIns;

namespace RevitVersion
{
    public class AddInManager
    {
        /// <summary>
        /// Marker for the first line of the config file; only a first line that equals it after
        /// trimming makes GetCancelAddinName return the second line.
        /// </summary>
        private const string CancelFlag = "0";

        /// <summary>
        /// Clears the named manifest from both the current-user and all-users add-in folders of the
        /// product.
        /// </summary>
        public static void ClearFile(RevitProduct product, string addInFileName) {
            string userAddInFolder = product.CurrentUserAddInFolder;
            string allUsersAddInFolder = product.AllUsersAddInFolder;

            List<string> folders = new List<string>() { userAddInFolder, allUsersAddInFolder };

            ClearFile(folders, addInFileName); 
        }

        /// <summary>
        /// 删除掉所有指定文件夹下的.addin配置文件
        /// </summary>
        public static void ClearFile(List<string> useFolders, string addInFileName) {

            string addInFile = $"{addInFileName}.addin";

            foreach (var folder in useFolders) {
                // Null or blank folder entries are skipped, so a missing folder path does not stop
                // the other folders from being cleared.
                if (!string.IsNullOrWhiteSpace(folder)) {
                    string addInFilePath = Path.Combine(folder, addInFile);
                    if (File.Exists(addInFilePath)) {
                        try {
                            // Delete failures are swallowed, so a locked or protected manifest is
                            // silently left in place.
                            File.Delete(addInFilePath);
                        }
                        catch {

                        }
                        
                    }
                }
            }
        }


        /// <summary>
        /// 向.addin文件中写入addin标记内容
        /// </summary>
        public static void AddFile(RevitProduct product, string addInFileName, string addInContent) {
            AddFile(product.CurrentUserAddInFolder, addInFileName, addInContent); 
        }

        /// <summary>
        /// 向.addin文件中写入addin标记内容
        /// </summary>
        public static void AddFile(string userAddInFolder, string addInFileName, string addInContent) {
            // Removes any earlier manifest of that name first; the writer below also opens with
            // append set to false, so content never accumulates.
            ClearFile(new List<string>() { userAddInFolder }, addInFileName);

            string addInFile = $"{addInFileName}.addin";

            string addInFilePath = Path.Combine(userAddInFolder, addInFile);


           
            using (StreamWriter sw = new StreamWriter(addInFilePath, false, System.Text.Encoding.UTF8)) {
                // Null or empty content still leaves an empty .addin file behind.
                if (!string.IsNullOrEmpty(addInContent)) {
                    sw.Write(addInContent);
                }
            }

        }


        /// <summary>
        /// 写文件
        /// </summary>
        public static void AddFile(RevitProduct product, string addInFileName, RevitAddInApplication application) {
            AddFile(product.CurrentUserAddInFolder, addInFileName, application);
        }

        /// <summary>
        /// 写文件
        /// </summary>
        public static void AddFile(string userAddInFolder, string addInFileName, RevitAddInApplication application) {
            // Same clear-then-write order as the text overload, but the manifest is built through
            // the RevitAddInManifest API and holds exactly this one application.
            ClearFile(new List<string>() { userAddInFolder }, addInFileName);

            string addInFile = $"{addInFileName}.addin";

            string addInFilePath = Path.Combine(userAddInFolder, addInFile);

            RevitAddInManifest addinManifest = new RevitAddInManifest();
            addinManifest.AddInApplications.Add(application);
            addinManifest.SaveAs(addInFilePath);
        }

        /// <summary>
        /// 获取当前的Revit产品版本
        /// </summary>
        public static RevitProduct GetCurrentProduct() {
            // Returns null when Current is null; Product itself is null when no installed Revit
            // matches.
            return VersionManager.Current?.Product;
        }


        /// <summary>
        /// 获取所有用户的AddInFolder文件夹
        /// </summary>
        public static string GetAllUsersAddInFolder(Version version) {
            // The version text "Revit2017" loses its prefix, giving
            // CommonApplicationData\Autodesk\Revit\AddIns\2017.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Autodesk\\Revit\\AddIns", version.ToString().Replace("Revit", ""));
        }


        /// <summary>
        /// 获取当前用户的AddInFolder文件夹
        /// </summary>
        public static string GetCurrentUserAddInFolder(Version version) {
            // Same layout as the all-users folder, but under the current user's roaming
            // ApplicationData.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Autodesk\\Revit\\AddIns", version.ToString().Replace("Revit", ""));
        }

        /// <summary>
        /// 获取配置文件路径
        /// </summary>
        private static string GetFilePath() {
            string localApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);


            // The folder name is the MD5 of this assembly's path read as a Guid, which works
            // because MD5 yields 16 bytes. Copies loaded from different paths keep separate config
            // files, and the same path always maps to the same folder.
            var thisDllPath = typeof(AddInManager).Assembly.Location;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(thisDllPath);
            using var md5 = System.Security.Cryptography.MD5.Create();
            var guid = new Guid(md5.ComputeHash(bytes));




            string fileName = "AddInManagerConfig.txt";
            string folder = Path.Combine(localApplicationData, guid.ToString());
            string path = Path.Combine(folder, fileName);

            // The folder and an empty file are created on demand, so the read and write calls
            // never meet a missing file.
            if (Directory.Exists(folder) == false) {
                Directory.CreateDirectory(folder); 
            }

            if (File.Exists(path) == false) {
                File.WriteAllText(path, "");
            }

            return path;
        }

        /// <summary>
        /// 设置取消的标记，下次Revit启动的时候，不再加载.adidin文件
        /// </summary>
        private static void SetCancelFlag(string addinName) {
            string configFilePath = GetFilePath();
            // Overwrites the whole file, with the flag on line one and the add-in name on line
            // two, so only one pending cancel is kept.
            File.WriteAllLines(configFilePath, new string[] { CancelFlag, addinName });
        }

        /// <summary>
        ///  获取取消的标记，如果有配置取消的标记，能读取到名字
        /// </summary>
        private static string GetCancelAddinName() {
            string configFilePath = GetFilePath();

            var lines = File.ReadAllLines(configFilePath);

            // Each early return means no cancel is pending: an empty file, a blank first line, a
            // first line other than the flag, or no second line. For example, lines "0" and "Demo"
            // yield "Demo".
            if (lines.Length == 0) {
                return null; 
            }

            var line1 = lines[0];
            if (string.IsNullOrWhiteSpace(line1))
                return null;

            if (line1.Trim() != CancelFlag) {
                return null;
            }

            if (lines.Length > 1) {
                return lines[1];
            }

            return null;
        }

        /// <summary>
        /// 检查读取是否有取消加载.addin配置文件的标记，如果有，就删除配置文件
        /// </summary>
        public static void CheckCancelAddin() {
            string cancelAddinName = GetCancelAddinName();

            if (string.IsNullOrWhiteSpace(cancelAddinName)) {
                return;
            }


            // Only the current-user folder is cleared here, matching where Attach writes.
            var userAddInFolder = GetCurrentUserAddInFolder(VersionManager.Current.Version);

            ClearFile(new List<string>() { userAddInFolder }, cancelAddinName);


            string configFilePath = GetFilePath();
            // Emptying the config afterwards keeps the same cancel from being applied again.
            File.WriteAllText(configFilePath, "");
        }

         
        /// <summary>
        /// 启动Revit
        /// </summary>
        public static void Start(RevitAddInApplication application) {
            // The manifest must exist before Revit launches, because Revit reads its add-in
            // folders at startup. The flag is set afterwards so that the next CheckCancelAddin
            // removes the manifest.
            Attach(application);
            RevitShell.Start(VersionManager.Current.Product);
            SetCancelFlag(application.Name); 
        }

        /// <summary>
        /// 启动Revit，常驻内存
        /// </summary>
        public static void StartAuto(RevitAddInApplication application) {
            Attach(application);
            RevitShell.Start(VersionManager.Current.Product);
        }


        /// <summary>
        /// 注册程序
        /// </summary>
        public static void Attach(RevitAddInApplication application) {
            // The manifest file is named after application.Name, which Cancel and the cancel flag
            // also use to find it.
            AddFile(VersionManager.Current.Product, application.Name, application);
        }

        /// <summary>
        /// 注销程序
        /// </summary>
        public static void Cancel(RevitAddInApplication application) {
            ClearFile(VersionManager.Current.Product, application.Name);

        }

        /// <summary>
        /// 启动Revit，先插入Addins文件夹，然后启动Revit
        /// </summary>
        public static void StartRevit(StartType type, RevitAddInApplication application)
        {
            // Values not listed fall to default and do nothing.
            switch (type)
            {
                case StartType.Start:
                    AddInManager.Start(application);
                    break;
                case StartType.StartAuto:
                    AddInManager.StartAuto(application);
                    break;
                case StartType.Cancel:
                    AddInManager.Cancel(application);
                    break;
                case StartType.Attach:
                    AddInManager.Attach(application);
                    break;
                default:
                    break;
            }
        } 
    }
}
