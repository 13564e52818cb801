using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Belrera.Common;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Holds the merged settings of every portsMapping*.xml file in memory. Changes reach disk only
    /// through Save.
    /// </summary>
    public class PortsMapping
    {
        public static string PortsMappingFilePath = Paths.BelreraApplicationData;
        const string portsMappingFile = "portsMapping.xml";
        public const string PortsMappingFileNamePrefix = "portsMapping";
        private XmlDocument mapping;
        private EventWaitHandle portsMappingWaitHandle = new EventWaitHandle(true, EventResetMode.AutoReset, "DMSi_PortsMapping_lock");

        /// <summary>
        /// Rename must run before ReloadAll. Otherwise a legacy portsMapping.xml would also match
        /// the prefix pattern and load with an empty clientKey, taken from the file name.
        /// </summary>
        public PortsMapping()
        {
            Rename();
            ReloadAll();
        }

        bool IsWSOnly => ApplicationConfigSettings.IsWSOnly;

        public class MappingItem
        {
            public string protocol;
            public string listeningPort;
            public string name;//dmsUserName          
            public string franchise;
            public string connectionUID;
            public string ip;
            public string ClientUniqueKey;//store clientkey to support sharing connections among clients
        }

        /// <summary>
        /// Returns the distinct listening ports, as strings, of TCP settings whose connectionUID is
        /// in defaultIDs. A setting without a listeningPort or connectionUID element throws
        /// NullReferenceException.
        /// </summary>
        public Array GetTCPListeningPorts(List<string> defaultIDs)
        {
            ArrayList ret = new ArrayList();

            if (IsWSOnly)
            {
                return ret.ToArray();
            }
            string protocol, listeningPort, connectionUID;
            var nodes = mapping.SelectNodes("settings/setting");
            foreach (XmlNode xNode in nodes)
            {
                protocol = SupportedProtocols.IfProtocolNullDefault(xNode["Protocol"]);
                listeningPort = xNode["listeningPort"].InnerText;
                connectionUID = xNode["connectionUID"].InnerText;
                if (SupportedProtocols.Is(protocol, SupportedProtocols.TCP) && defaultIDs.Contains(connectionUID))
                {
                    if (!ret.Contains(listeningPort))
                        ret.Add(listeningPort);
                }
            }

            return ret.ToArray();
        }

        public Array GetHTTPListeningPorts(List<string> defaultIDs)
        {
            ArrayList ret = new ArrayList();

            if (IsWSOnly)
            {
                return ret.ToArray();
            }
            string protocol, listeningPort, connectionUID;
            var nodes = mapping.SelectNodes("settings/setting");
            foreach (XmlNode xNode in nodes)
            {
                protocol = SupportedProtocols.IfProtocolNullDefault(xNode["Protocol"]);
                listeningPort = xNode["listeningPort"].InnerText;
                connectionUID = xNode["connectionUID"].InnerText;
                if (SupportedProtocols.Is(protocol, SupportedProtocols.HTTP) && defaultIDs.Contains(connectionUID))
                {
                    if (!ret.Contains(listeningPort))
                        ret.Add(listeningPort);
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Maps each port to its ip. For a repeated port, the first setting in document order wins.
        /// </summary>
        public Dictionary<string, string> GetHTTPSListeningPorts(List<string> defaultIDs)
        {
            var ret = new Dictionary<string, string>();

            if (IsWSOnly)
            {
                return ret;
            }
            string ip, protocol, listeningPort, connectionUID;
            var nodes = mapping.SelectNodes("settings/setting");
            foreach (XmlNode xNode in nodes)
            {
                ip = xNode["ip"] == null ? "localhost" : xNode["ip"].InnerText;//may be null in old portsmapping files
                protocol = SupportedProtocols.IfProtocolNullDefault(xNode["Protocol"]);
                listeningPort = xNode["listeningPort"].InnerText;
                connectionUID = xNode["connectionUID"].InnerText;
                if (SupportedProtocols.Is(protocol, SupportedProtocols.HTTPS) && defaultIDs.Contains(connectionUID))
                {
                    if (!ret.ContainsKey(listeningPort))
                        ret.Add(listeningPort, ip);
                }
            }

            return ret;
        }

        public List<MappingItem> FindByPort(string listeningPort)
        {
            return Find("listeningPort", listeningPort);
        }

        public MappingItem FindByUID(string connectionUID)
        {
            var list = Find("connectionUID", connectionUID);
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// Matches the element text exactly. The value is placed inside single quotes, so it must
        /// not itself contain a single quote, or the XPath is invalid and SelectNodes throws.
        /// </summary>
        private List<MappingItem> Find(string key, string value)
        {
            List<MappingItem> ret = new List<MappingItem>();
            string xQuery = string.Format(@"/settings/setting[{0}='{1}']", key, value);//queries have to be exact
            var nodes = mapping.SelectNodes(xQuery);
            if (nodes != null && nodes.Count > 0)
            {
                foreach (XmlNode node in nodes)
                {
                    MappingItem item = new MappingItem();
                    // Settings lacking name, franchise or connectionUID are skipped entirely.
                    if (GetValueFrom(node, "name", out item.name) && GetValueFrom(node, "franchise", out item.franchise) && GetValueFrom(node, "connectionUID", out item.connectionUID))
                    {
                        if (!GetValueFrom(node, "ip", out item.ip))//excluding ip nodes from the condition - in case of missing ip nodes
                            item.ip = "";
                        if(!GetValueFrom(node, "clientKey", out item.ClientUniqueKey))
                            item.ClientUniqueKey = ClientConfig.key.ToString(); // compliant with the first version of share feature with no clientKey                       
                        if (!GetValueFrom(node, "Protocol", out item.protocol))
                            item.protocol = SupportedProtocols.Default;

                        if (SupportedProtocols.Is(item.protocol, SupportedProtocols.WebSocket))//websocket
                            item.listeningPort = string.Empty;//listening port don't need to by assigned by the front end, only for listening services. empty is ok            
                        else if (!GetValueFrom(node, "listeningPort", out item.listeningPort))
                            continue;//other connections must have listening ports, otherwise continue 
                        ret.Add(item);
                    }
                }
            }
            return ret;
        }

        public IEnumerable<DmsConnection> FilterByProtocol(IEnumerable<DmsConnection> connections, string protocol)
        {
            return connections.Where(connection =>
            {
                var item = FindByUID(connection.UniqueId);
                if (item == null)
                    return false;
                return SupportedProtocols.Is(item.protocol, protocol);
            });
        }

        /// <summary>
        /// An absent child gives false and null. An empty child gives true and "".
        /// </summary>
        private bool GetValueFrom(XmlNode node, string name, out string slot)
        {
            var child = node.SelectSingleNode(name);
            if (child == null)
            {                
                slot = null;
                return false;
            }
            slot = child.InnerText;
            return true;
        }
        /// <summary>
        /// Settings without both clientKey and connectionUID are left out. A repeated connectionUID
        /// makes Add throw, which is logged, and the whole result comes back empty.
        /// </summary>
        public  Dictionary<string, string> GetClientKeys()
        {
            try
            {
                Dictionary<string, string> portmapclientKeys = new Dictionary<string, string>();
                //get 'settings' node
                XmlNode root = mapping.DocumentElement;
                if (root != null)
                {
                    XmlNodeList allChild = root.SelectNodes("//setting");
                    if (allChild != null)
                    {
                        foreach (XmlElement newchild in allChild)
                        {
                            XmlElement child = newchild["clientKey"];
                            XmlElement childuid = newchild["connectionUID"];
                            if (child != null && childuid != null)
                            {
                                portmapclientKeys.Add(childuid.InnerText, child.InnerText);                                
                            }
                        }
                    }
                }
                return portmapclientKeys;
            }
            catch (Exception ex)
            {

                Log.Error.Exception("Failed to get client key list", ex);
            }
            return new Dictionary<string, string>();
        }
        /// <summary>
        /// A standard client writes only its own file. An admin writes one file per distinct
        /// clientKey found in the merged settings. A client with no settings still writes an empty
        /// &lt;settings/&gt; file, which replaces its previous contents. Errors are logged, not
        /// thrown.
        /// </summary>
        public void Save()
        {
            try
            {
                IEnumerable<string> clientKeys;
                if (!ClientConfig.IsAdmin)
                {
                    // standard client only saves its own settings
                    clientKeys = new List<string> { ClientConfig.key.ToString() };
                }
                else //admin client saves all settings into separate files            
                    clientKeys = mapping.DocumentElement.SelectNodes("//setting/clientKey").Cast<XmlNode>().Select(c => c.InnerText)
                        .Union(new DirectoryInfo(Paths.BelreraApplicationData).GetFiles(PortsMappingFileNamePrefix + "*.xml")
                            .Where(f => f.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                            .Select(f => Path.GetFileNameWithoutExtension(f.Name).Substring(PortsMappingFileNamePrefix.Length)))
                        .Distinct();//get all unique client keys used, including those of existing files
                foreach (string clientKey in clientKeys)
                {
                    XmlDocument map = new XmlDocument();
                    map.LoadXml("<settings></settings>");///NOTE: create a new element 'settings' as the container of 'setting' item
                    //find all xml nodes used by this client
                    if (mapping.DocumentElement != null)
                    {
                        var nodes = mapping.DocumentElement.SelectNodes("//setting[contains(clientKey,'" + clientKey + "')]");
                        if (nodes != null)
                        {
                            foreach (XmlNode node in nodes)
                            {
                                var importedNode = map.ImportNode(node, true);
                                map.DocumentElement.AppendChild(importedNode);
                            }
                        }
                    }
                    //Save settings in a new file with clientKey
                    string path = Path.Combine(Paths.BelreraApplicationData, PortsMappingFileNamePrefix + clientKey + ".xml");
                    if (map.DocumentElement != null)
                        map.Save(path);//save
                }
            }
            catch (Exception ex)
            {
                Log.Error.Exception("Failed to write advanced settings", ex);
            }
        }

        /// <summary>
        /// Replaces the merged view with only the current client's file. If loading fails, mapping
        /// is left with no root element, so Add and Remove then do nothing.
        /// </summary>
        public void Reload()
        {
            mapping = new XmlDocument();
            try
            {
                string path = Path.Combine(Paths.BelreraApplicationData, PortsMappingFileNamePrefix + ClientConfig.key + ".xml");
                if (File.Exists(path))
                {
                    mapping.Load(path); // user based settings file
                }
                else
                {
                    mapping.LoadXml("<settings/>"); // this loads a blank document
                }
            }
            catch (Exception ex)
            {
                Log.Error.Exception("Failed to load advanced settings", ex);
            }
        }

        /// <summary>
        /// Moves the legacy single file to the per-client name and overwrites any per-client file
        /// already there. The exact file name works as the search pattern.
        /// </summary>
        public void Rename()
        {
            DirectoryInfo directory = new DirectoryInfo(Paths.BelreraApplicationData);
            /*** old mapping file is renamed to portsMapping(client key).xml***/
            foreach (FileInfo file in directory.GetFiles(portsMappingFile))
            {
                if (File.Exists(file.FullName))
                {
                    string path = Path.Combine(Paths.BelreraApplicationData, PortsMappingFileNamePrefix + ClientConfig.key + ".xml");
                    file.CopyTo(path, true);
                    file.Delete(); // then delete the original
                }
            }

        }

        /// <summary>
        /// Merges every prefixed file, reusing one XmlDocument for reading. A failure part way
        /// through is logged, and mapping keeps what was merged so far.
        /// </summary>
        public void ReloadAll()
        {
            try
            {
                mapping = new XmlDocument();
                mapping.LoadXml("<settings></settings>");
                XmlDocument map = new XmlDocument();
                DirectoryInfo directory = new DirectoryInfo(PortsMappingFilePath);
                foreach (FileInfo file in directory.GetFiles(PortsMappingFileNamePrefix + "*.xml"))
                {
                    if (File.Exists(file.FullName))
                    {
                        //load all
                        map.Load(file.FullName);
                        if (map.DocumentElement!=null)
                        {
                            XmlNodeList nodes = map.DocumentElement.SelectNodes("/settings/setting");
                            if (nodes != null)
                            {
                                foreach (XmlNode node in nodes)
                                {
                                    XmlNode importedNode = mapping.ImportNode(node, true);
                                    if (importedNode.SelectNodes("clientKey").Count == 0)
                                    {
                                        //create missing node 'clientKey' using file name
                                        XmlNode clientNode = mapping.CreateNode(XmlNodeType.Element, "clientKey", mapping.NamespaceURI);
                                        // The clientKey is the file name without the prefix and
                                        // ".xml". For example, "portsMappingABC.xml" (19
                                        // characters) gives Substring(12, 19 - 4 - 12 = 3) =
                                        // "ABC".
                                        clientNode.InnerText = file.Name.Substring(PortsMappingFileNamePrefix.Length, file.Name.Length - ".xml".Length - PortsMappingFileNamePrefix.Length);
                                        importedNode.AppendChild(clientNode);
                                    }
                                    mapping.DocumentElement.AppendChild(importedNode);//adding nodes of settings                                    
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error.Exception("Failed to load advanced settings", ex);
            }
        }



        /// <summary>
        /// Any earlier setting with the same connectionUID is removed first, and the new one goes
        /// to the end of the document. This changes in memory only. Errors are logged, not thrown.
        /// </summary>
        public void Add(string franchiseCode, string user, string port, string connectionUID, string protocol, string ip, string clientKey)
        {
            try
            {
                
                if (FindByUID(connectionUID) != null)
                    Remove(connectionUID);

                if (mapping.DocumentElement != null)
                {
                    XmlNode newChild = mapping.CreateElement("setting");
                    newChild.AppendChild(mapping.CreateElement("Protocol")).InnerText = protocol;
                    newChild.AppendChild(mapping.CreateElement("listeningPort")).InnerText = port;
                    newChild.AppendChild(mapping.CreateElement("name")).InnerText = user;
                    newChild.AppendChild(mapping.CreateElement("franchise")).InnerText = franchiseCode;
                    newChild.AppendChild(mapping.CreateElement("connectionUID")).InnerText = connectionUID;
                    newChild.AppendChild(mapping.CreateElement("ip")).InnerText = ip;
                    newChild.AppendChild(mapping.CreateElement("clientKey")).InnerText = clientKey;
                    mapping.DocumentElement.AppendChild(newChild);
                 
                }
            }
            catch (Exception ex)
            {
                Log.Error.Exception("Error add to PortsMapping file.", ex);
            }
        }

        /// <summary>
        /// Remove then Add moves the setting to the end, which matters where the first match wins,
        /// as in FindByUID and GetHTTPSListeningPorts.
        /// </summary>
        public void Edit(string franchiseCode, string user, string port, string connectionUID, string protocol, string ip, string clientKey)
        {
            
            Remove(connectionUID);
            Add(franchiseCode, user, port, connectionUID, protocol, ip, clientKey);
        }

        /// <summary>
        /// Removes only the first setting with this connectionUID, in memory. Nothing happens when
        /// none matches.
        /// </summary>
        public void Remove(string connectionUID)
        {
            try
            {
                if (mapping.DocumentElement != null)
                {
                    XmlNode existingChild = mapping.SelectSingleNode(string.Format(@"/settings/setting[connectionUID='{0}']", connectionUID));
                    if (existingChild != null)
                        mapping.DocumentElement.RemoveChild(existingChild);
                }
            }
            catch (Exception ex)
            {
                Log.Error.Exception("Error remove from PortsMapping file.", ex);
            }
        }
    }
}
