/*
 * Describes a FOAM task as XML: a connection record and a list of named, typed values, serialized
 * together through XmlSerializer. Each enum-typed property is hidden from XML by XmlIgnore and is
 * exposed instead through a string XmlType property, whose accessors call the class's own text
 * mapping, so the XML holds text such as "udp/" or "DOUBLE" rather than enum names. FOAMSerializer
 * owns both parts. Read and ReadFromStream return a new deserialized instance, while Write and
 * WriteToStream emit the current one, by default to foamserialize.xml in UTF-16.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace foam_cswrapper
{
    /// <summary>
    /// FOAM Connection container for serializing tasks.
    /// </summary>
    [Serializable]
    public class SerFoamConn
    {
        public enum FoamConnectionType {
            TCP,
            UDP,
            FILE,
            SNFS
        };

        private FoamConnectionType m_fctConnectionType;
        private string m_sPort;
        private string m_sServer;

        /// <summary>
        /// Any value outside the three named cases, TCP included, maps to "tcp/". This
        /// slash-terminated text is what ToString and XmlType place before the port.
        /// </summary>
        public string SerializeConnType( FoamConnectionType arg_fctType)
        {
            switch (arg_fctType)
            {
                case FoamConnectionType.FILE:
                    return "file/";
                case FoamConnectionType.SNFS:
                    return "snfs/";
                case FoamConnectionType.UDP:
                    return "udp/";
                default:
                    return "tcp/";
            }
        }

        /// <summary>
        /// Matching is case-insensitive and by prefix, so "UDP/", "udp" and "udpx" all give UDP.
        /// Anything without a known prefix, including "tcp/" and an empty string, falls through to
        /// TCP, so text from SerializeConnType reads back to the same value.
        /// </summary>
        public FoamConnectionType DeserializeConnType(string arg_sType)
        {
            if (arg_sType.ToLower().StartsWith("file") == true)
            {
                return FoamConnectionType.FILE;
            }
            if (arg_sType.ToLower().StartsWith("snfs") == true)
            {
                return FoamConnectionType.SNFS;
            }
            if (arg_sType.ToLower().StartsWith("udp") == true)
            {
                return FoamConnectionType.UDP;
            }
            return FoamConnectionType.TCP;
        }

        /// <summary>
        /// Kept out of the XML so that only the ConnType text element below carries the transport;
        /// on load, the XmlType setter writes through this property.
        /// </summary>
        [XmlIgnore]
        public FoamConnectionType ConnType {
            get
            {
                return m_fctConnectionType;
            }
            set
            {
                m_fctConnectionType = value;
            }
        }

        /// <summary>
        /// XmlSerializer needs both accessors to include the property, and stores it under the
        /// element name ConnType; for example, FILE is written and read back as "file/".
        /// </summary>
        [XmlElement("ConnType")]
        public string XmlType {
            get {
                return SerializeConnType(ConnType);
            }
            set {
                ConnType = DeserializeConnType(value);
            }
        }

        /// <summary>
        /// Port and Server are plain text and appear unchanged both in the XML and in ToString.
        /// </summary>
        public string Port {
            get
            {
                return m_sPort;
            }
            set
            {
                m_sPort = value;
            }
        }

        public string Server {
            get
            {
                return m_sServer;
            }
            set
            {
                m_sServer = value;
            }
        }

        #region Constructors

        public SerFoamConn()
        {
        }

        public SerFoamConn(FoamConnectionType arg_fctType, string arg_sPort, string arg_sServer)
        {
            m_fctConnectionType = arg_fctType;
            m_sPort = arg_sPort;
            m_sServer = arg_sServer;
        }

        #endregion

        /// <summary>
        /// The type text already ends in a slash, e.g. TCP, "5000", "host" gives "tcp/5000/host".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}{1}/{2}", SerializeConnType(ConnType), Port, Server);
        }
    }

    /// <summary>
    /// Internal data container for serializing tasks.
    /// </summary>
    [Serializable]
    public class SerFoamData
    {
        private string            m_sName;
        private FOAM_DATA_TYPE    m_fdtFoamType;
        private object            m_objValue;
        private int               m_iArrayIndex;

        public string Name {
            get
            {
                return m_sName;
            }
            set
            {
                m_sName = value;
            }
        }
        
        /// <summary>
        /// Hidden from XML like ConnType; the DataType element is produced by XmlType through the
        /// text mapping below.
        /// </summary>
        [XmlIgnore]
        public FOAM_DATA_TYPE DataType {
            get
            {
                return m_fdtFoamType;
            }
            set
            {
                // A value whose underlying number exceeds FoamTypeMax is stored as
                // FoamTypeInvalid. The constructors assign the field directly and skip this check.
                m_fdtFoamType = (value > FOAM_DATA_TYPE.FoamTypeMax) ? 
                    FOAM_DATA_TYPE.FoamTypeInvalid : value;
            }
        }

        [XmlElement("DataType")]
        public string XmlType {
            get {
                return SerializeDataType(DataType);
            }
            set {
                DataType = DeserializeDataType(value);
            }
        }

        /// <summary>
        /// FoamTypeDataUnit and FoamTypeStruct share the text "STRUCT", and any member not listed,
        /// FoamTypeInvalid included, becomes "UNKNOWN".
        /// </summary>
        public string SerializeDataType( FOAM_DATA_TYPE arg_fdType)
        {
            switch (arg_fdType)
            {
                case FOAM_DATA_TYPE.FoamTypeBool:
                    return "BOOL"; 

                case FOAM_DATA_TYPE.FoamTypeChar:
                    return "CHAR"; 

                case FOAM_DATA_TYPE.FoamTypeShort:
                    return "SHORT"; 

                case FOAM_DATA_TYPE.FoamTypeUShort:
                    return "USHORT"; 

                case FOAM_DATA_TYPE.FoamTypeLong:
                    return "LONG"; 

                case FOAM_DATA_TYPE.FoamTypeULong:
                    return "ULONG"; 

                case FOAM_DATA_TYPE.FoamTypeLongLong:
                    return "LONGLONG"; 

                case FOAM_DATA_TYPE.FoamTypeULongLong:
                    return "ULONGLONG"; 

                case FOAM_DATA_TYPE.FoamTypeFloat:
                    return "FLOAT";

                case FOAM_DATA_TYPE.FoamTypeDouble:
                    return "DOUBLE"; 

                case FOAM_DATA_TYPE.FoamTypeString:
                    return "STRING"; 

                case FOAM_DATA_TYPE.FoamTypeStringCrypt:
                    return "STRINGCRYPT";

                case FOAM_DATA_TYPE.FoamTypeUChar:
                    return "UCHAR";

                case FOAM_DATA_TYPE.FoamTypeFile:
                    return "FILE";

                case FOAM_DATA_TYPE.FoamTypeBin:
                    return "BIN";
                case FOAM_DATA_TYPE.FoamTypeBinCrypt:
                    return "BINCRYPT";
                case FOAM_DATA_TYPE.FoamTypeDataUnit:
                case FOAM_DATA_TYPE.FoamTypeStruct:
                    return "STRUCT";

                default:
                    return "UNKNOWN";
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, unlike DeserializeConnType, so "double" yields
        /// FoamTypeInvalid. "STRUCT" always reads back as FoamTypeDataUnit, so a FoamTypeStruct
        /// value becomes FoamTypeDataUnit after one write and read, and "UNKNOWN" reads back as
        /// FoamTypeInvalid.
        /// </summary>
        public FOAM_DATA_TYPE DeserializeDataType(string arg_sType)
        {
            switch (arg_sType)
            {
                case "BOOL":
                    return FOAM_DATA_TYPE.FoamTypeBool;

                case "CHAR":
                    return FOAM_DATA_TYPE.FoamTypeChar;

                case "SHORT":
                    return FOAM_DATA_TYPE.FoamTypeShort;

                case "USHORT":
                    return FOAM_DATA_TYPE.FoamTypeUShort;

                case "LONG":
                    return FOAM_DATA_TYPE.FoamTypeLong;

                case "ULONG":
                    return FOAM_DATA_TYPE.FoamTypeULong;

                case "LONGLONG":
                    return FOAM_DATA_TYPE.FoamTypeLongLong;

                case "ULONGLONG":
                    return FOAM_DATA_TYPE.FoamTypeULongLong;

                case "FLOAT":
                    return FOAM_DATA_TYPE.FoamTypeFloat;

                case "DOUBLE":
                    return FOAM_DATA_TYPE.FoamTypeDouble;

                case "STRING":
                    return FOAM_DATA_TYPE.FoamTypeString;

                case "STRINGCRYPT":
                    return FOAM_DATA_TYPE.FoamTypeStringCrypt;

                case "UCHAR":
                    return FOAM_DATA_TYPE.FoamTypeUChar;

                case "FILE":
                    return FOAM_DATA_TYPE.FoamTypeFile;
                    
                case "BIN":
                    return FOAM_DATA_TYPE.FoamTypeBin;
                case "BINCRYPT":
                    return FOAM_DATA_TYPE.FoamTypeBinCrypt;
                case "STRUCT":
                    return FOAM_DATA_TYPE.FoamTypeDataUnit;

                default:
                    return FOAM_DATA_TYPE.FoamTypeInvalid;
            }
        }
        
        /// <summary>
        /// Declared as object, so XmlSerializer writes the runtime type of the stored value with
        /// it, and that type decides how the value is read back.
        /// </summary>
        public object Value {
            get
            {
                return m_objValue;
            }
            set
            {
                m_objValue = value;
            }
        }

        /// <summary>
        /// Array position of the value; it stays 0 unless set, which is also what the
        /// three-argument constructor assigns.
        /// </summary>
        public int Index {
            get
            {
                return m_iArrayIndex;
            }
            set
            {
                m_iArrayIndex = value;
            }
        }

        #region Constructors

        public SerFoamData()
        {
        }

        public SerFoamData(string arg_sName, FOAM_DATA_TYPE arg_fdtType, object arg_objValue, int arg_iIndex)
        {
            m_sName = arg_sName;
            m_fdtFoamType = arg_fdtType;
            m_objValue = arg_objValue;
            m_iArrayIndex = arg_iIndex;
        }

        public SerFoamData(string arg_sName, FOAM_DATA_TYPE arg_fdtType, object arg_objValue)
        {
            m_sName = arg_sName;
            m_fdtFoamType = arg_fdtType;
            m_objValue = arg_objValue;
            m_iArrayIndex = 0;
        }
        #endregion

        /// <summary>
        /// For example, a FoamTypeLong value named "count" at index 2 holding 7 prints as "LONG
        /// count[2]=7".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}[{2}]={3}", SerializeDataType(DataType), Name, Index, Value);
        }
    }

    /// <summary>
    /// FOAM task serializer.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(SerFoamData))]
    [XmlInclude(typeof(SerFoamConn))]
    public class FOAMSerializer
    {
        private SerFoamConn m_oFoamConn;
        private List<SerFoamData> m_arlFoamData;

        public SerFoamConn Connection {
            get
            {
                return m_oFoamConn;
            }
            set
            {
                m_oFoamConn = value;
            }
        }

        public List<SerFoamData> Data {
            get
            {
                return m_arlFoamData;
            }
            set
            {
                m_arlFoamData = value;
            }
        }

        #region Constructors

        /// <summary>
        /// Both parts start non-null, so callers can add to Data and set Connection fields straight
        /// away. XmlSerializer also calls this parameterless constructor when deserializing and
        /// then fills the properties.
        /// </summary>
        public FOAMSerializer()
        {
            m_oFoamConn = new SerFoamConn();
            m_arlFoamData = new List<SerFoamData>();
        }

        #endregion

        #region Input/Output

        /// <summary>
        /// This reads "foamserialize.xml" as UTF-16, the file Write() with no argument writes. The
        /// method returns a new instance and leaves this one unchanged.
        /// </summary>
        public FOAMSerializer Read()
        {
            using (StreamReader srR = new StreamReader(@"foamserialize.xml", Encoding.Unicode))
            {
                return ReadFromStream(srR);
            }
        }

        /// <summary>
        /// A null reader returns null rather than throwing. The XmlSerializer is built from
        /// this.GetType(), so a call on a derived instance expects XML for that derived type, and
        /// the cast to FOAMSerializer still holds for it.
        /// </summary>
        public FOAMSerializer ReadFromStream(StreamReader reader)
        {
            if (reader == null)
            {
                return null;
            }

            XmlSerializer xsSer = new XmlSerializer(this.GetType());
            return (FOAMSerializer)xsSer.Deserialize(reader);
        }

        public void Write()
        {
            Write(@"foamserialize.xml");
        }

        /// <summary>
        /// The target file is overwritten rather than appended to. It is written as UTF-16 so that
        /// Read, which opens the default name with Encoding.Unicode, can load what Write()
        /// produces.
        /// </summary>
        public void Write(string arg_sTargetFile)
        {
            using (StreamWriter srW = new StreamWriter(arg_sTargetFile, false, Encoding.Unicode))
            {
                WriteToStream(srW);
            }
        }

        /// <summary>
        /// A null writer is ignored without error. The stream is not closed here; when called from
        /// Write, the using block there disposes it after the XML is written.
        /// </summary>
        public void WriteToStream(StreamWriter writer)
        {
            if (writer == null)
            {
                return;
            }

            XmlSerializer xsSer = new XmlSerializer(this.GetType());
            xsSer.Serialize(writer, this);
        }
        #endregion
    }
}
