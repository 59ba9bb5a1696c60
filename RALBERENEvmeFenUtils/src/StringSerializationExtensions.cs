using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Domain;
using Model;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utilities.OggVorbis;

namespace RALBEREN.EvmeFen.Utils
{
	/// <summary>
	/// Deserialize data and ensure it's presented the way the legacy .NET Evmefen library would
	/// </summary>
	[ComVisible(false)]
	public static partial class StringSerializationExtensions
	{
		/// <summary>
		/// Deserialize an XML, JSON or TDP string to an XElement, taking care of load vs parse issue
		/// </summary>
		/// <param name="value">The source value which should be an Xml string, a Json string, or the path
		/// to a file containing a full disclosure report.</param>
		/// <returns>An XElement</returns>
		public static XElement ToXElement(this string value)
		{
			if (string.IsNullOrEmpty(value))
				throw new ArgumentNullException("value");

			// A leading '<' is taken as inline XML. Any other value is treated as a file path.
			if (value.StartsWith("<"))
			{
				return XElement.Parse(value);
			}
			var path = VerifyPath.File(value);
			var extension = VerifyPath.Extension(value);
			switch (extension)
			{
				case ".json":
					return ToXElementFromJSONFile(path);
				case ".tdp":
					return ToXElementFromTDPFile(path);
				// Any extension other than .json or .tdp is loaded as an XML file.
				default:
					return XElement.Load(path);
			}
		}

		/// <summary>
		/// Deserialize a JSON file to XML
		/// </summary>
		/// <param name="path">The path to the JSON file</param>
		/// <returns>An XElement</returns>
		[Obsolete]
		public static XElement ToXElementFromJSONFile(this string path)
		{
			VerifyPath.File(path);
			var json = File.ReadAllText(path);
			// The audio is expected beside the JSON file, with the same base name and the XA data
			// extension.
			var audioFileName = Path.ChangeExtension(path, Constants.XADataFileExt);

			return JsonConvert.DeserializeXNode(InjectAudioIntoRootObjectNode(json, audioFileName)).Root;
		}

		/// <summary>
		/// Deserializes a text stream and audio stream to a <see cref="XElement"/>
		/// </summary>
		/// <param name="text">JSON text</param>
		/// <param name="audioBytes">Audio bytes</param>
		/// <returns></returns>
		[Obsolete]
		public static XElement ToXElementFromJSONText(this string text, byte[] audioBytes)
		{
			string tempAudioFile = string.Empty;

			try
			{
				// With null or empty audio no temp file is made, and the JSON is converted without
				// audio.
				if (audioBytes != null && audioBytes.Any())
				{
					tempAudioFile = SafeFileOperations.GetTempFileNameWithExtension(Constants.XADataFileExt);
					File.WriteAllBytes(tempAudioFile, audioBytes);
				}

				return JsonConvert.DeserializeXNode(InjectAudioIntoRootObjectNode(text, tempAudioFile)).Root;
			}
			finally
			{
				if (File.Exists(tempAudioFile))
					File.Delete(tempAudioFile);
			}
		}

		/// <summary>
		/// Deserialize a TDP (Binary Serialization) file to XML via a temp Xml file on disk.  Note: not ideal but 
		/// there is no way to parse TDP file without Wf32 interop
		/// </summary>
		/// <param name="path">The path to the TDP file</param>
		/// <returns>An XElement</returns>
		public static XElement ToXElementFromTDPFile(this string path)
		{
			VerifyPath.File(path);
			string tempTdpFile = string.Empty;

			try
			{
				tempTdpFile = SafeFileOperations.GetTempFileName();

				// Falls back to the current directory when the registry key or value is missing.
				TdrProperties.ApplicationExecutablePath = (string)Registry.GetValue(Constants.FDApplicationRegPath, string.Empty, Environment.CurrentDirectory) ?? Environment.CurrentDirectory;
				TdrProperties.XmlWaveFormat = TdrProperties.XmlWaveFormatEnum.XmlWaveType_Base64;
				// The new instance is not kept. The calls below go through
				// ModelHelper.FormattedDataModel.
				new FormattedDataModel(true);
				ModelHelper.FormattedDataModel.OpenTdpFile(path);
				ModelHelper.FormattedDataModel.SaveXmlFile(tempTdpFile, true, true, true, false);

				return XElement.Load(tempTdpFile);
			}
			finally
			{
				// Runs on failure too, so the temp XML never outlives the call.
				File.Delete(tempTdpFile);
			}
		}

		/// <summary>
		/// Injects typed base64 encoded audio data into XA data type
		/// </summary>
		/// <param name="text">The string to modify</param>
		/// <param name="base64Audio">The base64 encoded wave data</param>
		/// <returns>The modified string</returns>
		[Obsolete]
		public static string InjectAudioFile(this string text, string base64Audio)
		{
			if (text == null)
				throw new ArgumentNullException("text");

			if (base64Audio == null)
				throw new ArgumentNullException("base64Audio");

			if (ContainsAudioFile(text))
				throw new ArgumentException("text already contains audio data", "text");

			var zlInfoEnd = text.IndexOf(XMapper.FDMarkupInfoTag, 0);
			if (zlInfoEnd < 0)
				throw new ArgumentException(@"Showing Low Lyingin not found in text", "text");

			// The search starts at the info tag, so the data type found is the first one after it.
			// The new text goes in one character past its start.
			var insertAtIndex = text.IndexOf(XMapper.FDZlXaInfoDataType, zlInfoEnd);
			if (insertAtIndex < 0)
				throw new ArgumentException(@"XA Audio Section not found in text", "text");

			var newText = string.Format(JsonConstants.CARData, base64Audio);
			return text.Insert(insertAtIndex + 1, newText);
		}

		/// <summary>
		/// Tests whether a text string contains audio data
		/// </summary>
		/// <param name="text">The string to test</param>
		/// <returns>True if XAData is present, false otherwise</returns>
		public static bool ContainsAudioFile(this string text)
		{
			if (text == null)
				return false;

			// The test is > 0, so a match at index 0 counts as no audio.
			return text.IndexOf(XMapper.FDXAData, 0) > 0;
		}

		/// <summary>
		/// Writes the source data to a stream, with the audio data of its RawSegments
		/// replaced by a single compiled (and base64 encoded) audio segment containing all 
		/// that segments audio, with silences populated
		/// </summary>
		/// <param name="text">The text to process</param>
		/// <param name="audioFile">The audio file used when the text holds no audio data</param>
		/// <param name="outStream">The outgoing text stream</param>
		[Obsolete("Use RALBEREN.EvmeFen.SDK.XSeriesAudioInjector.InjectAudioIntoJsonFullDisclosureReport")]
		public static void PreprocessJSONText(this string text, string audioFile, Stream outStream)
		{
			List<string> tempFiles = new List<string>();
			try
			{
				// Parse source data
				var root = text.ToJObject();

				// No Grid, quit
				if (root.SelectToken(JsonConstants.GridRootNode) == null)
					return;
				// Silence lengths in milliseconds, in the order they appear in the segments.
				var pauses = new List<long>();

				using (var writer = new JsonTextWriter(new StreamWriter(outStream)))
				{
					// Write out the 1) Grid data and 2) Low Lying Information data
					var formatType = root[JsonConstants.GridRootNode][JsonConstants.FormatNode];
					writer.WriteStartObject();
					writer.WritePropertyName(JsonConstants.GridRootNode);
					writer.WriteStartObject();

					writer.WritePropertyName(JsonConstants.FormatNode);
					writer.WriteValue(formatType);

					writer.WritePropertyName(XMapper.FDZlInfoDataType);
					writer.WriteStartArray();
					writer.WriteStartObject();
					writer.WritePropertyName(XMapper.FDMarkupInfoTag);
					writer.WriteStartArray();

					writer.WriteRaw(JsonConstants.XALimitHeader);

					// Find RawSegments nodes
					var xa = root[JsonConstants.GridRootNode][XMapper.FDZlInfoDataType].Children()[XMapper.FDMarkupInfoTag].Children().Children();

					byte[] sourceAudioBytes = null;
					foreach (var item in xa)
					{
						var rawSegment = item as JProperty;
						if (rawSegment == null)
							continue;

						switch (rawSegment.Name)
						{
							// Copy audio data to use later
							case XMapper.FDAudioDataTag:
								// The source audio entry is not copied to the output. Its bytes
								// are stitched and written back as one entry further down.
								sourceAudioBytes = Convert.FromBase64String((string)rawSegment.Value<JToken>());
								continue;

							// Push pauses in prior to audio
							case XMapper.FDPhraseListTag:
								var segment = rawSegment.Children();
								if ((string)segment[XMapper.AudioType].FirstOrDefault() == XMapper.SilenceAudioValue)
								{
									var pause = segment[XMapper.FDSegmentDurationTag].First();
									if (pause != null)
									{
										// Only the sub-second part of the millisecond field is
										// kept. For example, 2 seconds and 1500 ms gives 2000 +
										// 500 = 2500.
										var ms = ((int)pause[XMapper.FDSecondTag]) * 1000 + ((int)pause[XMapper.FDMillisecondsTag]) % 1000;
										pauses.Add(ms);
									}
								}
								break;
						}
						// get contents and write them out
						writer.WriteStartObject();
						writer.WriteRaw(rawSegment.ToString(Formatting.None));
						writer.WriteEndObject();
					}

					// Compile audio
					if (sourceAudioBytes != null || File.Exists(audioFile))
					{
						var stitchedAudio = new byte[] { };
						try
						{
							// Gives the flatten step at least one pause (zero ms) when no silence
							// segments were found.
							if (!pauses.Any())
								pauses.Add(0);

							if (sourceAudioBytes != null)
							{
								// Write the audio segment to a temp file
								var tempAudio = SafeFileOperations.GetTempFileNameWithExtension(Constants.XADataFileExt);
								tempFiles.Add(tempAudio);
								File.WriteAllBytes(tempAudio, sourceAudioBytes);

								stitchedAudio = OggUtils.FlattenAndPrependSilence(tempAudio, pauses);

							}
							else
							{
								stitchedAudio = OggUtils.FlattenAndPrependSilence(audioFile, pauses);
							}
						}
						catch
						{
							// do nothing, Write the data out sans audio
						}
						// stitchedAudio stays empty when stitching throws, so the report is
						// written without audio.
						if (stitchedAudio.Any()) // write it out
						{
							writer.WriteStartObject();

							writer.WritePropertyName(XMapper.FDAudioDataTag);
							writer.WriteValue(Convert.ToBase64String(stitchedAudio));

							writer.WriteEndObject();
						}
					}
				}
			}
			finally
			{
				// Temp audio files are removed even when writing fails.
				tempFiles.ForEach(File.Delete);
			}

		}

		/// <summary>
		/// Replace the arr RawData with the concatenation of pre-silenced audio from the RawSegments
		/// Overlapping audio is truncated
		/// </summary>
		/// <param name="json">JSON Text</param>
		/// <param name="audioFile">The audio filename</param>
		/// <returns>JSON text with audio segments consolidated to a single channel/stream</returns>
		private static string InjectAudioIntoRootObjectNode(this string json, string audioFile)
		{
			var tempFiles = new List<string>();
			try
			{

				var root = json.ToJObject();

				// Check if it is a full disclosure report with an Array Element structure (Grid as root)
				if (root.SelectToken(JsonConstants.GridRootNode) == null)
				{
					// Text without the Grid root is returned unchanged.
					return json;
				}

				// Replace RawData elements
				foreach (var n in root.Descendants().Where(_ => _ is JProperty && ((JProperty)_).Name == JsonConstants.RawDataNode))
				{
					ReplaceJsonPropertyContentsOfListNGrid(n as JProperty, JsonConstants.SpaceNodesNGrid);
					ReplaceJsonPropertyContentsOfListNGrid(n as JProperty, JsonConstants.SegmentNodesNGrid);
				}

				foreach (var n in root.Descendants().Where(_ => _ is JProperty && ((JProperty)_).Name == JsonConstants.SpaceNodeNGrid))
				{
					ReplaceJsonPropertyContentsOfListNGrid(n as JProperty, JsonConstants.DirectionalMovementNode);
					ReplaceJsonPropertyContentsOfListNGrid(n as JProperty, JsonConstants.SSQGoingpRespirationNode);
					ReplaceJsonPropertyContentsOfListNGrid(n as JProperty, JsonConstants.DataColorNode);
					ReplaceJsonPropertyContentsOfListNGrid(n as JProperty, JsonConstants.MarkupInfoNode);
					ReplaceJsonPropertyContentsOfListNGrid(n as JProperty, JsonConstants.SSQMilliSecondsNode);
					ReplaceJsonPropertyContentsOfListNGrid(n as JProperty, JsonConstants.SSQBandwidthNode);
					ReplaceJsonPropertyContentsOfListNGrid(n as JProperty, JsonConstants.DirectionalEnergyNode);
					ReplaceJsonPropertyContentsOfListNGrid(n as JProperty, JsonConstants.SSQMillisecondsNode);
					ReplaceJsonPropertyContentsOfListNGrid(n as JProperty, JsonConstants.SSQSignalNode);
				}

				var pauses = new List<long>(); // number of ms of each silence

				var builder = new StringBuilder();
				using (var writer = new JsonTextWriter(new StringWriter(builder)))
				{
					writer.WriteStartObject();
					writer.WritePropertyName(JsonConstants.GridRootNode);
					writer.WriteStartObject();

					writer.WritePropertyName(JsonConstants.FormatNode);
					// The format is always written as 5 here, while PreprocessJSONText copies the
					// source value.
					writer.WriteValue(5);

					writer.WritePropertyName(XMapper.FDMarkupInfoTag);
					writer.WriteStartObject();

					// Remove All CAR data now... we will write it back later concatenated into one
					var rawData =
						root[JsonConstants.GridRootNode][XMapper.FDZlInfoDataType]
							.Children()[XMapper.FDMarkupInfoTag].Children().Children().Select(_ => _);

					var count = 0;
					byte[] carBytes = null;

					foreach (JProperty jObject in rawData)
					{
						var token = jObject.Value<JToken>();
						if (jObject.Name == XMapper.FDAudioDataTag)
						{
							// The audio entry is held back rather than written, and is replaced by
							// the stitched track below.
							carBytes = Convert.FromBase64String((string)token);
						}
						else
						{
							// A separator goes before every written entry except the first.
							if (count++ > 0)
								writer.WriteRaw(JsonConstants.CloseClosePropertyOpenOpen);

							switch (jObject.Name)
							{
								case JsonConstants.RepeatedText:
									var id = token.ToString().Replace(JsonConstants.RText, JsonConstants.TextReplacement);
									writer.WriteRaw(id);
									break;
								case XMapper.FDSegementTextTag:
								case JsonConstants.RepeatedTextNode:
									var plain = token.ToString().Replace(JsonConstants.SilenceMarker, JsonConstants.SilenceMarkerText);
									writer.WriteRaw(plain);
									break;
								default:
									writer.WriteRaw(token.ToString());
									break;
							}

							// get pause lengths
							if (jObject.Name != XMapper.FDPhraseListTag) continue;

							var segment = jObject.Children();
							if ((string)segment[XMapper.AudioType].FirstOrDefault() == XMapper.SilenceAudioValue)
							{
								var pause = segment[XMapper.FDSegmentDurationTag].First();
								if (pause == null) continue;
								var ms = ((int)pause[XMapper.FDSecondTag]) * 1000 + ((int)pause[XMapper.FDMillisecondsTag]) % 1000;
								pauses.Add(ms);
							}
						}
					}

					// Embedded audio wins over the file. If there is neither, no audio entry is
					// written.
					if (carBytes != null || File.Exists(audioFile))
					{
						var stitched = new byte[] { };
						// Build the concatenated Audio Segment with
						try
						{
							if (!pauses.Any())
								pauses.Add(0);

							if (carBytes != null)
							{
								// Write the audio segment to a temp file
								var tempAudio = SafeFileOperations.GetTempFileNameWithExtension(Constants.XADataFileExt);
								tempFiles.Add(tempAudio);
								File.WriteAllBytes(tempAudio, carBytes);
								stitched = OggUtils.FlattenAndPrependSilence(tempAudio, pauses);
							}
							else
							{
								stitched = OggUtils.FlattenAndPrependSilence(audioFile, pauses);
							}
						}
						catch
						{
							// do nothing, Write the data out sans audio
						}

						// Inject the resultant audio if we have resultant audio
						if (stitched.Any())
						{
							// The separator is needed because at least one entry may already have
							// been written raw before the audio.
							writer.WriteRaw(JsonConstants.CloseClosePropertyOpenOpen);

							writer.WritePropertyName(XMapper.FDAudioDataTag);
							writer.WriteValue(Convert.ToBase64String(stitched));
						}
					}

					// Closes, in order, the markup info object, the Grid object and the root
					// object.
					writer.WriteEndObject();
					writer.WriteEndObject();
					writer.WriteEndObject();
					return builder.ToString();
				}
			}
			finally
			{
				tempFiles.ForEach(File.Delete);
			}
		}

		/// <summary>
		/// Parse JSON Text to JObject
		/// </summary>
		/// <param name="text">The JSON text</param>
		/// <returns>A Newtonsoft Json JObject</returns>
		public static JObject ToJObject(this string text)
		{
			// A quoted wrapper is stripped by dropping two characters at each end.
			if (text.StartsWith(@"'"))
				text = text.Substring(2, text.Length - 4);
			// Every backslash is removed, including those inside string values.
			text = text.Replace(@"\", string.Empty);  // replace any escape characters
			try
			{

				return JObject.Parse(text);
			}
			catch (Exception ex)
			{
				// The message quotes at most the first 50 characters of the text.
				throw new ApplicationException(string.Format(@"Parsing failed.  Sample: {0} Err:{1}", text.Length < 51 ? text : text.Substring(0, 50) + "...", ex));
			}
		}


		private static void ReplaceJsonPropertyContentsOfListNGrid(this JProperty property, string nodeName)
		{
			if (property == null)
				return;

			var delim = property.Value[nodeName];
			if (delim == null)
				return;

			var sb = new StringBuilder();
			foreach (var j in delim.Values<JToken>())
				sb.AppendFormat(@"//{0}", j);

			// Only arrays are rewritten. A property of any other kind is left as it was.
			if (delim is JArray children)
			{
				children.RemoveAll();
				children.Add(sb.ToString());
			}
		}
	}
}
