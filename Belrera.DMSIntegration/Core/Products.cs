using System.Collections.Generic;
using Belrera.Common;

namespace Belrera.DMSIntegration.Core
{
    public sealed class Products
    {
        public const string MicrocatEPCChrysler = "Microcat EPC Chrysler";
        public const string MicrocatEPCLanromexAsiaPacific = "Microcat EPC Lanromex Asia Pacific";
        public const string MicrocatEPCLanromexEurope = "Microcat EPC Lanromex Europe";
        public const string MicrocatEPCLanromexNorthAmerica = "Microcat EPC Lanromex North America";
        public const string MicrocatEPCHyundai = "Microcat EPC Hyundai";
        public const string MicrocatEPCGenesis = "Microcat EPC Genesis";
        public const string MicrocatEPCKia = "Microcat EPC Kia";
        public const string MicrocatEPCLandRover = "Microcat EPC Land Rover";
        public const string MicrocatEPCToyota = "Microcat EPC Toyota";
        public const string MicrocatEPCToyotaAsiaPacific = "Microcat EPC Toyota Asia Pacific";
        public const string MicrocatEPCTMHU = "Microcat EPC TMHU";
        public const string SuperserviceMenusAllFranchises = "Superservice Menus All Franchises";
        public const string AutoPartsBridgeAllFranchises = "Auto PartsBridge All Franchises";
        public const string MicrocatEPCDaihatsu = "Microcat EPC Daihatsu";
        public const string MicrocatEPCHonda = "Microcat EPC Honda";
        public const string SuperserviceTriageAllFranchises = "Superservice Triage All Franchises";
        public const string MicrocatEPCLanromexCanada = "Microcat EPC Lanromex Canada";
        public const string MicrocatEPCNissan = "Microcat EPC Nissan, Infiniti or Datsun";

        /// <summary>
        /// Builds a new dictionary on every access, so callers may change the result without
        /// affecting anyone else. Code lookups are case-sensitive, and "TMC" and "TMCA" are
        /// separate keys.
        /// </summary>
        public static Dictionary<string, string> CodesAndProducts
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "APB", AutoPartsBridgeAllFranchises },
                    { "CHR", MicrocatEPCChrysler },
                    { "DMC", MicrocatEPCDaihatsu },
                    { "FAP", MicrocatEPCLanromexAsiaPacific },
                    { "FEU", MicrocatEPCLanromexEurope },
                    { "FNA", MicrocatEPCLanromexNorthAmerica },
                    { "FCA", MicrocatEPCLanromexCanada },
                    { "HYG", MicrocatEPCGenesis },
                    { "HOA", MicrocatEPCHonda },
                    { "HYW", MicrocatEPCHyundai },
                    { "KIA", MicrocatEPCKia },
                    { "LRE", MicrocatEPCLandRover },
                    { "NMC", MicrocatEPCNissan },
                    { "TMC", MicrocatEPCToyota },
                    { "TMCA", MicrocatEPCToyotaAsiaPacific },
                    { "TMHU", MicrocatEPCTMHU },
                    { "SSM", SuperserviceMenusAllFranchises },
                    { "SST", SuperserviceTriageAllFranchises }
                };
            }
        }

        /// <summary>
        /// Reads CodesAndProducts twice and builds two dictionaries. Both hold the same entries, so
        /// the array size always matches the number of values copied.
        /// </summary>
        public static string[] List
        {
            get
            {
                string[] list = new string[CodesAndProducts.Count];

                CodesAndProducts.Values.CopyTo(list, 0);

                return list;
            }
        }

        /// <summary>
        /// Case-insensitive reverse lookup from product name to code, for example "microcat epc
        /// kia" gives "KIA". A null name throws NullReferenceException. When nothing matches, it
        /// logs an error and returns "", so callers must check for an empty code.
        /// </summary>
        public static string GetFranchiseCode(string FranchiseName)
        {
            foreach (var item in CodesAndProducts)            
                if (item.Value.ToLower() == FranchiseName.ToLower())                
                    return item.Key;                
            
            Log.Error.Write(string.Format("Failed to find a Franchise Code for '{0}'.", FranchiseName));

            return "";
        }
    }
}
