/*
 * Holds a numeric range with its current value, defaulting to 0..100 in steps of 1 with value 0;
 * no setter clamps value into min..max or checks step, so callers keep those consistent.
 */
using Crestron.SimplSharp;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECRange
    {
        private double _Min;
        private double _Max = 100;
        private double _Step = 1;
        private double _Value;

        public double min
        {
            get { return _Min; }
            set { _Min = value; }
        }
        public double max
        {
            get { return _Max; }
            set { _Max = value; }
        }
        public double step
        {
            get { return _Step; }
            set { _Step = value; }
        }
        public double value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public override string ToString()
        {
            // With the defaults this gives "Min: 0, Max: 100, Step: 1, Val: 0".
            return string.Format("Min: {0}, Max: {1}, Step: {2}, Val: {3}", min, max, step, value);
        }
    }
}
