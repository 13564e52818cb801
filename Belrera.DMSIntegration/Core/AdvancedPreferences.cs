using System;
using System.Configuration;
using System.IO;
using System.Xml;
using Belrera.Common;

namespace Belrera.DMSIntegration.Core {
  /// <summary>
  /// Holds advanced settings as an XML document of the form &lt;settings&gt;&lt;setting
  /// name="..."&gt;value&lt;/setting&gt;&lt;/settings&gt;, kept in the application data folder.
  /// </summary>
  public class AdvancedPreferences {
    #region Member Variables.
    private const int defaultListeningPort = 49985;
    private const string advancedSettingsFile = "advancedSettings.xml";
    private XmlDocument preferences;
    #endregion Member Variables

    #region Constructor / Destructor.
    public AdvancedPreferences() {
      preferences = load();
    }
    #endregion Constructor / Destructor.

    #region Public Properties
    public XmlDocument Data { get { return preferences; } set { preferences = value; } }
    /// <summary>
    /// Precedence, lowest first: the 49985 constant, then the ListeningPort app setting, then a
    /// listeningPort entry in the settings file. An unparsable app setting is logged and the
    /// constant is kept.
    /// </summary>
    public int DefaultListeningPort {
      get {
        int port = defaultListeningPort;
        try {
          string portValue = System.Configuration.ConfigurationManager.AppSettings["ListeningPort"];
          if (portValue != null && portValue.Length > 0) {
            port = Int32.Parse(portValue);            
          }
        } catch(Exception ex) {
          Log.Error.Exception("Invalid DMSi application config file entry for ListeningPort", ex);
        }
        port = getValue("listeningPort", port);
        return port;
      }
    }
    #endregion Public Properties

    private int getValue(string name, int defaultValue) {
      System.Xml.XPath.XPathNavigator node = preferences.CreateNavigator().SelectSingleNode(string.Format("/settings/setting[@name='{0}']",name));
      if (node != null) {
        return node.ValueAsInt;
      } else {
        return defaultValue;
      }
    }

    public void Save() {
      try {
        string settingsFile = Path.Combine(Paths.BelreraApplicationData, advancedSettingsFile);
        // A document with no root, such as the one load returns when no file exists, is never
        // written.
        if (preferences.DocumentElement != null) {
          preferences.Save(settingsFile);
        }
      } catch (Exception e) {
        Log.Error.Exception("Failed to write advanced settings", e);
      }
    }

    /// <summary>
    /// Replaces the in-memory document only; Save must still be called to write it to disk.
    /// </summary>
    public void savePreferences(int listeningPort) {
      try {
        System.Text.StringBuilder xmlBuilder = new System.Text.StringBuilder();
        using (StringWriter sw = new StringWriter(xmlBuilder)) {
          using (XmlTextWriter writer = new XmlTextWriter(sw)) {
            writer.WriteStartElement("settings");
            writeValue(writer, "listeningPort", listeningPort);
            writer.WriteEndElement();
          }
        }
        this.Data.LoadXml(xmlBuilder.ToString());
      } catch (Exception e) {
        Log.Error.Exception("Failed to write advanced settings", e);
      }
    }
    private void writeValue(XmlTextWriter settingsWriter, string name, int value) {
      settingsWriter.WriteStartElement("setting");
      settingsWriter.WriteAttributeString("name", name);
      settingsWriter.WriteValue(value);
      settingsWriter.WriteEndElement();
    }

    public void Reload() {
      preferences = load();
    }

    #region Private support functions.

    /// <summary>
    /// A missing or unreadable file yields an empty document, so every getValue falls back to its
    /// default.
    /// </summary>
    private System.Xml.XmlDocument load() {
      XmlDocument doc = new XmlDocument();
      try {        
        string settingsFile = Path.Combine(Paths.BelreraApplicationData, advancedSettingsFile);
        if (File.Exists(settingsFile)) {
          doc.Load(settingsFile);
        }
      } catch(Exception e) {
        Log.Error.Exception("Failed to load advanced settings", e);
      }
      return doc;

    }
    #endregion Private support functions.
  }
}
