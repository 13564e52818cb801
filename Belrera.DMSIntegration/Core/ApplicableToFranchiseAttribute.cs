using System;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Marks an enum member as offered only for the given franchise. Several attributes let one
    /// member apply to several franchises.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class ApplicableToFranchiseAttribute : Attribute
    {
        string franchiseCode;

        public ApplicableToFranchiseAttribute(string franchiseCode)
        {
            this.franchiseCode = franchiseCode;
        }

        public string FranchiseCode
        {
            get { return this.franchiseCode; }
        }

        /// <summary>
        /// True when the member carries an attribute for this franchise code. A member without the
        /// attribute applies to no franchise.
        /// </summary>
        public static bool IsApplicableToFranchise(Enum value, string franchiseCode)
        {
            // Gets the Enum as text string
            System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi != null)
            {
                foreach (ApplicableToFranchiseAttribute attr in fi.GetCustomAttributes(typeof(ApplicableToFranchiseAttribute), false))
                {
                    if (attr.FranchiseCode == franchiseCode)
                        return true;
                }
            }
            return false;
        }
    }
}
