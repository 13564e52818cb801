/*
 * Declares five named style options as a plain enumeration.
 */
namespace Belrera.DMSIntegration.UI
{
    /// <summary>
    /// Members take values 0 to 4 in declaration order, so reordering them changes their values.
    /// </summary>
    public enum ApplicationStyle
    {
        Office2000,
        OfficeXP,
        Office2003,
        VS2005,
        Office2007
    }
}
