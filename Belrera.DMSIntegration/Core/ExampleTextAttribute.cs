using System;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Several attributes let one enum field carry a text per franchise plus an "ALL" fallback.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]  // multiuse attribute
    public class ExampleTextAttribute : Attribute
    {

        public const string AllFranchises = "ALL";

        string franchiseCode;
        string exampleText;

        /// <summary>
        /// Without a franchise code, the text applies to all franchises.
        /// </summary>
        public ExampleTextAttribute(string exampleText) : this(AllFranchises, exampleText)
        { }

        public ExampleTextAttribute(string franchiseCode, string exampleText)
        {
            this.franchiseCode = franchiseCode;
            this.exampleText = exampleText;
        }

        public string FranchiseCode
        {
            get { return this.franchiseCode; }
        }

        public string ExampleText
        {
            get { return this.exampleText; }
        }

        public static bool HasExampleText(Enum value)
        {
            bool hasExampleText = false;

            // gets the Enum as text string
            System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());

            // gets the enum type as Attribute 
            if (fi != null)
            {
                // try to get the associated attribute
                ExampleTextAttribute[] attributes = (ExampleTextAttribute[])fi.GetCustomAttributes(typeof(ExampleTextAttribute), false);
                if (attributes != null && attributes.Length > 0)
                    hasExampleText = true;
            }
            return hasExampleText;
        }

        public static string GetExampleText(Enum value, string franchiseCode)
        {
            string exampleText = null;

            // Gets the Enum as text string
            System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());

            // gets the enum type as Attribute 
            if (fi != null)
            {
                // try to get the associated attribute
                ExampleTextAttribute[] attributes = (ExampleTextAttribute[])fi.GetCustomAttributes(typeof(ExampleTextAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    // first look for exact match on franchise code
                    foreach (ExampleTextAttribute attr in attributes)
                    {
                        // An exact franchise match wins. If several attributes share that code,
                        // the last one in the array is kept.
                        if (attr.FranchiseCode == franchiseCode)
                            exampleText = attr.ExampleText;
                    }

                    // if an exact match was not found look for a blanket example text
                    if (exampleText == null)
                    {
                        foreach (ExampleTextAttribute attr in attributes)
                        {
                            if (attr.FranchiseCode == AllFranchises)
                                exampleText = attr.ExampleText;
                        }
                    }
                }
            }
            return exampleText;
        }

    }
}
