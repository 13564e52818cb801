/*
 * Static helpers that turn enum types into result tables and parameter lists, map franchise names
 * to two-letter codes, and link result tables inside a DataSet. BuildReturnTable reads
 * IntegrationResultTableAttribute from enum members to shape the columns.
 * BuildTableAndAddToDataSet uses it to create a child table, places the parent in a DataSet named
 * ReturnTables if it has none, and can join the two through an integer _Int_RelId column.
 * GetRelatedTable later finds such a table again by name. Non-enum types and unknown franchise
 * values are rejected with exceptions.
 */
using System;
using System.Collections;
using System.Data;
using Belrera.Common;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.MMP
{
    public class MmpHelpers
    {
        /// <summary>
        /// Columns come only from enum members that carry exactly one
        /// IntegrationResultTableAttribute, taking its Type and, unless MaxLength is -1, its
        /// MaxLength; the table is named after the enum.
        /// </summary>
        public static DataTable BuildReturnTable(Type type)
        {
            DataTable dtReturn = new DataTable(type.Name);
            if (type.IsEnum)
            {
                var properties = type.GetFields();
                foreach (var eInfo in properties)
                {
                    // GetFields also returns the enum's public instance field that holds the
                    // underlying value; that field's type is the underlying integer type, so this
                    // test keeps only the named members.
                    if (eInfo.FieldType == type)
                    {
                        IntegrationResultTableAttribute[] attribs = (IntegrationResultTableAttribute[])eInfo.GetCustomAttributes(typeof(IntegrationResultTableAttribute), false);
                        if (attribs.Length == 1)
                        {
                            DataColumn dCol = new DataColumn(eInfo.Name);
                            dCol.DataType = attribs[0].Type;

                            if (attribs[0].MaxLength != -1)
                            {
                                dCol.MaxLength = attribs[0].MaxLength;
                            }

                            dtReturn.Columns.Add(dCol);
                        }
                    }
                }
            }
            else
            {
                Log.Error.Write(type.Name + " - is not of type '" + type.Name + "'");
                throw new Exception(type.Name + " - is not of type '" + type.Name + "'");
            }

            return dtReturn;
        }

        /// <summary>
        /// Keys are the boxed enum values, not their names, and every value starts as null; an enum
        /// with two names for the same value makes Hashtable.Add throw ArgumentException on the
        /// second name.
        /// </summary>
        public static Hashtable BuildParameterList(Type type)
        {

            Hashtable returnList = new Hashtable();
            if (type.IsEnum)
            {
                string[] names = Enum.GetNames(type);
                foreach (string name in names)
                {
                    returnList.Add(Enum.Parse(type, name), null);
                }
            }
            else
            {
                Log.Error.Write(type.Name + " - is not an enum:");
                throw new Exception(type.Name + " - is not an enum");
            }

            return returnList;
        }

        public static string GetIntegrationFranchiseMapping(string LIVEFranchiseValue)
        {
            // ToUpper makes the match case-insensitive, so both test and TEST give TO; a null
            // argument throws NullReferenceException, and an unlisted value throws
            // ArgumentOutOfRangeException.
            switch (LIVEFranchiseValue.ToUpper())
            {
                case "LANROMEX":
                case "FEU":
                case "FOJ":
                case "FNA":
                case "FAP":
                case "FOA":
                    return "FO";

                case "MAZDA":
                case "MAZ":
                    return "MZ";

                case "TOYOTA":
                case "TMC":
                case "TMCA":
                case "TEST":
                    return "TO";

                case "TMC-LEXUS":
                    return "LX";

                case "LRE":
                case "LAND ROVER":
                    return "LR";

                case "HYW":
                    return "HY";

                case "HYG":
                    return "GN";

                case "KIA":
                    return "KI";

                case "NMC":
                    return "NI";

                case "CHR":
                    return "CH";

                case "DMC":
                    return "DA";

                case "HOA":
                    return "HO";

                case "SUPERSERVICEMENUS":
                case "SSM":
                    return "SM";
                default:
                    throw new ArgumentOutOfRangeException("LIVEFranchiseValue");
            }
        }
        /// <summary>
        /// This function will take an existing result table and add a new child table from it. It will return the new table ready for populating
        /// </summary>
        /// <param name="addRelation">If this method is being called from an SG that calls UnpackFieldIntoMessageTypArray then it's true.</param>
        /// <param name="addChildIdCol">Has been added for SetCustomerProducts for the purposes of Bulk Insert</param>

        public static DataTable BuildTableAndAddToDataSet(DataTable resultTable, Type type, bool addRelation = false, bool addChildIdCol = false)
        {
            DataTable dtReturn;
            // On the first call the parent table goes into a new DataSet, and when addRelation is
            // set it first receives the integer _Int_RelId column; later calls find the DataSet
            // already there and skip this step, so the parent column must already exist.
            if (resultTable.DataSet == null)
            {
                if (addRelation)
                {
                    DataColumn dCol = new DataColumn("_Int_RelId");
                    dCol.DataType = Type.GetType("System.Int32");
                    resultTable.Columns.Add(dCol);
                }
                DataSet existingDataSet = new DataSet("ReturnTables");
                existingDataSet.Tables.Add(resultTable);
            }

            dtReturn = MmpHelpers.BuildReturnTable(type);
            // The child table is named after the enum, so adding the same enum twice to one
            // DataSet throws DuplicateNameException.
            resultTable.DataSet.Tables.Add(dtReturn);

            if (addRelation)
            {
                DataColumn dCol = new DataColumn("_Int_RelId");
                dCol.DataType = Type.GetType("System.Int32");
                dtReturn.Columns.Add(dCol);
                DataColumn parentCol = resultTable.Columns["_Int_RelId"];
                DataColumn childCol = dtReturn.Columns["_Int_RelId"];

                // The first relation takes the plain name, and later ones append the child table
                // name so names stay unique. The relation also brings a unique constraint on the
                // parent column and a foreign key on the child column, so parent _Int_RelId values
                // must be distinct.
                string relName = resultTable.DataSet.Relations.Contains("_Int_RelId") ? "_Int_RelId_" + dtReturn.TableName : "_Int_RelId";
                var rel = new DataRelation(relName, parentCol, childCol);
                resultTable.DataSet.Relations.Add(rel);
            }

            if (addChildIdCol)
            {
                // _Int_Id is a plain integer column on the child table, with no relation or
                // constraint attached.
                DataColumn dCol = new DataColumn("_Int_Id");
                dCol.DataType = Type.GetType("System.Int32");
                dtReturn.Columns.Add(dCol);
            }

            return dtReturn;
        }

        public static DataTable GetRelatedTable(DataTable baseTable, string tableName)
        {
            // Finds a sibling table in the same DataSet, such as one created by
            // BuildTableAndAddToDataSet under the enum's name; returns null when the base table
            // has no DataSet or there is no table by that name.
            if (baseTable.DataSet != null && baseTable.DataSet.Tables.Contains(tableName))
                return baseTable.DataSet.Tables[tableName];
            return null;
        }
    }
}
