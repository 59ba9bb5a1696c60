/*
 * Lays out a trend table of per-second vital-sign samples as tab-aligned paragraphs in a MigraDoc
 * section, not as a Table object. WriteTrendTable first counts which optional vitals the
 * measurements contain. It uses that count to size equal columns and gives the header and row
 * styles one centered tab stop per column. It then writes a name row and a units row, and walks
 * the samples from the last second back to the first. A row is written on a fixed interval or,
 * when no interval is set, also on NIBP readings and alarms. Every cell is closed by a tab, so
 * absent values keep later columns in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

internal sealed partial class TrendReportWriter : TrendReportBase {
    /// <summary>
    /// Relies on na() for the sample list and configuration, on dk() and nb() for optional end and
    /// start seconds, and on nc() for a row interval.
    /// </summary>
    private void WriteTrendTable(MigraDocCore.DocumentObjectModel.Document document, RALBEREN.EvmeFen.Parser.Measurements measurements) {
        MigraDocCore.DocumentObjectModel.Paragraph paragraph;
        RALBEREN.EvmeFen.Parser.SecondData sample;
        int columnCount, lastSecond;
        MigraDocCore.DocumentObjectModel.Section section = bq(ref document);
        bool hasSpo2 = measurements.ContainsSpo2;
        bool hasSpCo = measurements.ContainsSpCo;
        bool hasSpMet = measurements.ContainsSpMet;
        bool hasNibp = measurements.ContainsNibp;
        MigraDocCore.DocumentObjectModel.Style headerStyle;
        int column, second;
        // The CO2 columns, EtCO2 and respiration rate, appear as a pair when either value is
        // present.
        bool hasCo2 = measurements.ContainsEtco2 || measurements.ContainsRespirationRate;
        MigraDocCore.DocumentObjectModel.TabStop tabStop;
        bool anyRowWritten, writeRow;
        // The header and row styles derive from this base style, so its 10-point size and cleared
        // paragraph format apply to both.
        MigraDocCore.DocumentObjectModel.Style baseStyle = document.Styles.AddStyle(StringLookup.eg(-1698156063), StringLookup.eg(-1698153008));
        baseStyle.Font.Size = 10;
        baseStyle.ParagraphFormat.ClearAll();
        headerStyle = document.Styles.AddStyle(StringLookup.eg(-1698156157), StringLookup.eg(-1698156063));
        headerStyle.Font.Bold = true;
        MigraDocCore.DocumentObjectModel.Style rowStyle = document.Styles.AddStyle(StringLookup.eg(-1698155910), StringLookup.eg(-1698156063));
        // Date, time and heart rate are always present, and each optional group adds its own
        // columns; SpO2 plus NIBP gives 3 + 1 + 3 = 7.
        columnCount = 3;
        if (hasSpo2) {
            columnCount++;
        }
        if (hasSpCo) {
            columnCount++;
        }
        if (hasSpMet) {
            columnCount++;
        }
        if (hasNibp) {
            columnCount += 3;
        }
        if (hasCo2) {
            columnCount += 2;
        }
        // Columns share the width returned by bq(section) equally; with a width of 700 and 7
        // columns, each column is 100 wide.
        float columnWidth = (float)bq(section) / columnCount;
        float tabPosition;
        for (column = 0; column < columnCount; column++) {
            // The stop sits at the center of its column: with a width of 100, column 0 is at 50,
            // column 1 at 150 and so on. The header and row styles get identical stops so their
            // rows line up.
            tabPosition = columnWidth * column + columnWidth / 2f;
            tabStop = headerStyle.ParagraphFormat.AddTabStop(tabPosition);
            tabStop.Alignment = MigraDocCore.DocumentObjectModel.TabAlignment.Center;
            tabStop = rowStyle.ParagraphFormat.AddTabStop(tabPosition);
            tabStop.Alignment = MigraDocCore.DocumentObjectModel.TabAlignment.Center;
        }
        paragraph = section.AddParagraph();
        paragraph.Style = headerStyle.Name;
        // Each row begins with a tab so that its first text centers on the first stop.
        paragraph.AddTab();
        paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.ReportTrendColumnNameDate);
        paragraph.AddTab();
        paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.ReportTrendColumnNameTime);
        paragraph.AddTab();
        paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.ReportTrendColumnNameHeartRatePulseRate);
        paragraph.AddTab();
        if (hasSpo2) {
            paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.ReportTrendColumnNameSpo2);
            paragraph.AddTab();
        }
        if (hasSpCo) {
            paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.ReportTrendColumnNameSpCo);
            paragraph.AddTab();
        }
        if (hasSpMet) {
            paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.ReportTrendColumnNameSpMet);
            paragraph.AddTab();
        }
        int firstSecond;
        RALBEREN.EvmeFen.Parser.SecondData firstNibp;
        string nibpUnits, nibpHeader;
        // NIBP spans three columns. Its name, carrying the pressure units of the first sample
        // matching dj, sits in the middle column with an empty cell on either side.
        if (hasNibp) {
            firstNibp = measurements.First<SecondData>(dj);
            nibpUnits = EnumUtils.Description(((IVitalPressure)firstNibp.Nibp).Units);
            nibpHeader = string.Format(RALBEREN.EvmeFen.Resource.Resources.ReportTrendColumnNameNibp, nibpUnits);
            paragraph.AddText(string.Empty);
            paragraph.AddTab();
            paragraph.AddText(nibpHeader);
            paragraph.AddTab();
            paragraph.AddText(string.Empty);
            paragraph.AddTab();
        }
        if (hasCo2) {
            paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.ReportTrendColumnNameEtco2);
            paragraph.AddTab();
            paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.ReportTrendColumnNameRespirationRate);
            paragraph.AddTab();
        }
        // The second header row holds the units or sub-labels under each column name.
        paragraph = section.AddParagraph();
        paragraph.Style = headerStyle.Name;
        paragraph.AddTab();
        paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.ReportTrendColumnKeyDate);
        paragraph.AddTab();
        paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.ReportTrendColumnKeyTime);
        paragraph.AddTab();
        paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.UnitsBpm);
        paragraph.AddTab();
        if (hasSpo2) {
            paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.Spo2UnitsPercent);
            paragraph.AddTab();
        }
        if (hasSpCo) {
            // SpCo and SpMet use the same percent unit text as SpO2.
            paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.Spo2UnitsPercent);
            paragraph.AddTab();
        }
        if (hasSpMet) {
            paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.Spo2UnitsPercent);
            paragraph.AddTab();
        }
        if (hasNibp) {
            paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.ReportTrendColumnNameNibpSystolic);
            paragraph.AddTab();
            paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.ReportTrendColumnNameNibpDiastolic);
            paragraph.AddTab();
            paragraph.AddText(RALBEREN.EvmeFen.Resource.Resources.ReportTrendColumnNameNibpMean);
            paragraph.AddTab();
        }
        RALBEREN.EvmeFen.Parser.SecondData firstCo2;
        // Only the presence of EtCO2 decides whether these two unit cells are written; their units
        // come from the first sample matching dk.
        if (measurements.ContainsEtco2) {
            firstCo2 = measurements.First<SecondData>(dk);
            paragraph.AddText(RALBEREN.EvmeFen.Utils.EnumUtils.Description(firstCo2.Etco2.Units));
            paragraph.AddTab();
            paragraph.AddText(StringLookup.eg(-1698154293));
            paragraph.AddTab();
        }
        br(50);
        int defaultInterval;
        System.DateTime referenceTime, rowTime;
        int? endSecond = this.dk();
        // The range ends fall back to the seconds of the last and first samples when dk() or nb()
        // return no value.
        lastSecond = endSecond.HasValue ? endSecond.GetValueOrDefault() : na().Last().Second;
        int? startSecond = nb();
        firstSecond = startSecond.HasValue ? startSecond.GetValueOrDefault() : na().First().Second;
        // Writes the chosen range and the measurements to the trace listeners.
        System.Diagnostics.Trace.Write(string.Format(StringLookup.eg(-1698155921), firstSecond, lastSecond, measurements));
        anyRowWritten = false;
        // Runs backwards so the newest second is written first and the interval count is anchored
        // at lastSecond.
        for (second = lastSecond; second >= firstSecond; second--) {
            writeRow = false;
            // The second number is used directly as the list index, so every second in the range
            // must be a valid index into na().
            sample = ((List<SecondData>)na())[second];
            // A positive nc() gives a strict interval and nothing else; with lastSecond 200 and
            // nc() 30, rows are written for 200, 170, 140 and so on.
            if (nc() > 0) {
                if ((lastSecond - second) % nc() == 0) {
                    writeRow = true;
                    anyRowWritten = true;
                }
            } else {
                // Without an interval, Cr2 devices use 30 seconds and other models 60, and rows
                // are also added for any second with an NIBP reading or an alarm. With lastSecond
                // 200 on a non-Cr2 device, rows fall at 200, 140, 80 and 20, plus those seconds.
                defaultInterval = na().DefibConfig.Model == DefibType.Cr2 ? 30 : 60;
                if ((lastSecond - second) % defaultInterval == 0 || sample.Nibp != null || na().Alarmed(second)) {
                    writeRow = true;
                    anyRowWritten = true;
                }
            }
            if (writeRow) {
                paragraph = section.AddParagraph();
                paragraph.Style = rowStyle.Name;
                System.DateTime? configuredReference = na().DefibConfig.ReferenceDateTime;
                // Without a configured reference, times are offsets from the current clock, so the
                // printed dates depend on when the report is built.
                referenceTime = configuredReference.HasValue ? configuredReference.GetValueOrDefault() : System.DateTime.Now;
                // The sample's second is an offset from the reference, so second 90 prints as 1
                // minute 30 seconds after it.
                rowTime = referenceTime + TimeSpan.FromSeconds(second);
                paragraph.AddTab();
                paragraph.AddText(rowTime.ToString(RALBEREN.EvmeFen.Resource.Resources.ReportTrendFormatStringDate));
                paragraph.AddTab();
                paragraph.AddText(rowTime.ToString(RALBEREN.EvmeFen.Resource.Resources.ReportTrendFormatStringTime));
                paragraph.AddTab();
                // A missing value leaves the cell empty, but the following tab is still added so
                // that later columns stay aligned.
                if (sample.HeartRate != null) {
                    // dj receives the value, its valid flag, its alarm flag and an artifact flag
                    // that is false for every vital except NIBP.
                    paragraph.AddText(dj(sample.HeartRate.Rate, ((IVital)sample.HeartRate).Valid, sample.HeartRate.Alarm, false));
                }
                paragraph.AddTab();
                if (hasSpo2) {
                    if (sample.Spo2 != null) {
                        paragraph.AddText(dj(sample.Spo2.Percentage, ((IVital)sample.Spo2).Valid, sample.Spo2.Alarm, false));
                    }
                    paragraph.AddTab();
                }
                if (hasSpCo) {
                    if (sample.SpCo != null) {
                        paragraph.AddText(dj(sample.SpCo.Percentage, ((IVital)sample.SpCo).Valid, sample.SpCo.Alarm, false));
                    }
                    paragraph.AddTab();
                }
                if (hasSpMet) {
                    if (sample.SpMet != null) {
                        paragraph.AddText(dj(sample.SpMet.Percentage, ((IVital)sample.SpMet).Valid, sample.SpMet.Alarm, false));
                    }
                    paragraph.AddTab();
                }
                if (hasNibp) {
                    if (sample.Nibp != null) {
                        // For units other than mmHg the actual-unit values are printed. mmHg
                        // uses the plain Systolic, Diastolic and Mean values.
                        if (((IVitalPressure)sample.Nibp).Units != RALBEREN.EvmeFen.Parser.PressureUnits.Mmhg) {
                            paragraph.AddText(dj(((IVitalPressure)sample.Nibp).SystolicInActualUnits, ((IVitalPressure)sample.Nibp).Valid, ((IVitalPressure)sample.Nibp).SystolicAlarm, sample.Nibp.Artifact));
                            paragraph.AddTab();
                            paragraph.AddText(dj(((IVitalPressure)sample.Nibp).DiastolicInActualUnits, ((IVitalPressure)sample.Nibp).Valid, ((IVitalPressure)sample.Nibp).DiastolicAlarm, sample.Nibp.Artifact));
                            paragraph.AddTab();
                            paragraph.AddText(dj(((IVitalPressure)sample.Nibp).MeanInActualUnits, ((IVitalPressure)sample.Nibp).Valid, ((IVitalPressure)sample.Nibp).MeanAlarm, sample.Nibp.Artifact));
                            paragraph.AddTab();
                        } else {
                            paragraph.AddText(dj(((IVitalPressure)sample.Nibp).Systolic, ((IVitalPressure)sample.Nibp).Valid, ((IVitalPressure)sample.Nibp).SystolicAlarm, sample.Nibp.Artifact));
                            paragraph.AddTab();
                            paragraph.AddText(dj(((IVitalPressure)sample.Nibp).Diastolic, ((IVitalPressure)sample.Nibp).Valid, ((IVitalPressure)sample.Nibp).DiastolicAlarm, sample.Nibp.Artifact));
                            paragraph.AddTab();
                            paragraph.AddText(dj(((IVitalPressure)sample.Nibp).Mean, ((IVitalPressure)sample.Nibp).Valid, ((IVitalPressure)sample.Nibp).MeanAlarm, sample.Nibp.Artifact));
                            paragraph.AddTab();
                        }
                    } else {
                        // Three bare tabs stand in for the systolic, diastolic and mean cells when
                        // this second has no NIBP reading.
                        paragraph.AddTab();
                        paragraph.AddTab();
                        paragraph.AddTab();
                    }
                }
                if (hasCo2) {
                    // EtCO2 and respiration rate each get their own tab, whichever of the two is
                    // present.
                    if (sample.Etco2 != null) {
                        paragraph.AddText(dj(sample.Etco2.CO2, ((IVital)sample.Etco2).Valid, sample.Etco2.Alarm, false));
                    }
                    paragraph.AddTab();
                    if (sample.RespirationRate != null) {
                        paragraph.AddText(dj(sample.RespirationRate.Rate, ((IVital)sample.RespirationRate).Valid, sample.RespirationRate.Alarm, false));
                    }
                    paragraph.AddTab();
                }
            }
        }
        // When no second qualified, a paragraph holding a single tab is still added after the
        // headers.
        if (!anyRowWritten) {
            paragraph = section.AddParagraph();
            paragraph.AddTab();
        }
    }
}
