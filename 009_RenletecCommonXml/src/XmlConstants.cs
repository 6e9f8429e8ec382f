/*
 * Names the schema files and the expected target namespace URIs of the XML formats this library
 * handles, in matching pairs. A file name with a version suffix such as 28 goes with the URI whose
 * version segment is 2.8. The values are static readonly fields, not const, so other assemblies
 * read them at run time, and they cannot appear in attribute arguments or switch case labels.
 */
namespace Renletec.Common.Xml
{
  public static class XmlConstants
  {
    #region names of the xsd files
    /// <summary>
    /// Common types exist in three versions, 1.1, 2022 and 2023, and each version has its own file
    /// and its own URI below.
    /// </summary>
    public static readonly string kXsdCommonTypes11FileName = "rigCommonTypes11.xsd";
    public static readonly string kXsdCommonTypes2022FileName = "rigCommonTypes2022.xsd";
    public static readonly string kXsdCommonTypes2023FileName = "rigCommonTypes2023.xsd";

    /// <summary>
    /// Library file names carry the suffix 11 in the string even though the constant name has no
    /// version. Block schemas come in five versions.
    /// </summary>
    public static readonly string kXsdBlockLibraryFileName = "rigBlockLibrary11.xsd";
    public static readonly string kXsdBlock11FileName = "rigBlock11.xsd";
    public static readonly string kXsdBlock20FileName = "rigBlock20.xsd";
    public static readonly string kXsdBlock28FileName = "rigBlock28.xsd";
    public static readonly string kXsdBlock30FileName = "rigBlock30.xsd";
    public static readonly string kXsdBlock2022FileName = "rigBlock2022.xsd";

    /// <summary>
    /// Shape schemas come in four versions. The shape library is at version 1.1, like the block
    /// library.
    /// </summary>
    public static readonly string kXsdShapeLibraryFileName = "rigShapeLibrary11.xsd";
    public static readonly string kXsdShape11FileName = "rigShape11.xsd";
    public static readonly string kXsdShape20FileName = "rigShape20.xsd";
    public static readonly string kXsdShape2022FileName = "rigShape2022.xsd";
    public static readonly string kXsdShape2023FileName = "rigShape2023.xsd";

    /// <summary>
    /// Model presets exist in versions 1.1 and 3.0, and the preset library file again carries the
    /// suffix 11.
    /// </summary>
    public static readonly string kXsdModelPreset11FileName = "rigModelPreset11.xsd";
    public static readonly string kXsdModelPreset30FileName = "rigModelPreset30.xsd";
    public static readonly string kXsdModelPresetLibraryFileName = "rigModelPresetLibrary11.xsd";

    public static readonly string kXsdColorLibraryFileName = "rigColorLibrary11.xsd";
    public static readonly string kXsdColorTableFileName = "rigColorTable11.xsd";

    public static readonly string kXsdGeoTypesFileName = "rigGeometryTypes11.xsd";

    /// <summary>
    /// Both data storage file names have only the single 1.0 data storage URI to pair with. This
    /// first name has no version suffix in the string.
    /// </summary>
    public static readonly string kXsdDataStorage10FileName = "DataStorage.xsd";
    public static readonly string kXsdDataStorage10AltFileName = "renletecDataStorage10.xsd";
    /// <summary>
    /// Exchange schemas are at 1.3, except measurement exchange at 2.7 and mill center info at 1.4.
    /// Each file suffix matches the version segment of its URI.
    /// </summary>
    public static readonly string kXsdExchangeCommonFileName = "renletecExchangeCommon13.xsd";
    public static readonly string kXsdClientExchangeFileName = "renletecClientExchange13.xsd";
    public static readonly string kXsdOrderExchangeFileName = "renletecOrderExchange13.xsd";
    public static readonly string kXsdAttachmentExchangeFileName = "renletecAttachmentExchange13.xsd";
    public static readonly string kXsdProductionExchangeFileName = "renletecProductionExchange13.xsd";
    public static readonly string kXsdMeasurementExchangeFileName = "renletecMeasurementExchange27.xsd";
    public static readonly string kXsdMillCenterInfoFileName = "renletecMillCenterInfo14.xsd";
    #endregion

    #region expected namespaces
    /// <summary>
    /// Each URI holds its version as a path segment, so two versions of one schema differ only in
    /// that segment, as the 1.1 and 2.0 shape URIs do.
    /// </summary>
    public static readonly string kXmlCommonTypes11Uri =
      "http://www.taltefen.de/rig/1.1/rigCommonTypes.xsd";
    public static readonly string kXmlCommonTypes2022Uri =
      "http://www.taltefen.de/rig/2022/rigCommonTypes.xsd";
    public static readonly string kXmlCommonTypes2023Uri =
      "http://www.taltefen.de/rig/2023/rigCommonTypes.xsd";

    public static readonly string kXmlGeoTypesUri =
      "http://www.taltefen.de/rig/1.1/rigGeometryTypes.xsd";

    public static readonly string kXmlShapeLibUri =
      "http://www.taltefen.de/rig/1.1/rigShapeLibrary.xsd";

    public static readonly string kXmlShape11Uri =
      "http://www.taltefen.de/rig/1.1/rigShape.xsd";
    public static readonly string kXmlShape20Uri =
      "http://www.taltefen.de/rig/2.0/rigShape.xsd";
    public static readonly string kXmlShape2022Uri =
      "http://www.taltefen.de/rig/2022/rigShape.xsd";
    public static readonly string kXmlShape2023Uri =
      "http://www.taltefen.de/rig/2023/rigShape.xsd";

    public static readonly string kXmlBlockLibUri =
      "http://www.taltefen.de/rig/1.1/rigBlockLibrary.xsd";

    public static readonly string kXmlBlock11Uri =
      "http://www.taltefen.de/rig/1.1/rigBlock.xsd";
    public static readonly string kXmlBlock20Uri =
      "http://www.taltefen.de/rig/2.0/rigBlock.xsd";
    public static readonly string kXmlBlock28Uri =
      "http://www.taltefen.de/rig/2.8/rigBlock.xsd";
    public static readonly string kXmlBlock30Uri =
      "http://www.taltefen.de/rig/3.0/rigBlock.xsd";
    public static readonly string kXmlBlock2022Uri =
      "http://www.taltefen.de/rig/2022/rigBlock.xsd";

    public static readonly string kXmlModelPreset11Uri =
      "http://www.taltefen.de/rig/1.1/rigModelPreset.xsd";
    public static readonly string kXmlModelPreset30Uri =
      "http://www.taltefen.de/rig/3.0/rigModelPreset.xsd";
    public static readonly string kXmlModelPresetLibraryUri =
      "http://www.taltefen.de/rig/1.1/rigModelPresetLibrary.xsd";

    public static readonly string kXmlColorLibraryUri =
      "http://www.taltefen.de/rig/1.1/rigColorLibrary.xsd";

    public static readonly string kXmlColorTableUri =
      "http://www.taltefen.de/rig/1.1/rigColorTable.xsd";

    public static readonly string kXmlDataStorage10Uri = "http://www.taltefen.de/3dmaster/1.0/DataStorage.xsd";
    /// <summary>
    /// This alias must stay below the 1.0 field. Static initializers run in textual order, and
    /// placed above that field this alias would read null.
    /// </summary>
    public static readonly string kXmlDataStorageUri = kXmlDataStorage10Uri;
    public static readonly string kXmlExchangeCommonUri = "http://www.taltefen.de/exchange/1.3/renletecExchangeCommon.xsd";
    public static readonly string kXmlClientExchangeUri = "http://www.taltefen.de/exchange/1.3/renletecClientExchange.xsd";
    public static readonly string kXmlOrderExchangeUri = "http://www.taltefen.de/exchange/1.3/renletecOrderExchange.xsd";
    public static readonly string kXmlAttachmentExchangeUri = "http://www.taltefen.de/exchange/1.3/renletecAttachmentExchange.xsd";
    public static readonly string kXmlProductionExchangeUri = "http://www.taltefen.de/exchange/1.3/renletecProductionExchange.xsd";
    public static readonly string kXmlMeasurementExchangeUri = "http://www.taltefen.de/exchange/2.7/renletecMeasurementExchange.xsd";
    public static readonly string kXmlMillCenterInfoUri = "http://www.taltefen.de/millcenter/1.4/renletecMillCenterInfo.xsd";
    #endregion
  }
}
