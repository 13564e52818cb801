/*
 * Attribute for fields that carries the alternative names passed to its constructor.
 */
using System;

namespace Belrera.DMSIntegration.WebServices.LanromexEurope
{
    [AttributeUsage(AttributeTargets.Field)]
    public class AliasAttribute : Attribute
    {
        public readonly string[] Names;

        public AliasAttribute(params string[] names)
        {
            Names = names;
        }
    }
}
