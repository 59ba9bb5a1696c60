/*
 * Converts a recorded case file into one UTF-8 XML document and offers the conversion to COM
 * clients through the IExport interface. Creating an Export checks the license first, so no export
 * can start without an active license. The Export method picks a route by file extension. A .zol
 * file is opened by ZolParser, which supplies both the device description and the values handed to
 * the case parser. A .bim file is parsed using only its byte length. The twelve-lead vitals then
 * pass through the private fragment writers, which each open, fill and close their own element on
 * one shared XmlWriter, while ExportProgress reports percentages along the way.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Utils;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.SDK
{
    /// <summary>
    /// The fixed Guid and ProgId give COM clients a stable identity for this class, so changing
    /// either breaks clients that are already registered against them.
    /// </summary>
    [Guid("D8217C2C-F533-4b25-9156-69CC4D2ED9C0")]
    [ProgId("RALBEREN.EvmeFen.SDK.Export")]
    public class Export : IExport
    {
        /// <summary>
        /// Holds the working folder handed to ZolParser for .zol files. It starts at the library
        /// default until TempFolder is set.
        /// </summary>
        private string _tempFolder = SafeFileOperations.DefaultTempFolder;

        // Event
        public event ExportProgressDelegate ExportProgress;

        // Properties
        public string TempFolder
        {
            get
            {
                return _tempFolder;
            }
            set
            {
                // Stores whatever VerifyPath.Directory returns rather than the raw value, so the
                // check (and any rewriting it does) happens at assignment time, not during an
                // export.
                _tempFolder = VerifyPath.Directory(value, null);
            }
        }

        // Methods
        public Export()
        {
            // The comparison relies on the ordering of the LicenseState values: any state that
            // sorts below Active makes construction fail, so no half-built instance exists.
            if (new License.License().ValidateLicense() < LicenseState.Active)
            {
                throw new Exception(Resources.LicenseNotValid);
            }
        }

        /// <summary>
        /// Implemented explicitly, so callers reach it only through an IExport reference. It
        /// validates both paths, reads the case, and writes the XML file named by name.
        /// </summary>
        void IExport.Export(string event_data, string name)
        {
            // Both checks run before any parsing, so a bad input file or a missing output folder
            // fails before the output file is created.
            VerifyPath.File(event_data);
            VerifyPath.ParentDirectory(name);

            // extra and number are the two values passed on to CreateParser and ParseCase. They
            // are filled differently for each supported extension.
            int extra = 0;
            int number = 0;

            // progress counts the completed reporting steps. The percentage sent to listeners is
            // 100 * progress / progress_step, using integer division.
            int progress = 0;
            int progress_step = 5;  // 5 additional steps for writing elements protentially not filtered yet.

            var sniffer = (ZolParser)null;

            // Compares the last four characters of the path with the extension, ignoring case, so
            // "CASE.ZOL" and "case.zol" both match.
            if (String.Compare(event_data, event_data.Length - 4, ".zol", 0, 4, true) == 0)
            {
                // sniffer stays non-null only on this branch. Later code uses that to decide
                // whether any device configuration can be written.
                sniffer = new ZolParser(event_data, _tempFolder);
                // extra and number are passed by reference, and whatever this call leaves in them
                // goes to CreateParser and ParseCase below.
                sniffer.GetDefibData(ref extra, ref number);
            }
            else if (String.Compare(event_data, event_data.Length - 4, ".bim", 0, 4, true) == 0)
            {
                extra = 0;
                // For a .bim file the byte length serves as number, so an empty file gives 0 and
                // skips parsing altogether.
                number = (int)new FileInfo(event_data).Length;
            }
            else
            {
                // Any other extension stops the export before an output file is created.
                throw new ApplicationException(Resources.FileNotSupported + event_data);
            }


            // Stays null when number is 0. In that case the defib_vitals element is left out of
            // the output and progress_step stays at 5.
            IVital[] vitals = null;
            if (number > 0)
            {
                IDefibConfig defib_config;
                string pace_info;
                string time_stamp;
                string sensing_results;
                IEvent[] events;
                // extra is passed to the factory as well as to ParseCase, so the parser chosen can
                // depend on it.
                var records = ((IParserFactory)new ParserFactory()).CreateParser(event_data, extra);
                // Of the out values, only vitals is used afterwards. The configuration, pace, time
                // stamp, sensing and event outputs are discarded here. The step count is then
                // raised by one for each twelve-lead vital. With three such vitals, progress_step
                // becomes 8.
                records.ParseCase(event_data, extra, number, out defib_config, out pace_info, out time_stamp, out sensing_results, out events, out vitals);

                //
                // Approximately the number of vitals
                //
                progress_step += vitals.Count(q => q.Type == RALBEREN.EvmeFen.Parser.VitalType.Twl);
            }

            if (ExportProgress != null)
            {
                // This is the first of up to 5 + n reports. With progress_step 8, the first report
                // is 100 * 1 / 8 = 12 and the last is 8 / 8 = 100. For a .bim file the four
                // configuration reports never fire, so the last value is 100 * (1 + n) / (5 + n).
                ExportProgress(100 * ++progress / progress_step);
            }

            // Creates or overwrites the file at name, with UTF-8 text encoding.
            var writer = new XmlTextWriter(name, Encoding.UTF8);

            // The fragment writers below all share this writer. Each one closes exactly the
            // elements it opens, which keeps the nesting balanced.
            writer.WriteStartDocument();

            {
                writer.WriteStartElement("trauma_dx");
                // The URI is written as the xmlns attribute of the root trauma_dx element.
                writer.WriteAttributeString("xmlns", "http://www.vendor.example/prehosp");

                //
                // Write defibrillator configuration data
                //

                writer.WriteStartElement("defib_configuration");

                // Only .zol input carries device information. For .bim input the
                // defib_configuration element is written empty.
                if (sniffer != null)
                {
                    // Reads the Info text as XML and takes its first direct child named device.
                    // Text that is not well-formed XML throws here, after the output file has
                    // already been opened.
                    var final = XElement.Parse(sniffer.Info).Element("device");

                    if (final != null)
                    {
                        // The time stamp is copied before any child fragment, because an XmlWriter
                        // accepts attributes only while the start tag is still open.
                        var time_stamp = final.Attribute("time-stamp");

                        if (time_stamp != null)
                        {
                            writer.WriteAttributeString("time-stamp", time_stamp.Value);
                        }

                        // Each call copies one named child of device verbatim, when it exists, so
                        // missing children simply produce no output. The order of these calls sets
                        // the order of the elements in the output.
                        WriteElementFragment(final, "serialNumber", writer);
                        WriteElementFragment(final, "softwareVersion", writer);
                        WriteElementFragment(final, "bootSoftwareVersion", writer);
                        WriteElementFragment(final, "productCode", writer);
                        WriteElementFragment(final, "manufactureDate", writer);
                        WriteElementFragment(final, "assetTag", writer);
                        WriteElementFragment(final, "assetTagEx", writer);

                        // The four reports inside this block account for four of the five fixed
                        // steps in progress_step.
                        if (ExportProgress != null)
                        {
                            ExportProgress(100 * ++progress / progress_step);
                        }

                        WriteElementFragment(final, "calibration", writer);

                        if (ExportProgress != null)
                        {
                            ExportProgress(100 * ++progress / progress_step);
                        }

                        WriteElementFragment(final, "language", writer);

                        if (ExportProgress != null)
                        {
                            ExportProgress(100 * ++progress / progress_step);
                        }

                        WriteElementFragment(final, "settings", writer);

                        if (ExportProgress != null)
                        {
                            ExportProgress(100 * ++progress / progress_step);
                        }

                    }
                }

                // Closes defib_configuration, which is written even when it has no content.
                writer.WriteEndElement();

                //
                // Write waveform data of 12 lead
                //

                if (vitals != null && vitals.Length > 0)
                {
                    writer.WriteStartElement("defib_vitals");

                    // Only twelve-lead vitals are exported. Any other vital type in the array is
                    // skipped without output.
                    foreach (var vital in vitals.Where(q => q.Type == RALBEREN.EvmeFen.Parser.VitalType.Twl))
                    {
                        writer.WriteStartElement("defib_twelveleadecg");

                        // The Twl type test above is what makes this cast valid for each item.
                        var twl = (IVitalTwl)vital;

                        // Fixed child order inside each defib_twelveleadecg element: PatientInfo,
                        // PatientData, EcgData, then AnalysisResults. Each part is left out when
                        // its source is empty.
                        WriteElementFragment(twl.PatientInfo, writer);
                        WriteElementFragment(twl.PatientData, writer);
                        WriteElementFragment(twl, writer);
                        WriteAnalysisFragment(twl, writer);

                        writer.WriteEndElement();

                        // One report per twelve-lead vital, matching the count added to
                        // progress_step, so the final report reaches exactly 100 for a .zol file.
                        if (ExportProgress != null)
                        {
                            ExportProgress(100 * ++progress / progress_step);
                        }
                    }

                    writer.WriteEndElement();
                }

                // WriteEndDocument also closes the root trauma_dx element, which has no explicit
                // WriteEndElement.
                writer.WriteEndDocument();

                writer.Flush();
                // Close flushes the remaining buffered output and releases the output file.
                writer.Close();
            }
        }

        /// <summary>
        /// Selects the first element (direct child) of the given container named by the name argument.
        /// If the element is not found no resultant output will be produced.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="name"></param>
        /// <param name="writer"></param>
        private static void WriteElementFragment(XContainer container, string name, XmlWriter writer)
        {
            // A null container is normal here, because XElement.Element returns null for a missing
            // child.
            if (container == null || writer == null)
            {
                return;
            }

            // The name converts to an XName with no namespace, so only a child in no namespace
            // matches. Only the first matching direct child is used.
            XElement result = container.Element(name);

            if (result != null)
            {
                // Writes the whole element, with its attributes and descendants, into the current
                // position of the writer.
                result.WriteTo(writer);
            }
        }

        //
        // Write up all known elements for the patient info
        //
        private static void WriteElementFragment(IVitalTwlPatientInfo source, XmlWriter writer)
        {
            // With no patient info, no PatientInfo element is written at all, not even an empty
            // one.
            if (source == null)
            {
                return;
            }

            //
            // Open element
            //

            writer.WriteStartElement("PatientInfo");

            //
            // Basic information regarding paper speed and age
            //

            {
                writer.WriteStartElement("PaperSpeed");

                // The "D" format writes the enum or integer as its decimal number, so the filter
                // appears as a number rather than a name.
                writer.WriteAttributeString("paperspeedfilter", source.Filter.ToString("D"));

                writer.WriteString(source.PaperSpeed);

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("Age");

                writer.WriteString(source.Age.ToString("D"));

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("Gender");

                // Gender is written twice: its numeric value goes in the attribute and its
                // description text goes in the element content.
                writer.WriteAttributeString("patientgender", source.Gender.ToString("D"));

                // The element text comes from EnumUtils.Description for the TwelveLeadGender
                // value.
                writer.WriteString(EnumUtils.Description<TwelveLeadGender>(source.Gender, null));

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("DeviceId");

                writer.WriteString(source.DeviceId);

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("RecordDate");

                writer.WriteString(source.RecordDate);

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("PatientID");

                writer.WriteString(source.PatientId);

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("PatientName");

                writer.WriteString(source.Name);

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        //
        // Write up all known elements for the patient data
        //
        private static void WriteElementFragment(IVitalTwlPatientData source, XmlWriter writer)
        {
            // Same rule as for patient info: a null source leaves out the whole PatientData
            // element.
            if (source == null)
            {
                return;
            }

            //
            // Open element
            //

            writer.WriteStartElement("PatientData");

            //
            // Basic information regarding computer analysis results
            //

            {
                writer.WriteStartElement("VentRate");

                // Every value in this block uses the "D" format, which accepts only integral or
                // enum values, so these properties must keep such types.
                writer.WriteString(source.VentRate.ToString("D"));

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("PInterval");

                // The PDuration value is written under the element name PInterval.
                writer.WriteString(source.PDuration.ToString("D"));

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("PRInterval");

                writer.WriteString(source.PrInterval.ToString("D"));

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("QRSDuration");

                writer.WriteString(source.QrsDuration.ToString("D"));

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("QTInterval");

                writer.WriteString(source.QtDuration.ToString("D"));

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("QTCInterval");

                writer.WriteString(source.QtcDuration.ToString("D"));

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("PAxis");

                writer.WriteString(source.PAxis.ToString("D"));

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("RAxis");

                writer.WriteString(source.RAxis.ToString("D"));

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("TAxis");

                writer.WriteString(source.TAxis.ToString("D"));

                writer.WriteEndElement();
            }

            {
                writer.WriteStartElement("ComputerAnalysis");

                // The analysis text is written as character content, and the writer escapes any
                // markup characters in it.
                writer.WriteString(source.Analyses);

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        //
        // Write up all known elements for the twl specific data
        //
        private static void WriteElementFragment(IVitalTwl source, XmlWriter writer)
        {
            // The block is skipped only when both Measurements and Ecg are null. ExtendedEcg on
            // its own does not cause EcgData to be written.
            if (source == null || (source.Measurements == null && source.Ecg == null))
            {
                return;
            }

            writer.WriteStartElement("EcgData");

            // The same "SI" type attribute is written again on each Measure element below.
            writer.WriteAttributeString("type", "SI");

            //
            // Get ecg data repeating element
            //
            for (var k = 0; k < 12; ++k)
            {
                // Supplies the text names for leads and readings. A new instance is created for
                // each lead.
                IVitalTwlEnumNames strings = new VitalTwlEnumNames();

                writer.WriteStartElement("Lead");

                writer.WriteAttributeString("leadName", strings.LeadName((TwelveLeadType)(k)));

                IVitalTwlMeasurementData measure = source.Measurements;

                if (measure != null)
                {
                    writer.WriteStartElement("Measure");
                    writer.WriteAttributeString("type", "SI");

                    // Sixteen readings per lead, with j cast to Reading for the name and used as
                    // the index into Readings. Each lead's Readings must therefore hold at least
                    // 16 entries.
                    for (var j = 0; j < 16; ++j)
                    {
                        writer.WriteStartElement("Reading");

                        writer.WriteAttributeString("readingName", strings.ReadingName((Reading)(j)));

                        writer.WriteString(measure.Leads[k].Readings[j].ToString("D"));

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                IVitalTwlEcgData ecg = source.Ecg;

                if (ecg != null)
                {
                    // The first dimension of SampleSets is the number of sample instants. Each set
                    // holds one sample per lead, taken here by index k.
                    var count = ecg.SampleSets.GetLength(0);

                    writer.WriteStartElement("Ecg");


                    // With 500 sample sets, every lead gets count="500" and 500 s elements, so one
                    // Ecg block holds 6000 s elements across the twelve leads.
                    writer.WriteAttributeString("count", count.ToString("D"));
                    writer.WriteAttributeString("type", "Microvolt");

                    for (int r = 0; r < count; ++r)
                    {
                        IVitalTwlEcgDataSample sample = ecg.SampleSets[r].Leads[k];

                        writer.WriteStartElement("s");

                        // The seven sample flags are written as attributes b0 to b6, in a fixed
                        // order, as the text true or false.
                        writer.WriteAttributeString("b0", sample.SyncDetect ? "true" : "false");
                        writer.WriteAttributeString("b1", sample.HsNoisy ? "true" : "false");
                        writer.WriteAttributeString("b2", sample.HighSlew ? "true" : "false");
                        writer.WriteAttributeString("b3", sample.PacePulse ? "true" : "false");
                        writer.WriteAttributeString("b4", sample.Invalid ? "true" : "false");
                        writer.WriteAttributeString("b5", sample.LeadsOff ? "true" : "false");
                        writer.WriteAttributeString("b6", sample.QrsDetect ? "true" : "false");

                        // The sample value is written with two decimal places.
                        writer.WriteString(sample.Value.ToString("F2"));

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                IVitalTwlEcgData ecg_extended = source.ExtendedEcg;

                if (ecg_extended != null)
                {
                    // Written in the same layout as Ecg but under ExtEcg. It is present only when
                    // ExtendedEcg is non-null and the EcgData block was not skipped.
                    var count = ecg_extended.SampleSets.GetLength(0);

                    writer.WriteStartElement("ExtEcg");

                    writer.WriteAttributeString("count", count.ToString("D"));
                    writer.WriteAttributeString("type", "Microvolt");

                    for (int r = 0; r < count; ++r)
                    {
                        IVitalTwlEcgDataSample sample = ecg_extended.SampleSets[r].Leads[k];

                        writer.WriteStartElement("s");

                        writer.WriteAttributeString("b0", sample.SyncDetect ? "true" : "false");
                        writer.WriteAttributeString("b1", sample.HsNoisy ? "true" : "false");
                        writer.WriteAttributeString("b2", sample.HighSlew ? "true" : "false");
                        writer.WriteAttributeString("b3", sample.PacePulse ? "true" : "false");
                        writer.WriteAttributeString("b4", sample.Invalid ? "true" : "false");
                        writer.WriteAttributeString("b5", sample.LeadsOff ? "true" : "false");
                        writer.WriteAttributeString("b6", sample.QrsDetect ? "true" : "false");

                        writer.WriteString(sample.Value.ToString("F2"));

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                // Closes the Lead element for index k, after its Measure, Ecg and ExtEcg children.
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        //
        // Write up all known elements for the analysis results
        //
        private static void WriteAnalysisFragment(IVitalTwl source, XmlWriter writer)
        {
            // The AnalysisResults element is written only if at least one of the three result
            // sources exists. Each source then adds its own block when it is non-null.
            if (source == null || (source.AciPatientInfo == null && source.AciTipiResults == null && source.TpiResults == null))
            {
                return;
            }

            writer.WriteStartElement("AnalysisResults");

            {
                IVitalTwlAciPatientInfo result = source.AciPatientInfo;

                if (result != null)
                {
                    writer.WriteStartElement("HeartAttackPatientInfo");

                    // WriteElementString opens, fills and closes each child in one call. The order
                    // of the calls sets the order of the children.
                    writer.WriteElementString("PatientID", result.Id);
                    writer.WriteElementString("Age", result.Age.ToString("D"));
                    writer.WriteElementString("Gender", result.Gender.ToString("D"));
                    writer.WriteElementString("ChestPainPrimaryComplaint", result.ChestPainPrimary.ToString("D"));
                    writer.WriteElementString("ChestPainSecondaryComplaint", result.ChestPainSecondary.ToString("D"));
                    writer.WriteElementString("ChestPain", result.ChestPain.ToString("D"));
                    writer.WriteElementString("HeartRate", result.HeartRate.ToString("D"));
                    writer.WriteElementString("BloodPressureSystolic", result.BloodPressureSystolic.ToString("D"));
                    writer.WriteElementString("BloodPressureDiastolic", result.BloodPressureDiastolic.ToString("D"));
                    writer.WriteElementString("HoursSinceOnset", result.HoursSinceOnset.ToString("D"));
                    writer.WriteElementString("MinutesSinceOnset", result.MinutesSinceOnset.ToString("D"));
                    writer.WriteElementString("HistoryOfDiabetes", result.HistoryOfDiabetes.ToString("D"));
                    writer.WriteElementString("HistoryOfHypertension", result.HistoryOfHypertension.ToString("D"));

                    writer.WriteEndElement();
                }
            }

            {
                IVitalTwlAciTipiResults result = source.AciTipiResults;

                if (result != null)
                {
                    writer.WriteStartElement("AciTipiResults");

                    // Values formatted with "F2" are written with two decimal places. Those
                    // formatted with "D" must be integral or enum values.
                    writer.WriteElementString("AciTipiScore", result.AciTipiScore.ToString("F2"));
                    writer.WriteElementString("Intercept", result.Intercept.ToString("F2"));
                    writer.WriteElementString("ChestPain", result.ChestPain.ToString("D"));
                    writer.WriteElementString("ChestPainPrimaryComplaint", result.ChestPainPrimaryComplaint.ToString("D"));
                    writer.WriteElementString("GenderMale", result.GenderMale.ToString("D"));
                    writer.WriteElementString("Age40", result.Age40.ToString("D"));
                    writer.WriteElementString("Age50", result.Age50.ToString("D"));
                    writer.WriteElementString("AgeGenderProduct", result.AgeGenderProduct.ToString("D"));
                    writer.WriteElementString("AbnormalQWaves", result.AbnormalQWaves.ToString("D"));
                    writer.WriteElementString("StElevation", result.StElevation.ToString("D"));
                    writer.WriteElementString("StDepression", result.StDepression.ToString("F2"));
                    writer.WriteElementString("HyperacuteTWaves", result.HyperacuteTWaves.ToString("D"));
                    writer.WriteElementString("InvertedTWaves", result.InvertedTWaves.ToString("F2"));
                    writer.WriteElementString("StDepressionTWaveProduct", result.StDepressionTWaveProduct.ToString("D"));
                    writer.WriteElementString("PreCode1", result.PreCode1.ToString("F2"));
                    writer.WriteElementString("PreCode5", result.PreCode5.ToString("F2"));
                    writer.WriteElementString("PreCode9", result.PreCode9.ToString("F2"));
                    writer.WriteElementString("StdCode7", result.StdCode7.ToString("F2"));
                    writer.WriteElementString("NotStd", result.NotStd.ToString("D"));
                    writer.WriteElementString("PriStd", result.PriStd.ToString("D"));
                    writer.WriteElementString("SlopeStd", result.SlopeStd.ToString("D"));
                    writer.WriteElementString("RecipStd", result.RecipStd.ToString("D"));
                    writer.WriteElementString("Lvh", result.Lvh.ToString("D"));
                    writer.WriteElementString("Pacemaker", result.Pacemaker.ToString("D"));
                    writer.WriteElementString("Lbbb", result.Lbbb.ToString("D"));
                    writer.WriteElementString("Rbbb", result.Rbbb.ToString("D"));
                    writer.WriteElementString("EarlyRepol", result.EarlyRepol.ToString("D"));
                    writer.WriteElementString("Pericarditis", result.Pericarditis.ToString("D"));
                    writer.WriteElementString("Error1", result.Error1.ToString("D"));
                    writer.WriteElementString("Error2", result.Error2.ToString("D"));

                    writer.WriteEndElement();
                }
            }
            {
                // Several element names, such as Lvh, Pacemaker, Rbbb, Error1 and Error2, also
                // appear in AciTipiResults. They are told apart only by their parent element.
                IVitalTwlTpiResults result = source.TpiResults;

                if (result != null)
                {
                    writer.WriteStartElement("TpiResults");

                    writer.WriteElementString("TpiThirtyDayMortality", result.TpiThirtyDayMortality.ToString("F2"));
                    writer.WriteElementString("TpiThirtyDayMortalityWithThrombolysis", result.TpiThirtyDayMortalityWithThrombolysis.ToString("F2"));
                    writer.WriteElementString("TpiOneYearMortality", result.TpiOneYearMortality.ToString("F2"));
                    writer.WriteElementString("TpiOneYearMortalityWithThrombolysis", result.TpiOneYearMortalityWithThrombolysis.ToString("F2"));
                    writer.WriteElementString("Tpi48HourCardiacArrest", result.Tpi48HourCardiacArrest.ToString("F2"));
                    writer.WriteElementString("Tpi48HourCardiacArrestWithThrombolysis", result.Tpi48HourCardiacArrestWithThrombolysis.ToString("F2"));
                    writer.WriteElementString("TpiIntracranialHemorrhage", result.TpiIntracranialHemorrhage.ToString("F2"));
                    writer.WriteElementString("TpiMajorBleed", result.TpiMajorBleed.ToString("F2"));
                    writer.WriteElementString("ThirtyDayIntercept", result.ThirtyDayIntercept.ToString("F2"));
                    writer.WriteElementString("ThirtyDayAge", result.ThirtyDayAge.ToString("D"));
                    writer.WriteElementString("ThirtyDaySbp", result.ThirtyDaySbp.ToString("D"));
                    writer.WriteElementString("ThirtyDayHistoryOfDiabetes", result.ThirtyDayHistoryOfDiabetes.ToString("D"));
                    writer.WriteElementString("ThirtyDayHeartRate", result.ThirtyDayHeartRate.ToString("D"));
                    writer.WriteElementString("ThirtyDayMiSize", result.ThirtyDayMiSize.ToString("F2"));
                    writer.WriteElementString("ThirtyDayQWave", result.ThirtyDayQWave.ToString("D"));
                    writer.WriteElementString("ThirtyDayAmiLocation", result.ThirtyDayAmiLocation.ToString("D"));
                    writer.WriteElementString("ThirtyDayRbbb", result.ThirtyDayRbbb.ToString("D"));
                    writer.WriteElementString("ThirtyDayCpEcg", result.ThirtyDayCpEcg.ToString("F2"));
                    writer.WriteElementString("ThirtyDayEarly", result.ThirtyDayEarly.ToString("F2"));
                    writer.WriteElementString("ThirtyDayEarlyIndex", result.ThirtyDayEarlyIndex.ToString("F2"));
                    writer.WriteElementString("InferiorAmi", result.InferiorAmi.ToString("D"));
                    writer.WriteElementString("AnteriorAmi", result.AnteriorAmi.ToString("D"));
                    writer.WriteElementString("PosteriorAmi", result.PosteriorAmi.ToString("D"));
                    writer.WriteElementString("AbnormalQWaveCount", result.AbnormalQWaveCount.ToString("D"));
                    writer.WriteElementString("OneYearIntercept", result.OneYearIntercept.ToString("F2"));
                    writer.WriteElementString("OneYearAge", result.OneYearAge.ToString("D"));
                    writer.WriteElementString("OneYearHeartRate", result.OneYearHeartRate.ToString("D"));
                    writer.WriteElementString("OneYearQWave", result.OneYearQWave.ToString("D"));
                    writer.WriteElementString("OneYearAnteriorAmi", result.OneYearAnteriorAmi.ToString("D"));
                    writer.WriteElementString("OneYearRbbb", result.OneYearRbbb.ToString("D"));
                    writer.WriteElementString("CardiacArrestAge", result.CardiacArrestAge.ToString("F2"));
                    writer.WriteElementString("CardiacArrestSystolic", result.CardiacArrestSystolic.ToString("D"));
                    writer.WriteElementString("CardiacArrestMiSize", result.CardiacArrestMiSize.ToString("F2"));
                    writer.WriteElementString("CardiacArrestStecp", result.CardiacArrestStecp.ToString("F2"));
                    writer.WriteElementString("CardiacArrestQt", result.CardiacArrestQt.ToString("F2"));
                    writer.WriteElementString("TimeEcg", result.TimeEcg.ToString("F2"));
                    writer.WriteElementString("IntercranialHemorrhageAge", result.IntercranialHemorrhageAge.ToString("D"));
                    writer.WriteElementString("ExcessBloodPressure", result.ExcessBloodPressure.ToString("F2"));
                    writer.WriteElementString("MajorBleedAge", result.MajorBleedAge.ToString("D"));
                    writer.WriteElementString("MajorBleedGenderMale", result.MajorBleedGenderMale.ToString("D"));
                    writer.WriteElementString("MajorBleedHistoryOfHypertension", result.MajorBleedHistoryOfHypertension.ToString("D"));
                    writer.WriteElementString("MajorBleedSystolicBloodPressure", result.MajorBleedSystolicBloodPressure.ToString("D"));
                    writer.WriteElementString("MajorBleedHeartRate", result.MajorBleedHeartRate.ToString("F2"));
                    writer.WriteElementString("MajorBleedDoseAdjustment", result.MajorBleedDoseAdjustment.ToString("F2"));
                    writer.WriteElementString("MajorBleedGenderDose", result.MajorBleedGenderDose.ToString("F2"));
                    writer.WriteElementString("Lvh", result.Lvh.ToString("D"));
                    writer.WriteElementString("Pacemaker", result.Pacemaker.ToString("D"));
                    writer.WriteElementString("Lbbb", result.Lbbb.ToString("D"));
                    writer.WriteElementString("Rbbb", result.Rbbb.ToString("D"));
                    writer.WriteElementString("EarlyRepol", result.EarlyRepol.ToString("D"));
                    writer.WriteElementString("Pericarditis", result.Pericarditis.ToString("D"));
                    writer.WriteElementString("Error1", result.Error1.ToString("D"));
                    writer.WriteElementString("Error2", result.Error2.ToString("D"));

                    writer.WriteEndElement();
                }
            }

            // Closes AnalysisResults. Each result block above closes its own element first, which
            // keeps the nesting balanced.
            writer.WriteEndElement();
        }
    }
}
