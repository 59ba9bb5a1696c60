/*
 * Turns parsed device records into alarm, cable, shock and trend events, and keeps alarm state in
 * an InternalData object stored in results.InternalData. Alarm records and alarm blocks update
 * that shared state, enabled flags and limits keyed by alarm type and sub-kind, and then emit
 * settings events built from it. The trend methods read the same state later, so a temperature
 * high limit stored by an alarm record is what each temperature channel is checked against. Every
 * handler stamps its events with results.Second and results.Millisecond and writes a diagnostics
 * line for the record it handled.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Parser
{
    public partial class VersatileXParser : ParserExtended, IAnonymize
    {
        #region AlarmEvents

        /// <summary>
        /// Returns the integer array read from root under one key, with no conversion, filtering or
        /// defaulting here.
        /// </summary>
        private IList<int> GetAlarmEnables(ReaderObject root)
        {
            return root.ValueArray<int>( i.eg( -2013773509 ) );
        }

        /// <summary>
        /// Walks one alarm-settings block and calls ProcessAlarmEntries once per vital.
        /// Single-valued vitals use sub-kind 0, IBP entries use the channel number read from each
        /// entry, and temperature entries use 1, 2 or 3 from a string match. A missing sub-object
        /// arrives as null and is skipped inside ProcessAlarmEntries.
        /// </summary>
        private void ProcessAlarmsInUploadFormat(ReaderObject root, ParseResults results)
        {
            // The ECG entry has a single alarm setting, so its sub-kind is 0.
            ProcessAlarmEntries( root.ValueObject( i.eg( -2013773555 ) ), results, AlarmType.EcgMode, 0 );

            // The SpO2 object nests three entries, for heart rate, pulse rate and SpO2, under the
            // same three keys that each IBP entry uses for its systolic, diastolic and mean parts.
            ReaderObject spo2 = root.ValueObject( i.eg( -2013771132 ) );
            // Without an SpO2 object, none of its three nested alarms is processed.
            if( spo2 != null )
            {
                ProcessAlarmEntries( spo2.ValueObject( i.eg( -2013773566 ) ), results, AlarmType.HeartRate, 0 );
                ProcessAlarmEntries( spo2.ValueObject( i.eg( -2013773544 ) ), results, AlarmType.PulseRate, 0 );
                ProcessAlarmEntries( spo2.ValueObject( i.eg( -2013773458 ) ), results, AlarmType.Spo2, 0 );
            }

            // The remaining single-channel vitals sit directly under root. Each one is looked up
            // on its own, so one missing vital does not stop the others.
            ProcessAlarmEntries( root.ValueObject( i.eg( -2013773468 ) ), results, AlarmType.Etco2, 0 );
            ProcessAlarmEntries( root.ValueObject( i.eg( -2013773445 ) ), results, AlarmType.Respiration, 0 );
            ProcessAlarmEntries( root.ValueObject( i.eg( -2013773489 ) ), results, AlarmType.Pneumo, 0 );
            ProcessAlarmEntries( root.ValueObject( i.eg( -2013771184 ) ), results, AlarmType.SpCo, 0 );
            ProcessAlarmEntries( root.ValueObject( i.eg( -2013773501 ) ), results, AlarmType.SpMet, 0 );
            ProcessAlarmEntries( root.ValueObject( i.eg( -2013773482 ) ), results, AlarmType.PerfusionIndex, 0 );
            ProcessAlarmEntries( root.ValueObject( i.eg( -2013773398 ) ), results, AlarmType.SpHb, 0 );
            ProcessAlarmEntries( root.ValueObject( i.eg( -2013773407 ) ), results, AlarmType.SpOc, 0 );
            ProcessAlarmEntries( root.ValueObject( i.eg( -2013773386 ) ), results, AlarmType.PlethVariabilityIndex, 0 );

            // Each IBP entry carries its own channel number, so readings from channels 1, 2 and 3
            // are stored apart in InternalData under the same alarm types.
            IList<ReaderObject> ibpAlarmInfoList = root.ValueArray<ReaderObject>( i.eg( -2013773428 ) );
            foreach( ReaderObject ibpAlarmInfo in ibpAlarmInfoList )
            {
                // The channel is read as a 16-bit value and passed on unchanged as the sub-kind
                // for all three pressure parts of this entry.
                Int16 channel = ibpAlarmInfo.Value<Int16>( i.eg( -2013773438 ), false );
                ProcessAlarmEntries( ibpAlarmInfo.ValueObject( i.eg( -2013773566 ) ), results, AlarmType.IbpSystolic, channel );
                ProcessAlarmEntries( ibpAlarmInfo.ValueObject( i.eg( -2013773544 ) ), results, AlarmType.IbpDiastolic, channel );
                ProcessAlarmEntries( ibpAlarmInfo.ValueObject( i.eg( -2013773458 ) ), results, AlarmType.IbpMean, channel );

            }

            // Temperature channels are named by string rather than number. The match below turns
            // each name into the sub-kind 1, 2 or 3 that ProcessAlarmInfo and
            // ProcessTemperatureInfo also use.
            IList<ReaderObject> temperatureAlarmInfoList = root.ValueArray<ReaderObject>( i.eg( -2013771097 ) );
            foreach( ReaderObject temperatureAlarmInfo in temperatureAlarmInfoList )
            {
                string channel = temperatureAlarmInfo.Value<string>( i.eg( -2013773415 ), false );
                // Stays 0 when the channel string is null or matches none of the three names, so
                // such an entry is stored under Temperature sub-kind 0.
                int channelId = 0;

                if( channel != null )
                {
                    if( channel == i.eg( -2013773331 ) )
                    {
                        channelId = 1;
                    }
                    else if( channel == i.eg( -2013773339 ) )
                    {
                        channelId = 2;
                    }
                    else if( channel == i.eg( -2013773315 ) )
                    {
                        channelId = 3;
                    }
                }

                // Unlike the other vitals, the temperature entry object itself holds the disable
                // and enable sub-objects, so it is passed whole rather than a child of it.
                ProcessAlarmEntries( temperatureAlarmInfo, results, AlarmType.Temperature, (Int16)channelId );
            }
        }

        /// <summary>
        /// Reads the disable and enable sub-objects of one alarm entry and, when the user changed
        /// the state, stores the new enabled flag for (kind, subKind) and emits an
        /// EventAlarmSettings. The limits in that event are whatever InternalData already holds,
        /// because this method never sets limits.
        /// </summary>
        private void ProcessAlarmEntries(ReaderObject root, ParseResults results, AlarmType kind, Int16 subKind)
        {
            // A null entry means the vital was absent from the block, and nothing is recorded or
            // logged for it.
            if( root == null )
            {
                return;
            }

            // This InternalData instance is shared with every other handler here, so enable
            // changes made now are seen by later trend parsing.
            InternalData data = results.InternalData[i.eg( -2013778075 )] as InternalData;

            ReaderObject disable, enable;

            // All four flags start false, so a missing disable or enable object counts as no
            // change from that side.
            bool wasDisabledByUser = false;
            bool wasDisabledByDevice = false;
            bool wasEnabledByUser = false;
            bool wasEnabledByDevice = false;

            // The same two flag keys are read from both the disable and the enable objects.
            disable = root.ValueObject( i.eg( -2013773327 ) );
            if( disable != null )
            {
                wasDisabledByUser = disable.Value<bool>( i.eg( -2013773375 ), false );
                wasDisabledByDevice = disable.Value<bool>( i.eg( -2013775563 ), false );
            }

            enable = root.ValueObject( i.eg( -2013773360 ) );
            if( enable != null )
            {
                wasEnabledByUser = enable.Value<bool>( i.eg( -2013773375 ), false );
                wasEnabledByDevice = enable.Value<bool>( i.eg( -2013775563 ), false );
            }

            // A change is recorded only when the user flagged a disable or enable. The state is
            // Enabled if the enable entry has either flag set, else Disabled, so a disable entry
            // never turns an alarm on. Device-only changes update nothing.
            if( wasDisabledByUser | wasEnabledByUser )
            {
                AlarmEnable setEnable = ( wasEnabledByUser | wasEnabledByDevice ) ? AlarmEnable.Enabled : AlarmEnable.Disabled;
                data.SetAlarmEnabled( setEnable, kind, subKind );
                // The final false marks this settings event as coming from an alarm-settings
                // block, where ProcessAlarmInfo passes true.
                AddEvent( results, new EventAlarmSettings( results.Second, results.Millisecond, kind, data.AlarmEnabled( kind, subKind ), data.LowAlarmLimit( kind, subKind ), data.HighAlarmLimit( kind, subKind ), subKind, false ) );
            }

            // Logged on every call, even when no change was recorded, so the diagnostics show the
            // current stored state for each vital present.
            DiagnosticsWriteLine( i.eg( -2013773789 ), kind.ToString(), subKind, data.AlarmEnabled( kind, subKind ), data.LowAlarmLimit( kind, subKind ), data.HighAlarmLimit( kind, subKind ) );
        }

        /// <summary>
        /// Maps one alarm record's code to an alarm event and, where the code belongs to a vital,
        /// to an alarm type and sub-kind. If the record also carries a settings object, the new
        /// limits are stored for that pair and reported. For example, XidAlarmTempSecHighLimit
        /// gives a High event on TemperatureChannel.Two and stores any limits under (Temperature,
        /// 2).
        /// </summary>
        void ProcessAlarmInfo( ReaderObject root, ParseResults results )
        {
            string section = root.Value<string>( i.eg( -2013781118 ), false );

            // Stays None for the tone codes and for unknown codes, which skips the settings update
            // at the end.
            AlarmType type = AlarmType.None;
            Int16 subPropertyID = 0;

            int alarmID = root.Value<int>( i.eg( -2013781099 ), true );

            InternalData data = results.InternalData[i.eg( -2013778075 )] as InternalData;
           

            // Each case sets type and sub-kind before the event is added, because the settings
            // step after the switch reads them.
            switch( alarmID )
            {
                case (int)XidCode.XidAlarmTempOneLowLimit:
                    type = AlarmType.Temperature;
                    subPropertyID = 1;
                    AddEvent( results, new EventAlarmTemperature( results.Second, results.Millisecond, VitalAlarm.Low, TemperatureChannel.One ) );

                    break;

                case (int)XidCode.XidAlarmTempOneHighLimit:
                    type = AlarmType.Temperature;
                    subPropertyID = 1;
                    AddEvent( results, new EventAlarmTemperature( results.Second, results.Millisecond, VitalAlarm.High, TemperatureChannel.One ) );
                    break;

                case (int)XidCode.XidAlarmTempSecLowLimit:
                    type = AlarmType.Temperature;
                    subPropertyID = 2;
                    AddEvent( results, new EventAlarmTemperature( results.Second, results.Millisecond, VitalAlarm.Low, TemperatureChannel.Two ) );
                    break;

                case (int)XidCode.XidAlarmTempSecHighLimit:
                    type = AlarmType.Temperature;
                    subPropertyID = 2;
                    AddEvent( results, new EventAlarmTemperature( results.Second, results.Millisecond, VitalAlarm.High, TemperatureChannel.Two ) );
                    break;

                case (int)XidCode.XidAlarmTempDeltaLowLimit:
                    type = AlarmType.Temperature;
                    subPropertyID = 3;
                    AddEvent( results, new EventAlarmTemperature( results.Second, results.Millisecond, VitalAlarm.Low, TemperatureChannel.Delta ) );
                    break;

                case (int)XidCode.XidAlarmTempDeltaHighLimit:
                    type = AlarmType.Temperature;
                    subPropertyID = 3;
                    AddEvent( results, new EventAlarmTemperature( results.Second, results.Millisecond, VitalAlarm.High, TemperatureChannel.Delta ) );
                    break;

                case (int)XidCode.XidAlarmTempOneOff:
                    type = AlarmType.Temperature;
                    subPropertyID = 1;
                    AddEvent( results, new EventAlarmTemperature( results.Second, results.Millisecond, VitalAlarm.Disabled, TemperatureChannel.One ) );
                    break;

                case (int)XidCode.XidAlarmTempSecOff:
                    type = AlarmType.Temperature;
                    subPropertyID = 2;
                    AddEvent( results, new EventAlarmTemperature( results.Second, results.Millisecond, VitalAlarm.Disabled, TemperatureChannel.Two ) );
                    break;

                case (int)XidCode.XidAlarmTempDeltaOff:
                    type = AlarmType.Temperature;
                    subPropertyID = 3;
                    AddEvent( results, new EventAlarmTemperature( results.Second, results.Millisecond, VitalAlarm.Disabled, TemperatureChannel.Delta ) );
                    break;

                // The XidAlarmNbp, Nbp2 and Nbp3 code groups produce invasive pressure events and
                // IBP alarm types with sub-kinds 1, 2 and 3, matching the channel numbers used by
                // ProcessAlarmsInUploadFormat.
                case (int)XidCode.XidAlarmNbpSystoleLowLimit:
                    type = AlarmType.IbpSystolic;
                    subPropertyID = 1;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Low, PressureComponent.Systolic, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbpSystoleHighLimit:
                    type = AlarmType.IbpSystolic;
                    subPropertyID = 1;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.High, PressureComponent.Systolic, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbpDiastoleLowLimit:
                    type = AlarmType.IbpDiastolic;
                    subPropertyID = 1;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Low, PressureComponent.Diastolic, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbpDiastoleHighLimit:
                    type = AlarmType.IbpDiastolic;
                    subPropertyID = 1;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.High, PressureComponent.Diastolic, subPropertyID ) );
                    break;

                // Here the event is added before type and sub-kind are set and passes the literal
                // channel 1. The result is the same as in the other cases.
                case (int)XidCode.XidAlarmNbpMeanLowLimit:
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Low, PressureComponent.Mean, 1 ) );
                    type = AlarmType.IbpMean;
                    subPropertyID = 1;
                    break;

                case (int)XidCode.XidAlarmNbpMeanHighLimit:
                    type = AlarmType.IbpMean;
                    subPropertyID = 1;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.High, PressureComponent.Mean, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbp2SystoleLowLimit:
                    type = AlarmType.IbpSystolic;
                    subPropertyID = 2;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Low, PressureComponent.Systolic, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbp2SystoleHighLimit:
                    type = AlarmType.IbpSystolic;
                    subPropertyID = 2;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.High, PressureComponent.Systolic, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbp2DiastoleLowLimit:
                    type = AlarmType.IbpDiastolic;
                    subPropertyID = 2;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Low, PressureComponent.Diastolic, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbp2DiastoleHighLimit:
                    type = AlarmType.IbpDiastolic;
                    subPropertyID = 2;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.High, PressureComponent.Diastolic, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbp2MeanLowLimit:
                    type = AlarmType.IbpMean;
                    subPropertyID = 2;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Low, PressureComponent.Mean, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbp2MeanHighLimit:
                    type = AlarmType.IbpMean;
                    subPropertyID = 2;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.High, PressureComponent.Mean, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbp3SystoleLowLimit:
                    type = AlarmType.IbpSystolic;
                    subPropertyID = 3;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Low, PressureComponent.Systolic, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbp3SystoleHighLimit:
                    type = AlarmType.IbpSystolic;
                    subPropertyID = 3;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.High, PressureComponent.Systolic, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbp3DiastoleLowLimit:
                    type = AlarmType.IbpDiastolic;
                    subPropertyID = 3;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Low, PressureComponent.Diastolic, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbp3DiastoleHighLimit:
                    type = AlarmType.IbpDiastolic;
                    subPropertyID = 3;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.High, PressureComponent.Diastolic, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbp3MeanLowLimit:
                    type = AlarmType.IbpMean;
                    subPropertyID = 3;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Low, PressureComponent.Mean, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbp3MeanHighLimit:
                    type = AlarmType.IbpMean;
                    subPropertyID = 3;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.High, PressureComponent.Mean, subPropertyID ) );
                    break;

                // An Off code disables the whole channel, so it uses AlarmType.Ibp with
                // PressureComponent.All rather than a single pressure part.
                case (int)XidCode.XidAlarmNbpOff:
                    type = AlarmType.Ibp;
                    subPropertyID = 1;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Disabled, PressureComponent.All, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbp2Off:
                    type = AlarmType.Ibp;
                    subPropertyID = 2;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Disabled, PressureComponent.All, subPropertyID ) );
                    break;

                case (int)XidCode.XidAlarmNbp3Off:
                    type = AlarmType.Ibp;
                    subPropertyID = 3;
                    AddEvent( results, new EventAlarmInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Disabled, PressureComponent.All, subPropertyID ) );
                    break;
                       

                // Auto cycling emits an NIBP mode event rather than an alarm event, yet still sets
                // type, so a settings object in this record updates the Nibp entry.
                case (int)XidCode.XidAlarmNbpAutoCycling:
                    type = AlarmType.Nibp;
                    AddEvent( results, new EventNibpMode( results.Second, results.Millisecond, NibpMode.On ) );
                    break;

                // Non-invasive pressure has a single channel, so the sub-kind stays 0 for all of
                // these cases.
                case (int)XidCode.XidAlarmNbpPulseRateLowLimit:
                    type = AlarmType.Nibp;
                    AddEvent( results, new EventAlarmNonInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Low, PressureComponent.Pulse ) );
                    break;

                case (int)XidCode.XidAlarmNbpPulseRateHighLimit:
                    type = AlarmType.Nibp;
                    AddEvent( results, new EventAlarmNonInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.High, PressureComponent.Pulse ) );
                    break;

                case (int)XidCode.XidAlarmNbpSystolicLowLimit:
                    type = AlarmType.NibpSystolic;
                    AddEvent( results, new EventAlarmNonInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Low, PressureComponent.Systolic ) );
                    break;

                case (int)XidCode.XidAlarmNbpSystolicHighLimit:
                    type = AlarmType.NibpSystolic;
                    AddEvent( results, new EventAlarmNonInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.High, PressureComponent.Systolic ) );
                    break;

                case (int)XidCode.XidAlarmNbpDiastolicLowLimit:
                    type = AlarmType.NibpDiastolic;
                    AddEvent( results, new EventAlarmNonInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Low, PressureComponent.Diastolic ) );
                    break;

                case (int)XidCode.XidAlarmNbpDiastolicHighLimit:
                    type = AlarmType.NibpDiastolic;
                    AddEvent( results, new EventAlarmNonInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.High, PressureComponent.Diastolic ) );
                    break;

                case (int)XidCode.XidAlarmNbpMeanPressureLowLimit:
                    type = AlarmType.NibpMean;
                    AddEvent( results, new EventAlarmNonInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.Low, PressureComponent.Mean ) );
                    break;

                case (int)XidCode.XidAlarmNbpMeanPressureHighLimit:
                    type = AlarmType.NibpMean;
                    AddEvent( results, new EventAlarmNonInvasiveBloodPressure( results.Second, results.Millisecond, VitalAlarm.High, PressureComponent.Mean ) );
                    break;

                // Single-channel vitals share the generic EventAlarm and are told apart by their
                // EventType, with sub-kind 0.
                case (int)XidCode.XidAlarmSpo2LowLimit:
                    type = AlarmType.Spo2;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmSpo2, VitalAlarm.Low ) );
                    break;

                case (int)XidCode.XidAlarmSpo2HighLimit:
                    type = AlarmType.Spo2;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmSpo2, VitalAlarm.High ) );
                    break;

                case (int)XidCode.XidAlarmEtco2LowLimit:
                    type = AlarmType.Etco2;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmEtco2, VitalAlarm.Low ) );
                    break;

                case (int)XidCode.XidAlarmEtco2HighLimit:
                    type = AlarmType.Etco2;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmEtco2, VitalAlarm.High ) );
                    break;

                // FiCO2 has only a high-limit code here, so no low alarm event is produced for it.
                case (int)XidCode.XidAlarmFico2HighLimit:
                    type = AlarmType.Fico2;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmFico2, VitalAlarm.High ) );
                    break;

                case (int)XidCode.XidAlarmEtco2Off:
                    type = AlarmType.Etco2;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmEtco2, VitalAlarm.Disabled ) );
                    break;

                case (int)XidCode.XidAlarmRespLowLimit:
                    type = AlarmType.Respiration;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmRespiration, VitalAlarm.Low ) );
                    break;

                case (int)XidCode.XidAlarmRespHighLimit:
                    type = AlarmType.Respiration;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmRespiration, VitalAlarm.High ) );
                    break;

                case (int)XidCode.XidAlarmRespOff:
                    type = AlarmType.Respiration;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmRespiration, VitalAlarm.Disabled ) );
                    break;

                case (int)XidCode.XidAlarmHeartRateLowLimit:
                    type = AlarmType.HeartRate;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmHeartRate, VitalAlarm.Low ) );
                    break;

                case (int)XidCode.XidAlarmHeartRateHighLimit:
                    type = AlarmType.HeartRate;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmHeartRate, VitalAlarm.High ) );
                    break;

                case (int)XidCode.XidAlarmHeartRateOff:
                    type = AlarmType.HeartRate;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmHeartRate, VitalAlarm.Disabled ) );
                    break;

                // Tone codes change the alarm button status only and leave type None, so no
                // settings are stored even if the record has them.
                case (int)XidCode.XidAlarmTonesSilenced:
                    AddEvent( results, new EventAlarmButtonStatus( results.Second, results.Millisecond, AlarmButtonStatus.Silenced ) );
                    break;

                case (int)XidCode.XidAlarmTonesOff:
                    AddEvent( results, new EventAlarmButtonStatus( results.Second, results.Millisecond, AlarmButtonStatus.Suspended ) );
                    break;

                case (int)XidCode.XidAlarmSpCoLowLimit:
                    type = AlarmType.SpCo;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmSpCo, VitalAlarm.Low ) );
                    break;

                case (int)XidCode.XidAlarmSpCoHighLimit:
                    type = AlarmType.SpCo;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmSpCo, VitalAlarm.High ) );
                    break;

                case (int)XidCode.XidAlarmSpMetLowLimit:
                    type = AlarmType.SpMet;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmSpMet, VitalAlarm.Low ) );
                    break;

                case (int)XidCode.XidAlarmSpMetHighLimit:
                    type = AlarmType.SpMet;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmSpMet, VitalAlarm.High ) );
                    break;

                case (int)XidCode.XidAlarmSpHBLowLimit:
                    type = AlarmType.SpHb;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmSpHb, VitalAlarm.Low ) );
                    break;

                case (int)XidCode.XidAlarmSpHBHighLimit:
                    type = AlarmType.SpHb;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmSpHb, VitalAlarm.High ) );
                    break;

                case (int)XidCode.XidAlarmSpOCLowLimit:
                    type = AlarmType.SpOc;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmSpOc, VitalAlarm.Low ) );
                    break;

                case (int)XidCode.XidAlarmSPOCHighLimit:
                    type = AlarmType.SpOc;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmSpOc, VitalAlarm.High ) );
                    break;

                case (int)XidCode.XidAlarmPILowLimit:
                    type = AlarmType.PerfusionIndex;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmPerfusionIndex, VitalAlarm.Low ) );
                    break;

                case (int)XidCode.XidAlarmPIHighLimit:
                    type = AlarmType.PerfusionIndex;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmPerfusionIndex, VitalAlarm.High ) );
                    break;

                case (int)XidCode.XidAlarmPVILowLimit:
                    type = AlarmType.PlethVariabilityIndex;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmPlethVariabilityIndex, VitalAlarm.Low ) );
                    break;

                case (int)XidCode.XidAlarmPVIHighLimit:
                    type = AlarmType.PlethVariabilityIndex;
                    AddEvent( results, new EventAlarm( results.Second, results.Millisecond, EventType.AlarmPlethVariabilityIndex, VitalAlarm.High ) );
                    break;

                // Unknown codes add no event and leave type None. They are still logged by the
                // diagnostics line below.
                default:
                    DebugForUnknownXidCode( alarmID );
                    break;

            }

            // The raw code is cast to XidCode only for display. An unknown value prints as its
            // number.
            DiagnosticsWriteLine( i.eg( -2013781017 ), section, alarmID, (XidCode)alarmID );

            // Settings apply only to codes that resolved to a vital, and only when the record
            // carries a settings object.
            if( type != AlarmType.None )
            {
                ReaderObject newAlarmSettings = root.ValueObject( i.eg( -2013777809 ) );
                if(newAlarmSettings!=null)
                {
                    // Sets the alarm Enabled before storing the limits, whichever code matched the
                    // switch.
                    data.SetAlarmEnabled(AlarmEnable.Enabled, type, subPropertyID);
                    // Limits are read as 16-bit values. ProcessTemperatureInfo later reads the
                    // temperature high limit back by channel key.
                    data.SetHighAlarmLimit( newAlarmSettings.Value<Int16>( i.eg( -2013773822 ), false ), type, subPropertyID );
                    data.SetLowAlarmLimit( newAlarmSettings.Value<Int16>( i.eg( -2013773805 ), false ), type, subPropertyID );

                    // The true flag tells this settings event apart from the one emitted by
                    // ProcessAlarmEntries, which passes false.
                    AddEvent( results, new EventAlarmSettings( results.Second, results.Millisecond, type, data.AlarmEnabled( type, subPropertyID ), data.LowAlarmLimit( type, subPropertyID ), data.HighAlarmLimit( type, subPropertyID ), subPropertyID, true ) );
                    DiagnosticsWriteLine( i.eg( -2013773725 ), type, subPropertyID, data.AlarmEnabled( type, subPropertyID ), data.LowAlarmLimit( type, subPropertyID ), data.HighAlarmLimit( type, subPropertyID ) );
                }
            }
        }

        /// <summary>
        /// Reports which cable is attached. The record's code chooses the defib or monitoring
        /// connector, and a separate numeric id is mapped to a cable model by GetEcgCableId. An
        /// unknown code still adds the event, with CableType.Unknown.
        /// </summary>
        void ProcessEcgCable( ReaderObject root, ParseResults results )
        {
            string section = root.Value<string>( i.eg( -2013781118 ), false );
            int xid = root.Value<int>( i.eg( -2013781099 ), true );
            int id = root.Value<int>( i.eg( -2013771636 ), false );

            // Remains Unknown if neither cable code matches. The id is still mapped and reported.
            CableType cable = CableType.Unknown;
            switch(xid)
            {
                case (int)XidCode.XidDefibCableIdentification:
                    cable = CableType.Defib;
                    break;

                case (int)XidCode.XidMonitoringCableIdentification:
                    cable = CableType.Ecg;
                    break;

                default:
                    DebugForUnknownXidCode( xid );
                    break;
            }

            EcgCableId cableId = GetEcgCableId(id);

            AddEvent( results, new EventEcgCableId( results.Second, results.Millisecond, cableId, cable ) );
            DiagnosticsWriteLine( i.eg( -2013773733 ), section, xid, (XidCode)xid, id, cableId.ToString() );
        }

        /// <summary>
        /// Translates a numeric cable id into an EcgCableId through a fixed table. Ids are grouped
        /// in ranges: 1 to 4, 10 to 19, then 30s, 50s and 70s by wire count, 90s for twelve-lead
        /// and 100 to 109. Any id not listed, such as 0, 5 or 20, returns Unspecified.
        /// </summary>
        EcgCableId GetEcgCableId(int id)
        {
            switch( id )
            {
                case 1:
                    return EcgCableId.SingleLeadEcgPreamp;
                // Ids 2 and 4 both map to the same unsupported value.
                case 2:
                case 4:
                    return EcgCableId.UnsupportedCableOrElectrode;
                case 3:
                    return EcgCableId.MultiLeadEcgPreampNoCableConnected;
                case 10:
                    return EcgCableId.SingleLeadCable;
                case 11:
                    return EcgCableId.MultiFunctionPadsNoResistor;
                case 12:
                    return EcgCableId.ForShockOnlyNoPacemakerSupport;
                case 13:
                    return EcgCableId.BasicExternalPaddles;
                case 14:
                    return EcgCableId.FullFeaturedExternalPaddlesWithButtons;
                case 15:
                    return EcgCableId.InternalPaddlesAkaSpoons;
                case 16:
                    return EcgCableId.InternalPaddlesWithFireButton;
                case 17:
                    return EcgCableId.DefibMultiFunctionPrimaryCable;
                case 18:
                    return EcgCableId.StatPadzIiOrPediPadzIi;
                case 19:
                    return EcgCableId.CprStatPadzOrCprDPadz;

                //RESISTOR, NON-SWITCHING CABLES- THEY ONLY DETECT
                //ELECTRODE
                //PLACEMENT
                case 30:
                    return EcgCableId.ThreeWire;
                case 31:
                    return EcgCableId.ThreeWireAami;
                case 32:
                    return EcgCableId.ThreeWireRALBEREN;
                case 50:
                    return EcgCableId.FourWire;
                case 51:
                    return EcgCableId.FourWireRALBEREN;
                case 70:
                    return EcgCableId.FiveWire;
                case 71:
                    return EcgCableId.FiveWireAami;
                case 72:
                    return EcgCableId.FiveWireRALBEREN;

                //12-LEAD CABLES
                case 90:
                    return EcgCableId.TwelveLead;
                case 91:
                    return EcgCableId.TwelveLeadRALBEREN;

                //OSP CABLES
                case 100:
                    return EcgCableId.SingleLeadCablesUsingOspCable;

                //****OLD ONE-STEP CABLES WHICH
                //MONITOR AND SHOCK
                case 101:
                    return EcgCableId.OneStepAdult;
                case 102:
                    return EcgCableId.OneStepPediatric;
                case 103:
                    return EcgCableId.OneStepWithPacing;
                case 104:
                    return EcgCableId.OneStepWithCpr;
                case 105:
                    return EcgCableId.OneStepWithEverything;
                case 106:
                    return EcgCableId.DualPuckCpr;

                //RSERIES RALBEREN STANDARD PADZ
                case 107:
                    return EcgCableId.StatPadzIiUsingRSeriesAdapter;
                case 108:
                    return EcgCableId.PediPadzIiUsingRSeriesAdapter;
                case 109:
                    return EcgCableId.CprStatOrCprdPadzUsingRSeriesAdapter;
            }

            // Reached for every id not listed in the switch, including negative ones.
            return EcgCableId.Unspecified;
        }

        /// <summary>
        /// Turns a shock record into four events: shock mode and energy, a value from the
        /// synchronized-cardiovert field, patient current and patient impedance. Several raw fields
        /// are in tenths and are divided by 10 and then truncated to whole numbers by the Int16
        /// casts.
        /// </summary>
        void ProcessShock( ReaderObject root, ParseResults results )
        {
           int xid = root.Value<int>( i.eg( -2013781099 ), true );
            int engergy = root.Value<int>( i.eg( -2013773686 ), false );
            int current = root.Value<int>( i.eg( -2013773667 ), false );
            int mode = root.Value<int>( i.eg( -2013773594 ), false );
            int sycronizedCardiovert = root.Value<int>( i.eg( -2013773578 ), false );
            int impedance = root.Value<int>( i.eg( -2013773626 ), false );
            // The raw impedance is in tenths, so 853 becomes 85.3. If the float key below is
            // present, its value replaces this one, and the integer field is still what the
            // diagnostics line prints.
            float impedanceFloat = (float)impedance / 10.0f;
            if (root.ContainsKey(i.eg(-2013773609)))
            {
                impedanceFloat = root.Value<float>(i.eg(-2013773609), false);
            }
            InternalData data = results.InternalData[i.eg( -2013778075 )] as InternalData;
            data.ShockCount = (Int16)engergy;

            AddEvent( results, new EventShock( results.Second, results.Millisecond, (Int16)mode, (Int16)engergy ) );
            // Dividing by 10.0 gives a float that the cast truncates toward zero. For example, 25
            // becomes 2.5 and then 2, and -25 becomes -2.
            AddEvent( results, new EventShockDelivered( results.Second, results.Millisecond, (Int16)( sycronizedCardiovert / 10.0f ) ) );
            AddEvent( results, new EventPatientCurrent( results.Second, results.Millisecond, (Int16)( current / 10.0f ) ) );
            // The cast drops the fraction, so an impedance of 85.3 is reported as 85.
            AddEvent( results, new EventPatientImpedance( results.Second, results.Millisecond, (Int16)impedanceFloat ) );
            // Logs the raw integer fields, before any division, so the logged impedance is the
            // tenths value even when the float value was used.
            DiagnosticsWriteLine( i.eg( -2013771998 ), xid, (XidCode)xid, engergy, current, mode, sycronizedCardiovert, impedance );
        }

        /// <summary>
        /// Reads an alert's section and value and only writes them to diagnostics. It adds no event
        /// and does not change results.
        /// </summary>
        void ProcessAlert( ReaderObject root, ParseResults results )
        {
            string section = root.Value<string>( i.eg( -2013777376 ), false );
            string value = root.Value<string>( i.eg( -2013771896 ), false );

            DiagnosticsWriteLine( i.eg( -2013771877 ), section, value );
        }


        #endregion

        #region TrendEvents

        /// <summary>
        /// Entry point for a trend record. The record's code decides whether the trend came from an
        /// NIBP timer or a periodic timer, and the nested trend object is then parsed by the
        /// overload below with no snapshot attached.
        /// </summary>
        void ProcessTrend( ReaderObject root, ParseResults results )
        {
            // A null record returns before its code is read, so nothing is logged.
            if( root == null )
            {
                return;
            }

            int id = root.Value<int>( i.eg( -2013781099 ), true );

            TrendOrigin to = TrendOrigin.Periodic;

            // Any code other than the NIBP timer, known or not, is treated as periodic.
            switch( id )
            {
                case (int)XidCode.XidTrendTimerNbp:
                    to = TrendOrigin.Nibp;
                    break;

                case (int)XidCode.XidTrendTimerPeriodic:
                default:
                    to = TrendOrigin.Periodic;
                    break;

            }

            DiagnosticsWriteLine( i.eg( -2013771785 ), id, (XidCode)id );

            // Passing null for the snapshot id means this trend is added only to results.Trends,
            // if that list exists, and never linked to a snapshot.
            ProcessTrend( root.ValueObject( i.eg( -2013770565 ) ), results, to, null );
        }

        /// <summary>
        /// Builds one Trend from a trend object by running each section parser on the same trend
        /// and InternalData. It then optionally attaches the trend to a matching snapshot and
        /// appends it to results.Trends. It returns null only when root is null. Otherwise it
        /// returns the trend, even when it was stored nowhere.
        /// </summary>
        Trend ProcessTrend( ReaderObject root, ParseResults results, TrendOrigin origin, Guid? snapShotId )
        {
            if( root == null )
            {
                return null;
            }

            InternalData data = results.InternalData[i.eg( -2013778075 )] as InternalData;

            // The origin is fixed on the trend before any section parser runs, so those parsers
            // can read it.
            Trend trend = new Trend { TrendOrigin = origin };
            ProcessAlarmSilenceTime( root, results, trend, data );

            ProcessAlarmSilenceStatus( root, results, trend, data );


            // The last argument tells the vital-sign parser whether this trend came from an NIBP
            // timer.
            ProcessTrend( root, results, trend, data, origin == TrendOrigin.Nibp );

            ProcessBatteryStatus( root, results, trend, data );

            ProcessDisableStatus( root, results, trend, data );

            ProcessInstalledStatus( root, results, trend, data );

            ProcessEventStatus( root, results, trend, data );

            // Temperature runs last among the sections. It checks each channel against the high
            // limit already held in InternalData from earlier alarm records.
            ProcessTemperatureInfo( root, results, trend, data );

            // The nullable Guid is compared with each snapshot's Id, and the first match takes
            // this trend. No match, or no snapshot list, leaves every snapshot unchanged.
            if( snapShotId.HasValue && results.Snapshots != null )
            {
                ISnapshot snapshot = results.Snapshots.FirstOrDefault( s => s.Id == snapShotId );
                if( snapshot != null )
                {
                    snapshot.Trend = trend;
                }
            }

            // When results.Trends is null, the trend is neither stamped nor added, and only the
            // return value carries it.
            if( results.Trends != null )
            {
                // Uses the device clock when InternalData has one, and the current UTC time
                // otherwise.
                trend.TimeStamp = data.DeviceDateTime ?? DateTime.UtcNow;
                short runNum;
                // A run number that is null, not numeric or outside the Int16 range leaves runNum
                // at 0. For example, "12" gives 12, while "abc" and "40000" both give 0.
                Int16.TryParse( results.RunNumber, out runNum );
                trend.RunNumber = runNum;
                results.Trends.Add( trend );
            }

            return trend;
        }

      
        /// <summary>
        /// Parses the per-channel temperature array into the trend and emits one VitalTemperature.
        /// Each entry's channel key selects which trend fields it fills and whose stored high limit
        /// it is checked against. Channels 1 and 2 become Temperature1 and Temperature2, and
        /// channel 3 becomes the delta.
        /// </summary>
        void ProcessTemperatureInfo( ReaderObject root, ParseResults results, Trend trend, InternalData data )
        {
            IList<ReaderObject> temperatureArray = root.ValueArray<ReaderObject>( i.eg( -2013771097 ) );

            // With no temperature array, or an empty one, the trend's temperature fields and
            // TemperatureInstalled keep their defaults and no vital event is added.
            if( temperatureArray == null || temperatureArray.Count == 0 )
            {
                return;
            }

            // keyList keeps the array order so channels are processed in the order received. The
            // maps hold each channel's parsed data, unit type and results.
            List<Int16> keyList = new List<Int16>();
            Dictionary<int, ChannelType> channelTypeMap = new Dictionary<int, ChannelType>();
            Dictionary<Int16, InternalTrendData> internalDataList = new Dictionary<Int16, InternalTrendData>();
            Dictionary<int, TrendValueStatus> statusList = new Dictionary<int, TrendValueStatus>();
            Dictionary<int, double> valueList = new Dictionary<int, double>();
            // Pre-filled for channels 1 to 3 so the lookups in the final event always find a
            // value, even for channels absent from the array.
            Dictionary<int, VitalAlarm> alarmList = new Dictionary<int, VitalAlarm> { { 1, VitalAlarm.None }, { 2, VitalAlarm.None }, { 3, VitalAlarm.None } };

            foreach( ReaderObject tempInfo in temperatureArray )
            {
                // Channel keys must be unique within the array, because the Add calls below throw
                // on a repeated key.
                Int16 key = tempInfo.Value<Int16>( i.eg( -2013773415 ), false );
                keyList.Add( key );

                DiagnosticsWrite( i.eg( -2013771811 ), key );
                // The parsed channel object is kept so its install status and unit can be read
                // before values are computed.
                internalDataList.Add( key, ParseHighlightsTrendObject( tempInfo, results, VitalType.Temperature ) );
                statusList.Add( key, TrendValueStatus.Unknown );
                valueList.Add( key, 0.0 );
                // An indexer assignment rather than Add, because keys 1 to 3 are already present.
                // Any other key is added as a new entry.
                alarmList[key] = VitalAlarm.None;
            }

            // Temperature counts as installed if any single channel reports Installed.
            trend.TemperatureInstalled = internalDataList.Any( x => x.Value.InstallStatus == TrendValueStatus.Installed );

            foreach( Int16 key in keyList )
            {
                // Only unit code 3 means Celsius, and every other code is treated as Fahrenheit.
                // TemperatureUnits is overwritten per channel, so the last channel in the array
                // sets the trend's unit.
                if( internalDataList[key].UnitsOfMeasure == 0x3 )
                {
                    // Celsius
                    trend.TemperatureUnits = TemperatureUnit.Celcius;
                    channelTypeMap[key] = ChannelType.NumericTemperatureDegreesCelsius;
                }
                else
                {
                    // Fahrenheit
                    trend.TemperatureUnits = TemperatureUnit.Fahrenheit;
                    channelTypeMap[key] = ChannelType.NumericTemperatureDegreesFahrenheit;
                }

                TrendValueStatus status;
                double value;
                VitalAlarm alarm;
                // Each channel is checked against its own Temperature high limit, which
                // ProcessAlarmInfo stores under sub-kinds 1 to 3. The multiplier falls back to 1.0
                // when the channel type has none recorded.
                ParseHighlightsTrend( internalDataList[key], (int)data.HighAlarmLimit( AlarmType.Temperature, key ), data.GetChannelMultiplier( (Int16)channelTypeMap[key], 1.0 ), out status, out value, out alarm );
                // The results are kept per key as well as copied into the trend, because the final
                // vital event reads the alarm state from alarmList.
                statusList[key] = status;
                valueList[key] = value;
                alarmList[key] = alarm;

                // Keys other than 1, 2 and 3 are parsed and stored in the maps but fill no trend
                // field.
                switch( key )
                {
                    case 1:
                        trend.Temperature1 = valueList[key];
                        trend.Temperature1Status = statusList[key];
                        break;

                    case 2:
                        trend.Temperature2 = valueList[key];
                        trend.Temperature2Status = statusList[key];
                        break;

                    case 3:
                        trend.TemperatureDelta = valueList[key];
                        trend.TemperatureDeltaStatus = statusList[key];
                        break;
                }
            }
            
            // alarmList holds channels 1, 2 and 3 from the start, so a channel missing from the
            // temperature array gives no alarm. The event carries only channels one and two as
            // values, while the delta channel contributes just its alarm state.
            AddVital( results, new VitalTemperature( results.Second, results.Millisecond, (float)trend.Temperature1, (float)trend.Temperature2, alarmList[1], alarmList[2], alarmList[3], trend.TemperatureUnits ) );
        }

        #endregion
    }
}
