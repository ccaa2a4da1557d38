/*
 * Holds seven integer air-quality readings, each guarded by its own boolean, plus lists of
 * supported and active warning names. Every property is a plain pass-through with no validation,
 * so a flag and its reading are set independently. isPresent combines only the seven flags to tell
 * whether the sensor reported anything.
 */
using System.Collections.Generic;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// Air-quality readings, each paired with a has-flag. A reading should only be trusted when its
    /// flag is true, because an unset value still reads as 0.
    /// </summary>
    public class SOLNOTECAirQuality
    {
        /// <summary>
        /// Clearing a flag never resets its reading, so index keeps its last value after hasIndex
        /// becomes false.
        /// </summary>
        private bool _HasIndex;
        private long _Index;
        private bool _HasVoc;
        private long _Voc;
        private bool _HasCarbonDioxide;
        private long _CarbonDioxide;
        private bool _HasCarbonMonoxide;
        private long _CarbonMonoxide;
        private bool _HasRadon;
        private long _Radon;
        private bool _HasPm10;
        private long _Pm10;
        private bool _HasPm2p5;
        private long _Pm2p5;
        /// <summary>
        /// Both warning lists start empty rather than null.
        /// </summary>
        private List<string> _SupportedWarnings = new List<string>();
        private List<string> _ActiveWarnings = new List<string>();

        public bool hasIndex
        {
            get { return _HasIndex; }
            set { _HasIndex = value; }
        }

        /// <summary>
        /// Readings are long and unchecked, so negative or out-of-range values are stored as given.
        /// </summary>
        public long index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        public bool hasVoc
        {
            get { return _HasVoc; }
            set { _HasVoc = value; }
        }

        public long voc
        {
            get { return _Voc; }
            set { _Voc = value; }
        }

        public bool hasCarbonDioxide
        {
            get { return _HasCarbonDioxide; }
            set { _HasCarbonDioxide = value; }
        }

        public long carbonDioxide
        {
            get { return _CarbonDioxide; }
            set { _CarbonDioxide = value; }
        }

        public bool hasCarbonMonoxide
        {
            get { return _HasCarbonMonoxide; }
            set { _HasCarbonMonoxide = value; }
        }

        public long carbonMonoxide
        {
            get { return _CarbonMonoxide; }
            set { _CarbonMonoxide = value; }
        }

        public bool hasRadon
        {
            get { return _HasRadon; }
            set { _HasRadon = value; }
        }

        public long radon
        {
            get { return _Radon; }
            set { _Radon = value; }
        }

        public bool hasPm10
        {
            get { return _HasPm10; }
            set { _HasPm10 = value; }
        }

        public long pm10
        {
            get { return _Pm10; }
            set { _Pm10 = value; }
        }

        public bool hasPm2p5
        {
            get { return _HasPm2p5; }
            set { _HasPm2p5 = value; }
        }

        public long pm2p5
        {
            get { return _Pm2p5; }
            set { _Pm2p5 = value; }
        }

        /// <summary>Warnings the device can raise.</summary>
        public List<string> supportedWarnings
        {
            // Returns the live list, not a copy, so a caller's Add changes this object; the setter
            // swaps in whatever list it is given.
            get { return _SupportedWarnings; }
            set { _SupportedWarnings = value; }
        }

        /// <summary>Warnings the device raises now.</summary>
        public List<string> activeWarnings
        {
            get { return _ActiveWarnings; }
            set { _ActiveWarnings = value; }
        }

        /// <summary>True if any reading is actually discovered.</summary>
        public bool isPresent
        {
            get
            {
                // Only the flags count: a radon reading of 0 with hasRadon true makes this true,
                // while a sensor with active warnings but all seven flags false reads as absent.
                return hasIndex
                    || hasVoc
                    || hasCarbonDioxide
                    || hasCarbonMonoxide
                    || hasRadon
                    || hasPm10
                    || hasPm2p5;
            }
        }
    }
}
