/*
 * Tests CsFoamDataUnit in memory: typed named elements with indexes, walks over elements and
 * indexes, removal, string arrays, integer conversion on reads, sub units, duplicating and
 * copying, and text dumps in Default, Foam and Json modes parsed back. Every unit is made by
 * NewUnit with (true, true). Each getter takes a default and a ref rc that tells whether the value
 * came from the unit.
 */
using System;
using System.Collections.Generic;
using foam_cswrapper;
using Xunit;

namespace BrareMex.Tests.Foam
{
    public class FoamUnitTests
    {
        static CsFoamDataUnit NewUnit() => new CsFoamDataUnit(true, true);

        [Fact]
        public void TypedValuesArraysAndWalks()
        {
            var u = NewUnit();
            int rc = 0;
            Assert.True(u.setBool("b", true));
            Assert.True(u.setChar("c", 'x') && u.setUChar("uc", 200) && u.setShort("s", -5) && u.setUShort("us", 60000));
            // setLong("l", 3, 2) adds a second member at index 2 of l and leaves index 1 unset.
            Assert.True(u.setLong("l", -70000) && u.setLong("l", 3, 2) && u.setULong("ul", 4000000000) && u.setLongLong("ll", -1L << 40));
            Assert.True(u.setULongLong("ull", ulong.MaxValue) && u.setFloat("f", 1.5f) && u.setDouble("d", Math.PI));
            Assert.True(u.setString("str", "Grüße") && u.setStringCrypt("pw", "secret") && u.setBin("bin", new byte[] { 0, 1, 2 }));
            Assert.True(u.getBool("b", false, ref rc));
            Assert.Equal('x', u.getChar("c", ' ', ref rc));
            Assert.Equal(200, u.getUChar("uc", 0, ref rc));
            Assert.Equal(-5, u.getShort("s", 0, ref rc));
            Assert.Equal(60000, u.getUShort("us", 0, ref rc));
            Assert.Equal(-70000, u.getLong("l", 0, ref rc));
            Assert.Equal(3, u.getLong("l", 0, ref rc, 2));
            Assert.Equal(4000000000, u.getULong("ul", 0, ref rc));
            Assert.Equal(-1L << 40, u.getLongLong("ll", 0, ref rc));
            Assert.Equal(ulong.MaxValue, u.getULongLong("ull", 0, ref rc));
            Assert.Equal(1.5f, u.getFloat("f", 0, ref rc));
            Assert.Equal(Math.PI, u.getDouble("d", 0, ref rc));
            Assert.Equal("Grüße", u.getStringW("str", null, ref rc));
            Assert.Equal("secret", u.getStringCrypt("pw", null, ref rc));
            Assert.Equal(FOAM_DATA_TYPE.FoamTypeBin, u.getElementType("bin"));

            string name = null;
            IntPtr cur = IntPtr.Zero;
            var names = new List<string>();
            // The walk uses a cursor and stops on type 0. Names come in insertion order, and l
            // appears once despite having two members.
            for (var t = u.getFirstElement(ref name, ref cur); t != 0; t = u.getNextElement(ref name, ref cur))
                names.Add(name);
            Assert.Equal(new[] { "b", "c", "uc", "s", "us", "l", "ul", "ll", "ull", "f", "d", "str", "pw", "bin" }, names);
            // The cursor is reset before the index walk; getNextIndex gives -1 after the last set
            // index, here 2.
            cur = IntPtr.Zero;
            Assert.Equal(0, u.getFirstIndex("l", ref cur));
            Assert.Equal(2, u.getNextIndex("l", ref cur));
            Assert.Equal(-1, u.getNextIndex("l", ref cur));
            Assert.True(u.isElementSet("l", 2));
            Assert.False(u.isElementSet("l", 1));
            Assert.Equal(2, u.getMemberCount("l"));
            // Index 1 here yields 3, the value stored at index 2, even though isElementSet reports
            // index 1 as unset.
            Assert.Equal(3, u.getLong("l", 0, ref rc, 1));
            Assert.True(u.removeElement("l", 0));
            Assert.Equal(1, u.getMemberCount("l"));
            // Index -1 removes the whole element, after which its type reads as FoamTypeInvalid.
            Assert.True(u.removeElement("l", -1));
            Assert.Equal(FOAM_DATA_TYPE.FoamTypeInvalid, u.getElementType("l"));

            Assert.True(u.setStringArray("q", new[] { "a", "b", "c" }));
            // Setting q again replaces the whole array, so three entries become the two new ones.
            Assert.True(u.setStringArray("q", new[] { "z", "y" }));
            Assert.Equal(new[] { "z", "y" }, u.getStringArray("q", null, ref rc));
            Assert.True(u.setStringArrayCrypt("pws", new[] { "p1", "p2" }));
            Assert.Equal(new[] { "p1", "p2" }, u.getStringCryptArray("pws", null, ref rc));
            // An encrypted array reads back the same through the plain and the wide crypt getters.
            Assert.Equal(new[] { "p1", "p2" }, u.getStringWCryptArray("pws", null, ref rc));
        }

        [Fact]
        public void IntegersConvertWhenTheyFitAndAbsentGivesTheDefault()
        {
            var u = NewUnit();
            int rc = -1;
            u.setULong("Result", 7);
            u.setULong("Big", uint.MaxValue);
            // A ULong of 7 fits a signed long, so it is returned with rc 1. uint.MaxValue does not
            // fit, so the default -1 comes back with rc 0.
            Assert.Equal(7, u.getLong("Result", -1, ref rc));
            Assert.Equal(1, rc);
            Assert.Equal(-1, u.getLong("Big", -1, ref rc));
            Assert.Equal(0, rc);
            // An absent name returns the given default (9) and sets rc to 0.
            Assert.Equal(9u, u.getULong("Status", 9, ref rc));
            Assert.Equal(0, rc);
            // A string read of a numeric element gives the default, and a string write to that
            // name fails.
            Assert.Equal("d", u.getString("Result", "d", ref rc));
            Assert.False(u.setString("Result", "text"));
        }

        [Fact]
        public void SubUnitsDupAndCopy()
        {
            var u = NewUnit();
            int rc = 0;
            // createSubUnit returns a handle. Wrapping it lets the test set Port 1 in member 0 of
            // RegListComp.
            new CsFoamDataUnit(u.createSubUnit("RegListComp", 0)).setLong("Port", 1);
            var add = NewUnit();
            add.setLong("Port", 2);
            // A separate unit is inserted as member 1, so the walk finds the ports 1 and 2 in
            // index order.
            Assert.True(u.insertElementAsSubUnit(ref add, "RegListComp", 1));
            var sub = NewUnit();
            var ports = new List<int>();
            // The loop stops at the first index j for which getSubUnit finds no member.
            for (int j = 0; u.getSubUnit("RegListComp", j, ref sub); j++)
                ports.Add(sub.getLong("Port", 0, ref rc));
            Assert.Equal(new[] { 1, 2 }, ports);

            // The copy constructor duplicates u, so x, set on u afterwards, is absent from dup.
            var dup = new CsFoamDataUnit(u);
            u.setLong("x", 1);
            Assert.Equal(FOAM_DATA_TYPE.FoamTypeInvalid, dup.getElementType("x"));
            Assert.Equal(u.DumpBuf(FOAMTOSTRING_MODE.Foam).Replace(" x:(1)", ""), dup.DumpBuf(FOAMTOSTRING_MODE.Foam));

            var src = NewUnit();
            src.setLong("n", 10);
            src.setLong("n", 11, 1);
            var dst = NewUnit();
            dst.setString("n", "old");
            // Copying n replaces dst's string n with both of src's long members, 10 and 11.
            Assert.True(dst.copyElementFrom(ref src, "n"));
            Assert.Equal(new[] { 10, 11 }, new[] { dst.getLong("n", 0, ref rc, 0), dst.getLong("n", 0, ref rc, 1) });
            // A null name copies all of u's elements after dst's n; Substring(1) drops the opening
            // parenthesis of u's dump.
            Assert.True(dst.copyElementFrom(ref u, null));
            Assert.Equal("(n[]:(10,11) " + u.DumpBuf(FOAMTOSTRING_MODE.Foam).Substring(1), dst.DumpBuf(FOAMTOSTRING_MODE.Foam));
        }

        [Fact]
        public void TextModesAndParsingBack()
        {
            var u = NewUnit();
            u.setLong("m1", 200);
            // Default mode gives a multi-line dump with tabs; Foam mode is one line and marks
            // arrays with "[]".
            Assert.Equal("(\n\tm1:(200)\n)", u.DumpBuf(FOAMTOSTRING_MODE.Default));
            u.setStringArray("q", new[] { "a", "b" });
            Assert.Equal("(m1:(200) q[]:(\"a\",\"b\"))", u.DumpBuf(FOAMTOSTRING_MODE.Foam));
            Assert.Equal("{\"m1\":200,\"q\":[\"a\",\"b\"]}", u.DumpBuf(FOAMTOSTRING_MODE.Json));
            Assert.Equal("( m1:(200) q[]:(\"a\",\"b\") )", u.DumpBufLine());
            string buf = "";
            CsFoamDataUnit.EnumDataUnitBuf(ref buf, u, -1);
            Assert.Equal(" LONG m1: 200 ;  STRING q: \"a\" \"b\" ; ", buf);

            u.setBool("b", false);
            u.setChar("c", '\'');
            u.setUChar("uc", 1);
            u.setShort("s", -2);
            u.setUShort("us", 3);
            u.setULong("ul", 4, 5);
            u.setLongLong("ll", -6);
            u.setULongLong("ull", 7);
            u.setFloat("f", 0.1f);
            u.setDouble("d", 2);
            u.setString("str", "a\"b\\\n");
            u.setStringCrypt("pw", "p");
            u.setBin("bin", new byte[] { 0, 255 });
            new CsFoamDataUnit(u.createSubUnit("sub", 1)).setLong("in", -1);
            // Parsing each dump and dumping again must reproduce the text exactly, including the
            // quote, backslash and newline in str.
            foreach (var mode in new[] { FOAMTOSTRING_MODE.Default, FOAMTOSTRING_MODE.Foam })
            {
                string text = u.DumpBuf(mode);
                var back = new CsFoamDataUnit(CsFoamDataUnit.createDataUnitFromBuffer(text), true);
                Assert.Equal(text, back.DumpBuf(mode));
            }
            // Text with a missing closing parenthesis does not parse and gives IntPtr.Zero.
            Assert.Equal(IntPtr.Zero, CsFoamDataUnit.createDataUnitFromBuffer("(m1:(200)"));
        }
    }
}
