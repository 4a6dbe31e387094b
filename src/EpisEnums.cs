namespace QUADATO.Harness.Common
{
    using System;
    using Harness.Common.Persistence;

    /// <summary>
    /// The values fall into bands of a thousand: 1000 for metadata and BOM schemas, 2000 for
    /// reports and drawings, 3000 for images and models, 4000 for harness models and 5000 for cable
    /// unit models. Inside a band the values step by 10. The numbers are the stored identity of
    /// each member, so existing values must not change.
    /// </summary>
    public enum OutputDocumentTypes
    {
        /// <summary>
        ///  No asignado
        /// </summary>
        Unset = 0,
        /// <summary>
        ///  Definición de metadatos
        /// </summary>
        Metadata = 1000,
        /// <summary>
        ///  Esquema de proyecto a enviar
        /// </summary>
        Project = 1010,
        /// <summary>
        ///  Esquema de lista de materiales a enviar
        /// </summary>
        Bom = 1020,
        /// <summary>
        ///  Esquema de lista de materiales estructurada a enviar
        /// </summary>
        StructuredBom = 1030,
        /// <summary>
        ///  Informe de resultado en formato XML
        /// </summary>
        ReportsXml = 2000,
        /// <summary>
        ///  Informe de resultado en formato CSV
        /// </summary>
        ReportsCsv = 2010,
        /// <summary>
        ///  Informe de resultado en formato TXT
        /// </summary>
        ReportsTxt = 2020,
        /// <summary>
        ///  Informe de resultado en formato XLSX
        /// </summary>
        ReportsXlsx = 2030,
        /// <summary>
        ///  Resultado en formato PDF multipágina
        /// </summary>
        PdfMultipage = 2040,
        /// <summary>
        ///  Resultado en formato PDF Individual
        /// </summary>
        PdfSinglePage = 2050,
        /// <summary>
        ///  Resultado en formato DXF Individual
        /// </summary>
        DxfSinglePage = 2060,
        /// <summary>
        ///  Resultado en formato DWG Individual
        /// </summary>
        DwgSinglePage = 2070,
        /// <summary>
        ///  Resultado en formato bmp
        /// </summary>
        ImageBmp = 3000,
        /// <summary>
        ///  Resultado en formato JPG
        /// </summary>
        ImageJpg = 3010,
        /// <summary>
        ///  Resultado en formato Tiff
        /// </summary>
        ImageTiff = 3020,
        /// <summary>
        ///  Resultado en formato SVG
        /// </summary>
        ImageSvg = 3030,
        /// <summary>
        ///  Resultado en formato STEP
        /// </summary>
        ModelStep = 3040,
        /// <summary>
        ///  Resultado en formato ACIS bin
        /// </summary>
        ModelAcisBin = 3050,
        /// <summary>
        ///  Resultado en formato ACIS text
        /// </summary>
        ModelAcisText = 3060,
        /// <summary>
        ///  Resultado en formato IGES
        /// </summary>
        ModelIges = 3070,
        /// <summary>
        ///  Resultado en formato JT Open
        /// </summary>
        ModelJtOpen = 3080,
        /// <summary>
        ///  Resultado en formato Parasolid
        /// </summary>
        ModelParasolid = 3090,
        /// <summary>
        ///  Resultado en formato PRC
        /// </summary>
        ModelPrc3dReviewer = 3100,
        /// <summary>
        ///  Resultado en formato VRML
        /// </summary>
        ModelVrml = 3110,
        /// <summary>
        ///  Resultado en formato STEP
        /// </summary>
        HarnessesModelStep = 4000,
        /// <summary>
        ///  Resultado en formato ACIS bin
        /// </summary>
        HarnessesModelAcisBin = 4010,
        /// <summary>
        ///  Resultado en formato ACIS text
        /// </summary>
        HarnessesModelAcisText = 4020,
        /// <summary>
        ///  Resultado en formato IGES
        /// </summary>
        HarnessesModelIges = 4030,
        /// <summary>
        ///  Resultado en formato JT Open
        /// </summary>
        HarnessesModelJtOpen = 4040,
        /// <summary>
        ///  Resultado en formato Parasolid
        /// </summary>
        HarnessesModelParasolid = 4050,
        /// <summary>
        ///  Resultado en formato PRC
        /// </summary>
        HarnessesModelPrc3dReviewer = 4060,
        /// <summary>
        ///  Resultado en formato VRML
        /// </summary>
        HarnessesModelVrml = 4070,
        /// <summary>
        ///  Resultado en formato STEP
        /// </summary>
        CableUnitsModelStep = 5000,
        /// <summary>
        ///  Resultado en formato ACIS bin
        /// </summary>
        CableUnitsModelAcisBin = 5010,
        /// <summary>
        ///  Resultado en formato ACIS text
        /// </summary>
        CableUnitsModelAcisText = 5020,
        /// <summary>
        ///  Resultado en formato IGES
        /// </summary>
        CableUnitsModelIges = 5030,
        /// <summary>
        ///  Resultado en formato JT Open
        /// </summary>
        CableUnitsModelJtOpen = 5040,
        /// <summary>
        ///  Resultado en formato Parasolid
        /// </summary>
        CableUnitsModelParasolid = 5050,
        /// <summary>
        ///  Resultado en formato PRC
        /// </summary>
        CableUnitsModelPrc3dReviewer = 5060,
        /// <summary>
        ///  Resultado en formato VRML
        /// </summary>
        CableUnitsModelVrml = 5070
    }

    /// <summary>
    /// Attributties of variables (properties) in project header.
    /// </summary>
    [Flags]
    public enum PROP_TYPE
    {
        /// <summary>
        /// Mandatory attribute. Intended for use in inter-system communications. 
        /// Automatically transferred during the ASCII Property List import so that no data getting lost
        /// </summary>
        MANDATORY = 1,
        /// <summary>
        /// Custom (user defined) attribute. No effect on the behavior of internal Quadato procedures.
        /// Automatically saved to the data base, project export and import.
        /// </summary>
        CUSTOM = 1 << 1,
        /// <summary>
        /// Attribute with special semantics. To be set by variable key or variable name
        /// (use PROP_ATTR function for retrieving attribute)
        /// </summary>
        SPECIAL = 1 << 6,
        /// <summary>
        /// Automatically generated attribute. Can't be overwritten by user.
        /// </summary>
        AUTO_GENERATED = 1 << 7,
        /// <summary>
        /// Not searchable.
        /// </summary>
        NOT_SEARCHABLE = 1 << 8
    }

    /// <summary>
    /// Property value type.
    /// </summary>
    public enum VAR_TYPE
    {
        /// <summary>
        /// Unset property value type.
        /// </summary>
        EMPTY = 0,
        /// <summary>
        /// Single- or multiline text. 
        /// </summary>
        STR = 30,
        /// <summary>
        /// Date. 
        /// </summary>
        DAT = 64,
        /// <summary>
        /// Floating point number with double precision.
        /// </summary>
        DBL = 5,
        /// <summary>
        /// Boolean value.
        /// </summary>
        BOOL = 11
    }

    /// <summary>
    /// Unit class associated with property value.
    /// </summary>
    public enum UNIT_CLASS
    {
        /// <summary>
        ///  Unset property value unit class in case the value is not string value.
        /// </summary>
        EMPTY = 0,
        /// <summary>
        /// String value, with no associated unit class.
        /// </summary>
        TEXT = 1,
        /// <summary>
        /// Date value, with no associated unit class.
        /// </summary>
        DAT = 2,
        /// <summary>
        /// Boolean value, with no associated unit class.
        /// </summary>
        BOOL = 3,
        /// <summary>
        /// NULL = 4 sits between BOOL and ANGLE. CUSTOM = 127 is declared out of numeric order, and
        /// its value matches UNIT.CUSTOM.
        /// </summary>
        NULL = 4,
        /// <summary>
        ///  Unset property value unit class in case the value is a number.
        /// </summary>
        CUSTOM = 127,
        /// <summary>
        /// Angle.
        /// </summary>
        ANGLE = 5,
        /// <summary>
        /// Time.
        /// </summary>
        TIME = 6,
        /// <summary>
        /// Length.
        /// </summary>
        LENGTH = 7,
        /// <summary>
        /// Area.
        /// </summary>
        AREA = 8,
        /// <summary>
        /// Volume.
        /// </summary>
        VOLUME = 9,
        /// <summary>
        /// Velocity.
        /// </summary>
        VELOCITY = 10,
        /// <summary>
        /// Acceleration.
        /// </summary>
        ACCELERATION = 11,
        /// <summary>
        /// Flow.
        /// </summary>
        FLOW = 12,
        /// <summary>
        /// Mass.
        /// </summary>
        MASS = 13,
        /// <summary>
        /// Density.
        /// </summary>
        DENSITY = 14,
        /// <summary>
        /// Force.
        /// </summary>
        FORCE = 15,
        /// <summary>
        /// Moment.
        /// </summary>
        MOMENT = 16,
        /// <summary>
        /// Inertia.
        /// </summary>
        INERTIA = 17,
        /// <summary>
        /// Pressure.
        /// </summary>
        PRESSURE = 18,
        /// <summary>
        /// Work.
        /// </summary>
        WORK = 19,
        /// <summary>
        /// Power.
        /// </summary>
        POWER = 20,
        /// <summary>
        /// Viscosity.
        /// </summary>
        VISCOSITY = 21,
        /// <summary>
        /// Temperature.
        /// </summary>
        TEMPERATURE = 22,
        /// <summary>
        /// Surface Weight.
        /// </summary>
        LENGTH_DENSITY = 23,
        /// <summary>
        /// Voltage.
        /// </summary>
        VOLTAGE = 50,
        /// <summary>
        /// Electric Current.
        /// </summary>
        CURRENT = 51,
        /// <summary>
        /// Resistivity.
        /// </summary>
        RESISTIVITY = 52,
        /// <summary>
        /// Electrical Conductivity.
        /// </summary>
        CONDUCTIVITY = 53,
        /// <summary>
        /// Currency.
        /// </summary>
        CURRENCY = 54,
        /// <summary>
        /// Color.
        /// </summary>
        COLOR = 55,
        /// <summary>
        /// Percent (0-1).
        /// </summary>
        PERCENT = 56,
        /// <summary>
        /// Capacity.
        /// </summary>
        CAPACITY = 57,
        /// <summary>
        /// Electrical Resistance.
        /// </summary>
        RESISTANCE = 58,
        /// <summary>
        /// FloatEquation.
        /// </summary>
        DOUBLE = 110,
        /// <summary>
        /// MultiText.
        /// </summary>
        MULTITEXT = 111,
        /// <summary>
        /// EnumEquation.
        /// </summary>
        ENUM = 112
    }

    /// <summary>
    /// Unit used for numeric property value.
    /// </summary>
    [QUADATO.Harness.Common.Persistence.SerializedClassAttribute("e_unit")]
    public enum UNIT
    {
        /// <summary>
        /// Unset property value unit 
        /// </summary>
        EMPTY = 0,
        /// <summary>
        /// Universal unit for non-standard (user defined) unit. 
        /// </summary>
        CUSTOM = 127,

        /// <summary>
        /// A UNIT value only has a meaning together with its UNIT_CLASS, because every unit group
        /// below reuses the numbers from 1 upward. For example, MM, RAD, MM2, MM3, MIN, KG, KV, KA,
        /// MF, MOHM and mW all equal 2. With duplicate values, ToString and serialization by name
        /// may return any member that shares the number. So only the numeric value can be relied
        /// on, and comparing units across classes by value is not meaningful. DEFAULT and M are
        /// both 1.
        /// </summary>
        DEFAULT = 1,
        M = 1,
        MM = 2,
        INCH = 3,
        FT = 4,

        ///////// ANGLE //////////////
        DEG = 1,
        /// <summary>
        /// These are the angle units. They start again at 1, just like the length units above.
        /// </summary>
        RAD = 2,
        GR = 3,
        GRAD = 4,
        //////////////////////

        ///////// AREA ////////////
        M2 = 1,
        /// <summary>
        /// AWG = 5 is an area unit in this group. Its value is the same as VOLUME's L.
        /// </summary>
        MM2 = 2,
        INCH2 = 3,
        FT2 = 4,
        AWG = 5,
        //////////////////////

        ///////// VOLUME ////////////
        M3 = 1,
        /// <summary>
        /// L = 5 is the volume unit in this group. Its value is the same as AREA's AWG.
        /// </summary>
        MM3 = 2,
        INCH3 = 3,
        FT3 = 4,
        L = 5,
        //////////////////////

        ///////// TIME ////////////
        SEC = 1,
        /// <summary>
        /// These are the time units, numbered from 1 to 3.
        /// </summary>
        MIN = 2,
        H = 3,
        //////////////////////

        ///////// MASS ////////////
        G = 1,
        /// <summary>
        /// These are the mass units, numbered from 1 to 4.
        /// </summary>
        KG = 2,
        T = 3,
        LB = 4,
        //////////////////////

        ///////// VOLTAGE ////////////
        V = 1,
        /// <summary>
        /// These are the voltage units, numbered from 1 to 4.
        /// </summary>
        KV = 2,
        MV = 3,
        UV = 4,
        //////////////////////

        ///////// CURRENT ///////////
        A = 1,
        /// <summary>
        /// These are the current units, numbered from 1 to 3.
        /// </summary>
        KA = 2,
        MA = 3,
        //////////////////////

        ///////// DAY ////////////
        DAY = 7,
        //////////////////////

        ///////// Capacity ////////////
        F = 1,
        /// <summary>
        /// These are the capacitance units, numbered from 1 to 5.
        /// </summary>
        MF = 2,
        UF = 3,
        NF = 4,
        PF = 5,
        //////////////////////

        ///////// Resistance ////////////
        OHM = 1,
        /// <summary>
        /// These are the resistance units, numbered from 1 to 5.
        /// </summary>
        MOHM = 2,
        KOHM = 3,
        MEGAOHM = 4,
        GOHM = 5,
        //////////////////////

        ///////// POWER ///////////
        W = 1,
        /// <summary>
        /// These are the power units, numbered from 1 to 6. They are the only group with lower-case
        /// member names. mW and MW are different members, with values 2 and 5.
        /// </summary>
        mW = 2,
        hp = 3,
        kW = 4,
        MW = 5,
        GW = 6,
        //////////////////////
    }

    /// <summary>
    /// How the numeric value should be formatted when displayed in QUADATO.
    /// </summary>
    public enum VAL_FORMAT
    {
        /// <summary>
        /// Value formatting not set.
        /// </summary>
        EMPTY = 0,
        /// <summary>
        /// Usual numeric format.
        /// </summary>
        COMMON = 1,
        /// <summary>
        /// Value is displayed as vulgar fraction in dialogs and labels.
        /// </summary>
        FRACTION = 2,
    }

    /// <summary>
    /// Map Properties Criterion for use in dialog.
    /// </summary>
    public enum INTERVAL_SUPPORT
    {
        /// <summary>
        /// Zero is the default, so a property that sets nothing does not support intervals.
        /// </summary>
        NONE = 0,   /*!< enum value. Property does not support interval mechanism. Default. */
        ALLOW = 1,  /*!< enum value. Property allows (but not requires) interval mechanism usage.*/
        DEMAND = 2, /*!< enum value. Property requires interval mechanism usage.*/
    }
}
