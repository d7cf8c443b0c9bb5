/*
 * Loads string resources and embedded resources from an assembly, naming them by a namespace
 * prefix. The constructors default to the entry assembly and to the namespace of the first open
 * form. One ResourceManager is built for the namespace itself, while the named overloads build a
 * new manager for "namespace.resource". Stream lookups join names with dots into a manifest
 * resource name, and GetResourceString reads that stream to the end as text.
 */
using System;
using System.Text;
using System.Reflection;
using System.Resources;
using System.IO;

namespace ZenraTra.Forms
{
    public class ResHelper
    {
        private string sNamespace = null;
        private ResourceManager rm = null;
        private Assembly asm = null;
        public ResHelper(Assembly asm,  string sNamespace)
        {
            this.sNamespace = sNamespace;
            this.asm = asm;
            rm = new ResourceManager(sNamespace ?? "", asm);
        }
        public ResHelper(string sNamespace) : 
            this(System.Reflection.Assembly.GetEntryAssembly(), sNamespace) 
        { }

        public ResHelper() : this(DefaultNamespace()) { }

        /// <summary>
        /// Takes the namespace of the first form in Application.OpenForms, or returns null when no
        /// forms are open; in that case the constructor passes "" to ResourceManager.
        /// </summary>
        public static string DefaultNamespace()
        {
            string sNamespace = null;
            foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms)
            {
                Type t = f.GetType();
                sNamespace = t.Namespace;
                break;
            }
            return sNamespace;
        }

        private string ResourceName(string sRes)
        {
            // For example, namespace "App.UI" and sRes "Strings" give "App.UI.Strings".
            StringBuilder sb = new StringBuilder(sNamespace);
            sb.Append('.');
            sb.Append(sRes);
            return sb.ToString();
        }
        public string StringResource(string sRes, string sKey)
        {
            string sResName = ResourceName(sRes);
            ResourceManager rm = new ResourceManager(sResName, asm);
            return StringResource(rm, sKey);
        }

        public string StringResource(string skey)
        {
            return StringResource(rm, skey);
        }
        public static string StringResource(ResourceManager rmx, string skey)
        {
            try
            {
                return rmx.GetString(skey);
            }
            catch (Exception e)
            {
                // The key and the original message go into the new exception, and the original is
                // kept as its inner exception.
                string sMsg = string.Format("Failed to load string named '{0}'({1})", skey, e.Message);
                throw new ApplicationException(sMsg, e);
            }
        }

        // Use for an XML or text file - obttains the stream; remmmber to close it when finished !
        public Stream GetResourceStream(string sRes)
        {
            string sResName = ResourceName(sRes);
            // GetManifestResourceStream returns null when the assembly has no resource with this
            // name.
            return asm.GetManifestResourceStream(sResName);
        }

        public Stream GetResourceStream(string sResName, string sDirName)
        {
            // For example, sDirName "Data" and sResName "Config.xml" give "Data.Config.xml", which
            // ResourceName then prefixes with the namespace to make "App.UI.Data.Config.xml".
            StringBuilder sb = new StringBuilder(sDirName);
            sb.Append(".");
            sb.Append(sResName);
            return GetResourceStream(sb.ToString());
        }
        public string GetResourceString(string sResName)
        {
            string sRezXml = null;
            using (Stream str = GetResourceStream(sResName))
            {
                using (StreamReader sr = new StreamReader(str))
                    sRezXml = sr.ReadToEnd();
            }
            return sRezXml;
        }
    }
}
