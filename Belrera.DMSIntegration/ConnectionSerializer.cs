using Belrera.DMSIntegration;
using Belrera.DMSIntegration.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using static Belrera.Common.Log;

namespace Belrera.DMSIntegration {

    /// <summary>
    /// Stores a list of DataSets as an XmlSerializer string[] in which each element is one
    /// DataSet's own WriteXml output, so every connection is read back on its own.
    /// </summary>
    public static class ConnectionSerializer {

        /// <summary>
        /// Any exception, including a null list, is logged and gives an empty string, which
        /// Deserialize turns into an empty list.
        /// </summary>
        public static string Serialize<T>(List<T> connections) where T : DataSet {
            try {
                var stringArray = new string[connections.Count];

                for (var i = 0; i < connections.Count; i++) {
                    var sb = new StringBuilder();
                    var stw = new StringWriter(sb);
                    connections[i].WriteXml(stw);
                    stw.Close();
                    stringArray[i] = sb.ToString();
                }

                var xmlSerializer = new XmlSerializer(typeof(string[]));
                var sb2 = new StringBuilder();
                var stw2 = new StringWriter(sb2);
                xmlSerializer.Serialize(stw2, stringArray);
                stw2.Close();

                return sb2.ToString();
            }
            catch (Exception ex) {
                Error.Exception(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Null or empty input gives an empty list. An element that fails to read is logged and
        /// skipped, so the result can be shorter than the stored array.
        /// </summary>
        public static List<T> Deserialize<T>(string connectionsXml) where T : DataSet, new() {
            var connections = new List<T>();
            try {
                if (connectionsXml != null && connectionsXml.Length > 0) {
                    var xmlSerializer = new XmlSerializer(typeof(string[]));
                    var stringReader = new StringReader(connectionsXml);
                    var stringArray = (string[])xmlSerializer.Deserialize(stringReader);
                    stringReader.Close();

                    for (var i = 0; i < stringArray.Length; i++) {
                        try {
                            var connection = new T();
                            var stringReader2 = new StringReader(stringArray[i]);
                            connection.ReadXml(stringReader2);
                            // Fills DBNull cells before the connection is used, so typed column
                            // getters never meet DBNull.
                            ResetDBNullFields(connection);
                            stringReader2.Close();

                            connections.Add(connection);
                        }
                        catch (Exception ex) {
                            Error.Exception(ex);
                        }
                    }
                }
            }
            catch (Exception ex) {
                Error.Exception(ex);
            }
            return connections;
        }

        /// <summary>
        /// Keeps the caller's activeConnection object and refills it in place instead of swapping
        /// in a new instance, so existing references stay current.
        /// </summary>
        public static List<T> ReloadDeserialize<T>(T activeConnection, string connectionsXml) where T : DataSet, IUniqueConnectionId, new() {
            var connections = new List<T>();
            var activeConnectoinFound = false;
            try {
                if (connectionsXml != null && connectionsXml.Length > 0) {
                    var xmlSerializer = new XmlSerializer(typeof(string[]));
                    var stringReader = new StringReader(connectionsXml);
                    var stringArray = (string[])xmlSerializer.Deserialize(stringReader);
                    stringReader.Close();

                    for (var i = 0; i < stringArray.Length; i++) {
                        try {
                            var tempConnection = new T();
                            var stringReader2 = new StringReader(stringArray[i]);
                            tempConnection.ReadXml(stringReader2);
                            ResetDBNullFields(tempConnection);
                            stringReader2.Close();

                            // Each element is first read into a throwaway instance only to compare
                            // UniqueId; a match is read again from the same string.
                            if (tempConnection.UniqueId == activeConnection.UniqueId) {
                                stringReader2 = new StringReader(stringArray[i]);
                                // ReadXml adds rows to existing tables, so without Clear the old
                                // and new rows would both remain.
                                activeConnection.Clear();
                                activeConnection.ReadXml(stringReader2);
                                ResetDBNullFields(activeConnection);
                                stringReader2.Close();

                                connections.Add(activeConnection);
                                activeConnectoinFound = true;
                            }
                            else {
                                connections.Add(tempConnection);
                            }
                        }
                        catch (Exception ex) {
                            Error.Exception(ex);
                        }
                    }
                }
            }
            catch (Exception ex) {
                Error.Exception(ex);
            }

            // The active connection is always in the result, appended last when the XML is
            // empty, unreadable or lacks its id.
            if (!activeConnectoinFound) {
                connections.Add(activeConnection);
            }

            return connections;
        }

        /// <summary>
        /// Replaces every DBNull cell with the column default, else "", 0 or false. Other types,
        /// such as long, DateTime or decimal, stay DBNull.
        /// </summary>
        public static void ResetDBNullFields(DataSet dataset) {
            foreach (DataTable table in dataset.Tables) {
                foreach (DataRow row in table.Rows) {
                    foreach (DataColumn column in table.Columns) {
                        if (row.IsNull(column)) {
                            // Matched by type, table and column name. A missing id gets a fresh
                            // "P"-format GUID, wrapped in parentheses, and so differs on every
                            // load until saved.
                            if (string.Format("{0}.{1}.{2}", dataset.GetType().Name, table.TableName, column.ColumnName) == "DmsConnection.ConnectionSettings.UniqueId")
                                row[column] = Guid.NewGuid().ToString("P");
                            else if (column.DefaultValue != DBNull.Value)
                                row[column] = column.DefaultValue;
                            else if (column.DataType == typeof(string))
                                row[column] = string.Empty;
                            else if (column.DataType == typeof(int) || column.DataType == typeof(short) || column.DataType == typeof(double) || column.DataType == typeof(float)
                                || column.DataType == typeof(ushort) || column.DataType == typeof(uint) || column.DataType == typeof(ulong))
                                row[column] = 0;
                            else if (column.DataType == typeof(bool))
                                row[column] = false;
                        }
                    }
                }
            }
        }
    }
}
