/*
 * Holds one set of electrical readings, each paired with a has-flag saying whether that reading is
 * available. A value keeps whatever was last assigned even when its flag is false. isPresent folds
 * the five has-flags into one answer. canResetEnergy and the onResetEnergy delegate describe
 * whether and how an energy reset can be requested. Nothing here reads a device; callers fill in
 * the flags and values.
 */
using Crestron.SimplSharp;
using System;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECPowerMeter
    {
        private bool _HasVoltage;
        private double _Voltage;
        private bool _HasAmperage;
        private double _Amperage;
        private bool _HasPower;
        private double _Power;
        private bool _HasEnergy;
        private double _Energy;
        private bool _HasFrequency;
        private double _Frequency;
        private bool _CanResetEnergy;
        /// <summary>
        /// This is a public delegate field, not an event, so it stays null until a caller assigns
        /// it and anyone invoking it must null-check first; nothing in this class calls it.
        /// </summary>
        public Action onResetEnergy;

        public bool hasVoltage
        {
            get { return _HasVoltage; }
            set { _HasVoltage = value; }
        }

        public double voltage
        {
            get { return _Voltage; }
            set { _Voltage = value; }
        }

        public bool hasAmperage
        {
            get { return _HasAmperage; }
            set { _HasAmperage = value; }
        }

        public double amperage
        {
            get { return _Amperage; }
            set { _Amperage = value; }
        }

        public bool hasPower
        {
            get { return _HasPower; }
            set { _HasPower = value; }
        }

        public double power
        {
            get { return _Power; }
            set { _Power = value; }
        }

        public bool hasEnergy
        {
            get { return _HasEnergy; }
            set { _HasEnergy = value; }
        }

        public double energy
        {
            get { return _Energy; }
            set { _Energy = value; }
        }

        public bool hasFrequency
        {
            get { return _HasFrequency; }
            set { _HasFrequency = value; }
        }

        public double frequency
        {
            get { return _Frequency; }
            set { _Frequency = value; }
        }

        public bool canResetEnergy
        {
            get { return _CanResetEnergy; }
            set { _CanResetEnergy = value; }
        }

        /// <summary>True if any sensor is actually discovered.</summary>
        public bool isPresent
        {
            get
            {
                // canResetEnergy is left out, so a meter that can only reset energy still counts
                // as absent; on a new instance every flag is false and this returns false.
                return hasVoltage
                    || hasAmperage
                    || hasPower
                    || hasEnergy
                    || hasFrequency;
            }
        }
    }
}
