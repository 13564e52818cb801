/*
 * Names five broad world regions; Unknown is last, with value 4.
 */
namespace Belrera.Common.Locations
{
    public enum CountryRegion
    {
        AsiaPacific,
        Europe,
        NorthAmerica,
        MiddleEast,
        Unknown
    } ;
}
