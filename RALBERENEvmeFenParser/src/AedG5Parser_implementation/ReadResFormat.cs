/*
 * Loads an XML format description through OutputXMLDocument and turns it into one ResFormatXmlData
 * of lookup tables. The constructor loads the document, and ReadFile must then be called to fill
 * Rsxd. ReadFile passes the node two levels below the root element to ReadXMLFilePart. That method
 * reads its direct children named Annotation, ECG_Block and DataDefinitions into separate
 * dictionaries. A missing required attribute throws NullReferenceException, a non-numeric value
 * throws FormatException, and a repeated dictionary key throws ArgumentException.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
	using System;
	using System.Collections.Generic;
	using System.Xml;

	internal class ReadResFormat
	{
		private OutputXMLDocument outputXmlDoc;

		/// <summary>
		/// Null until ReadFile runs; each call replaces it with a new instance.
		/// </summary>
		public ResFormatXmlData Rsxd;

		private XmlDocument doc;

		public ReadResFormat(string fileName)
		{
			this.outputXmlDoc = new OutputXMLDocument(fileName);
			this.doc = this.outputXmlDoc.Doc;
		}

		public void ReadFile()
		{
			// Takes the first child of the root element's first child, so a file shaped
			// root/first/first has its definitions as children of that innermost node; a missing
			// level throws NullReferenceException.
			XmlNode node = doc.DocumentElement.FirstChild.FirstChild;
			this.Rsxd = new ResFormatXmlData();
			// Rsxd is assigned before parsing, so if parsing throws, Rsxd is non-null but its
			// collections are never set.
			ReadXMLFilePart(node, this.Rsxd);
		}

		private static void ReadXMLFilePart(XmlNode node, ResFormatXmlData rsxd)
		{
			int i;
			XmlNodeList childNodes;
			List<string> maskName;
			List<string> maskValue;
			// All tables are built locally and only attached to rsxd after the loop, so rsxd
			// receives nothing unless every node parses.
			Dictionary<int, ResFormatAnn> annotations = new Dictionary<int, ResFormatAnn>();
			Dictionary<string, ResFormatECG_refSubAnn> ecgBlock_refSubAnn = new Dictionary<string, ResFormatECG_refSubAnn>();
			Dictionary<string, ResFormatECG_DataSubAnn> ecgBlock_dataSubAnn = new Dictionary<string, ResFormatECG_DataSubAnn>();
			// Stays null when no GenericSubAnn element exists; when several exist, the last one
			// read wins.
			ResFormatGenericSubAnn ecggenericSubAnn = null;
			// Shared by every DataTypes element in the file, so type IDs must be unique across all
			// of them, not just within one.
			Dictionary<int, GenericSubAnnDataType> dataTypes = new Dictionary<int, GenericSubAnnDataType>();
			Dictionary<string, DataDefinition> dataDefinations = new Dictionary<string, DataDefinition>();

			XmlNodeList nodeList = node.ChildNodes;
			foreach (XmlNode xmlNode in nodeList)
			{
				// These are separate if checks on the same node, and elements with any other name
				// are skipped silently.
				if (xmlNode.Name == "Annotation")
				{
					//Store the values read from the xml file
					var rfa = new ResFormatAnn();
					Dictionary<string, ResFormatAnnField> fields = new Dictionary<string, ResFormatAnnField>();
					rfa.AnnName = xmlNode.Attributes["Name"].Value;
					// The Value attribute becomes the annotation's dictionary key, so two
					// annotations with the same Value throw.
					rfa.AnnValue = int.Parse(xmlNode.Attributes["Value"].Value);
					rfa.AnnSize = int.Parse(xmlNode.Attributes["AnnSize"].Value);
					foreach (XmlNode p in xmlNode.ChildNodes)
					{
						if (p.Name == "Field")
						{
							var raf = new ResFormatAnnField();
							raf.AnnFldName = p.Attributes["Name"].Value;
							raf.AnnFldType = p.Attributes["Type"].Value;
							raf.AnnFldOffset = int.Parse(p.Attributes["Offset"].Value);
							// Size is optional and kept as a string; without it AnnFldSize keeps
							// its default.
							if (p.Attributes["Size"] != null)
							{
								raf.AnnFldSize = p.Attributes["Size"].Value;
							}
							// Field names must be unique within one annotation, though the same
							// name may appear in different annotations.
							fields.Add(raf.AnnFldName, raf);
						}
					}
					rfa.AnnFields = fields;
					annotations.Add(rfa.AnnValue, rfa);
				}
				if (xmlNode.Name == "ECG_Block")
				{
					foreach (XmlNode k in xmlNode.ChildNodes)
					{
						if (k.Name == "RefSubAnnotation")
						{
							// Store the values for reference subannotation
							var elrs = new ResFormatECG_refSubAnn();
							elrs.Name = k.Attributes["Name"].Value;
							elrs.HexValue = k.InnerText;
							if (k.Attributes["Show"] != null)
							{
								elrs.Show = int.Parse(k.Attributes["Show"].Value);
							}
							// Keyed by the element's inner text, not by its Name attribute.
							ecgBlock_refSubAnn.Add(elrs.HexValue, elrs);
						}
						if (k.Name == "DataSubAnnotation")
						{
							// Store the values for data subannotation
							var eldsa = new ResFormatECG_DataSubAnn();
							// Name is read only when the element has attributes, so an
							// attribute-less DataSubAnnotation keeps a default Name.
							if (k.Attributes.Count > 0)
							{
								eldsa.Name = k.Attributes["Name"].Value;
							}
							// The first child holds the id; the following children are treated as
							// masks.
							eldsa.HexId = k.FirstChild.InnerText;
							maskName = new List<string>();
							maskValue = new List<string>();
							// With four children, indices 1 to 3 give three masks. With two or
							// fewer children, only the last child is taken, and with exactly one
							// child that last child is the id node itself.
							if (k.ChildNodes.Count > 2)
							{
								for (i = 1; i < k.ChildNodes.Count; i++)
								{
									maskName.Add(k.ChildNodes[i].Attributes["Name"].Value);
									maskValue.Add(k.ChildNodes[i].InnerText);
								}
							}
							else
							{
								maskName.Add(k.LastChild.Attributes["Name"].Value);
								maskValue.Add(k.LastChild.InnerText);
							}
							eldsa.MaskName = maskName;
							eldsa.MaskValue = maskValue;
							ecgBlock_dataSubAnn.Add(eldsa.HexId, eldsa);
						}
						if (k.Name == "GenericSubAnn")
						{
							// A new object per GenericSubAnn element, replacing any earlier one;
							// DataTypes still goes into the shared dictionary.
							ecggenericSubAnn = new ResFormatGenericSubAnn();
							foreach (XmlNode dataType in k.ChildNodes)
							{
								if (dataType.Name == "Header")
								{
									var r = new GenericSubAnnHeader();
									foreach (XmlNode header in dataType.ChildNodes)
									{
										if (header.Name == "HexId")
										{
											r.HexId = header.InnerText;
										}
										else if (header.Name == "HexType_msk")
										{
											r.HexType_msk = header.InnerText;
										}
										else if (header.Name == "HexNum_pckt_msk")
										{
											r.HexNum_pckt_msk = header.InnerText;
										}
									}
									ecggenericSubAnn.Header = r;
								}
								else if ((dataType.Name == "ChangedVerHeader"))
								{
									var gheader = new GenSubAnnVerChangeHeaderData();
									foreach (XmlNode changedHeader in dataType.ChildNodes)
									{
										if (changedHeader.Name == "HexId")
										{
											gheader.HexId = changedHeader.InnerText;
										}
										else if (changedHeader.Name == "HexType_msk")
										{
											gheader.HexType_msk = changedHeader.InnerText;
										}
										else if (changedHeader.Name == "HexNum_pckt_msk")
										{
											gheader.HexNum_pckt_msk = changedHeader.InnerText;
										}
										else if (changedHeader.Name == "Eyecatcher")
										{
											gheader.Eyecatcher = changedHeader.InnerText;
										}
										else if (changedHeader.Name == "DMaskValue")
										{
											gheader.DmaskName = changedHeader.Attributes["Name"].Value;
											gheader.DmaskValue = changedHeader.InnerText;
										}
									}
									gheader.HeaderVersion = int.Parse(dataType.Attributes["Version"].Value);
									ecggenericSubAnn.ChangedVerHeader = gheader;
								}
								else if (dataType.Name == "ChangedVerFooter")
								{
									var gfooter = new GenSubAnnVerChangeFooterData();
									foreach (XmlNode changedFooter in dataType.ChildNodes)
									{
										if (changedFooter.Name == "Eyecatcher")
										{
											gfooter.Eyecatcher = changedFooter.InnerText;
										}
										else if (changedFooter.Name == "DMaskValue")
										{
											gfooter.DmaskName = changedFooter.Attributes["Name"].Value;
											gfooter.DmaskValue = changedFooter.InnerText;
										}
									}
									gfooter.FooterVersion = int.Parse(dataType.Attributes["Version"].Value);
									ecggenericSubAnn.ChangedVerFooter = gfooter;
								}
								else if (dataType.Name == "DataTypes")
								{
									foreach (XmlNode typeList in dataType.ChildNodes)
									{
										var datatype = new GenericSubAnnDataType();
										datatype.TypeID = int.Parse(typeList.Attributes["ID"].Value);
										if (typeList.Attributes["Name"] != null)
										{
											datatype.TypeName = typeList.Attributes["Name"].InnerText;
										}
										var lPackets = new List<GenericSubAnnPacket>();
										foreach (XmlNode type in typeList.ChildNodes)
										{
											var packet = new GenericSubAnnPacket();
											packet.Packet_num = int.Parse(type.Attributes["ID"].Value);
											var maskList = new List<MskNameValue>();
											// Enumerating an XmlNode walks its child nodes, so
											// each child of a packet becomes one mask entry.
											foreach (XmlNode msk in type)
											{
												var bd = new MskNameValue();
												bd.MaskName = msk.Attributes["Name"].Value.ToString();
												bd.MaskValue = msk.InnerText;
												if (msk.Attributes["MultValue"] != null)
												{
													bd.MultValue = msk.Attributes["MultValue"].Value.ToString();
												}
												maskList.Add(bd);
											}
											packet.MaskNameValue = maskList;
											lPackets.Add(packet);
										}
										datatype.Packets = lPackets;
										dataTypes.Add(datatype.TypeID, datatype);
									}
									ecggenericSubAnn.DataTypes = dataTypes;
								}
							}
						}
					}
				}
				// Each DataDefinitions element becomes one entry keyed by its Name attribute;
				// enums are keyed by their numeric value, so two enums with the same value throw.
				if (xmlNode.Name == "DataDefinitions")
				{
					//Store the values read from the xml file for Dataversion
					var dataDef = new DataDefinition();
					dataDef.DataDefName = xmlNode.Attributes["Name"].InnerText;

					var enumDictionary = new Dictionary<int, DataDefEnum>();
					foreach (XmlNode def in xmlNode.ChildNodes)
					{
						if (def.Name == "Enum")
						{
							var enm = new DataDefEnum();
							enm.Name = def.Attributes["Name"].Value;
							enm.Value = int.Parse(def.InnerText);
							enumDictionary.Add(enm.Value, enm);
						}
					}
					dataDef.DefEnums = enumDictionary;
					dataDefinations.Add(dataDef.DataDefName, dataDef);
				}
			}
			rsxd.Annotations = annotations;
			rsxd.EcgBlock_refSubAnn = ecgBlock_refSubAnn;
			rsxd.EcgBlock_dataSubAnn = ecgBlock_dataSubAnn;
			rsxd.EcggenericSubAnn = ecggenericSubAnn;
			rsxd.DataDefinations = dataDefinations;
		}
	}
}
