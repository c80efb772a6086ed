/*
 * Converts the raw string of an XML attribute value into numbers, vectors, colors, time spans,
 * blend modes and texture codes. Each converter except hexToInt either returns the result or, on
 * bad text, prints a message prefixed with the names of the owning nodes and then throws, so
 * callers must expect exceptions. The parent field must be set before any failing conversion,
 * because every error path dereferences it.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Fenvetia
{
    public struct XmlValue
    {
        public String str;
        public __xmlnode parent; //the parent of this value, for error logging

        /// <summary>
        /// The message is built root first, because each TraceParent call prepends its own name. A
        /// bad value 'x' under attribute 'size' under node 'tex' prints as tex, then size, then the
        /// bracketed message, joined by ':\n:'.
        /// </summary>
        void Err()
        {
            string inv = "[the value '" + str + "' is not valid]\n";
            parent.TraceParent(ref inv);
            Console.WriteLine(inv);
        }

        //texture size, must be 8,16,32,64,128, and 256
        public byte ToTexSize()
        {
            try
            {
                int i = int.Parse(str);

                // Returns log2(size / 8) by counting the low zero bits after dividing by 8: 8
                // gives 0, 16 gives 1 and 256 gives 5. Sizes below 8 shift to zero and are
                // rejected next, which also keeps the loop from spinning forever on zero.
                i >>= 3;

                if (i == 0)
                    throw new Exception();

                byte s = 0;
                while ((i & 1) == 0)
                {
                    i >>= 1;
                    s++;
                }

                return s;
            }
            catch (Exception ex)
            {
                Err();
                throw ex;
            }
        }

        //texture format to be used in this attribute
        public byte ToTexFormat()
        {
            try
            {
                // The whole name must match exactly, with case, and the result is its place in
                // this list: 0 for NONE up to 7 for DIRECT. Any other text falls through to the
                // throw and is reported.
                if (String.Compare(str, "GX_TEXFMT_NONE") == 0)
                    return 0;
                if (String.Compare(str, "GX_TEXFMT_A3I5") == 0)
                    return 1;
                if (String.Compare(str, "GX_TEXFMT_PLTT4") == 0)
                    return 2;
                if (String.Compare(str, "GX_TEXFMT_PLTT16") == 0)
                    return 3;
                if (String.Compare(str, "GX_TEXFMT_PLTT256") == 0)
                    return 4;
                if (String.Compare(str, "GX_TEXFMT_COMP4x4") == 0)
                    return 5;
                if (String.Compare(str, "GX_TEXFMT_A5I3") == 0)
                    return 6;
                if (String.Compare(str, "GX_TEXFMT_DIRECT") == 0)
                    return 7;

                throw new Exception();
            }
            catch (Exception ex)
            {
                Err();
                throw ex;
            }
        }

        //convert XML timespans
        public TimeSpan ToTimeSpan()
        {
            try
            {
                // Expects a duration such as "PT30S". The two leading characters are skipped and
                // the digits up to the last 'S' become whole seconds, so i = 4, Substring(2, 2) =
                // "30" and the result is 30 seconds. Fractions or a minute part such as "PT1M30S"
                // fail int.Parse and are reported.
                int i = str.LastIndexOf('S');


                return new TimeSpan(0, 0, int.Parse(str.Substring(2, i - 2)));
            }
            catch (Exception ex)
            {
                Err();
                throw ex;
            }
        }

        //convert XML vectors
        public Vector3 ToVector3()
        {
            Vector3 ret = new Vector3();
            try
            {
                // Each component starts at the next character that can begin a number and ends at
                // the next whitespace or comma, parsed with the invariant culture so '.' is always
                // the decimal point. For "1.5, -2 3", X is "1.5" (indexes 0 to 3), Y starts at the
                // '-' at index 5 and ends at the space at 7, and Z starts at 8.
                int i = str.IndexOfAny("-1234567890.".ToCharArray(), 0);
                int j = str.IndexOfAny(" \t\n\r,".ToCharArray(), i);

                ret.X = float.Parse(str.Substring(i, j - i), System.Globalization.CultureInfo.InvariantCulture);

                i = str.IndexOfAny("-1234567890.".ToCharArray(), j);
                j = str.IndexOfAny(" \t\n\r,".ToCharArray(), i);

                ret.Y = float.Parse(str.Substring(i, j - i), System.Globalization.CultureInfo.InvariantCulture);

                i = str.IndexOfAny("-1234567890.".ToCharArray(), j);
                j = str.IndexOfAny(" \t\n\r,\0".ToCharArray(), i);

                // Only Z may run to the end of the string. X and Y need a separator after them,
                // because a -1 end index makes Substring throw and the value is reported.
                if (j == -1)
                    ret.Z = float.Parse(str.Substring(i), System.Globalization.CultureInfo.InvariantCulture);
                else
                    ret.Z = float.Parse(str.Substring(i, j - i), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                Err();
                throw ex;
            }

            return ret;
        }

        //xml blends to xbox360 blends
        public Blend ToBlend()
        {
            // Only these four names are accepted, compared with case; anything else is reported
            // and an exception is thrown.
            if (String.Compare(str, "SourceAlpha") == 0)
                return Blend.SourceAlpha;
            if (String.Compare(str, "One") == 0)
                return Blend.One;
            if (String.Compare(str, "Zero") == 0)
                return Blend.Zero;
            if (String.Compare(str, "InverseSourceAlpha") == 0)
                return Blend.InverseSourceAlpha;

            Err();
            throw new Exception();
        }

        //converts a hex string to a int
        public int hexToInt(string str)
        {
            // Parses the argument, not the str field, and reads upper or lower case digits: "1F"
            // gives 1, then 1 * 16 + 15 = 31. No error is reported from here.
            char[] c = str.ToCharArray();
            int h = 0;
            for (int i = 0; i < c.Length; i++)
            {
                int b = c[i];

                // Codes 65-70 are 'A'-'F', 48-57 are '0'-'9' and 97-102 are 'a'-'f'; each branch
                // turns the character into its digit value, 10-15 or 0-9.
                if (b > 64 && b < 71)
                {
                    b -= 55;
                }
                else if (b > 47 && b < 58)
                {
                    b -= 48;
                }
                else if (b > 96 && b < 103)
                {
                    b -= 87;
                }

                h *= 16;
                h += b;
            }

            return h;
        }

        //xml colors to microsoft colors
        public Microsoft.Xna.Framework.Graphics.Color ToColor()
        {
            try
            {
                // Reads four integers, separated by whitespace or commas, as red, green, blue and
                // alpha, and multiplies each by 8 so 0-31 channels fill 0-248. "31 16 0 31" gives
                // (248, 128, 0, 248). Unlike ToVector3, all four are required and only alpha may
                // end the string.
                int a = 0;
                int i = str.IndexOfAny("1234567890".ToCharArray(), 0);
                int j = str.IndexOfAny(" \t\n\r,".ToCharArray(), i);

                int r = int.Parse(str.Substring(i, j - i)) * 8;

                i = str.IndexOfAny("1234567890".ToCharArray(), j);
                j = str.IndexOfAny(" \t\n\r,".ToCharArray(), i);

                int g = int.Parse(str.Substring(i, j - i)) * 8;

                i = str.IndexOfAny("1234567890".ToCharArray(), j);
                j = str.IndexOfAny(" \t\n\r,\0".ToCharArray(), i);

                int b = int.Parse(str.Substring(i, j - i)) * 8;

                i = str.IndexOfAny("1234567890".ToCharArray(), j);
                j = str.IndexOfAny(" \t\n\r,\0".ToCharArray(), i);

                if (j == -1)
                    a = int.Parse(str.Substring(i)) * 8;
                else
                    a = int.Parse(str.Substring(i, j - i)) * 8;

                // Each byte cast keeps only the low eight bits of its scaled channel.
                Microsoft.Xna.Framework.Graphics.Color ret = new Microsoft.Xna.Framework.Graphics.Color((byte)r, (byte)g, (byte)b, (byte)a);

                return ret;
            }
            catch (Exception ex)
            {
                Err();
                throw ex;
            }
        }

        //various parses
        public float ToFloat()
        {
            try
            {
                // The invariant culture keeps '.' as the decimal separator whatever the machine's
                // locale.
                return float.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                Err();
                throw ex;
            }
        }

        public int ToInt()
        {
            try
            {
                return int.Parse(str);
            }
            catch (Exception ex)
            {
                Err();
                throw ex;
            }
        }

        //convert xml rpm to a number the NDS can use
        public short toSpinSpeed()
        {
            try
            {
                // Scales linearly so that an input of 376.99112 maps to 32767. An input of 100
                // gives 100 * 32767 / 376.99112 ≈ 8691.7, which is truncated toward zero to 8691.
                float f = float.Parse(str, System.Globalization.CultureInfo.InvariantCulture);

                f *= 32767;
                f /= 376.99112F;

                int i = (int)f;
                // The int-to-short cast keeps the low 16 bits, so only inputs within about ±377
                // come through unchanged.
                short s = (short)i;

                return s;
            }
            catch (Exception ex)
            {
                Err();
                throw ex;
            }
        }

        //converts the value to a byte.. just because the NDS xml uses bytes a lot when it doesn't have to
        public byte ToByte()
        {
            int i;
            try
            {
                i = int.Parse(str);
            }
            catch (Exception error)
            {
                Err();
                throw error;
            }

            // Parse failures go through Err, but range failures build their own message, trace it
            // through the parents and throw a plain Exception.
            if (i > 255 || i < 0)
            {
                string inv = "[the value '" + str + "' is not in the allowable range 0-255]";
                parent.TraceParent(ref inv);
                Console.WriteLine(inv);
                throw new Exception();
            }

            return (byte)i;
        }

        //converts the value to a signed byte.. just because the NDS xml uses bytes a lot when it doesn't have to
        public sbyte ToSbyte()
        {
            int i;
            try
            {
                i = int.Parse(str);
            }
            catch (Exception error)
            {
                Err();
                throw error;
            }

            // The accepted range is -127 to 127, so -128 is rejected even though it fits an sbyte.
            if (i > 127 || i < -127)
            {
                string inv = "[the value '" + str + "' is not in the allowable range -127 - 127]";
                parent.TraceParent(ref inv);
                Console.WriteLine(inv);
                throw new Exception();
            }

            return (sbyte)i;
        }

        //same as above, but allows for bigger
        public ushort ToUshort()
        {
            int i;
            try
            {
                i = int.Parse(str);
            }
            catch (Exception error)
            {
                Err();
                throw error;
            }

            // Values from 0 to 65535 pass; anything else is reported the same way as in ToByte.
            if (i > 65535 || i < 0)
            {
                string inv = "[the value '" + str + "' is not in the allowable range 0-65535]";
                parent.TraceParent(ref inv);
                Console.WriteLine(inv);
                throw new Exception();
            }

            return (ushort)i;
        }
    }
}
