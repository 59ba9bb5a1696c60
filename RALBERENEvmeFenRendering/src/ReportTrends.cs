/*
 * Builds a one-page trend report that lists one text row per sample, with tab-aligned columns.
 * BuildContent picks the data source: trend records if any are set, otherwise per-second
 * measurements, otherwise a single no-data paragraph. Each data path works out which optional
 * vital-sign columns appear and passes those flags to CreateHeaderAndStyle. That method counts the
 * columns, defines styles with evenly spaced centred tab stops, writes two header lines and
 * returns the style for the data rows. The rows then write their cells in the same column order,
 * and each cell's text comes from a GetDataText overload. Data, the time filter and the interval
 * must be set through the setters before the content is built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Drawing;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;
using Color = MigraDocCore.DocumentObjectModel.Color;
using Font = MigraDocCore.DocumentObjectModel.Font;
using TabAlignment = MigraDocCore.DocumentObjectModel.TabAlignment;
using VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment;

namespace RALBEREN.EvmeFen.Rendering
{
  /// <summary>
  /// Report builder for the trend listing; the page layout is fixed in the constructor and the
  /// content is produced in BuildContent.
  /// </summary>
  internal sealed class ReportTrends : ReportBuilderBase
  {
    public ReportTrends()
    {
      // Construction is gated on the Pro license level before any page settings are applied.
      License.License.RequireMinimumLicense( LicenseType.Pro );

      SetPageCount( 1 );

      SetLeftMargin( Unit.FromInch( 0.175 ) );
      SetRightMargin( Unit.FromInch( 0.175 ) );
      SetHeaderDistance( Unit.FromInch( 0.25 ) );
      SetFooterDistance( Unit.FromInch( 0 ) );
      SetTopMargin( Unit.FromInch( 0.75 ) );
      // The bottom margin in inches comes from a resource string. Parsing it with the invariant
      // culture reads the decimal point the same way on every machine culture; a non-numeric value
      // makes double.Parse throw FormatException.
      SetBottomMargin( Unit.FromInch( double.Parse( Resources.TrendReportFooterSize, CultureInfo.InvariantCulture ) ) );

      // The interval starts at 0 until SetInterval is called, and it is passed unchanged to
      // FromInterval in both data paths.
      SetInterval( 0 );
    }

    public override string GetReportDisplayName() => Resources.ReportNameTrend;

    /// <summary>
    /// This report has no summary form, so every call throws NotSupportedException.
    /// </summary>
    public override string[] FormatSummary( string first, string second )
    {
      throw new NotSupportedException();
    }

    #region ICreateDocument Members

    protected override void BuildContent( Document document )
    {
      try
      {
        // Progress goes to 10 here, to 50 once CreateHeaderAndStyle finishes, and to 100 in the
        // finally block.
        ReportProgress( 10 );
        // CreateSection receives the document by ref, so it may replace the local reference; the
        // section it returns receives the header and all rows.
        Section section = CreateSection( ref document );

        // Trends take precedence: when both trends and measurements are set and non-empty, the
        // measurements are ignored. These Any checks also guarantee that the First and Last calls
        // in the data paths have at least one element.
        if( GetTrends() != null && GetTrends().Any() )
        {
          CreateTrendData( document, section, GetTrends() );
        }
        else if( GetMeasurements() != null && GetMeasurements().Any() )
        {
          CreateSecondData( document, section, GetMeasurements() );
        }
        else
        {
          // With no data, only a message paragraph is written, to the last section of
          // GetDocument(), and no header lines are created.
          GetDocument().LastSection.AddParagraph( Resources.ReportTrendNoData );
        }
      }
      finally
      {
        // Runs even when building throws, so progress is always reported as complete.
        ReportProgress( 100 );
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Trend records; when non-empty, they are rendered instead of the measurements.
    /// </summary>
    private IEnumerable<ITrend> trends;

    /// <summary>
    /// Per-second samples, used only when there are no trends.
    /// </summary>
    private Measurements measurements;

    /// <summary>
    /// Inclusive lower bound on a sample's Second. Null means start at the first sample; only the
    /// measurements path reads it.
    /// </summary>
    private int? filterStartSecond;

    /// <summary>
    /// Inclusive upper bound on a sample's Second. Null means end at the last sample; only the
    /// measurements path reads it.
    /// </summary>
    private int? filterEndSecond;

    /// <summary>
    /// Passed to FromInterval to choose which samples become rows.
    /// </summary>
    private int displayInterval;

    public IEnumerable<ITrend> GetTrends()
    {
      return trends;
    }

    public void SetTrends( IEnumerable<ITrend> value )
    {
      trends = value;
    }

    public Measurements GetMeasurements()
    {
      return measurements;
    }

    public void SetMeasurements( Measurements value )
    {
      measurements = value;
    }

    public int? GetStartSecond()
    {
      return filterStartSecond;
    }

    public void SetStartSecond( int? value )
    {
      filterStartSecond = value;
    }

    public int? GetEndSecond()
    {
      return filterEndSecond;
    }

    public void SetEndSecond( int? value )
    {
      filterEndSecond = value;
    }

    public int GetInterval()
    {
      return displayInterval;
    }

    public void SetInterval( int value )
    {
      displayInterval = value;
    }

    #endregion

    #region Create document section

    /// <summary>
    /// Writes one row per measurement sample that FromInterval yields and that falls inside the
    /// start/end window. Each optional column is present only when some sample carries that value,
    /// and a missing value in a row prints the Invalid text.
    /// </summary>
    private void CreateSecondData( Document document, Section section, Measurements data )
    {
      Style style;

      bool createSpo2 = data.ContainsSpo2;
      bool createSpCo = data.ContainsSpCo;
      bool createSpMet = data.ContainsSpMet;
      bool createSpOc = data.ContainsSpOc;
      bool createSpHb = data.ContainsSpHb;
      bool createPerfusionIndex = data.ContainsPerfusionIndex;
      bool createPlethVariabilityIndex = data.ContainsPlethVariabilityIndex;
      bool createNibp = data.ContainsNibp;
      // EtCO2 and respiration rate share one column pair, so the pair appears when either value is
      // present.
      bool createEtco2 = data.ContainsEtco2 || data.ContainsRespirationRate;

      // Units come from the first sample that carries the value. First with a predicate throws if
      // no sample matches, so the EtCO2 units are looked up only when EtCO2 samples exist.
      Co2Units etco2Units = data.ContainsEtco2 ? data.First( sd => sd.Etco2 != null ).Etco2.Units : Co2Units.Percent;
      PressureUnits nibpUnits = createNibp ? data.First( sd => sd.Nibp != null ).Nibp.Units : PressureUnits.Mmhg;

      // The header is labelled with the units of the first sample that has each value. Each row
      // below picks its NIBP format from its own sample's units.
      style = CreateHeaderAndStyle( document,
                                    section,
                                    createSpo2,
                                    createSpCo,
                                    createSpMet,
                                    createSpHb,
                                    createSpOc,
                                    createPerfusionIndex,
                                    createPlethVariabilityIndex,
                                    createNibp,
                                    createEtco2,
                                    true,
                                    nibpUnits,
                                    etco2Units );
      // Both bounds are inclusive and are applied after FromInterval. For example, a start of 10
      // and an end of 20 keep the yielded samples with Second from 10 through 20.
      int startSecond = GetStartSecond() ?? data.First().Second;
      int endSecond = GetEndSecond() ?? data.Last().Second;

      foreach( SecondData result in data.FromInterval( GetInterval() ).Where( dam => dam.Second >= startSecond && dam.Second <= endSecond ) )
      {
        int seconds = result.Second;
        Paragraph paragraph = section.AddParagraph();
        paragraph.Style = style.Name;

        // The wall-clock time is the reference time plus the sample's offset, so Second 90 prints
        // a minute and a half after the reference. Without a reference time, the current time is
        // used as the base.
        DateTime timeStamp = ( data.DefibConfig.ReferenceDateTime ?? DateTime.Now ) + TimeSpan.FromSeconds( seconds );
        string invalid = Resources.Invalid;

        // The leading tab puts the date at the first tab stop, which matches the header lines;
        // every later cell is likewise followed by a tab.
        paragraph.AddTab();
        paragraph.AddText( timeStamp.ToString( Resources.ReportTrendFormatStringDate ) );
        paragraph.AddTab();
        paragraph.AddText( timeStamp.ToString( Resources.ReportTrendFormatStringTime ) );
        paragraph.AddTab();

        // Heart rate is always a column, one of the three fixed columns counted in
        // CreateHeaderAndStyle.
        if( result.HeartRate != null )
        {
          paragraph.AddText( GetDataText( result.HeartRate.Rate, result.HeartRate.Valid, result.HeartRate.Alarm, false ) );
        }
        else
        {
          paragraph.AddText( invalid );
        }

        paragraph.AddTab();
        // Each optional block writes exactly one value or Invalid, then a tab, and only when its
        // flag is set. The order of these blocks must match the header order in
        // CreateHeaderAndStyle, or cells land under the wrong titles.
        if( createSpo2 )
        {
          if( result.Spo2 != null )
          {
            paragraph.AddText( GetDataText( result.Spo2.Percentage, result.Spo2.Valid, result.Spo2.Alarm, false ) );
          }
          else
          {
            paragraph.AddText( invalid );
          }

          paragraph.AddTab();
        }

        if( createSpCo )
        {
          if( result.SpCo != null )
          {
            paragraph.AddText( GetDataText( result.SpCo.Percentage, result.SpCo.Valid, result.SpCo.Alarm, false ) );
          }
          else
          {
            paragraph.AddText( invalid );
          }

          paragraph.AddTab();
        }

        if( createSpMet )
        {
          if( result.SpMet != null )
          {
            paragraph.AddText( GetDataText( result.SpMet.Percentage, result.SpMet.Valid, result.SpMet.Alarm, false ) );
          }
          else
          {
            paragraph.AddText( invalid );
          }

          paragraph.AddTab();
        }

        if( createSpHb )
        {
          if( result.SpHb != null )
          {
            paragraph.AddText( GetDataText( result.SpHb.Value, result.SpHb.Valid, result.SpHb.Alarm, false ) );
          }
          else
          {
            paragraph.AddText( invalid );
          }

          paragraph.AddTab();
        }

        if( createSpOc )
        {
          if( result.SpOc != null )
          {
            paragraph.AddText( GetDataText( result.SpOc.Value, result.SpOc.Valid, result.SpOc.Alarm, false ) );
          }
          else
          {
            paragraph.AddText( invalid );
          }

          paragraph.AddTab();
        }

        if( createPerfusionIndex )
        {
          if( result.PerfusionIndex != null )
          {
            paragraph.AddText( GetDataText( result.PerfusionIndex.Percentage, result.PerfusionIndex.Valid, result.PerfusionIndex.Alarm, false ) );
          }
          else
          {
            paragraph.AddText( invalid );
          }

          paragraph.AddTab();
        }

        if( createPlethVariabilityIndex )
        {
          if( result.PlethVariabilityIndex != null )
          {
            paragraph.AddText( GetDataText( result.PlethVariabilityIndex.Percentage, result.PlethVariabilityIndex.Valid, result.PlethVariabilityIndex.Alarm, false ) );
          }
          else
          {
            paragraph.AddText( invalid );
          }

          paragraph.AddTab();
        }

        if( createNibp )
        {
          if( result.Nibp != null )
          {
            // kPa samples print the systolic, diastolic and mean values in the sample's own units;
            // other units print the stored fields. Both forms pass the artifact flag so that it
            // can be marked.
            if( result.Nibp.Units == PressureUnits.Kpa )
            {
              paragraph.AddText( GetDataText( result.Nibp.SystolicInActualUnits, result.Nibp.Valid, result.Nibp.SystolicAlarm, result.Nibp.Artifact ) );
              paragraph.AddTab();
              paragraph.AddText( GetDataText( result.Nibp.DiastolicInActualUnits, result.Nibp.Valid, result.Nibp.DiastolicAlarm, result.Nibp.Artifact ) );
              paragraph.AddTab();
              paragraph.AddText( GetDataText( result.Nibp.MeanInActualUnits, result.Nibp.Valid, result.Nibp.MeanAlarm, result.Nibp.Artifact ) );
              paragraph.AddTab();
            }
            else
            {
              paragraph.AddText( GetDataText( result.Nibp.Systolic, result.Nibp.Valid, result.Nibp.SystolicAlarm, result.Nibp.Artifact ) );
              paragraph.AddTab();
              paragraph.AddText( GetDataText( result.Nibp.Diastolic, result.Nibp.Valid, result.Nibp.DiastolicAlarm, result.Nibp.Artifact ) );
              paragraph.AddTab();
              paragraph.AddText( GetDataText( result.Nibp.Mean, result.Nibp.Valid, result.Nibp.MeanAlarm, result.Nibp.Artifact ) );
              paragraph.AddTab();
            }
          }
          else
          {
            // A sample without NIBP still fills all three NIBP cells, which keeps the EtCO2 cells
            // under their own headers.
            paragraph.AddText( invalid );
            paragraph.AddTab();
            paragraph.AddText( invalid );
            paragraph.AddTab();
            paragraph.AddText( invalid );
            paragraph.AddTab();
          }
        }

        if( createEtco2 )
        {
          // Both cells of the shared EtCO2/respiration pair are written whenever the pair is
          // shown, even when only one of the two values exists in this sample.
          if( result.Etco2 != null )
          {
            paragraph.AddText( GetDataText( result.Etco2.CO2, result.Etco2.Valid, result.Etco2.Alarm, false ) );
          }
          else
          {
            paragraph.AddText( invalid );
          }

          paragraph.AddTab();
          if( result.RespirationRate != null )
          {
            paragraph.AddText( GetDataText( result.RespirationRate.Rate, result.RespirationRate.Valid, result.RespirationRate.Alarm, false ) );
          }
          else
          {
            paragraph.AddText( invalid );
          }

          paragraph.AddTab();
        }
      }


      // Ends the section with a paragraph that holds only a tab, after all rows.
      Paragraph lastParagraph = section.AddParagraph();
      lastParagraph.AddTab();
    }


    /// <summary>
    /// Writes one row per trend record that FromInterval yields. It marks points where the run
    /// number changes, and it applies no start/end window.
    /// </summary>
    private void CreateTrendData( Document document, Section section, IEnumerable<ITrend> data )
    {
      Paragraph paragraph;

      // A column appears when any trend record reports that module as installed. Each Any call
      // enumerates GetTrends() again.
      bool createSpo2 = GetTrends().Any( a => a.Spo2Installed );
      bool createSpCo = GetTrends().Any( a => a.SpCoInstalled );
      bool createSpMet = GetTrends().Any( a => a.SpMetInstalled );
      bool createSpHb = GetTrends().Any( a => a.SpHbInstalled );
      bool createSpOc = GetTrends().Any( a => a.SpOcInstalled );
      bool createPerfusionIndex = GetTrends().Any( a => a.PerfusionIndexInstalled );
      bool createPlethVariabilityIndex = GetTrends().Any( a => a.PlethVariabilityIndexiInstalled );
      bool createEtco2 = GetTrends().Any( a => a.CapnoInstalled );
      // NIBP columns appear when any record has at least one of its three NIBP statuses other than
      // Invalid.
      bool createNibp = GetTrends().Any( a => a.NibpSystolicStatus != TrendValueStatus.Invalid || a.NibpDiastolicStatus != TrendValueStatus.Invalid || a.NibpMeanStatus != TrendValueStatus.Invalid );

      // Header units are taken from the first trend record only.
      Style style = CreateHeaderAndStyle( document,
                                          section,
                                          createSpo2,
                                          createSpCo,
                                          createSpMet,
                                          createSpHb,
                                          createSpOc,
                                          createPerfusionIndex,
                                          createPlethVariabilityIndex,
                                          createNibp,
                                          createEtco2,
                                          true,
                                          GetTrends().First().NibpUnits,
                                          GetTrends().First().Etco2Units );
      // -1 means no row has been written yet, so no separator appears before the first row.
      int runNumber = -1;

      foreach( ITrend trend in data.FromInterval( GetInterval() ) )
      {
        // When consecutive rows have different run numbers, a block of three paragraphs goes in
        // before the new row, with the power-off message in the middle. Run numbers 1, 1, 2 put
        // the block before the third row only.
        if( runNumber != -1 && runNumber != trend.RunNumber )
        {
          section.AddParagraph( "3 plot dots", style.Name );
          section.AddParagraph( Resources.PowerOffDetected, style.Name );
          section.AddParagraph( "3 plot dots", style.Name );
        }

        runNumber = trend.RunNumber;
        paragraph = section.AddParagraph();
        paragraph.Style = style.Name;
        paragraph.AddTab();
        paragraph.AddText( trend.TimeStamp.ToString( Resources.ReportTrendFormatStringDate ) );
        paragraph.AddTab();
        paragraph.AddText( trend.TimeStamp.ToString( Resources.ReportTrendFormatStringTime ) );
        paragraph.AddTab();
        // Trend cells take their validity and alarm state from a single status value, not from the
        // valid flag and alarm used in the measurements path.
        paragraph.AddText( GetDataText( trend.HeartRate, trend.HeartRateStatus, false ) );
        paragraph.AddTab();

        if( createSpo2 )
        {
          paragraph.AddText( GetDataText( trend.Spo2, trend.Spo2Status, false ) );
          paragraph.AddTab();
        }

        if( createSpCo )
        {
          paragraph.AddText( GetDataText( trend.SpCo, trend.SpCoStatus, false ) );
          paragraph.AddTab();
        }

        if( createSpMet )
        {
          paragraph.AddText( GetDataText( trend.SpMet, trend.SpMetStatus, false ) );
          paragraph.AddTab();
        }

        if( createSpHb )
        {
          paragraph.AddText( GetDataText( trend.SpHb, trend.SpHbStatus, false ) );
          paragraph.AddTab();
        }

        if( createSpOc )
        {
          paragraph.AddText( GetDataText( trend.SpOc, trend.SpOcStatus, false ) );
          paragraph.AddTab();
        }

        if( createPerfusionIndex )
        {
          paragraph.AddText( GetDataText( trend.PerfusionIndex, trend.PerfusionIndexStatus, false ) );
          paragraph.AddTab();
        }

        if( createPlethVariabilityIndex )
        {
          paragraph.AddText( GetDataText( trend.PlethVariabilityIndex, trend.PlethVariabilityIndexStatus, false ) );
          paragraph.AddTab();
        }

        if( createNibp )
        {
          // kPa values are passed as they are. For other units, the cast to short sends the values
          // to the whole-number overload, so they print without the one-decimal format.
          if( trend.NibpUnits == PressureUnits.Kpa )
          {
            paragraph.AddText( GetDataText( trend.NibpSystolic, trend.NibpSystolicStatus, trend.NibpArtifact ) );
            paragraph.AddTab();
            paragraph.AddText( GetDataText( trend.NibpDiastolic, trend.NibpDiastolicStatus, trend.NibpArtifact ) );
            paragraph.AddTab();
            paragraph.AddText( GetDataText( trend.NibpMean, trend.NibpMeanStatus, trend.NibpArtifact ) );
            paragraph.AddTab();
          }
          else
          {
            paragraph.AddText( GetDataText( (short)trend.NibpSystolic, trend.NibpSystolicStatus, trend.NibpArtifact ) );
            paragraph.AddTab();
            paragraph.AddText( GetDataText( (short)trend.NibpDiastolic, trend.NibpDiastolicStatus, trend.NibpArtifact ) );
            paragraph.AddTab();
            paragraph.AddText( GetDataText( (short)trend.NibpMean, trend.NibpMeanStatus, trend.NibpArtifact ) );
            paragraph.AddTab();
          }
        }

        if( createEtco2 )
        {
          // EtCO2 is cast to short, so it always uses the whole-number overload whatever its
          // units.
          paragraph.AddText( GetDataText( (short)trend.Etco2, trend.Etco2Status, false ) );
          paragraph.AddTab();
          paragraph.AddText( GetDataText( trend.RespirationRate, trend.RespirationRateStatus, false ) );
          paragraph.AddTab();
        }
      }
    }

    /// <summary>
    /// Counts the visible columns, builds three styles whose tab stops split the content width
    /// evenly, and writes a column-name line and a units line. It returns the style for the data
    /// rows.
    /// </summary>
    private Style CreateHeaderAndStyle( Document document,
                                        Section section,
                                        bool createSpo2,
                                        bool createSpCo,
                                        bool createSpMet,
                                        bool createSpHb,
                                        bool createSpOc,
                                        bool createPerfusionIndex,
                                        bool createPlethVariabilityIndex,
                                        bool createNibp,
                                        bool createEtco2,
                                        bool createHeader,
                                        PressureUnits nibpUnits,
                                        Co2Units etco2Units )
    {
      // The three fixed columns are date, time and heart rate; NIBP adds three and the EtCO2 pair
      // adds two. For example, SpO2 plus NIBP gives 3 + 1 + 3 = 7 columns, and at most 15 are
      // possible.
      int tabs = 3;

      if( createSpo2 )
      {
        tabs++;
      }

      if( createSpCo )
      {
        tabs++;
      }

      if( createSpMet )
      {
        tabs++;
      }

      if( createSpHb )
      {
        tabs++;
      }

      if( createSpOc )
      {
        tabs++;
      }

      if( createPerfusionIndex )
      {
        tabs++;
      }

      if( createPlethVariabilityIndex )
      {
        tabs++;
      }

      if( createNibp )
      {
        tabs += 3;
      }

      if( createEtco2 )
      {
        tabs += 2;
      }

      // The columns share 99% of the content width equally; with 7 columns, each gets 0.99/7 of
      // the width.
      float tabWidth = (float)GetContentWidth( section ) * 0.99f / tabs;

      // Style names are fixed and added to the document's style collection. The header style is
      // based on Normal with its paragraph format cleared, and the other two styles inherit from
      // it.
      Style headerStyle = document.Styles.AddStyle( "PrintTrendsHeader", "Normal" );
      // Ten or more columns drop the font from 10 to 8 points so that the text fits the narrower
      // columns.
      headerStyle.Font.Size = tabs < 10
                                ? Unit.FromPoint( 10 )
                                : Unit.FromPoint( 8 );
      headerStyle.ParagraphFormat.ClearAll();

      Style subHeaderStyle = document.Styles.AddStyle( "PrintTrendsSubHeader", "PrintTrendsHeader" );
      subHeaderStyle.Font.Bold = true;

      Style tabStyle = document.Styles.AddStyle( "PrintTrends", "PrintTrendsHeader" );

      for( int i = 0; i < tabs; i++ )
      {
        // Stop i sits at the centre of column i: with a width of 100, the stops are at 50, 150,
        // 250 and so on. Centred alignment centres each cell's text on its stop. Only the
        // sub-header and row styles get stops.
        var tabStop = tabWidth * i + tabWidth / 2;
        subHeaderStyle.ParagraphFormat.AddTabStop( tabStop ).Alignment = TabAlignment.Center;
        tabStyle.ParagraphFormat.AddTabStop( tabStop ).Alignment = TabAlignment.Center;
      }

      Paragraph paragraph;

      paragraph = section.AddParagraph();
      paragraph.Style = subHeaderStyle.Name;
      paragraph.AddTab();
      paragraph.AddText( Resources.ReportTrendColumnNameDate );
      paragraph.AddTab();
      paragraph.AddText( Resources.ReportTrendColumnNameTime );
      paragraph.AddTab();
      paragraph.AddText( Resources.ReportTrendColumnNameHeartRatePulseRate );
      paragraph.AddTab();
      if( createSpo2 )
      {
        paragraph.AddText( Resources.ReportTrendColumnNameSpo2 );
        paragraph.AddTab();
      }

      if( createSpCo )
      {
        paragraph.AddText( Resources.ReportTrendColumnNameSpCo );
        paragraph.AddTab();
      }

      if( createSpMet )
      {
        paragraph.AddText( Resources.ReportTrendColumnNameSpMet );
        paragraph.AddTab();
      }

      if( createSpHb )
      {
        paragraph.AddText( Resources.ReportTrendColumnNameSpHb );
        paragraph.AddTab();
      }

      if( createSpOc )
      {
        paragraph.AddText( Resources.ReportTrendColumnNameSpOc );
        paragraph.AddTab();
      }

      if( createPerfusionIndex )
      {
        paragraph.AddText( Resources.ReportTrendColumnNamePerfusionIndex );
        paragraph.AddTab();
      }

      if( createPlethVariabilityIndex )
      {
        paragraph.AddText( Resources.ReportTrendColumnNamePlethVariabilityIndex );
        paragraph.AddTab();
      }

      if( createNibp )
      {
        // The NIBP title, with its units, goes in the middle of the three NIBP columns, and empty
        // cells sit on each side so that the title centres over the group.
        string nibpTitle = string.Format( Resources.ReportTrendColumnNameNibp, nibpUnits.Description() );

        paragraph.AddText( string.Empty );
        paragraph.AddTab();
        paragraph.AddText( nibpTitle );
        paragraph.AddTab();
        paragraph.AddText( string.Empty );
        paragraph.AddTab();
      }

      if( createEtco2 )
      {
        paragraph.AddText( Resources.ReportTrendColumnNameEtco2 );
        paragraph.AddTab();
        paragraph.AddText( Resources.ReportTrendColumnNameRespirationRate );
        paragraph.AddTab();
      }

      // The second header line gives units or value keys under each column name, in the same
      // order.
      paragraph = section.AddParagraph();


      paragraph.Style = subHeaderStyle.Name;
      paragraph.AddTab();
      paragraph.AddText( Resources.ReportTrendColumnKeyDate );
      paragraph.AddTab();
      paragraph.AddText( Resources.ReportTrendColumnKeyTime );
      paragraph.AddTab();
      // With createHeader true the heart-rate units print as stored in the resource; otherwise
      // they are upper-cased.
      paragraph.AddText( createHeader ? Resources.UnitsBpm : Resources.UnitsBpm.ToUpper() );
      paragraph.AddTab();
      if( createSpo2 )
      {
        paragraph.AddText( Resources.Spo2UnitsPercent );
        paragraph.AddTab();
      }

      if( createSpCo )
      {
        paragraph.AddText( Resources.Spo2UnitsPercent );
        paragraph.AddTab();
      }

      if( createSpMet )
      {
        paragraph.AddText( Resources.Spo2UnitsPercent );
        paragraph.AddTab();
      }

      if( createSpHb )
      {
        paragraph.AddText( Resources.UnitsGdl );
        paragraph.AddTab();
      }

      if( createSpOc )
      {
        paragraph.AddText( Resources.UnitsMldl );
        paragraph.AddTab();
      }

      if( createPerfusionIndex )
      {
        paragraph.AddText( Resources.Spo2UnitsPercent );
        paragraph.AddTab();
      }

      if( createPlethVariabilityIndex )
      {
        paragraph.AddText( Resources.Spo2UnitsPercent );
        paragraph.AddTab();
      }

      if( createNibp )
      {
        paragraph.AddText( Resources.ReportTrendColumnNameNibpSystolic );
        paragraph.AddTab();
        paragraph.AddText( Resources.ReportTrendColumnNameNibpDiastolic );
        paragraph.AddTab();
        paragraph.AddText( Resources.ReportTrendColumnNameNibpMean );
        paragraph.AddTab();
      }

      if( createEtco2 )
      {
        // The EtCO2 units text comes from the units passed in, which are the first sample's or
        // first record's units.
        paragraph.AddText( etco2Units.Description() );
        paragraph.AddTab();
        paragraph.AddText( "bpm" );
        paragraph.AddTab();
      }

      // Header building marks the halfway point of progress.
      ReportProgress( 50 );

      // Data rows use this style, while both header lines use the bold sub-header style; all three
      // have the same tab positions.
      return tabStyle;
    }


    /// <summary>
    /// Formats a whole-number trend cell from its status. Invalid gives the invalid indicator. Any
    /// status that is neither invalid nor an alarm uses the plain format. Both formats receive the
    /// value as argument 0 and, as argument 1, the artifact indicator or an empty string.
    /// </summary>
    private static string GetDataText( short data, TrendValueStatus status, bool artifact )
    {
      switch( status )
      {
        case TrendValueStatus.Invalid:
          return Resources.ReportTrendInvalidIndicator;
        // A value past its low or its high alarm limit is formatted as alarmed.
        case TrendValueStatus.AlarmLow:
        case TrendValueStatus.AlarmHigh:
          return string.Format( Resources.ReportTrendValueAlarmed,
                                data,
                                artifact
                                  ? Resources.ReportTrendArtifactIndicator
                                  : string.Empty );
        // Statuses other than Invalid, AlarmLow and AlarmHigh all fall through to the plain value
        // format.
        default:
          return string.Format( Resources.ReportTrendValue,
                                data,
                                artifact
                                  ? Resources.ReportTrendArtifactIndicator
                                  : string.Empty );
      }
    }

    /// <summary>
    /// Same rules as the whole-number status overload, but the value is preformatted with one
    /// decimal using the current culture, so 72.34 becomes "72.3".
    /// </summary>
    private static string GetDataText( double data, TrendValueStatus status, bool artifact )
    {
      switch( status )
      {
        case TrendValueStatus.Invalid:
          return Resources.ReportTrendInvalidIndicator;
        case TrendValueStatus.AlarmLow:
        case TrendValueStatus.AlarmHigh:
          return string.Format( Resources.ReportTrendValueAlarmed,
                                data.ToString( "F1" ),
                                artifact
                                  ? Resources.ReportTrendArtifactIndicator
                                  : string.Empty );
        default:
          return string.Format( Resources.ReportTrendValue,
                                data.ToString( "F1" ),
                                artifact
                                  ? Resources.ReportTrendArtifactIndicator
                                  : string.Empty );
      }
    }

    /// <summary>
    /// Formats a measurement cell. An invalid sample prints the invalid indicator whatever its
    /// alarm. Only a Low or High alarm selects the alarmed format; any other alarm value uses the
    /// plain format, and the artifact indicator is appended when the flag is set.
    /// </summary>
    private static string GetDataText( short data, bool valid, VitalAlarm alarm, bool artifact )
    {
      if( !valid )
      {
        return Resources.ReportTrendInvalidIndicator;
      }

      var formatString = alarm == VitalAlarm.Low ||  alarm == VitalAlarm.High ? Resources.ReportTrendValueAlarmed : Resources.ReportTrendValue;
      var artifactString = artifact ? Resources.ReportTrendArtifactIndicator : string.Empty;

      return string.Format( formatString, data, artifactString );
    }

    /// <summary>
    /// Same rules as the whole-number measurement overload, with the value formatted to one decimal
    /// place, so 4.25 prints as "4.3" or "4.2" according to the rounding that ToString("F1")
    /// applies.
    /// </summary>
    private static string GetDataText( double data, bool valid, VitalAlarm alarm, bool artifact )
    {
      if( !valid )
      {
        return Resources.ReportTrendInvalidIndicator;
      }

      var formatString = alarm == VitalAlarm.Low ||  alarm == VitalAlarm.High ? Resources.ReportTrendValueAlarmed : Resources.ReportTrendValue;
      var artifactString = artifact ? Resources.ReportTrendArtifactIndicator : string.Empty;

      return string.Format( formatString, data.ToString( "F1" ), artifactString );
    }
    #endregion
  }
}
