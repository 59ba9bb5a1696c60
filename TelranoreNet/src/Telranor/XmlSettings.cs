using System;
using System.IO;
using System.Xml;
using NLog;

namespace Telranor
{
  /// <summary>
  /// Keeps settings in an in-memory XmlDocument whose single root element is named by _rootName;
  /// every xPath argument is taken relative to that root, and changes stay in memory until Save is
  /// called.
  /// </summary>
  class XmlSettings
  {
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    public XmlSettings(string filePath) : this(filePath, "settings") { }
    private string _filePath = "";
    private XmlDocument _xmlDocument = new XmlDocument();
    private string _rootName = "";

    public XmlSettings(string filePath, string rootName)
    {
      _filePath = filePath;
      _rootName = rootName;
      // The constructor loads at once, so a missing or unreadable file is replaced on disk during
      // construction.
      Load();
    }

    public void Load()
    {
      if(File.Exists(_filePath))
      {
        try
        {
          // A file that exists but fails to parse is not kept; the catch below overwrites it with
          // an empty root.
          _xmlDocument.Load(_filePath);
        }
        catch(Exception)
        {
          CreateSettingsFile();
        }
      }
      else
        CreateSettingsFile();
    }
    private void CreateSettingsFile()
    {
      InitializeXmlDocument();
      Save();
    }
    private void InitializeXmlDocument()
    {
      // The document gets only the root element, e.g. <settings></settings> for the default root
      // name.
      _xmlDocument.LoadXml(@"<?xml version=""1.0"" encoding=""UTF-8""?><" +
        _rootName + "></" + _rootName + ">");
    }
    public void Save()
    {
      Save(_filePath);
    }
    public void Save(string filePath)
    {
      try
      {
        // FileMode.Create truncates any existing file, and WriteThrough asks the OS to write past
        // its cache before returning.
        using(var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 1024, FileOptions.WriteThrough))
          _xmlDocument.Save(fs);
      }
      catch(Exception ex)
      {
        _logger.Error(ex, "Error saving settings to: "+filePath);
        // The error is logged and then rethrown, so callers, including Load through
        // CreateSettingsFile, still see the failure.
        throw;
      }
    }
    public void Clear()
    {
      // Only the in-memory document is reset; the file keeps its old content until Save.
      InitializeXmlDocument();
    }
    public void DeleteSetting(string xPath)
    {
      // Removes only the first node in document order that matches; DeleteSiblingSettings removes
      // every match.
      XmlNode xmlNode = _xmlDocument.SelectSingleNode(_rootName + "/" + xPath);
      if(xmlNode != null)
        xmlNode.ParentNode.RemoveChild(xmlNode);
    }
    public void DeleteSiblingSettings(string xPath)
    {
      XmlNodeList xmlNodes = _xmlDocument.SelectNodes(_rootName + "/" + xPath);
      for(int i = 0; i < xmlNodes.Count; ++i)
        xmlNodes[i].ParentNode.RemoveChild(xmlNodes[i]);
    }
    public int GetSetting(string xPath, int defaultValue)
    {
      // The default goes through the string getter as text, so a missing node yields it back
      // unchanged and Convert returns the same number.
      string strDefaultValue = Convert.ToString(defaultValue);
      string strValue = GetSetting(xPath, strDefaultValue);
      try
      {
        // Text such as "abc", or a number beyond the Int32 range, throws and falls back to the
        // default.
        return Convert.ToInt32(strValue);
      }
      catch //value is malformed
      {
        return defaultValue;
      }
    }
    public void SetSetting(string xPath, int value)
    {
      string strValue = Convert.ToString(value);
      SetSetting(xPath, strValue);
    }
    public double GetSetting(string xPath, double defaultValue)
    {
      string strDefaultValue = Convert.ToString(defaultValue);
      string strValue = GetSetting(xPath, strDefaultValue);
      try
      {
        return Convert.ToDouble(strValue);
      }
      catch //value is malformed
      {
        return defaultValue;
      }
    }
    public void SetSetting(string xPath, double value)
    {
      string strValue = Convert.ToString(value);
      SetSetting(xPath, strValue);
    }
    public string GetSetting(string xPath, string defaultValue)
    {
      XmlNode xmlNode = _xmlDocument.SelectSingleNode(_rootName + "/" + xPath);
      // An existing but empty element returns "" and not the default.
      if(xmlNode == null)
        return defaultValue;
      else
        return xmlNode.InnerText;
    }
    public int GetSiblingSettingCount(string xPath)
    {
      XmlNodeList list = _xmlDocument.SelectNodes(_rootName + "/" + xPath);
      return list.Count;
    }
    public string GetSiblingSetting(string xPath, int index, string defaultValue)
    {
      XmlNodeList list = _xmlDocument.SelectNodes(_rootName + "/" + xPath);
      // An index outside 0..Count-1, including a negative one, gives the default instead of
      // throwing.
      if(index >= 0 && index < list.Count)
        return list[index].InnerText;
      else
        return defaultValue;
    }
    public int GetSiblingSetting(string xPath, int index, int defaultValue)
    {
      XmlNodeList list = _xmlDocument.SelectNodes(_rootName + "/" + xPath);
      if(index >= 0 && index < list.Count)
      {
        try
        {
          return Convert.ToInt32(list[index].InnerText);
        }
        catch
        {
          return defaultValue;
        }
      }
      else
        return defaultValue;
    }
    public void SetSetting(string xPath, string value)
    {
      XmlNode xmlNode = _xmlDocument.SelectSingleNode(_rootName + "/" + xPath);
      // Any missing elements along the path are created first, so setting never fails on an absent
      // node.
      if(xmlNode == null)
        xmlNode = CreateMissingNode(xPath);
      xmlNode.InnerText = value;
    }
    public void SetSiblingSetting(string siblingXPath, string settingXPath, int index, string value)
    {
      // A negative index is ignored and nothing is written.
      if(index < 0)
        return;
      // Pads the sibling list so that index exists; then settingXPath is created beneath that
      // sibling, relative to it.
      CreateSiblingNodes(siblingXPath, index);
      XmlNodeList list = _xmlDocument.SelectNodes(_rootName + "/" + siblingXPath);
      XmlNode xmlNode = list[index];
      XmlNode settingNode = CreateMissingNode(xmlNode, settingXPath);
      settingNode.InnerText = value;
    }
    private XmlNode CreateMissingNode(string xPath)
    {
      XmlNode rootNode = _xmlDocument.SelectSingleNode(_rootName);
      return CreateMissingNode(rootNode, xPath);
    }
    private XmlNode CreateMissingNode(XmlNode parentNode, string relativeXPath)
    {
      XmlNode currParent = parentNode;
      string fullXPath = "";
      // Each segment becomes an element name when created, so the path must be plain names joined
      // by '/', with no predicates or attributes.
      string[] items = relativeXPath.Split('/');
      foreach(string item in items)
      {
        fullXPath = item;
        XmlNode xmlNode = currParent.SelectSingleNode(fullXPath);
        if(xmlNode == null)
        {
          // Appending to InnerXml reparses all of the parent's children, so the new node is found
          // again by select rather than built as an object.
          currParent.InnerXml += "<" + item + ">" + "</" + item + ">";
          xmlNode = currParent.SelectSingleNode(fullXPath);
        }
        currParent = xmlNode;
      }
      // The result is picked by selecting the whole path again from the starting node.
      return parentNode.SelectSingleNode(relativeXPath);
    }
    private void CreateSiblingNodes(string siblingXPath, int siblingIndex)
    {
      XmlNodeList nodeList = _xmlDocument.SelectNodes(_rootName + "/" + siblingXPath);
      int siblingCount = nodeList.Count;
      // Nothing is added when the index already exists.
      if(siblingIndex < siblingCount)
        return;
      XmlNode sibling = null;
      if(siblingCount == 0)
      {
        // With no siblings, the whole path is created, giving the first one; e.g. "items/item"
        // with index 2 creates items/item, and the loop then adds two more item elements, for a
        // count of 3.
        sibling = CreateMissingNode(siblingXPath);
        ++siblingCount;
      }
      else
        sibling = nodeList[siblingCount - 1];
      while(siblingIndex >= siblingCount)
      {
        string[] items = siblingXPath.Split('/');
        string siblingName = items[items.Length - 1];
        XmlNode parent = sibling.ParentNode;
        parent.InnerXml += "<" + siblingName + ">" + "</" + siblingName + ">";
        // Rewriting InnerXml replaces the parent's children, so the next pass goes on from the new last one.
        sibling = parent.LastChild;
        ++siblingCount;
      }
    }
  }
}
