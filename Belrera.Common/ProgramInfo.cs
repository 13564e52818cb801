using System;
using System.Reflection;
using System.Runtime.InteropServices;


namespace Belrera.Common
{
    /// <summary>
    /// Gets the program information from the Assembly Information not from the
    ///     Windows Environment.
    /// </summary>
    public static class ProgramInfo {

        internal static String AssemblyGuid {
            get {
                object[] attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(GuidAttribute), false);
                // An entry assembly without a GuidAttribute yields an empty string. Otherwise only
                // the first attribute's value is returned.
                if(attributes.Length == 0) {
                    return String.Empty;
                }
                return ((System.Runtime.InteropServices.GuidAttribute)attributes[0]).Value;
            }
        }

    }

}
