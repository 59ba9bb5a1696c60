/*
 * Holds every vital-sign and device-event reading for one second, each as an optional reference
 * that stays null when absent. Value equality compares the second number and all twenty-one
 * readings, and the hash code mixes the same members, so the two must change together. CopyValues
 * brings readings from another instance into this one but keeps this instance's own second. It
 * takes the other's Nibp only when both instances name the same second. ToString lists the second
 * followed by each reading that is present.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Represents one second of data.
    /// </summary>
    [ComVisible(false)]
    public class SecondData : IEquatable<SecondData>
    {
        /// <summary>
        /// A plain int with no range check. CopyValues never changes it, so an instance keeps its
        /// own second unless the setter is called.
        /// </summary>
        private int _second;
        /// <summary>
        /// Each reading below is null until set. A null reading counts as absent: it hashes as 0,
        /// ToString skips it, and two nulls compare equal.
        /// </summary>
        private IVitalHeartRate _heartRate;
        private IVitalEtco2 _etco2;
        private IVitalFico2 _fico2;
        private IVitalIbp _ibp1, _ibp2, _ibp3;
        private IVitalNibp _nibp;
        private IVitalRespirationRate _respirationRate;
        private IVitalSpo2 _spo2;
        private IVitalTemperature _temperature;
        private IEventSystemMode _systemMode;
        private IEventLead _lead;
        private IEventGain _gain;
        private IEventPaceRate _paceRate;
        private IEventPaceCurrent _paceCurrent;
        private IVitalSpCo _spco;
        private IVitalSpMet _spmet;
        private IVitalSpHb _spHb;
        private IVitalSpOc _spOc;
        private IVitalPerfusionIndex _perfusionIndex;
        /// <summary>
        /// This field backs PlethVariabilityIndex, despite its name.
        /// </summary>
        private IVitalPlethVariabilityIndex _spv;

        public int Second
        {
            get { return _second; }
            set { _second = value; }
        }

        public IVitalHeartRate HeartRate
        {
            get { return _heartRate; }
            set { _heartRate = value; }
        }

        public IVitalEtco2 Etco2
        {
            get { return _etco2; }
            set { _etco2 = value; }
        }

        public IVitalFico2 Fico2
        {
            get { return _fico2; }
            set { _fico2 = value; }
        }

        public IVitalIbp Ibp1
        {
            get { return _ibp1; }
            set { _ibp1 = value; }
        }

        public IVitalIbp Ibp2
        {
            get { return _ibp2; }
            set { _ibp2 = value; }
        }

        public IVitalIbp Ibp3
        {
            get { return _ibp3; }
            set { _ibp3 = value; }
        }

        /// <summary>
        /// Nibp is the one reading that CopyValues takes over only when the seconds match.
        /// </summary>
        public IVitalNibp Nibp
        {
            get { return _nibp; }
            set { _nibp = value; }
        }

        public IVitalRespirationRate RespirationRate
        {
            get { return _respirationRate; }
            set { _respirationRate = value; }
        }

        public IVitalSpo2 Spo2
        {
            get { return _spo2; }
            set { _spo2 = value; }
        }

        public IVitalTemperature Temperature
        {
            get { return _temperature; }
            set { _temperature = value; }
        }

        public IEventSystemMode SystemMode
        {
            get { return _systemMode; }
            set { _systemMode = value; }
        }

        public IEventLead Lead
        {
            get { return _lead; }
            set { _lead = value; }
        }

        public IEventGain Gain
        {
            get { return _gain; }
            set { _gain = value; }
        }

        /// <summary>
        /// Gets or sets the pace rate event.
        /// </summary>
        /// <value>The pace rate.</value>
        public IEventPaceRate PaceRate
        {
            get { return _paceRate; }
            set { _paceRate = value; }
        }

        /// <summary>
        /// Gets or sets the pace current event.
        /// </summary>
        /// <value>The pace current.</value>
        public IEventPaceCurrent PaceCurrent
        {
            get { return _paceCurrent; }
            set { _paceCurrent = value; }
        }

        public IVitalSpCo SpCo
        {
            get { return _spco; }
            set { _spco = value; }
        }

        public IVitalSpMet SpMet
        {
            get { return _spmet; }
            set { _spmet = value; }
        }

        public IVitalSpHb SpHb
        {
            get { return _spHb; }
            set { _spHb = value; }
        }

        public IVitalSpOc SpOc
        {
            get { return _spOc; }
            set { _spOc = value; }
        }

        public IVitalPerfusionIndex PerfusionIndex
        {
            get { return _perfusionIndex; }
            set { _perfusionIndex = value; }
        }

        public IVitalPlethVariabilityIndex PlethVariabilityIndex
        {
            get { return _spv; }
            set { _spv = value; }
        }

        #region IEquatable<SecondData> Members

        /// <summary>
        /// Compares by value. It returns false for null and true at once for the same instance.
        /// Otherwise it compares the second number and then each reading in turn, stopping at the
        /// first mismatch.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public bool Equals(SecondData other)
        {
            // This check goes through the overloaded == operator, which reaches
            // object.Equals(other, null). That call returns true for a null other and false
            // otherwise, without calling back in here, so there is no recursion.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The two-argument Equals calls are the static object.Equals: two nulls are equal, one
            // null is unequal, and otherwise the reading's own Equals decides. A reading added to
            // the class must also be added here, in GetHashCode and in CopyValues to keep them
            // consistent.
            return Second == other.Second &&
                   Equals(HeartRate, other.HeartRate) &&
                   Equals(Etco2, other.Etco2) &&
                   Equals(Fico2, other.Fico2) &&
                   Equals(Ibp1, other.Ibp1) &&
                   Equals(Ibp2, other.Ibp2) &&
                   Equals(Ibp3, other.Ibp3) &&
                   Equals(Nibp, other.Nibp) &&
                   Equals(RespirationRate, other.RespirationRate) &&
                   Equals(Spo2, other.Spo2) &&
                   Equals(Temperature, other.Temperature) &&
                   Equals(SystemMode, other.SystemMode) &&
                   Equals(Lead, other.Lead) &&
                   Equals(Gain, other.Gain) &&
                   Equals(PaceRate, other.PaceRate) &&
                   Equals(PaceCurrent, other.PaceCurrent) &&
                   Equals(SpCo, other.SpCo) &&
                   Equals(SpMet, other.SpMet) &&
                   Equals(SpHb, other.SpHb) &&
                   Equals(SpOc, other.SpOc) &&
                   Equals(PerfusionIndex, other.PerfusionIndex) &&
                   Equals(PlethVariabilityIndex, other.PlethVariabilityIndex);
        }

        /// <summary>
        /// Builds the hash from exactly the members Equals compares, so equal instances always hash
        /// alike.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public override int GetHashCode()
        {
            // unchecked lets the repeated multiplication wrap around instead of throwing when
            // overflow checking is on.
            unchecked {
                // Because * binds tighter than ^, each step is (previous * 397) ^ next hash, with
                // 0 for a null reading. Example: Second 2 and a HeartRate hashing to 5 give (2 *
                // 397) ^ 5 = 794 ^ 5 = 799. The next step multiplies 799 by 397 before mixing in
                // Etco2.
                return ((((((((((((((((((((Second * 397 ^ (HeartRate != null ? HeartRate.GetHashCode() : 0)) * 397 ^ (Etco2 != null ? Etco2.GetHashCode() : 0)) * 397 ^ (Fico2 != null ? Fico2.GetHashCode() : 0)) * 397 ^ (Ibp1 != null ? Ibp1.GetHashCode() : 0)) * 397 ^ (Ibp2 != null ? Ibp2.GetHashCode() : 0)) * 397 ^ (Ibp3 != null ? Ibp3.GetHashCode() : 0)) * 397 ^ (Nibp != null ? Nibp.GetHashCode() : 0)) * 397 ^ (RespirationRate != null ? RespirationRate.GetHashCode() : 0)) * 397 ^ (Spo2 != null ? Spo2.GetHashCode() : 0)) * 397 ^ (Temperature != null ? Temperature.GetHashCode() : 0)) * 397 ^ (SystemMode != null ? SystemMode.GetHashCode() : 0)) * 397 ^ (Lead != null ? Lead.GetHashCode() : 0)) * 397 ^ (Gain != null ? Gain.GetHashCode() : 0)) * 397 ^ (PaceRate != null ? PaceRate.GetHashCode() : 0)) * 397 ^ (PaceCurrent != null ? PaceCurrent.GetHashCode() : 0)) * 397 ^ (SpCo != null ? SpCo.GetHashCode() : 0)) * 397 ^ (SpMet != null ? SpMet.GetHashCode() : 0)) * 397 ^ (SpHb != null ? SpHb.GetHashCode() : 0)) * 397 ^ (SpOc != null ? SpOc.GetHashCode() : 0)) * 397 ^ (PerfusionIndex != null ? PerfusionIndex.GetHashCode() : 0)) * 397 ^ (PlethVariabilityIndex != null ? PlethVariabilityIndex.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// Both operators defer to object.Equals, which handles null on either side and then calls
        /// the override below. This keeps == and != in agreement with Equals(SecondData).
        /// </summary>
        public static bool operator ==(SecondData left, SecondData right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SecondData left, SecondData right)
        {
            return !Equals(left, right);
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public override bool Equals(object other)
        {
            // The is test fails for null and for other types, so the method returns false before
            // the cast is reached.
            return other is SecondData && Equals((SecondData) other);
        }

        #endregion

        /// <summary>
        /// Copies the values of the specified instance into this instance.
        /// The NIBP value is only copied when both instances refer to the same second.
        /// </summary>
        /// <param name="other">The other.</param>
        public void CopyValues(SecondData other)
        {
            // other must not be null, because its first member access throws. Readings are
            // assigned as references, so afterwards both instances hold the same reading objects.
            // Second itself is never copied.
            HeartRate = other.HeartRate;
            Etco2 = other.Etco2;
            Fico2 = other.Fico2;
            Ibp1 = other.Ibp1;
            Ibp2 = other.Ibp2;
            Ibp3 = other.Ibp3;
            RespirationRate = other.RespirationRate;
            Spo2 = other.Spo2;
            SpCo = other.SpCo;
            SpMet = other.SpMet;
            SpHb = other.SpHb;
            SpOc = other.SpOc;
            PerfusionIndex = other.PerfusionIndex;
            PlethVariabilityIndex = other.PlethVariabilityIndex;
            Temperature = other.Temperature;
            SystemMode = other.SystemMode;
            Lead = other.Lead;
            Gain = other.Gain;
            PaceRate = other.PaceRate;
            PaceCurrent = other.PaceCurrent;

            // Nibp is taken only when both instances carry the same second; otherwise this
            // instance keeps its own Nibp. Example: copying from second 10 into second 11 takes
            // every other reading but leaves Nibp unchanged.
            if (Second == other.Second)
            {
                Nibp = other.Nibp;
            }
        }

        public override string ToString()
        {
            // The output starts with the second and a space. It then adds a label=value pair and a
            // trailing space for every non-null reading, in declaration order, with each value
            // shown through its own ToString. Example: second 12 with only HeartRate set gives "12
            // HeartRate=", then the heart-rate text and a space.
            StringBuilder builder = new StringBuilder();

            builder.AppendFormat("{0} ", Second);

            if (HeartRate != null)
            {
                builder.AppendFormat("HeartRate={0} ", HeartRate);
            }

            if (Etco2 != null)
            {
                builder.AppendFormat("Etco2={0} ", Etco2);
            }

            if (Fico2 != null)
            {
                builder.AppendFormat("Etco2={0} ", Fico2);
            }

            if (Ibp1 != null)
            {
                builder.AppendFormat("Etco2={0} ", Ibp1);
            }

            if (Ibp2 != null)
            {
                builder.AppendFormat("Etco2={0} ", Ibp2);
            }

            if (Ibp3 != null)
            {
                builder.AppendFormat("Etco2={0} ", Ibp3);
            }

            if (Nibp != null)
            {
                builder.AppendFormat("Etco2={0} ", Nibp);
            }

            if (RespirationRate != null)
            {
                builder.AppendFormat("Etco2={0} ", RespirationRate);
            }

            if (Spo2 != null)
            {
                builder.AppendFormat("Etco2={0} ", Spo2);
            }

            if (Temperature != null)
            {
                builder.AppendFormat("Etco2={0} ", Temperature);
            }

            if (SystemMode != null)
            {
                builder.AppendFormat("Etco2={0} ", SystemMode);
            }

            if (Lead != null)
            {
                builder.AppendFormat("Etco2={0} ", Lead);
            }

            if (Gain != null)
            {
                builder.AppendFormat("Etco2={0} ", Gain);
            }

            if (PaceRate != null)
            {
                builder.AppendFormat("Etco2={0} ", PaceRate);
            }

            if (PaceCurrent != null)
            {
                builder.AppendFormat("Etco2={0} ", PaceCurrent);
            }

            if (SpCo != null)
            {
                builder.AppendFormat("Etco2={0} ", SpCo);
            }

            if (SpMet != null)
            {
                builder.AppendFormat("Etco2={0} ", SpMet);
            }

            if (SpHb != null)
            {
                builder.AppendFormat("Etco2={0} ", SpHb);
            }

            if (SpOc != null)
            {
                builder.AppendFormat("Etco2={0} ", SpOc);
            }

            if (PerfusionIndex != null)
            {
                builder.AppendFormat("Etco2={0} ", PerfusionIndex);
            }

            if (PlethVariabilityIndex != null)
            {
                builder.AppendFormat("Etco2={0} ", PlethVariabilityIndex);
            }

            return builder.ToString();
        }
    }
}
