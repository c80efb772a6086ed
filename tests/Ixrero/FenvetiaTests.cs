/*
 * Tests the XML reading layer. XmlNode.Load parses a file into nodes, and their element and
 * attribute lookups return XmlValue objects. Those values convert to numbers, vectors, colours,
 * times and graphics enums. Failures are checked both ways: a lookup or conversion throws, and
 * when XmlNode.ErrorOut is set it also prints a message with the chain of node names above it.
 * ConsoleOf captures that printed text, and the culture block repeats two conversions under a
 * comma-decimal culture.
 */
using System;
using System.Globalization;
using System.IO;
using Fenvetia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests.Ixrero
{
    public class FenvetiaTests
    {
        /// <summary>
        /// Builds a loose value whose parent is a node named "value", so error traces for it end in
        /// "value:" as the bad-value test expects.
        /// </summary>
        private static XmlValue V(string s)
        {
            var node = new XmlNode { name = "value" };
            return new XmlValue { str = s, parent = node };
        }

        private static string ConsoleOf(Action action)
        {
            TextWriter old = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            // Any exception from the action is swallowed, so a conversion that throws still
            // returns what it printed; the finally restores the previous writer even then.
            try { action(); } catch (Exception) { } finally { Console.SetOut(old); }
            return output.ToString();
        }

        [Fact]
        public void ReadsElementsAttributesAndTextFromAFileAndReportsMissingNames()
        {
            string file = Path.Combine(TestEnvironment.NewFolder(), "particles.xml");
            File.WriteAllText(file, "<particles><particle name=\"spark\"><life> 30 </life><color startMin=\"1 2 3 4\"/></particle></particles>");

            XmlNode root = XmlNode.Load(file);
            XmlNode particle = root.e("particle");
            Assert.Equal("spark", particle.av("name").str);
            Assert.Equal(30, particle.ev("life").ToInt());
            Assert.Same(root, particle.parent);
            Assert.Equal("1 2 3 4", particle.e("color").av("startMin").str);

            // With ErrorOut on, a missing attribute prints its message followed by the names of
            // the nodes from the root down, here particles and color.
            XmlNode.ErrorOut = true;
            string report = ConsoleOf(() => particle.e("color").av("endMax"));
            XmlNode.ErrorOut = false;
            Assert.Contains("[the attribute 'endMax' is missing]", report);
            Assert.Contains("particles:", report);
            Assert.Contains("color:", report);
            // With ErrorOut off, a missing element still throws, but nothing reaches the console.
            Assert.Throws<Exception>(() => particle.ev("gravity"));
            Assert.Equal("", ConsoleOf(() => particle.ev("gravity")));
        }

        [Fact]
        public void ValuesConvert()
        {
            // A comma, a space, or both can separate the components.
            Assert.Equal(new Vector3(1, -2.5f, 3), V("1, -2.5 3").ToVector3());
            // Each channel is on a 0–31 scale and is multiplied by 8: 31 gives 248, 16 gives 128
            // and 0 stays 0.
            Assert.Equal(new Color(248, 0, 128, 248), V("31 0 16 31").ToColor());
            Assert.Equal(TimeSpan.FromSeconds(5), V("PT5S").ToTimeSpan());
            Assert.Equal(3, V("64").ToTexSize());
            Assert.Equal(6, V("GX_TEXFMT_A5I3").ToTexFormat());
            Assert.Equal(Blend.InverseSourceAlpha, V("InverseSourceAlpha").ToBlend());
            Assert.Equal(1.5f, V("1.5").ToFloat());
            Assert.Equal(255, V("255").ToByte());
            Assert.Equal(-127, V("-127").ToSbyte());
            Assert.Equal(65535, V("65535").ToUshort());
            Assert.Equal(32767, V("376.99112").toSpinSpeed());
            // The value's own text is ignored; the argument is read as hexadecimal, mixed case
            // included, so "1aF" gives 431.
            Assert.Equal(0x1aF, V("").hexToInt("1aF"));

            // a console whose culture writes decimals with a comma reads the files' dotted decimals the same
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            // With the dot as group separator, a culture-sensitive parse would misread "1.5", so
            // these asserts show the conversions read dots whatever the current culture is.
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo old = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = comma;
            try
            {
                Assert.Equal(1.5f, V("1.5").ToFloat());
                Assert.Equal(32767, V("376.99112").toSpinSpeed());
            }
            finally
            {
                // Restored in the finally so that a failed assert does not leave later tests in
                // the comma culture.
                CultureInfo.CurrentCulture = old;
            }
        }

        [Fact]
        public void BadValuesThrowAndAreReportedWithTheirTrace()
        {
            Assert.Contains("[the value 'x' is not valid]", ConsoleOf(() => V("x").ToInt()));
            Assert.Contains("not in the allowable range 0-255", ConsoleOf(() => V("300").ToByte()));
            Assert.Contains("value:", ConsoleOf(() => V("-128").ToSbyte()));
            // Assert.Throws demands exactly System.Exception, so these conversions throw the base
            // type; the two ThrowsAny checks below also accept a derived exception type.
            Assert.Throws<Exception>(() => V("70000").ToUshort());
            Assert.Throws<Exception>(() => V("Two").ToBlend());
            Assert.Throws<Exception>(() => V("GX_NOPE").ToTexFormat());
            Assert.ThrowsAny<Exception>(() => V("4").ToTexSize());
            Assert.ThrowsAny<Exception>(() => V("1 2").ToVector3());
        }
    }
}
