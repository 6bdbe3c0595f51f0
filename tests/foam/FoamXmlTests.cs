/*
 * Round-trips FOAM data units through the converter and serializer. A unit built in code goes to a
 * FOAMSerializer, through a stream and back again, and must give the same dump. Hand-written XML
 * is parsed into a unit. Write followed by Read restores a serializer's entries from a file.
 */
using System.IO;
using foam_cswrapper;
using Xunit;

namespace BrareMex.Tests.Foam
{
    public class FoamXmlTests
    {
        [Fact]
        public void UnitToXmlAndBack()
        {
            var u = new CsFoamDataUnit(true, true);
            u.setLong("Port", 5060, 1);
            u.setString("Name", "x");
            u.setULong("Result", 7);
            u.setDouble("d", 0.5);
            // Wraps the sub-unit created under Sub so that a field can be set inside it, which
            // gives the dump comparison at the end a nested level.
            new CsFoamDataUnit(u.createSubUnit("Sub", 0)).setString("In", "y");
            var conv = new FoamConverter();
            var ser = (FOAMSerializer)conv.ConvertTo(u, typeof(FOAMSerializer));
            // Both conversion paths must give the same entry list, compared as text joined with
            // ';'.
            Assert.Equal(string.Join(";", ser.Data), string.Join(";", ((FOAMSerializer)conv.ConvertFrom(u)).Data));
            ser.Connection = new SerFoamConn(SerFoamConn.FoamConnectionType.TCP, "4000", "127.0.0.1");
            // The connection prints as type, then port, then host.
            Assert.Equal("tcp/4000/127.0.0.1", ser.Connection.ToString());
            var ms = new MemoryStream();
            var w = new StreamWriter(ms);
            ser.WriteToStream(w);
            // Flush moves the writer's buffered text into the MemoryStream, and the rewind lets
            // the reader start at the first byte; without either step the read would start at the
            // end or on an empty stream.
            w.Flush();
            ms.Position = 0;
            var back = ser.ReadFromStream(new StreamReader(ms));
            Assert.Equal("tcp/4000/127.0.0.1", back.Connection.ToString());
            var unit = (CsFoamDataUnit)conv.ConvertTo(back, typeof(CsFoamDataUnit));
            Assert.Equal(u.DumpBuf(FOAMTOSTRING_MODE.Foam), unit.DumpBuf(FOAMTOSTRING_MODE.Foam));
        }

        [Fact]
        public void ParseXmlReadsTheElementTexts()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<Data xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" +
                "<anyType xsi:type=\"FoamData\"><Name>Port</Name><Type>6</Type><Value>5060</Value><Index>1</Index></anyType>" +
                "<anyType xsi:type=\"FoamData\"><Name>Name</Name><Type>12</Type><Value>x</Value><Index>0</Index></anyType>" +
                "<anyType xsi:type=\"FoamData\"><Name>Sub</Name><Type>15</Type><Index>0</Index>" +
                "<anyType xsi:type=\"FoamData\"><Name>In</Name><Type>12</Type><Value>y</Value><Index>0</Index></anyType></anyType></Data>");
            try
            {
                var u = new FoamConverter().ParseXML(file, false);
                // Index 1 on Port shows as Port[]:([1]5060), while the fields with Index 0 print
                // without brackets, and the nested anyType becomes the content of Sub.
                Assert.Equal("(Port[]:([1]5060) Name:(\"x\") Sub:((In:(\"y\"))))", u.DumpBuf(FOAMTOSTRING_MODE.Foam));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ReadFindsWhatWriteWrote()
        {
            var ser = new FOAMSerializer();
            ser.Data.Add(new SerFoamData("n", FOAM_DATA_TYPE.FoamTypeLong, 5));
            ser.Data.Add(new SerFoamData("b", FOAM_DATA_TYPE.FoamTypeBinCrypt, new byte[] { 1 }));
            ser.Write();
            try
            {
                // Read takes no path, so it looks for the file Write left behind, which the test
                // then deletes as foamserialize.xml even when an assertion fails.
                var back = ser.Read();
                Assert.Equal(5, back.Data[0].Value);
                Assert.Equal(FOAM_DATA_TYPE.FoamTypeBinCrypt, back.Data[1].DataType);
            }
            finally
            {
                File.Delete("foamserialize.xml");
            }
        }
    }
}
