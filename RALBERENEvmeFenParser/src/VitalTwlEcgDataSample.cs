/*
 * Represents one ECG sample as a signed raw byte plus seven boolean flags, with value equality
 * over all eight fields. Value converts the raw byte to millivolts at 3.2/256 mV per step.
 * MillivoltsToSample goes the other way with clamping, so the two are near inverses within the
 * sbyte range. Equals(object) and the == and != operators route to the typed Equals.
 */
using System;
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class VitalTwlEcgDataSample : IEquatable<IVitalTwlEcgDataSample>, IVitalTwlEcgDataSample
    {
        public bool Equals(IVitalTwlEcgDataSample other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Compares the raw byte and every flag. Value is derived from EcgSample, so it needs
            // no separate check.
            return EcgSample == other.EcgSample && SyncDetect == other.SyncDetect && HsNoisy == other.HsNoisy && HighSlew == other.HighSlew && PacePulse == other.PacePulse && Invalid == other.Invalid && LeadsOff == other.LeadsOff && QrsDetect == other.QrsDetect;
        }
        
        public double Value
        {
            // One step is 3.2/256 = 0.0125 mV, so the sbyte range -128..127 maps to -1.6..1.5875
            // mV. For example, EcgSample 80 gives 1.0.
            get { return EcgSample * 3.2 / 256d; }
        }

        public sbyte EcgSample { get; set; }
        public bool SyncDetect { get; set; }
        public bool HsNoisy { get; set; }
        public bool HighSlew { get; set; }
        public bool PacePulse { get; set; }
        public bool Invalid { get; set; }
        public bool LeadsOff { get; set; }
        public bool QrsDetect { get; set; }

        public override int GetHashCode()
        {
            unchecked
            {
                // Folds each field into the running hash by multiplying by 397 and XORing. It uses
                // the same fields Equals compares, so equal samples hash alike.
                int result = (EcgSample.GetHashCode()*397) ^ (SyncDetect ? 1 : 0);
                result = (result*397) ^ (HsNoisy ? 1 : 0);
                result = (result*397) ^ (HighSlew ? 1 : 0);
                result = (result*397) ^ (PacePulse ? 1 : 0);
                result = (result*397) ^ (Invalid ? 1 : 0);
                result = (result*397) ^ (LeadsOff ? 1 : 0);
                result = (result*397) ^ (QrsDetect ? 1 : 0);
                return result;
            }
        }

        public static bool operator ==(VitalTwlEcgDataSample left, VitalTwlEcgDataSample right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(VitalTwlEcgDataSample left, VitalTwlEcgDataSample right)
        {
            return !Equals(left, right);
        }

        public static sbyte MillivoltsToSample(double millivolts, sbyte min = -128, sbyte max = 127)
        {
            // Scales by 80 steps per millivolt. For example, 1.0 mV gives 80, while 2.0 mV gives
            // 160, which the next check clamps to max (127 by default).
            double twlSample = (millivolts*256d)/3.2;
            if (twlSample >= max)
                return max;
            if (twlSample <= min)
                return min;
            // The cast truncates toward zero. So 0.0124 mV (0.992) gives 0 and -0.0126 mV (-1.008)
            // gives -1.
            return (sbyte) twlSample;
        }

        public override bool Equals(object obj)
        {
            return obj is IVitalTwlEcgDataSample && Equals((IVitalTwlEcgDataSample) obj);
        }
    }
}
