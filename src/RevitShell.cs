/*
 * Launches Revit by handing the path of Revit.exe under a product's install location to the
 * operating system, and defines the StartType choices that AddInManager.StartRevit switches on.
 */
using System.Diagnostics;
using System.IO;

namespace RevitVersion
{
    /// <summary>
    /// 描述Revit启动方式
    /// </summary>
    public enum StartType
    {
        /// <summary>
        /// The Description attributes carry the display label of each choice.
        /// </summary>
        [System.ComponentModel.Description("启动")]
        Start,
        [System.ComponentModel.Description("启动（常驻）")]
        StartAuto,
        [System.ComponentModel.Description("附加")]
        Attach,
        [System.ComponentModel.Description("取消")]
        Cancel 
    }

    public class RevitShell
    {
        public static void Start(string path)
        {
            Process.Start(path);
        }

        /// <summary>
        /// 启动Revit程序
        /// </summary>
        public static void Start(Autodesk.RevitAddIns.RevitProduct revitProduct)
        {
            string installLocation = revitProduct.InstallLocation;
            string exePath = Path.Combine(installLocation, "Revit.exe");
            Start(exePath);
        }
    }
}
