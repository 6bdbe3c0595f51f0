namespace foam_cswrapper // FoamFormat
{
    /// <summary>
    /// Order fixes the numeric values, so new members belong before FoamTypeMax; moving one changes
    /// every later value.
    /// </summary>
    public enum FOAM_DATA_TYPE
    {
        FoamTypeInvalid = 0,
        FoamTypeBool,
        FoamTypeChar,
        FoamTypeUChar,
        FoamTypeShort,
        FoamTypeUShort,
        FoamTypeLong,
        FoamTypeULong,
        FoamTypeLongLong,
        FoamTypeULongLong,
        FoamTypeFloat,
        FoamTypeDouble,
        FoamTypeString,
        FoamTypeFile,
        FoamTypeStruct,
	    FoamTypeDataUnit,
        FoamTypeBin,
        FoamTypeStringCrypt,
        FoamTypeBinCrypt,
        FoamTypeMax
    }

    public enum FOAM_WRITE_MODE
    {
        FoamWriteModeFoam = 0,
        FoamWriteModeJson = 1
    }

    /// <summary>
    /// Values are Windows code page numbers; Default and Win1250 share 1250, so ToString on that
    /// value may return either name.
    /// </summary>
    public enum FOAM_ENCODING
    {
        FoamEncodingDefault			= 1250,
        FoamEncodingWin1250			= 1250,
        FoamEncodingDos437			= 437,
        FoamEncodingLatin1			= 1252,
        FoamEncodingLatin2			= 852,
        FoamEncodingUtf8			= 65001,
    }

    /// <summary>
    /// FoamTypeInfo is 1 and JsonTypeInfo is 2 by position; Max marks the end of the range.
    /// </summary>
    public enum JSON2FOAM_TYPEINFO
    {
        Json2FoamNoTypeInfo = 0,
        Json2FoamFoamTypeInfo,
        Json2FoamJsonTypeInfo,
        Json2FoamTypeInfoMax,
    }

    /// <summary>
    /// Socket-layer results of FoamInit, FoamReInit and FoamUseSnfs. ESOCK_FLG_DOT_CONS reports a
    /// socket layer that was already started; its value lies in the socket block after the FecWsa
    /// codes, where no FecErr code stands.
    /// </summary>
    public enum FOAM_SOCKET_ERRORS
    {
        ESOCK_FLG_DOT_CONS = 14847
    }

    public enum FOAMTOSTRING_MODE
	{
		Default,			// Indented Foam format
		Json,				// Json format
		Foam				// Foam Format
	}
}
