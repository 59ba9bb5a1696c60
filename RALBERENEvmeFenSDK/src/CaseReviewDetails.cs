/*
 * Holds a case's review data (tags, case type, two optional keys and a reviewed flag) and moves it
 * to and from the FieldData/CWFData section of the XML info kept in a file read through ZolParser.
 * A path given to the constructor is only stored; the first property access calls Load, which
 * parses the info and fills the fields through FromXml. Save parses the file's current info again,
 * merges the values in through ToXml and assigns the result back to the parser's Info.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
public class CaseReviewDetails : ICaseReviewDetails
{
	/// <summary>
	/// Working folder handed to every ZolParser; the constructor sets it to the system temp path.
	/// </summary>
	private string _dataFolder;

	private string _zolFile;

	/// <summary>
	/// Set at the start of Load, so at most one lazy load is attempted per instance, even if that
	/// load throws.
	/// </summary>
	private bool _wasLoad;

	private IList<string> _caseTags;

	private Guid _caseType;

	private Guid? _parsedCaseDetailKey;

	private bool _hasBeenReviewed;

	private Guid? _cwfFileKey;

	/// <summary>
	/// Each accessor below calls EnsureLoad first, so on an instance built with a path, the file's
	/// values are read before any get or set.
	/// </summary>
	public IList<string> CaseTags
	{
		get
		{
			this.EnsureLoad();
			return this._caseTags;
		}
		set
		{
			this.EnsureLoad();
			this._caseTags = value;
		}
	}

    public Guid CaseType
    {
        get
        {
            this.EnsureLoad();
            return this._caseType;
        }
        set
        {
            this.EnsureLoad();
            this._caseType = value;
        }
    }

	public Guid? ParsedCaseDetailKey
	{
		get
		{
			this.EnsureLoad();
			return this._parsedCaseDetailKey;
		}
		set
		{
			this.EnsureLoad();
			this._parsedCaseDetailKey = value;
		}
	}
	public bool HasBeenReviewed
	{
		get
		{
			this.EnsureLoad();
			return this._hasBeenReviewed;
		}
		set
		{
			this.EnsureLoad();
			this._hasBeenReviewed = value;
		}
	}

    public Guid? CwfFileKey
    {
        get
        {
            this.EnsureLoad();
            return this._cwfFileKey;
        }
        set
        {
            this.EnsureLoad();
            this._cwfFileKey = value;
        }
    }

	/// <summary>
	/// The license check runs before any field is set, so a failed check stops construction.
	/// ResetFields here calls the CaseType setter, but _zolFile is still null, so EnsureLoad does
	/// nothing.
	/// </summary>
	public CaseReviewDetails()
	{
		new License.License().ValidateLicense();
		this._dataFolder = Path.GetTempPath();
		this.ResetFields();
	}

	public CaseReviewDetails(string zolFilePath) : this()
	{
		this._zolFile = zolFilePath;
	}

	private void EnsureLoad()
	{
		// With no stored path, the properties just keep their reset defaults until Load or FromXml
		// is called.
		if (!this._wasLoad && !string.IsNullOrEmpty(this._zolFile))
		{
			this.Load(this._zolFile);
		}
	}

	private void ResetFields()
	{
        this.CaseType = EnumUtils.Guid(RALBEREN.EvmeFen.SDK.CaseType.Unset);
		this._caseTags = null;
		this._parsedCaseDetailKey = null;
		this._hasBeenReviewed = false;
		this._cwfFileKey = null;
	}

	public void Load(string zolFilePath)
	{
		// Setting the flag before FromXml runs matters: FromXml assigns through the property
		// setters, and each setter calls EnsureLoad, which would otherwise call Load again.
		this._wasLoad = true;
		VerifyPath.File(zolFilePath, "zolFilePath");
		ZolParser zol = new ZolParser(zolFilePath, this._dataFolder);
		this.FromXml(XElement.Parse(zol.Info));
	}

	public void Save(string zolFilePath)
	{
		// Save does not store the path, and reading the properties in ToXml can first trigger the
		// lazy load from the constructor's path.
		VerifyPath.File(zolFilePath, "zolFilePath");
		ZolParser zol = new ZolParser(zolFilePath, this._dataFolder);
		XElement doc = XElement.Parse(zol.Info);
		this.ToXml(doc);
		zol.Info = doc.ToString();
	}

	public void ToXml(XElement doc)
	{
		if (doc == null)
		{
			throw new ArgumentNullException("doc");
		}
		// FieldData and CWFData are created when the document has none yet.
		XElement fieldData = doc.Element("FieldData");
		if (fieldData == null)
		{
			fieldData = new XElement("FieldData");
			doc.Add(fieldData);
		}
		XElement cwfData = fieldData.Element("CWFData");
		if (cwfData == null)
		{
			cwfData = new XElement("CWFData");
			fieldData.Add(cwfData);
		}
		// Each value's old element is removed before it is added again, so calling ToXml
		// repeatedly replaces elements instead of duplicating them. Rewritten elements end up
		// after any other children of CWFData.
		XElement caseTags = cwfData.Element("CaseTags");
		if (caseTags != null)
		{
			caseTags.RemoveAll();
			caseTags.Remove();
		}
		// A null tag list writes no CaseTags element, while an empty list writes an empty one;
		// FromXml reads these back as null and as an empty list.
		if (this.CaseTags != null)
		{
			XElement caseTagsElement = new XElement("CaseTags");
			cwfData.Add(caseTagsElement);
			foreach (string caseTag in this.CaseTags)
			{
				XmlHelper.AddChild<string>(caseTagsElement, "CaseTag", caseTag);
			}
		}
		XElement caseType = cwfData.Element("CaseType");
		if (caseType != null)
		{
			caseType.Remove();
		}
		// The case type is stored as the enum's integer value, not as the Guid held in memory.
		XmlHelper.AddChild<int>(cwfData, "CaseType", Convert.ToInt32(EnumUtils.GetEnumFromGuid<RALBEREN.EvmeFen.SDK.CaseType>(this.CaseType)));
		XElement parsedCaseDetailKey = cwfData.Element("ParsedCaseDetailKey");
		if (parsedCaseDetailKey != null)
		{
			parsedCaseDetailKey.Remove();
		}
		if (this.ParsedCaseDetailKey.HasValue)
		{
			XmlHelper.AddChild<Guid?>(cwfData, "ParsedCaseDetailKey", this.ParsedCaseDetailKey);
		}
		// HasBeenReviewed is always written, as "Yes" or "No"; the two keys are omitted when null.
		XElement hasBeenReviewed = cwfData.Element("HasBeenReviewed");
		if (hasBeenReviewed != null)
		{
			hasBeenReviewed.Remove();
		}
		XmlHelper.AddChild<string>(cwfData, "HasBeenReviewed", (this.HasBeenReviewed ? "Yes" : "No"));
		XElement cwfFileKey = cwfData.Element("CwfFileKey");
		if (cwfFileKey != null)
		{
			cwfFileKey.Remove();
		}
		if (this.CwfFileKey.HasValue)
		{
			XmlHelper.AddChild<Guid?>(cwfData, "CwfFileKey", this.CwfFileKey);
		}
	}

	public void FromXml(XElement doc)
	{
		if (doc == null)
		{
			throw new ArgumentNullException("doc");
		}
		// ResetFields restores the case type, tags, keys and reviewed flag to their defaults, so a
		// second FromXml on the same instance keeps nothing that the new document lacks.
		this.ResetFields();
		XElement fieldData = doc.Element("FieldData");
		if (fieldData == null)
		{
			return;
		}
		XElement cwfData = fieldData.Element("CWFData");
		if (cwfData == null)
		{
			return;
		}
		XElement caseTags = cwfData.Element("CaseTags");
		if (caseTags != null)
		{
			this.CaseTags = new List<string>();
			// Only children named CaseTag are read; other children of CaseTags are skipped.
			foreach (XElement caseTag in from item in caseTags.Elements()
				where item.Name == "CaseTag"
				select item)
			{
				this.CaseTags.Add(caseTag.Value);
			}
		}
		XElement caseType = cwfData.Element("CaseType");
		if (caseType != null && caseType.Value != string.Empty)
		{
            this.CaseType = EnumUtils.Guid(EnumUtils.ConvertToEnum<RALBEREN.EvmeFen.SDK.CaseType>(caseType.Value));
		}
		XElement parsedCaseDetailKey = cwfData.Element("ParsedCaseDetailKey");
		// An empty element is treated like a missing one, but text that is not a valid Guid makes
		// the Guid constructor throw a FormatException.
		if (parsedCaseDetailKey != null && parsedCaseDetailKey.Value != string.Empty)
		{
			this.ParsedCaseDetailKey = new Guid?(new Guid(parsedCaseDetailKey.Value));
		}
		XElement hasBeenReviewed = cwfData.Element("HasBeenReviewed");
		// Only the exact text "Yes" counts as reviewed; a missing element or any other value
		// leaves the flag false.
		if (hasBeenReviewed != null && hasBeenReviewed.Value == "Yes")
		{
			this.HasBeenReviewed = true;
		}
		XElement cwfFileKey = cwfData.Element("CwfFileKey");
		if (cwfFileKey != null && cwfFileKey.Value != string.Empty)
		{
			this.CwfFileKey = new Guid?(new Guid(cwfFileKey.Value));
		}
	}
}
}
