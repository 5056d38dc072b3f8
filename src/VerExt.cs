/*
 * Reads version details of an assembly and parses and compares dotted version strings. Ver
 * recomputes Product, V and BuildTime from the assembly of the type assigned to SrcType. VerExt
 * extracts the first three numeric parts of a string and orders two strings by them.
 */
using System;
using System.IO;
using System.Reflection;

namespace Install.Core.Common
{
    public class Ver
    {
        private Type srcType;

        public string Product { get; private set; }

        public string V { get; private set; }

        public string BuildTime { get; private set; }

        public Ver()
        {

        }

        /// <summary>
        /// Each assignment recomputes all three properties together; until SrcType is set they stay
        /// null.
        /// </summary>
        public Type SrcType
        {
            get { return srcType; }
            set
            {
                srcType = value;
                update();
            }
        }

        private void update()
        {
            Assembly asm = Assembly.GetAssembly(SrcType);
            AssemblyProductAttribute apa = (AssemblyProductAttribute)//by test it could be null
                Attribute.GetCustomAttribute(asm, typeof(AssemblyProductAttribute));
            Version v = asm.GetName().Version;
            string s = string.Format("v{0}.{1}.{2}", v.Major, v.Minor, v.Build);
            string p = asm.Location;
            string d;
            // Location is empty for assemblies loaded from bytes, which leaves BuildTime empty and
            // makes ToString drop the " at" part.
            if (!string.IsNullOrEmpty(p))
            {
                d = File.GetLastWriteTime(p).ToString("yyyyMMdd");
            }
            else
            {
                d = "";
            }
            Product = apa?.Product;
            V = s;
            BuildTime = d;
        }


        public override string ToString()
        {
            if (!string.IsNullOrEmpty(BuildTime))
            {
                return Product + " " + V + " at " + BuildTime;
            }
            else
            {
                return Product + " " + V;
            }
        }
    }

    public static class VerExt
    {
        public static int[] String2Version(string version)
        {
            int[] version3 = new int[3];
            System.Text.RegularExpressions.Regex reg1 = new System.Text.RegularExpressions.Regex("(\\d+)\\.(\\d+)\\.(\\d+)");
            System.Text.RegularExpressions.Match mt = reg1.Match(version);
            if (mt.Success)
            {
                version3[0] = int.Parse(mt.Groups[1].Value);
                version3[1] = int.Parse(mt.Groups[2].Value);
                version3[2] = int.Parse(mt.Groups[3].Value);
                return version3;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns -1, 0 or 1, comparing part by part numerically: "1.10.0" against "1.9.5" returns
        /// 1 at the second part. An unparseable string ranks below any parseable one, and two
        /// unparseable strings are equal.
        /// </summary>
        public static int VersionCompare(string version1, string version2)
        {
            int[] ver1 = String2Version(version1);
            int[] ver2 = String2Version(version2);
            if (ver1 == null && ver2 == null) return 0;
            if (ver1 == null && ver2 != null) return -1;
            if (ver1 != null && ver2 == null) return 1;
            for (int i = 0; i < 3; i++)
            {
                if (ver1[i] < ver2[i]) return -1;
                else if (ver1[i] > ver2[i]) return 1;
            }
            return 0;
        }
    }
}
