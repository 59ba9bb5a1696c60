/*
 * Holds one set of results as settable properties with no logic of its own: a float score, float
 * and Int16 inputs, and Int16 flags and error values, exposed through IVitalTwlAciTipiResults.
 * ComVisible(false) keeps the class hidden from COM callers.
 */
using System;
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class VitalTwlAciTipiResults : IVitalTwlAciTipiResults
    {
        #region Dependent variable

        /// <summary>
        /// The only value in the dependent-variable region. Nothing in this class computes it from
        /// the fields below, so whoever fills the object must set it.
        /// </summary>
        public float AciTipiScore { get; set; }

        #endregion

        #region Independent variables

        public float Intercept { get; set; }
        public Int16 ChestPain { get; set; }
        public Int16 ChestPainPrimaryComplaint { get; set; }

        public Int16 GenderMale { get; set; }

        public Int16 Age40 { get; set; }

        public Int16 Age50 { get; set; }

        public Int16 AgeGenderProduct { get; set; }

        public Int16 AbnormalQWaves { get; set; }

        public Int16 StElevation { get; set; }

        /// <summary>
        /// StDepression, InvertedTWaves and the PreCode and StdCode fields are float while the rest
        /// of the region is Int16, so only these can hold fractional values.
        /// </summary>
        public float StDepression { get; set; }

        public Int16 HyperacuteTWaves { get; set; }

        public float InvertedTWaves { get; set; }

        public Int16 StDepressionTWaveProduct { get; set; }

        public float PreCode1 { get; set; }

        public float PreCode5 { get; set; }

        public float PreCode9 { get; set; }

        public float StdCode7 { get; set; }

        public Int16 NotStd { get; set; }

        public Int16 PriStd { get; set; }

        public Int16 SlopeStd { get; set; }

        public Int16 RecipStd { get; set; }

        #endregion

        #region Errors, other flags
        
        public Int16 Lvh { get; set; }

        public Int16 Pacemaker { get; set; }

        public Int16 Lbbb { get; set; }

        public Int16 Rbbb { get; set; }

        public Int16 EarlyRepol { get; set; }

        public Int16 Pericarditis { get; set; }

        /// <summary>
        /// No defaults are set anywhere in the class, so Error1, Error2 and every other property
        /// read 0 until assigned.
        /// </summary>
        public Int16 Error1 { get; set; }

        public Int16 Error2 { get; set; }

        #endregion

    }
}
