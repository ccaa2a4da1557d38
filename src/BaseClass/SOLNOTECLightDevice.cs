/*
 * Extends a switch device with colour state: hue and saturation as H and S, colour temperature as
 * T, and R, G, B and W channels, plus a Mode field that records which form was written last. Each
 * public setX(value, fade) method logs through onConsole, stores the values, copies fade into TT,
 * then calls the matching parameterless virtual (setH, setTV, setRGB and so on). Subclasses
 * override those virtuals to send the stored values; the base versions do nothing. Static helpers
 * convert between H/S/I and R/G/B and pack or unpack 24-bit 0xRRGGBB integers, writing their
 * results back into the light passed in.
 */
using System;
using System.Linq;
using Crestron.SimplSharp;
using Newtonsoft.Json.Linq;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECLightDevice : SOLNOTECSwitchDevice
    {
        private SOLNOTECLightMode _mode;

        private bool _isColor;

        private bool _isCCT;

        private bool _hasCCTRamp;

        private bool _hasWarmDim;

        private bool _warmDim;

        private double _h;

        /// <summary>
        /// Saturation starts at 1.0 and T at 3000; these initialisers skip the property setters, so
        /// they don't change Mode.
        /// </summary>
        private double _s = 1.0;

        private int _t = 3000;

        /// <summary>
        /// Only deviceMax is set, to 360; every other SOLNOTECScale member, and all of _sScale,
        /// keeps its default.
        /// </summary>
        private SOLNOTECScale _hScale = new SOLNOTECScale
        {
            deviceMax = 360.0

        };

        private SOLNOTECScale _sScale = new SOLNOTECScale();

        /// <summary>
        /// T is never clamped to this 1700 to 7000 range in this class: T = 10000 is stored as
        /// given.
        /// </summary>
        private SOLNOTECRange _cct = new SOLNOTECRange
        {
            min = 1700.0,
            max = 7000.0
        };

        private short _r;

        private short _g;

        private short _b;

        private short _w;

        public SOLNOTECLightMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
        }

        public bool isColor
        {
            get
            {
                return _isColor;
            }
            set
            {
                _isColor = value;
            }
        }

        public bool isCCT
        {
            get
            {
                return _isCCT;
            }
            set
            {
                _isCCT = value;
            }
        }

        public bool hasCCTRamp
        {
            get
            {
                return _hasCCTRamp;
            }
            set
            {
                _hasCCTRamp = value;
            }
        }

        public bool hasWarmDim
        {
            get
            {
                return _hasWarmDim;
            }
            set
            {
                _hasWarmDim = value;
            }
        }

        public bool warmDim
        {
            get
            {
                return _warmDim;
            }
            set
            {
                _warmDim = value;
            }
        }

        public double H
        {
            get
            {
                return _h;
            }
            set
            {
                _h = value;
                Mode = SOLNOTECLightMode.hsv;
            }
        }

        public double S
        {
            get
            {
                return _s;
            }
            set
            {
                _s = value;
                Mode = SOLNOTECLightMode.hsv;
            }
        }

        public int T
        {
            get
            {
                return _t;
            }
            set
            {
                _t = value;
                Mode = SOLNOTECLightMode.cct;
            }
        }

        /// <summary>
        /// isColor is checked before isDimmable, and isCCT only splits each branch. For example,
        /// isColor false, isDimmable true and isCCT true gives dimmableTunable, while isCCT true
        /// with neither of the other flags set gives switched.
        /// </summary>
        public SOLNOTECLightCat LightCategory
        {
            get
            {
                if (isColor)
                {
                    if (!isCCT)
                    {
                        return SOLNOTECLightCat.colorHSV;
                    }
                    return SOLNOTECLightCat.colorHSVTunable;
                }
                if (isDimmable)
                {
                    if (!isCCT)
                    {
                        return SOLNOTECLightCat.dimmable;
                    }
                    return SOLNOTECLightCat.dimmableTunable;
                }
                return SOLNOTECLightCat.switched;
            }
        }

        public SOLNOTECScale HScale
        {
            get
            {
                return _hScale;
            }
            set
            {
                _hScale = value;
            }
        }

        public SOLNOTECScale SScale
        {
            get
            {
                return _sScale;
            }
            set
            {
                _sScale = value;
            }
        }

        public SOLNOTECRange cct
        {
            get
            {
                return _cct;
            }
            set
            {
                _cct = value;
            }
        }

        public short R
        {
            get
            {
                return _r;
            }
            set
            {
                _r = value;
            }
        }

        public short G
        {
            get
            {
                return _g;
            }
            set
            {
                _g = value;
            }
        }

        public short B
        {
            get
            {
                return _b;
            }
            set
            {
                _b = value;
            }
        }

        public short W
        {
            get
            {
                return _w;
            }
            set
            {
                _w = value;
            }
        }

        /// <summary>
        /// The values are stored before the virtual setH runs, so an override reads the new H and
        /// fade from the properties; calling setH() first would send the old values.
        /// </summary>
        public void setH(double h, long fade)
        {
            onConsole?.Invoke(string.Format(af.ge(-111088331), Name, h, fade));
            H = h;
            TT = fade;
            setH();
        }

        public void setS(double s, long fade)
        {
            onConsole?.Invoke(string.Format(af.ge(-111088302), Name, s, fade));
            S = s;
            TT = fade;
            setS();
        }

        public void setT(int t, long fade)
        {
            onConsole?.Invoke(string.Format(af.ge(-111088309), Name, t, fade));
            T = t;
            TT = fade;
            setT();
        }

        /// <summary>
        /// Unlike setH and setS, this also assigns I, so the override gets all three components and
        /// the fade together in one call.
        /// </summary>
        public void setHSV(double h, double s, double i, long fade)
        {
            onConsole?.Invoke(string.Format(af.ge(-111088288), Name, h, s, i, fade));
            H = h;
            S = s;
            I = i;
            TT = fade;
            setHSV();
        }

        public void setTV(int t, double i, long fade)
        {
            onConsole?.Invoke(string.Format(af.ge(-111088507), Name, t, i, fade));
            T = t;
            I = i;
            TT = fade;
            setTV();
        }

        /// <summary>
        /// Only R, G and B are stored: H and S are not recalculated and Mode is not changed. Call
        /// RGBtoHSV if the HSV fields must match.
        /// </summary>
        public void setRGB(short r, short g, short b, long fade)
        {
            onConsole?.Invoke(string.Format(af.ge(-111088476), Name, r, g, b, fade));
            R = r;
            G = g;
            B = b;
            TT = fade;
            setRGB();
        }

        public virtual void setH()
        {
        }

        public virtual void setS()
        {
        }

        public virtual void setT()
        {
        }

        public virtual void setHSV()
        {
        }

        public virtual void setTV()
        {
        }

        public virtual void setRGB()
        {
        }

        public virtual void setCCTUp()
        {
        }

        public virtual void setCCTDown()
        {
        }

        public virtual void setCCTStop()
        {
        }

        public virtual void setWarmDim(bool on)
        {
        }

        public static void HSVtoRGB(SOLNOTECLightDevice light)
        {
            light.onConsole?.Invoke(light.Name + af.ge(-111088439));
            double hue = light.H * 360.0 % 360.0;
            double chroma = (light.I) * (light.S);
            // This is the second-largest component. It is zero at red, green and blue (0, 120 and
            // 240 degrees), equals chroma at yellow, cyan and magenta (60, 180 and 300 degrees) and
            // is half of chroma at the centre of each 60-degree sector.
            double secondary = chroma * (1.0 - Math.Abs(hue / 60.0 % 2.0 - 1.0));
            double red;
            double green;
            double blue;
            double offset = (light.I) - chroma;
            // Each 60-degree sector picks which channel gets chroma, which gets secondary and
            // which gets 0; the boundaries use <, so exactly 60 falls into the second sector.
            if (hue < 60.0)
            {
                red = chroma;
                green = secondary;
                blue = 0.0;
            }
            else if (hue < 120.0)
            {
                red = secondary;
                green = chroma;
                blue = 0.0;
            }
            else if (hue < 180.0)
            {
                red = 0.0;
                green = chroma;
                blue = secondary;
            }
            else if (hue < 240.0)
            {
                red = 0.0;
                green = secondary;
                blue = chroma;
            }
            else if (hue < 300.0)
            {
                red = secondary;
                green = 0.0;
                blue = chroma;
            }
            else
            {
                red = chroma;
                green = 0.0;
                blue = secondary;
            }
            light.R = (short)Math.Round((red + offset) * 255.0);
            light.G = (short)Math.Round((green + offset) * 255.0);
            light.B = (short)Math.Round((blue + offset) * 255.0);
        }

        /// <summary>
        /// Channels are scaled to 0..1, and the largest one decides the hue formula. Example: R =
        /// 0, G = 0, B = 255 gives max = blue and delta = 1, so hue = 60 × (0 + 4) = 240, H ≈
        /// 0.667, S = 1 and I = 1.
        /// </summary>
        public static void RGBtoHSV(SOLNOTECLightDevice light)
        {
            light.onConsole?.Invoke(light.Name + af.ge(-111088391));
            double hue;
            double max;
            double red = light.R / 255.0;
            double green = light.G / 255.0;
            double delta;
            double blue = light.B / 255.0;
            max = Math.Max(red, Math.Max(green, blue));
            double min = Math.Min(red, Math.Min(green, blue));
            delta = max - min;
            hue = 0.0;
            // When delta is 0 (any grey, including black) hue stays 0, which also avoids dividing
            // by zero.
            if (delta != 0.0)
            {
                if (max == red)
                {
                    hue = 60.0 * ((green - blue) / delta % 6.0);
                }
                else if (max == green)
                {
                    hue = 60.0 * ((blue - red) / delta + 2.0);
                }
                else
                {
                    hue = 60.0 * ((red - green) / delta + 4.0);
                }
            }
            if (hue < 0.0)
            {
                hue += 360.0;
            }
            // Assigning H and S through their properties switches Mode to hsv as a side effect of
            // this conversion.
            light.H = hue / 360.0;
            // When max is 0 (black), saturation is set to 0 instead of dividing by zero.
            light.S = ((max == 0.0) ? 0.0 : (delta / max));
            light.I = max;
        }

        /// <summary>
        /// Each channel is masked and shifted out of the low 24 bits, and higher bits are ignored.
        /// Example: 0x12AB34 gives R = 18, G = 171 and B = 52.
        /// </summary>
        public static void extractRGB(SOLNOTECLightDevice light, long color)
        {
            light.onConsole?.Invoke(string.Format(af.ge(-111088407), light.Name, color));
            light.R = (short)((color & 0xFF0000) >> 16);
            light.G = (short)((color & 0xFF00) >> 8);
            light.B = (short)(color & 0xFF);
        }

        /// <summary>
        /// Reverses extractRGB when each channel is between 0 and 255: 18, 171 and 52 give
        /// 0x12AB34. The parts are added without masking, so a channel outside 0..255 spills into
        /// its neighbour's bits.
        /// </summary>
        public static long createRGB(SOLNOTECLightDevice light)
        {
            light.onConsole?.Invoke(light.Name + af.ge(-111088630));
            return ((long)light.R << 16) + ((long)light.G << 8) + light.B;
        }
    }
}
