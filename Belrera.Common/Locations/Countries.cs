/*
 * Lists countries and territories as an int enum, tagging each member with an attribute that holds
 * an integer, an English display name and a two-letter code. No member sets a value, so each
 * member's number is its position: AFGHANISTAN is 0, the roughly alphabetical run ends with
 * ZIMBABWE at 240, and UNKNOWN, CanaryIslands, EastTimor and IvoryCoast follow at 241 to 244. Only
 * CANADA, MEXICO and UNITEDSTATES give the attribute an integer other than -1. The display name
 * and code exist only as attribute metadata, so code that needs them reads the attribute by
 * reflection rather than from the value.
 */
namespace Belrera.Common.Locations 
{
    /// <summary>
    /// The 245 members run from 0 to 244 with no gaps. Inserting, removing or reordering a member
    /// shifts every later value, which changes the meaning of any integer already stored, cast or
    /// sent elsewhere. Renaming a member changes ToString output and anything parsed by name.
    /// Adding new members at the end leaves existing values unchanged.
    /// </summary>
    public enum Countries
    {
        /// <summary>
        /// AFGHANISTAN is 0. That makes it the value of default(Countries) and of any Countries
        /// field never assigned, so an unset country reads as AFGHANISTAN, not UNKNOWN (241).
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Afghanistan", "AF")]
        AFGHANISTAN,
        /// <summary>
        /// The display string keeps the Å while the member name is plain ALANDISLANDS. Matching
        /// user-typed text against member names and against display names can therefore give
        /// different results for the same input.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Åland Islands", "AX")]
        ALANDISLANDS,
        [LexiconDescriptionAttributeForLocation(-1, "Albania", "AL")]
        ALBANIA,
        [LexiconDescriptionAttributeForLocation(-1, "Algeria", "DZ")]
        ALGERIA,
        [LexiconDescriptionAttributeForLocation(-1, "American Samoa", "AS")]
        AMERICANSAMOA,
        [LexiconDescriptionAttributeForLocation(-1, "Andorra", "AD")]
        ANDORRA,
        [LexiconDescriptionAttributeForLocation(-1, "Angola", "AO")]
        ANGOLA,
        [LexiconDescriptionAttributeForLocation(-1, "Anguilla", "AI")]
        ANGUILLA,
        [LexiconDescriptionAttributeForLocation(-1, "Antarctica", "AQ")]
        ANTARCTICA,
        /// <summary>
        /// Several member names join words with a lowercase "and", so ToString yields
        /// ANTIGUAandBARBUDA. Enum.Parse is case-sensitive unless its ignoreCase overload is used,
        /// so parsing "ANTIGUAANDBARBUDA" fails without it. The readable form, Antigua and Barbuda,
        /// exists only in the attribute string.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Antigua and Barbuda", "AG")]
        ANTIGUAandBARBUDA,
        [LexiconDescriptionAttributeForLocation(-1, "Argentina", "AR")]
        ARGENTINA,
        [LexiconDescriptionAttributeForLocation(-1, "Armenia", "AM")]
        ARMENIA,
        [LexiconDescriptionAttributeForLocation(-1, "Aruba", "AW")]
        ARUBA,
        [LexiconDescriptionAttributeForLocation(-1, "Australia", "AU")]
        AUSTRALIA,
        [LexiconDescriptionAttributeForLocation(-1, "Austria", "AT")]
        AUSTRIA,
        [LexiconDescriptionAttributeForLocation(-1, "Azerbaijan", "AZ")]
        AZERBAIJAN,
        [LexiconDescriptionAttributeForLocation(-1, "Bahamas", "BS")]
        BAHAMAS,
        [LexiconDescriptionAttributeForLocation(-1, "Bahrain", "BH")]
        BAHRAIN,
        [LexiconDescriptionAttributeForLocation(-1, "Bangladesh", "BD")]
        BANGLADESH,
        [LexiconDescriptionAttributeForLocation(-1, "Barbados", "BB")]
        BARBADOS,
        [LexiconDescriptionAttributeForLocation(-1, "Belarus", "BY")]
        BELARUS,
        [LexiconDescriptionAttributeForLocation(-1, "Belgium", "BE")]
        BELGIUM,
        [LexiconDescriptionAttributeForLocation(-1, "Belize", "BZ")]
        BELIZE,
        [LexiconDescriptionAttributeForLocation(-1, "Benin", "BJ")]
        BENIN,
        [LexiconDescriptionAttributeForLocation(-1, "Bermuda", "BM")]
        BERMUDA,
        [LexiconDescriptionAttributeForLocation(-1, "Bhutan", "BT")]
        BHUTAN,
        [LexiconDescriptionAttributeForLocation(-1, "Bolivia", "BO")]
        BOLIVIA,
        [LexiconDescriptionAttributeForLocation(-1, "Bosnia and Herzegovina", "BA")]
        BOSNIAandHERZEGOVINA,
        [LexiconDescriptionAttributeForLocation(-1, "Botswana", "BW")]
        BOTSWANA,
        [LexiconDescriptionAttributeForLocation(-1, "Bouvet Island", "BV")]
        BOUVETISLAND,
        [LexiconDescriptionAttributeForLocation(-1, "Brazil", "BR")]
        BRAZIL,
        /// <summary>
        /// The code IO doesn't begin with the name's first letter, and the same holds for KH on
        /// CAMBODIA and TD on CHAD. A member's code can't be derived from its name and has to be
        /// read from the attribute.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "British Indian Ocean Territory", "IO")]
        BRITISHINDIANOCEANTERRITORY,
        [LexiconDescriptionAttributeForLocation(-1, "Brunei Darussalam", "BN")]
        BRUNEIDARUSSALAM,
        [LexiconDescriptionAttributeForLocation(-1, "Bulgaria", "BG")]
        BULGARIA,
        [LexiconDescriptionAttributeForLocation(-1, "Burkina Faso", "BF")]
        BURKINAFASO,
        [LexiconDescriptionAttributeForLocation(-1, "Burundi", "BI")]
        BURUNDI,
        [LexiconDescriptionAttributeForLocation(-1, "Cambodia", "KH")]
        CAMBODIA,
        [LexiconDescriptionAttributeForLocation(-1, "Cameroon", "CM")]
        CAMEROON,
        /// <summary>
        /// CANADA, at value 38, is the first of only three members whose first attribute argument
        /// isn't -1; MEXICO and UNITEDSTATES are the others. Any filter on that argument being
        /// other than -1 selects exactly these three.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(2136, "Canada", "CA")]
        CANADA,
        [LexiconDescriptionAttributeForLocation(-1, "Cape VErde", "CV")]
        CAPEVERDE,
        [LexiconDescriptionAttributeForLocation(-1, "Cayman Islands", "KY")]
        CAYMANISLANDS,
        [LexiconDescriptionAttributeForLocation(-1, "Central African Republic", "CF")]
        CENTRALAFRICANREPUBLIC,
        [LexiconDescriptionAttributeForLocation(-1, "Chad", "TD")]
        CHAD, 
        [LexiconDescriptionAttributeForLocation(-1, "Chile", "CL")]
        CHILE,
        [LexiconDescriptionAttributeForLocation(-1, "China", "CN")]
        CHINA,
        [LexiconDescriptionAttributeForLocation(-1, "Christmas Island", "CX")]
        CHRISTMASISLAND,
        /// <summary>
        /// Parenthesised parts of display names, such as (Keeling) here and (DRC) below, are
        /// dropped or spelled out differently in member names. Display strings and member names
        /// can't be converted into each other mechanically.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Cocos (Keeling) Islands", "CC")]
        COCOSISLANDS,
        [LexiconDescriptionAttributeForLocation(-1, "Colombia", "CO")]
        COLOMBIA,
        [LexiconDescriptionAttributeForLocation(-1, "Comoros", "KM")]
        COMOROS,
        [LexiconDescriptionAttributeForLocation(-1, "Congo", "CG")]
        CONGO,
        [LexiconDescriptionAttributeForLocation(-1, "Congo (DRC)", "CD")]
        CONGOTHEDEMOCRATICREPUBLIC,
        [LexiconDescriptionAttributeForLocation(-1, "Cook Islands", "CK")]
        COOKISLANDS,
        [LexiconDescriptionAttributeForLocation(-1, "Costa Rica", "CR")]
        COSTARICA,
        /// <summary>
        /// COTEDIVOIRE (53) and IvoryCoast (244) both carry the code CI, so the code alone doesn't
        /// pick one member. Enum.GetValues returns values in ascending order. A search over it that
        /// stops at the first matching code returns COTEDIVOIRE, and one that keeps the last match
        /// returns IvoryCoast.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Côte d'Ivoire", "CI")]
        COTEDIVOIRE,
        [LexiconDescriptionAttributeForLocation(-1, "Croatia", "HR")]
        CROATIA,
        [LexiconDescriptionAttributeForLocation(-1, "Cuba", "CU")]
        CUBA,
        [LexiconDescriptionAttributeForLocation(-1, "Cyprus", "CY")]
        CYPRUS,
        [LexiconDescriptionAttributeForLocation(-1, "Czech Republic", "CZ")]
        CZECHREPUBLIC,
        [LexiconDescriptionAttributeForLocation(-1, "Denmark", "DK")]
        DENMARK,
        [LexiconDescriptionAttributeForLocation(-1, "Djibouti", "DJ")]
        DJIBOUTI,
        [LexiconDescriptionAttributeForLocation(-1, "Dominica", "DM")]
        DOMINICA,
        [LexiconDescriptionAttributeForLocation(-1, "Dominican Republic", "DO")]
        DOMINICANREPUBLIC,
        [LexiconDescriptionAttributeForLocation(-1, "Ecuador", "EC")]
        ECUADOR,
        [LexiconDescriptionAttributeForLocation(-1, "Egypt", "EG")]
        EGYPT,
        [LexiconDescriptionAttributeForLocation(-1, "El Salvador", "SV")]
        ELSALVADOR,
        [LexiconDescriptionAttributeForLocation(-1, "Equatorial Guinea", "GQ")]
        EQUATORIALGUINEA,
        [LexiconDescriptionAttributeForLocation(-1, "Eritrea", "ER")]
        ERITREA, 
        [LexiconDescriptionAttributeForLocation(-1, "Estonia", "EE")]
        ESTONIA,
        [LexiconDescriptionAttributeForLocation(-1, "Ethiopia", "ET")]
        ETHIOPIA,
        /// <summary>
        /// The display string carries two names, Falkland Islands (Malvinas), while the member name
        /// keeps only one. A text search for Malvinas matches the display string but not the member
        /// name.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Falkland Islands (Malvinas)", "FK")]
        FALKLANDISLANDS,
        [LexiconDescriptionAttributeForLocation(-1, "Faroe Islands", "FO")]
        FAROEISLANDS,
        [LexiconDescriptionAttributeForLocation(-1, "Fiji", "FJ")]
        FIJI,
        [LexiconDescriptionAttributeForLocation(-1, "Finland", "FI")]
        FINLAND,
        [LexiconDescriptionAttributeForLocation(-1, "France", "FR")]
        FRANCE,
        [LexiconDescriptionAttributeForLocation(-1, "French Guiana", "GF")]
        FRENCHGUIANA,
        [LexiconDescriptionAttributeForLocation(-1, "French Polynesia", "PF")]
        FRENCHPOLYNESIA,
        [LexiconDescriptionAttributeForLocation(-1, "French Southern Territories", "TF")]
        FRENCHSOUTHERNTERRITORIES,
        [LexiconDescriptionAttributeForLocation(-1, "Gabon", "GA")]
        GABON,
        [LexiconDescriptionAttributeForLocation(-1, "Gambia", "GM")]
        GAMBIA,
        [LexiconDescriptionAttributeForLocation(-1, "Georgia", "GE")]
        GEORGIA,
        /// <summary>
        /// GERMANY carries DE, so a list sorted by name isn't sorted by code. Ordering by code
        /// needs the attribute values, not the enum values.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Germany", "DE")]
        GERMANY,
        [LexiconDescriptionAttributeForLocation(-1, "Ghana", "GH")]
        GHANA,
        [LexiconDescriptionAttributeForLocation(-1, "Gibraltar", "GI")]
        GIBRALTAR,
        [LexiconDescriptionAttributeForLocation(-1, "Greece", "GR")]
        GREECE,
        [LexiconDescriptionAttributeForLocation(-1, "Greenland", "GL")]
        GREENLAND,
        [LexiconDescriptionAttributeForLocation(-1, "Grenada", "GD")]
        GRENADA,
        [LexiconDescriptionAttributeForLocation(-1, "Guadeloupe", "GP")]
        GUADELOUPE,
        [LexiconDescriptionAttributeForLocation(-1, "Guam", "GU")]
        GUAM,
        [LexiconDescriptionAttributeForLocation(-1, "Guatemala", "GT")]
        GUATEMALA,
        [LexiconDescriptionAttributeForLocation(-1, "Guinea", "GN")]
        GUINEA,
        [LexiconDescriptionAttributeForLocation(-1, "Guinea-Bissau", "GW")]
        GUINEABISSAU,
        [LexiconDescriptionAttributeForLocation(-1, "Guyana", "GY")]
        GUYANA, 
        [LexiconDescriptionAttributeForLocation(-1, "Haiti", "HT")]
        HAITI,
        /// <summary>
        /// The lowercase "and" also appears in SAINTKITTSandNEVIS, SAOTOMEandPRINCIPE,
        /// TRINIDADandTOBAGO, WALLISandFUTUNA and the other joined names. A lookup that uppercases
        /// its input before a case-sensitive Enum.Parse misses every one of them.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Heard Island and McDonald Islands", "HM")]
        HEARDISLANDandMCDONALDISLANDS,
        [LexiconDescriptionAttributeForLocation(-1, "Honduras", "HN")]
        HONDURAS,
        [LexiconDescriptionAttributeForLocation(-1, "Hong Kong", "HK")]
        HONGKONG,
        [LexiconDescriptionAttributeForLocation(-1, "Hungary", "HU")]
        HUNGARY, 
        [LexiconDescriptionAttributeForLocation(-1, "Iceland", "IS")]
        ICELAND,
        [LexiconDescriptionAttributeForLocation(-1, "India", "IN")]
        INDIA,
        [LexiconDescriptionAttributeForLocation(-1, "Indonesia", "ID")]
        INDONESIA,
        [LexiconDescriptionAttributeForLocation(-1, "Iran", "IR")]
        IRAN,
        [LexiconDescriptionAttributeForLocation(-1, "Iraq", "IQ")]
        IRAQ,
        [LexiconDescriptionAttributeForLocation(-1, "Ireland", "IE")]
        IRELAND,
        [LexiconDescriptionAttributeForLocation(-1, "Israel", "IL")]
        ISRAEL,
        [LexiconDescriptionAttributeForLocation(-1, "Italy", "IT")]
        ITALY,
        [LexiconDescriptionAttributeForLocation(-1, "Jamaica", "JM")]
        JAMAICA,
        [LexiconDescriptionAttributeForLocation(-1, "Japan", "JP")]
        JAPAN,
        [LexiconDescriptionAttributeForLocation(-1, "Jordan", "JO")]
        JORDAN,
        [LexiconDescriptionAttributeForLocation(-1, "Kazakhstan", "KZ")]
        KAZAKHSTAN,
        [LexiconDescriptionAttributeForLocation(-1, "Kenya", "KE")]
        KENYA, 
        [LexiconDescriptionAttributeForLocation(-1, "Kiribati", "KI")]
        KIRIBATI, 
        /// <summary>
        /// KOREANORTH (111) precedes KOREA (112), although KOREA comes first when member names are
        /// sorted. Here the order matches the display strings, Korea (North) before Korea (Republic
        /// of). The bare member name KOREA belongs to the KR entry.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Korea (North)", "KP")]
        KOREANORTH,
        [LexiconDescriptionAttributeForLocation(-1, "Korea (Republic of)", "KR")]
        KOREA,
        [LexiconDescriptionAttributeForLocation(-1, "Kuwait", "KW")]
        KUWAIT,
        [LexiconDescriptionAttributeForLocation(-1, "Kyrgyzstan", "KG")]
        KYRGYZSTAN,
        [LexiconDescriptionAttributeForLocation(-1, "Laos", "LA")]
        LAOS,
        [LexiconDescriptionAttributeForLocation(-1, "Latvia", "LV")]
        LATVIA,
        [LexiconDescriptionAttributeForLocation(-1, "Lebanon", "LB")]
        LEBANON,
        [LexiconDescriptionAttributeForLocation(-1, "Lesotho", "LS")]
        LESOTHO,
        [LexiconDescriptionAttributeForLocation(-1, "Liberia", "LR")]
        LIBERIA,
        [LexiconDescriptionAttributeForLocation(-1, "Libya", "LY")]
        LIBYA,
        [LexiconDescriptionAttributeForLocation(-1, "Liechtenstein", "LI")]
        LIECHTENSTEIN,
        [LexiconDescriptionAttributeForLocation(-1, "Lithuania", "LT")]
        LITHUANIA,
        [LexiconDescriptionAttributeForLocation(-1, "Luxembourg", "LU")]
        LUXEMBOURG,
        [LexiconDescriptionAttributeForLocation(-1, "Macao", "MO")]
        MACAO, 
        /// <summary>
        /// The display string begins with F.Y.R.O., yet the member sits among the M names after
        /// MACAO. Sorting members by display string would move it elsewhere, but only its declared
        /// position sets its value, 125.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "F.Y.R.O. Macedonia", "MK")]
        MACEDONIA, 
        [LexiconDescriptionAttributeForLocation(-1, "Madagascar", "MG")]
        MADAGASCAR,
        [LexiconDescriptionAttributeForLocation(-1, "Malawi", "MW")]
        MALAWI, 
        [LexiconDescriptionAttributeForLocation(-1, "Malaysia", "MY")]
        MALAYSIA, 
        [LexiconDescriptionAttributeForLocation(-1, "Maldives", "MV")]
        MALDIVES,
        [LexiconDescriptionAttributeForLocation(-1, "Mali", "ML")]
        MALI, 
        [LexiconDescriptionAttributeForLocation(-1, "Malta", "MT")]
        MALTA,
        [LexiconDescriptionAttributeForLocation(-1, "Marshall Islands", "MH")]
        MARSHALLISLANDS,
        [LexiconDescriptionAttributeForLocation(-1, "Martinique", "MQ")]
        MARTINIQUE,
        [LexiconDescriptionAttributeForLocation(-1, "Mauritania", "MR")]
        MAURITANIA,
        [LexiconDescriptionAttributeForLocation(-1, "Mauritius", "MU")]
        MAURITIUS,
        [LexiconDescriptionAttributeForLocation(-1, "Mayotte", "YT")]
        MAYOTTE,
        /// <summary>
        /// MEXICO is value 137 and carries 2137, one above CANADA's 2136. The attribute integer is
        /// not the member's position, so neither number can be computed from the other.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(2137, "Mexico", "MX")]
        MEXICO,
        [LexiconDescriptionAttributeForLocation(-1, "Micronesia (Federated States of)", "FM")]
        MICRONESIA, 
        [LexiconDescriptionAttributeForLocation(-1, "Moldova", "MD")]
        MOLDOVA,
        [LexiconDescriptionAttributeForLocation(-1, "Monaco", "MC")]
        MONACO,
        [LexiconDescriptionAttributeForLocation(-1, "Mongolia", "MN")]
        MONGOLIA,
        [LexiconDescriptionAttributeForLocation(-1, "Montenegro", "ME")]
        MONTENEGRO,
        [LexiconDescriptionAttributeForLocation(-1, "Montserrat", "MS")]
        MONTSERRAT,
        [LexiconDescriptionAttributeForLocation(-1, "Morocco", "MA")]
        MOROCCO,
        [LexiconDescriptionAttributeForLocation(-1, "Mozambique", "MZ")]
        MOZAMBIQUE,
        [LexiconDescriptionAttributeForLocation(-1, "Myanmar", "MM")]
        MYANMAR,
        [LexiconDescriptionAttributeForLocation(-1, "Namibia", "NA")]
        NAMIBIA,
        [LexiconDescriptionAttributeForLocation(-1, "Nauru", "NR")]
        NAURU,
        [LexiconDescriptionAttributeForLocation(-1, "Nepal", "NP")]
        NEPAL, 
        [LexiconDescriptionAttributeForLocation(-1, "Netherlands", "NL")]
        NETHERLANDS,
        /// <summary>
        /// NETHERLANDSANTILLES has its own member and the code AN next to NETHERLANDS. Removing it
        /// would move NEWCALEDONIA from 152 to 151 and shift every later member down by one.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Netherlands Antilles", "AN")]
        NETHERLANDSANTILLES,
        [LexiconDescriptionAttributeForLocation(-1, "New Caledonia", "NC")]
        NEWCALEDONIA,
        [LexiconDescriptionAttributeForLocation(-1, "New Zealand", "NZ")]
        NEWZEALAND,
        [LexiconDescriptionAttributeForLocation(-1, "Nicaragua", "NI")]
        NICARAGUA,
        [LexiconDescriptionAttributeForLocation(-1, "Niger", "NE")]
        NIGER,
        [LexiconDescriptionAttributeForLocation(-1, "Nigeria", "NG")]
        NIGERIA,
        [LexiconDescriptionAttributeForLocation(-1, "Niue", "NU")]
        NIUE,
        [LexiconDescriptionAttributeForLocation(-1, "Norfolk Island", "NF")]
        NORFOLKISLAND,
        [LexiconDescriptionAttributeForLocation(-1, "Northern Mariana Islands", "MP")]
        NORTHERNMARIANAISLANDS,
        [LexiconDescriptionAttributeForLocation(-1, "Norway", "NO")]
        NORWAY, 
        [LexiconDescriptionAttributeForLocation(-1, "Oman", "OM")]
        OMAN, 
        [LexiconDescriptionAttributeForLocation(-1, "Pakistan", "PK")]
        PAKISTAN,
        [LexiconDescriptionAttributeForLocation(-1, "Palau", "PW")]
        PALAU, 
        /// <summary>
        /// PALESTINE is the member name for the display string Palestinian Territory (Occupied). As
        /// with SYRIAN for Syria further down, member names don't always match display strings word
        /// for word.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Palestinian Territory (Occupied)", "PS")]
        PALESTINE, 
        [LexiconDescriptionAttributeForLocation(-1, "Panama", "PA")]
        PANAMA, 
        [LexiconDescriptionAttributeForLocation(-1, "Papua New Guinea", "PG")]
        PAPUANEWGUINEA,
        [LexiconDescriptionAttributeForLocation(-1, "Paraguay", "PY")]
        PARAGUAY,
        [LexiconDescriptionAttributeForLocation(-1, "Peru", "PE")]
        PERU, 
        [LexiconDescriptionAttributeForLocation(-1, "Philippines", "PH")]
        PHILIPPINES, 
        [LexiconDescriptionAttributeForLocation(-1, "Pitcairn", "PN")]
        PITCAIRN, 
        [LexiconDescriptionAttributeForLocation(-1, "Poland", "PL")]
        POLAND, 
        [LexiconDescriptionAttributeForLocation(-1, "Portugal", "PT")]
        PORTUGAL, 
        [LexiconDescriptionAttributeForLocation(-1, "Puerto Rico", "PR")]
        PUERTORICO, 
        [LexiconDescriptionAttributeForLocation(-1, "Qatar", "QA")]
        QATAR,
        /// <summary>
        /// The display string uses é while the member name uses plain E, the same split as
        /// ALANDISLANDS. Storing or sending the display string needs an encoding that holds
        /// non-ASCII characters, such as UTF-8.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Réunion", "RE")]
        REUNION, 
        [LexiconDescriptionAttributeForLocation(-1, "Romania", "RO")]
        ROMANIA,
        [LexiconDescriptionAttributeForLocation(-1, "Russian Federation", "RU")]
        RUSSIANFEDERATION, 
        [LexiconDescriptionAttributeForLocation(-1, "Rwanda", "RW")]
        RWANDA, 
        [LexiconDescriptionAttributeForLocation(-1, "Saint Helena", "SH")]
        SAINTHELENA, 
        [LexiconDescriptionAttributeForLocation(-1, "Saint Kitts and Nevis", "KN")]
        SAINTKITTSandNEVIS,
        [LexiconDescriptionAttributeForLocation(-1, "Saint Lucia", "LC")]
        SAINTLUCIA,
        [LexiconDescriptionAttributeForLocation(-1, "Saint Pierre and Miquelon", "PM")]
        SAINTPIERREandMIQUELON,
        [LexiconDescriptionAttributeForLocation(-1, "Saint Vincent and the Grenadines", "VC")]
        SAINTVINCENTandTHEGRENADINES,
        [LexiconDescriptionAttributeForLocation(-1, "Samoa", "WS")]
        SAMOA,
        [LexiconDescriptionAttributeForLocation(-1, "San Marino", "SM")]
        SANMARINO,
        [LexiconDescriptionAttributeForLocation(-1, "Sao Tome and Principe", "ST")]
        SAOTOMEandPRINCIPE,
        [LexiconDescriptionAttributeForLocation(-1, "Saudi Arabia", "SA")]
        SAUDIARABIA,
        [LexiconDescriptionAttributeForLocation(-1, "Senegal", "SN")]
        SENEGAL,
        [LexiconDescriptionAttributeForLocation(-1, "Serbia", "RS")]
        SERBIA,
        [LexiconDescriptionAttributeForLocation(-1, "Seychelles", "SC")]
        SEYCHELLES, 
        [LexiconDescriptionAttributeForLocation(-1, "Sierra Leone", "SL")]
        SIERRALEONE,
        [LexiconDescriptionAttributeForLocation(-1, "Singapore", "SG")]
        SINGAPORE,
        [LexiconDescriptionAttributeForLocation(-1, "Slovakia", "SK")]
        SLOVAKIA,
        [LexiconDescriptionAttributeForLocation(-1, "Slovenia", "SI")]
        SLOVENIA,
        [LexiconDescriptionAttributeForLocation(-1, "Solomon Islands", "SB")]
        SOLOMONISLANDS,
        [LexiconDescriptionAttributeForLocation(-1, "Somalia", "SO")]
        SOMALIA, 
        [LexiconDescriptionAttributeForLocation(-1, "South Africa", "ZA")]
        SOUTHAFRICA,
        /// <summary>
        /// The member name drops words from the display string. Uppercasing the display string and
        /// removing its spaces gives SOUTHGEORGIAANDTHESOUTHSANDWICHISLANDS, which Enum.Parse won't
        /// find.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "South Georgia and the South Sandwich Islands", "GS")]
        SOUTHGEORGIASANDWICH,
        [LexiconDescriptionAttributeForLocation(-1, "Spain", "ES")]
        SPAIN,
        [LexiconDescriptionAttributeForLocation(-1, "Sri Lanka", "LK")]
        SRILANKA,
        [LexiconDescriptionAttributeForLocation(-1, "Sudan", "SD")]
        SUDAN,
        [LexiconDescriptionAttributeForLocation(-1, "Suriname", "SR")]
        SURINAME,
        [LexiconDescriptionAttributeForLocation(-1, "Svalbard and Jan Mayen", "SJ")]
        SVALBARDandJANMAYEN,
        [LexiconDescriptionAttributeForLocation(-1, "Swaziland", "SZ")]
        SWAZILAND,
        [LexiconDescriptionAttributeForLocation(-1, "Sweden", "SE")]
        SWEDEN,
        [LexiconDescriptionAttributeForLocation(-1, "Switzerland", "CH")]
        SWITZERLAND,
        [LexiconDescriptionAttributeForLocation(-1, "Syria", "SY")]
        SYRIAN,
        [LexiconDescriptionAttributeForLocation(-1, "Taiwan", "TW")]
        TAIWAN,
        [LexiconDescriptionAttributeForLocation(-1, "Tajikistan", "TJ")]
        TAJIKISTAN,
        [LexiconDescriptionAttributeForLocation(-1, "Tanzania", "TZ")]
        TANZANIA,
        [LexiconDescriptionAttributeForLocation(-1, "Thailand", "TH")]
        THAILAND,
        /// <summary>
        /// TIMORLESTE (TL, 212) and EastTimor (TP, 243) are separate members with separate codes. A
        /// value holding one never equals the other.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Timor-Leste", "TL")]
        TIMORLESTE, 
        [LexiconDescriptionAttributeForLocation(-1, "Togo", "TG")]
        TOGO,
        [LexiconDescriptionAttributeForLocation(-1, "Tokelau", "TK")]
        TOKELAU,
        [LexiconDescriptionAttributeForLocation(-1, "Tonga", "TO")]
        TONGA,
        [LexiconDescriptionAttributeForLocation(-1, "Trinidad and Tobago", "TT")]
        TRINIDADandTOBAGO,
        [LexiconDescriptionAttributeForLocation(-1, "Tunisia", "TN")]
        TUNISIA,
        [LexiconDescriptionAttributeForLocation(-1, "Turkey", "TR")]
        TURKEY, 
        [LexiconDescriptionAttributeForLocation(-1, "Turkmenistan", "TM")]
        TURKMENISTAN,
        [LexiconDescriptionAttributeForLocation(-1, "Turks and Caicos Islands", "TC")]
        TURKSandCAICOSISLANDS,
        [LexiconDescriptionAttributeForLocation(-1, "Tuvalu", "TV")]
        TUVALU, 
        [LexiconDescriptionAttributeForLocation(-1, "Uganda", "UG")]
        UGANDA, 
        [LexiconDescriptionAttributeForLocation(-1, "Ukraine", "UA")]
        UKRAINE, 
        [LexiconDescriptionAttributeForLocation(-1, "United Arab Emirates", "AE")]
        UNITEDARABEMIRATES,
        [LexiconDescriptionAttributeForLocation(-1, "United Kingdom", "GB")]
        UNITEDKINGDOM,
        /// <summary>
        /// UNITEDSTATES is value 226 and carries 3503, the third and last integer other than -1.
        /// The list continues with UNITEDSTATESMINOROUTLYINGISLANDS at 227, a separate member with
        /// code UM.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(3503, "United States", "US")]
        UNITEDSTATES,
        [LexiconDescriptionAttributeForLocation(-1, "United States Minor Outlying Islands", "UM")]
        UNITEDSTATESMINOROUTLYINGISLANDS,
        [LexiconDescriptionAttributeForLocation(-1, "Uruguay", "UY")]
        URUGUAY,
        [LexiconDescriptionAttributeForLocation(-1, "Uzbekistan", "UZ")]
        UZBEKISTAN,
        [LexiconDescriptionAttributeForLocation(-1, "Vanuatu", "VU")]
        VANUATU,
        [LexiconDescriptionAttributeForLocation(-1, "Vatican City", "VA")]
        VATICANCITY, 
        [LexiconDescriptionAttributeForLocation(-1, "Venezuela", "VE")]
        VENEZUELA,
        [LexiconDescriptionAttributeForLocation(-1, "Vietnam", "VN")]
        VIETNAM,
        /// <summary>
        /// VIRGINISLANDSBRITISH (VG) and VIRGINISLANDSUS (VI) differ only in their suffix. When
        /// they are displayed, the parenthesised qualifier in each display string is what tells
        /// them apart.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Virgin Islands (British)", "VG")]
        VIRGINISLANDSBRITISH, 
        [LexiconDescriptionAttributeForLocation(-1, "Virgin Islands (U.S.)", "VI")]
        VIRGINISLANDSUS,
        [LexiconDescriptionAttributeForLocation(-1, "Wallis and Futuna", "WF")]
        WALLISandFUTUNA,
        [LexiconDescriptionAttributeForLocation(-1, "Western Sahara", "EH")]
        WESTERNSAHARA,
        [LexiconDescriptionAttributeForLocation(-1, "Yemen", "YE")]
        YEMEN,
        [LexiconDescriptionAttributeForLocation(-1, "Zambia", "ZM")]
        ZAMBIA, 
        /// <summary>
        /// ZIMBABWE, at 240, closes the alphabetical run. The four members after it are appended
        /// rather than sorted in with the rest by name.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Zimbabwe", "ZW")]
        ZIMBABWE,
        /// <summary>
        /// UNKNOWN is 241, not 0, so a zero or default value never reads as UNKNOWN. A value
        /// produced by casting an unlisted integer such as 300 is neither UNKNOWN nor any other
        /// member, and Enum.IsDefined returns false for it.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "UNKNOWN", "")]
        UNKNOWN,
        /// <summary>
        /// CanaryIslands and the two members after it use mixed-case names, unlike the uppercase
        /// members above. A case-sensitive Enum.Parse needs exactly CanaryIslands, while its code
        /// IC and longer display string come from the attribute.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "CanaryIslands Includes Gran Canary & Tenerife", "IC")]
        CanaryIslands,
        [LexiconDescriptionAttributeForLocation(-1, "East Timor", "TP")]
        EastTimor,
        /// <summary>
        /// IvoryCoast is the last member, at 244, and has no trailing comma, so a new member added
        /// after it needs one. Adding members here keeps every existing value unchanged.
        /// </summary>
        [LexiconDescriptionAttributeForLocation(-1, "Ivory Coast", "CI")]
        IvoryCoast
    }
}
