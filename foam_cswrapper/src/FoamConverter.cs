/*
 * Converts between three forms: native-backed CsFoamDataUnit objects, FOAMSerializer objects
 * holding a flat Data list of SerFoamData entries (name, type, index, value), and XML files named
 * by a path string. Unit to serializer enumerates element names, then each name's indexes, reads
 * one typed value per index and recurses into sub-units. Serializer to unit walks the list in
 * order, converts each boxed Value with Convert, writes it back by name and index, and builds
 * child units for nested serializers. XML loading walks elements recursively and marks each one
 * with a "handled" attribute so repeated visits skip it. It can optionally send the result to a
 * connection described in the file.
 */
using System;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using System.Globalization;

namespace foam_cswrapper
{
    public class FoamConverter: TypeConverter
    {
        /// <summary>
        /// Zero start value for the enumeration cursors. Each walk copies it into a local, so
        /// nested walks keep separate cursors.
        /// </summary>
        private static IntPtr NULLEnumHandle = IntPtr.Zero;

        /// <summary>
        /// A String source is treated as an XML file path, not XML text: ConvertFrom hands it to
        /// ParseXML, which loads it with XmlDocument.Load.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(FOAMSerializer) || sourceType == typeof(CsFoamDataUnit) || sourceType == typeof(String))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// String is not listed as a destination. ConvertTo accepts a string only as a source
        /// value, and only when the destination is CsFoamDataUnit.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(CsFoamDataUnit) || destinationType == typeof(FOAMSerializer))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }
        /// <summary>
        /// Each branch builds a new object and only reads from the input. The String branch passes
        /// false, so parsing here never sends anything over a connection, and XML load or parse
        /// errors are not caught. Any other input falls through to the base converter.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is FOAMSerializer && value != null)
            {
                CsFoamDataUnit oData = new CsFoamDataUnit(true, true);
                EnumFoamSer(value as FOAMSerializer, ref oData);

                return oData;
            }
            if (value is CsFoamDataUnit && value != null)
            {
                FOAMSerializer oFoamSer = new FOAMSerializer();
                EnumFoamDataUnit(value as CsFoamDataUnit, ref oFoamSer);

                return oFoamSer;
            }
            if (value is String && value != null)
            {
                return ParseXML(value as String, false);
            }

            return base.ConvertFrom(context, culture, value);
        }
        /// <summary>
        /// Both the destination type and the runtime type of value must match one of the pairs. A
        /// String value with destination FOAMSerializer, for example, falls through to the base
        /// converter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(CsFoamDataUnit) && value != null && value is FOAMSerializer)
            {
                CsFoamDataUnit oData = new CsFoamDataUnit(true, true);
                EnumFoamSer(value as FOAMSerializer, ref oData);

                return oData;
            }
            if (destinationType == typeof(FOAMSerializer) && value != null  && value is CsFoamDataUnit)
            {
                FOAMSerializer oFoamSer = new FOAMSerializer();
                EnumFoamDataUnit(value as CsFoamDataUnit, ref oFoamSer);

                return  oFoamSer;
            }
            if (destinationType == typeof(CsFoamDataUnit) && value != null && value is String)
            {
                return ParseXML(value as String, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }




        /// <summary>
        /// Returning false here and in GetStandardValuesSupported means designers show no
        /// sub-properties and no list of standard values for this type.
        /// </summary>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return false;
        }
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return false;
        }
        /// <summary>
        /// Walks element names with getFirstElement and getNextElement, which share the hEnum
        /// cursor, until FoamTypeInvalid comes back. Each name's indexed entries are appended to
        /// arg_oFoamSer.Data in that order. An exception is shown through CsFec.DisplayError and
        /// ends the walk, so the serializer may hold only the entries read before it.
        /// </summary>
        private void EnumFoamDataUnit(CsFoamDataUnit arg_oData, ref FOAMSerializer arg_oFoamSer) 
        { 
            FOAM_DATA_TYPE eType;
            IntPtr hEnum = NULLEnumHandle;
            String sName = String.Empty;

            try
            {
                    eType = arg_oData.getFirstElement(ref sName, ref hEnum);
                    while (eType != FOAM_DATA_TYPE.FoamTypeInvalid)
                    {
                        EnumFoamDataUnitArray(arg_oData, sName, eType, ref arg_oFoamSer);

                        eType = arg_oData.getNextElement(ref sName, ref hEnum);
                    }
            }
            catch (Exception exc)
            {
                CsFec.DisplayError(exc);
            }
        
        }
        /// <summary>
        /// Produces one SerFoamData per index of arg_sName, walking indexes with getFirstIndex and
        /// getNextIndex until a negative index comes back. Every entry is added to the list,
        /// including ones whose Value the switch leaves null, so index positions survive the trip.
        /// EnumSerFoamDataArray later skips null values on the way back.
        /// </summary>
        private void EnumFoamDataUnitArray(CsFoamDataUnit arg_oData, String arg_sName, FOAM_DATA_TYPE arg_Type, ref FOAMSerializer arg_oFoamSer)
        {
            IntPtr hEnum = NULLEnumHandle;
            // Reused by ref for every sub-unit index of this name; getSubUnit fills it before it
            // is walked.
            CsFoamDataUnit oDataSub = new CsFoamDataUnit();

            int iIndex;
            bool bValue, bSet;
            char cValue;
            Int16 sValue;
            UInt16 usValue;
            String sValueString = null;
            Int32 iValue = 0;
            UInt32 uiValue = 0;
            Int64 llValue = 0;
            UInt64 ullValue = 0;
            Double dblValue = 0;
            float sngValue = 0;

            String sNameLocal = arg_sName;

            int iReadError = 0;

            try
            {
                iIndex = arg_oData.getFirstIndex(sNameLocal, ref hEnum);
                while (iIndex >= 0)
                {
                    SerFoamData oSerFoamData = new SerFoamData(sNameLocal, arg_Type, null, iIndex);
                    switch (arg_Type)
                    {
                        case FOAM_DATA_TYPE.FoamTypeBool:
                            bValue = arg_oData.getBool(sNameLocal, false, ref iReadError, iIndex);
                            if (iReadError != 0) { oSerFoamData.Value = bValue; }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeChar:
                            cValue = arg_oData.getChar(sNameLocal, '\0', ref iReadError, iIndex);
                            if (iReadError != 0) { oSerFoamData.Value = cValue; }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeShort:
                            sValue = arg_oData.getShort(sNameLocal, 0, ref iReadError, iIndex);
                            if (iReadError != 0) { oSerFoamData.Value = sValue; }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeUShort:
                            usValue = arg_oData.getUShort(sNameLocal, 0, ref iReadError, iIndex);
                            if (iReadError != 0) { oSerFoamData.Value = usValue; }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeLong:
                            iValue = arg_oData.getLong(sNameLocal, 0, ref iReadError, iIndex);
                            if (iReadError != 0) { oSerFoamData.Value = iValue; }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeULong:
                            uiValue = arg_oData.getULong(sNameLocal, 0, ref iReadError, iIndex);
                            if (iReadError != 0) { oSerFoamData.Value = uiValue; }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeLongLong:
                            llValue = arg_oData.getLongLong(sNameLocal, 0, ref iReadError, iIndex);
                            if (iReadError != 0) { oSerFoamData.Value = llValue; }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeULongLong:
                            ullValue = arg_oData.getULongLong(sNameLocal, 0, ref iReadError, iIndex);
                            if (iReadError != 0) { oSerFoamData.Value = ullValue; }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeFloat:
                            sngValue = arg_oData.getFloat(sNameLocal, 0, ref iReadError, iIndex);
                            if (iReadError != 0) { oSerFoamData.Value = sngValue; }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeDouble:
                            dblValue = arg_oData.getDouble(sNameLocal, 0, ref iReadError, iIndex);
                            if (iReadError != 0) { oSerFoamData.Value = dblValue; }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeString:
                            sValueString = arg_oData.getString(sNameLocal, "", ref iReadError, iIndex);
                            if (iReadError != 0) { oSerFoamData.Value = sValueString; }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeStringCrypt:
                            sValueString = arg_oData.getStringCrypt(sNameLocal, "", ref iReadError, iIndex); ;
                            if (iReadError != 0) { oSerFoamData.Value = sValueString; }
                            break;
                        // Struct and data-unit entries both recurse. The nested serializer
                        // becomes this entry's value, so nesting depth follows the native
                        // unit's depth.
                        case FOAM_DATA_TYPE.FoamTypeStruct:
                        case FOAM_DATA_TYPE.FoamTypeDataUnit:
                            // When getSubUnit returns false, the entry keeps a null Value but is
                            // still added below.
                            bSet = arg_oData.getSubUnit(sNameLocal, iIndex, ref oDataSub);
                            if (bSet)
                            {
                                FOAMSerializer oSerFoam = new FOAMSerializer();
                                EnumFoamDataUnit(oDataSub, ref oSerFoam);
                                oSerFoamData.Value = oSerFoam;
                            }
                            break;
                    }
                    arg_oFoamSer.Data.Add(oSerFoamData);
                    iIndex = arg_oData.getNextIndex(sNameLocal, ref hEnum);
                }
            }
            catch (Exception exc)
            {
                CsFec.DisplayError(exc);
            }
        }

        /// <summary>
        /// Writes entries in list order. Conversion failures are caught per entry inside
        /// EnumSerFoamDataArray, so one bad entry does not stop the rest. A null serializer throws
        /// on .Data here; the exception is shown through CsFec.DisplayError and nothing is written
        /// to arg_oData.
        /// </summary>
        private void EnumFoamSer(FOAMSerializer arg_oFoamSer, ref CsFoamDataUnit arg_oData)
        {
            try
            {
                foreach (SerFoamData oSerFoamData in arg_oFoamSer.Data)
                {
                    EnumSerFoamDataArray(oSerFoamData.Name, oSerFoamData.DataType, oSerFoamData.Index, oSerFoamData.Value, ref arg_oData);
                }
            }
            catch (Exception exc)
            {
                CsFec.DisplayError(exc);
            }
        }
        /// <summary>
        /// Entries with a negative index or a null Value are skipped. Numeric types use Convert,
        /// which accepts any IConvertible value and throws on range errors. For example, a boxed
        /// Int32 70000 for FoamTypeShort raises OverflowException, which is shown below, and the
        /// entry is not written. Types without a case, such as FoamTypeInvalid, are ignored.
        /// </summary>
        private void EnumSerFoamDataArray(String arg_sName, FOAM_DATA_TYPE arg_Type, Int32 arg_iIndex, Object arg_oValue, ref CsFoamDataUnit arg_oData)
        {
            String sNameLocal = arg_sName;
            Int32 iIndex = arg_iIndex;
            try
            {
                if (iIndex >= 0 && arg_oValue != null)
                {
                    switch (arg_Type)
                    {
                        case FOAM_DATA_TYPE.FoamTypeBool:
                            arg_oData.setBool(sNameLocal, Convert.ToBoolean(arg_oValue), iIndex);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeChar:
                            arg_oData.setChar(sNameLocal, Convert.ToChar(arg_oValue), iIndex);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeShort:
                            arg_oData.setShort(sNameLocal, Convert.ToInt16(arg_oValue), iIndex);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeUShort:
                            arg_oData.setUShort(sNameLocal, Convert.ToUInt16(arg_oValue), iIndex);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeLong:
                            arg_oData.setLong(sNameLocal, Convert.ToInt32(arg_oValue), iIndex);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeULong:
                            arg_oData.setULong(sNameLocal, Convert.ToUInt32(arg_oValue), iIndex);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeLongLong:
                            arg_oData.setLongLong(sNameLocal, Convert.ToInt64(arg_oValue), iIndex);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeULongLong:
                            arg_oData.setULongLong(sNameLocal, Convert.ToUInt64(arg_oValue), iIndex);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeFloat:
                            // Float goes through a string round trip under the current culture,
                            // e.g. 1.5 becomes "1.5" and parses back to 1.5f. Text that is not a
                            // number throws FormatException, which is caught below.
                            arg_oData.setFloat(sNameLocal, float.Parse(arg_oValue.ToString()), iIndex);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeDouble:
                            arg_oData.setDouble(sNameLocal, Convert.ToDouble(arg_oValue), iIndex);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeString:
                            arg_oData.setString(sNameLocal, Convert.ToString(arg_oValue), iIndex);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeStringCrypt:
                            arg_oData.setStringCrypt(sNameLocal, Convert.ToString(arg_oValue), iIndex);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeStruct:
                        case FOAM_DATA_TYPE.FoamTypeDataUnit:
                            {
                                // A value that is not a FOAMSerializer becomes null after the as
                                // cast. EnumFoamSer then catches the resulting exception, and an
                                // empty child unit is still inserted under this name and index.
                                CsFoamDataUnit oDataUnitSub = new CsFoamDataUnit(true);
                                EnumFoamSer(arg_oValue as FOAMSerializer, ref oDataUnitSub);
                                arg_oData.insertElementAsSubUnit(ref oDataUnitSub, sNameLocal, iIndex);
                            }
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                CsFec.DisplayError(exc);
            }
        }

        /// <summary>
        /// Turns XML text into a typed value for one entry. Null or empty text writes the type's
        /// default (false, '\0', 0 or an empty string) rather than skipping the entry. Parse errors
        /// are not caught here and travel up to the caller of the public ParseXML. Types without a
        /// case, including FoamTypeStruct and FoamTypeDataUnit, write nothing.
        /// </summary>
        private void SetFoamData(FOAM_DATA_TYPE arg_eType, String arg_sName, String arg_sValue, Int32 arg_iIndex, ref CsFoamDataUnit arg_oData)
        {
            if (arg_oData == null)
            {
                return;
            }
            
            bool bValue;
            char cValue;
            Int16 sValue;
            UInt16 usValue;
            int iValue;
            UInt32 uiValue;
            Int64 llValue;
            UInt64 ullValue;
            float sngValue;
            Double dblValue;
            String sValueString;
            switch (arg_eType)
            {
                case FOAM_DATA_TYPE.FoamTypeBool:
                    bValue = false;
                    if (!string.IsNullOrEmpty(arg_sValue))
                    {
                        // Convert.ToBoolean on a string accepts only "true" or "false" in any
                        // letter case; text such as "1" throws FormatException.
                        bValue = Convert.ToBoolean(arg_sValue);
                    }
                    arg_oData.setBool(arg_sName, bValue, arg_iIndex);
                    break;
                case FOAM_DATA_TYPE.FoamTypeChar:
                    cValue = '\0';
                    if (!string.IsNullOrEmpty(arg_sValue))
                    {
                        // Only the first character is kept: "abc" stores 'a'.
                        cValue = arg_sValue.ToCharArray()[0];
                    }
                    arg_oData.setChar(arg_sName, cValue, arg_iIndex);
                    break;
                case FOAM_DATA_TYPE.FoamTypeShort:
                    sValue = 0;
                    if (!string.IsNullOrEmpty(arg_sValue))
                    {
                        // Int16.Parse uses the current culture and throws OverflowException for
                        // out-of-range text such as "40000".
                        sValue = Int16.Parse(arg_sValue);
                    }
                    arg_oData.setShort(arg_sName, sValue, arg_iIndex);
                    break;
                case FOAM_DATA_TYPE.FoamTypeUShort:
                    usValue = 0;
                    if (!string.IsNullOrEmpty(arg_sValue))
                    {
                        usValue = UInt16.Parse(arg_sValue);
                    }
                    arg_oData.setUShort(arg_sName, usValue, arg_iIndex);
                    break;
                case FOAM_DATA_TYPE.FoamTypeLong:
                    iValue = 0;
                    if (!string.IsNullOrEmpty(arg_sValue))
                    {
                        iValue = Convert.ToInt32(arg_sValue);
                    }
                    arg_oData.setLong(arg_sName, iValue, arg_iIndex);
                    break;
                case FOAM_DATA_TYPE.FoamTypeULong:
                    uiValue = 0;
                    if (!string.IsNullOrEmpty(arg_sValue))
                    {
                        uiValue = Convert.ToUInt32(arg_sValue);
                    }
                    arg_oData.setULong(arg_sName, uiValue, arg_iIndex);
                    break;
                case FOAM_DATA_TYPE.FoamTypeLongLong:
                    llValue = 0;
                    if (!string.IsNullOrEmpty(arg_sValue))
                    {
                        llValue = Convert.ToInt64(arg_sValue);
                    }
                    arg_oData.setLongLong(arg_sName, llValue, arg_iIndex);
                    break;
                case FOAM_DATA_TYPE.FoamTypeULongLong:
                    ullValue = 0;
                    if (!string.IsNullOrEmpty(arg_sValue))
                    {
                        ullValue = Convert.ToUInt64(arg_sValue);
                    }
                    arg_oData.setULongLong(arg_sName, ullValue, arg_iIndex);
                    break;
                case FOAM_DATA_TYPE.FoamTypeFloat:
                    sngValue = 0;
                    if (!string.IsNullOrEmpty(arg_sValue))
                    {
                        sngValue = float.Parse(arg_sValue);
                    }
                    arg_oData.setFloat(arg_sName, sngValue, arg_iIndex);
                    break;
                case FOAM_DATA_TYPE.FoamTypeDouble:
                    dblValue = 0;
                    if (!string.IsNullOrEmpty(arg_sValue))
                    {
                        dblValue = Convert.ToDouble(arg_sValue);
                    }
                    arg_oData.setDouble(arg_sName, dblValue, arg_iIndex);
                    break;
                case FOAM_DATA_TYPE.FoamTypeString:
                    sValueString = "";
                    if (!string.IsNullOrEmpty(arg_sValue))
                    {
                        sValueString = arg_sValue;
                    }
                    arg_oData.setString(arg_sName, sValueString, arg_iIndex);
                    break;
                case FOAM_DATA_TYPE.FoamTypeStringCrypt:
                    sValueString = "";
                    if (!string.IsNullOrEmpty(arg_sValue))
                    {
                        sValueString = arg_sValue;
                    }
                    arg_oData.setStringCrypt(arg_sName, sValueString, arg_iIndex);
                    break;
            }
        }

        /// <summary>
        /// Treats arg_xnXmlElem and each following element sibling as one entry, with no check of
        /// the tag, reading its Name, Type, Value and Index child elements; missing ones give an
        /// empty string or 0. A FoamTypeDataUnit entry builds a child unit from its own first child
        /// element and inserts it. The element's first child is then walked again against the same
        /// unit, and finally the element is marked handled="1". Elements consumed by the nested
        /// call are already marked, so this second walk skips them.
        /// </summary>
        private void ParseXML2SubUnit(XmlDocument arg_xdXmlDoc, XmlElement arg_xnXmlElem, 
                                      ref  CsFoamDataUnit arg_oData)
        {

            XmlNode xmlNode;

            while (arg_xnXmlElem != null)
            {
                xmlNode = arg_xnXmlElem.Attributes.GetNamedItem("handled");
                if (xmlNode != null && xmlNode.Value == "1")
                {
                    arg_xnXmlElem = arg_xnXmlElem.NextSibling as XmlElement;
                    continue;
                }
                // Because arg_oData is passed by ref, a unit created here replaces the caller's
                // null variable.
                if (arg_oData == null)
                {
                    arg_oData = new CsFoamDataUnit(true);
                }
                // When isData() is false, the walk stops for this element and all later siblings
                // at this level, and none of them is marked handled.
                if (!arg_oData.isData())
                {
                    break;
                }

                xmlNode = arg_xnXmlElem.SelectSingleNode("Name");
                String sName = (xmlNode != null ? xmlNode.InnerText : string.Empty);
                xmlNode = arg_xnXmlElem.SelectSingleNode("Type");
                // Convert.ToInt32 throws FormatException for non-numeric Type or Index text, and
                // nothing here catches it.
                int iType = (xmlNode != null ? Convert.ToInt32(xmlNode.InnerText) : 0);
                xmlNode = arg_xnXmlElem.SelectSingleNode("Value");
                String sValue = (xmlNode != null ? xmlNode.InnerText : string.Empty);
                xmlNode = arg_xnXmlElem.SelectSingleNode("Index");
                int iIndex = (xmlNode != null ? Convert.ToInt32(xmlNode.InnerText) : 0);
                if ((FOAM_DATA_TYPE)iType == FOAM_DATA_TYPE.FoamTypeDataUnit)
                {
                    CsFoamDataUnit oFoam = new CsFoamDataUnit(true);
                    // FirstChild may be a text or comment node. In that case the cast yields null,
                    // the nested walk does nothing, and an empty child unit is inserted.
                    XmlElement xeFoam = arg_xnXmlElem.FirstChild as XmlElement;
                    ParseXML2SubUnit(arg_xdXmlDoc, xeFoam, ref oFoam);
                    arg_oData.insertElementAsSubUnit(ref oFoam, sName, iIndex);
                }
                else
                {
                    SetFoamData((FOAM_DATA_TYPE)iType, sName, sValue, iIndex, ref arg_oData);
                }

                XmlElement xNodeFoamNext = arg_xnXmlElem.FirstChild as XmlElement;
                ParseXML2SubUnit(arg_xdXmlDoc, xNodeFoamNext, ref arg_oData);

                // The mark exists only in the in-memory XmlDocument; ParseXML never saves the
                // document back to the file.
                xmlNode = arg_xnXmlElem.Attributes.GetNamedItem("handled");
                if (xmlNode != null)
                {
                    xmlNode.Value = "1";
                    arg_xnXmlElem.Attributes.SetNamedItem(xmlNode);
                }
                else
                {
                    XmlAttribute attribute = arg_xdXmlDoc.CreateAttribute("handled");
                    attribute.Value = "1";
                    arg_xnXmlElem.Attributes.Append(attribute);
                }
                arg_xnXmlElem = arg_xnXmlElem.NextSibling as XmlElement;
            }
        }
        /// <summary>
        /// Works like ParseXML2SubUnit, but only elements named "anyType" whose "xsi:type"
        /// attribute has the value "FoamData" become entries. Every element, entry or not, still
        /// has its first child walked by ParseXML2SubUnit, which has no tag filter, and is then
        /// marked handled.
        /// </summary>
        private void ParseXML2Data(XmlDocument arg_xdXmlDoc, XmlElement arg_xnXmlElem,
                                   ref CsFoamDataUnit arg_oData)
        {
            XmlNode xmlNode;
            while (arg_xnXmlElem != null)
            {
                xmlNode = arg_xnXmlElem.Attributes.GetNamedItem("handled");
                if (xmlNode != null && xmlNode.Value == "1")
                {
                    arg_xnXmlElem = arg_xnXmlElem.NextSibling as XmlElement;
                    continue;
                }
                String sTag = arg_xnXmlElem.Name;
                // GetNamedItem matches the qualified name, so the prefix must be written as xsi
                // for this test to pass.
                xmlNode = arg_xnXmlElem.Attributes.GetNamedItem("xsi:type");
                String sType = (xmlNode != null ? xmlNode.Value : "");
                if (sTag == "anyType" && sType == "FoamData")
                {
                    // The null and isData checks sit inside the entry branch, so a non-entry
                    // element never creates or tests the unit; the child walk below may still
                    // create it.
                    if (arg_oData == null)
                    {
                        arg_oData = new CsFoamDataUnit(true);
                    }
                    if (!arg_oData.isData())
                    {
                        break;
                    }

                    xmlNode = arg_xnXmlElem.SelectSingleNode("Name");
                    String sName = (xmlNode != null ? xmlNode.InnerText : string.Empty);
                    xmlNode = arg_xnXmlElem.SelectSingleNode("Type");
                    int iType = (xmlNode != null ? Convert.ToInt32(xmlNode.InnerText) : 0);
                    xmlNode = arg_xnXmlElem.SelectSingleNode("Value");
                    String sValueData = (xmlNode != null ? xmlNode.InnerText : string.Empty);
                    xmlNode = arg_xnXmlElem.SelectSingleNode("Index");
                    int iIndex = (xmlNode != null ? Convert.ToInt32(xmlNode.InnerText) : 0);

                    if ((FOAM_DATA_TYPE)iType == FOAM_DATA_TYPE.FoamTypeDataUnit)
                    {
                        CsFoamDataUnit oFoam = new CsFoamDataUnit(true);
                        XmlElement xeFoam = arg_xnXmlElem.FirstChild as XmlElement;
                        ParseXML2SubUnit(arg_xdXmlDoc, xeFoam, ref oFoam);
                        arg_oData.insertElementAsSubUnit(ref oFoam, sName, iIndex);
                    }
                    else
                    {
                        SetFoamData((FOAM_DATA_TYPE)iType, sName, sValueData, iIndex, ref arg_oData);
                    }
                }

                XmlElement xNodeFoamNext = arg_xnXmlElem.FirstChild as XmlElement;
                ParseXML2SubUnit(arg_xdXmlDoc, xNodeFoamNext, ref arg_oData);

                xmlNode = arg_xnXmlElem.Attributes.GetNamedItem("handled");
                if (xmlNode != null)
                {
                    xmlNode.Value = "1";
                    arg_xnXmlElem.Attributes.SetNamedItem(xmlNode);
                }
                else
                {
                    XmlAttribute attribute = arg_xdXmlDoc.CreateAttribute("handled");
                    attribute.Value = "1";
                    arg_xnXmlElem.Attributes.Append(attribute);
                }
                arg_xnXmlElem = arg_xnXmlElem.NextSibling as XmlElement;
            }
        }
        /// <summary>
        /// Builds the destination as Type followed by Port, then "/" and Server unless Type is
        /// "file/". For example, Type "a/", Port "b" and Server "c" give "a/b/c", while Type
        /// "file/" and Port "b" give "file/b". Missing attributes count as empty strings. A null
        /// element leaves arg_sDestination as it was.
        /// </summary>
        private String ParseXML2Connection(XmlElement arg_xnXmlElem, ref String arg_sDestination)
        {
            if (arg_xnXmlElem != null)
            {
                XmlNode xmlNode = arg_xnXmlElem.Attributes.GetNamedItem("Type");
                String sType = (xmlNode != null ? xmlNode.Value : "");
                xmlNode = arg_xnXmlElem.Attributes.GetNamedItem("Port");
                String sPort = (xmlNode != null ? xmlNode.Value : "");
                xmlNode = arg_xnXmlElem.Attributes.GetNamedItem("Server");
                String sServer = (xmlNode != null ? xmlNode.Value : "");

                arg_sDestination = sType;
                arg_sDestination += sPort;
                arg_sDestination += (sType == "file/" ? "" : "/" + sServer);
            }

            return arg_sDestination;
        }
        /// <summary>
        /// Examines the given element and each following element sibling. A Connection element sets
        /// arg_sDestination, and a later one overwrites an earlier one. A Data element has its
        /// children parsed into arg_oData. Elements with other tags are passed over without looking
        /// at their children.
        /// </summary>
        private void ParseXML(XmlDocument arg_xdXmlDoc, XmlElement arg_xnXmlElem, 
                              ref String arg_sDestination, ref CsFoamDataUnit arg_oData)
        {
            while (arg_xnXmlElem != null)
            {
                String sTag = arg_xnXmlElem.Name;
                if (sTag == "Connection")
                {
                    ParseXML2Connection(arg_xnXmlElem, ref arg_sDestination);
                }
                if (sTag == "Data")
                {
                    ParseXML2Data(arg_xdXmlDoc, arg_xnXmlElem.FirstChild as XmlElement, ref arg_oData);
                }
                arg_xnXmlElem = arg_xnXmlElem.NextSibling as XmlElement;
            }
        }
        
        /// <summary>
        /// Sends the unit only when the connection reports isOk() and the unit reports isData().
        /// When isOk() is false, nothing is sent and no error is reported. When it is true,
        /// disconnectFromServer is called whether or not data was sent.
        /// </summary>
        private void FoamIt(String arg_sDestination, ref CsFoamDataUnit arg_oData)
        {
            CsFoamConnection oClient = new CsFoamConnection(arg_sDestination);
            if (oClient.isOk())
            {
                if (arg_oData.isData())
                {
                    oClient.sendData(ref arg_oData);
                }

                if (oClient.disconnectFromServer())
                {
                    oClient = null;
                }
            }
        }
        /// <summary>
        /// arg_sXmlPath goes to XmlDocument.Load, so it names a file or URL rather than holding XML
        /// text. Setting XmlResolver to null stops the loader from fetching external resources,
        /// such as DTDs, that the document refers to. Load and parse exceptions reach the caller.
        /// The root unit is returned whether or not it was sent.
        /// </summary>
        public CsFoamDataUnit ParseXML(String arg_sXmlPath, bool arg_bSendDataUnitToConnection)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(arg_sXmlPath);

            XmlElement xRoot = xDoc.DocumentElement;
            CsFoamDataUnit oFoamRoot = new CsFoamDataUnit(true);

            String sDestination = null;
            ParseXML(xDoc, xRoot, ref sDestination, ref oFoamRoot);
            // Sending needs both a non-empty destination from a Connection element and a true
            // flag; the converter methods always pass false.
            if (!String.IsNullOrEmpty(sDestination) & arg_bSendDataUnitToConnection)
            {
                FoamIt(sDestination, ref oFoamRoot);
            }

            return oFoamRoot;
        }
    }
}
