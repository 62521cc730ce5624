/*
 * Picks the Revit product this program targets: one shared VersionManager fixes the version at
 * Revit2017 and lazily looks up the matching installed product.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.RevitAddIns;

namespace RevitVersion
{

    public enum Version
    {
        /// <summary>
        /// Each value equals its year number.
        /// </summary>
        Revit2014 = 2014,
        Revit2015 = 2015,
        Revit2016 = 2016,
        Revit2017 = 2017,
        Revit2018 = 2018
    }

    public class VersionManager
    { 
        static VersionManager()
        {
            Current = new VersionManager();
        }

        public static VersionManager Current
        {
            get;
            private set;
        }

        // 版本号
        public Version Version
        {
            get
            {
                // A fixed value; GetCurrentUserAddInFolder turns it into the folder name "2017".
                return Version.Revit2017;
            }
        }

        public static List<RevitProduct> GetRevitProducts()
        {
            return RevitProductUtility.GetAllInstalledRevitProducts();
        }

        // 产品
        public RevitProduct Product
        {
            get
            {
                // Only a found product is cached; while none matches, every access repeats the
                // installed-product scan and returns null.
                if (m_Product == null)
                {
                    var revitProducts = GetRevitProducts();
                    m_Product = revitProducts.FirstOrDefault(p => p.Version.ToString() == Version.ToString());
                }

                return m_Product;
            }
        }


        private RevitProduct m_Product;
    }
}
