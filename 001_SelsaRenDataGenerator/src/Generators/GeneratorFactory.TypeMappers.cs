/*
 * Lowercase SQL Server type names map to the generator Type for each strategy: predefined, random,
 * IronPython, file formats, query, table, incremental, list, regex, ranged list, cross column,
 * text and manual foreign key. Keys are matched case-sensitively by the default string comparer,
 * so "INT" finds nothing. Coverage differs between the tables: "timestamp" appears only in the
 * random, IronPython and manual foreign key tables, ranged lists cover only numeric types, and
 * text covers only character types. The violation message puts the column name ({0}) both first
 * and in quotes, the constraint at {1} and the bad parameter at {2}.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SelsaRen.DataGenerator.Fare;
using SelsaRen.DataGenerator.Generators.Predefined;
using SelsaRen.DataGenerator.Generators.WeightedRegexList.DateTime;
using SelsaRen.DataGenerator.Generators.WeightedRegexList.Other;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.Generators.WeightedRegexList.Binary;
using SelsaRen.DataGenerator.Generators.WeightedRegexList.Numeric;
using VarCharGenerator = SelsaRen.DataGenerator.Generators.Predefined.VarCharPredefinedGenerator;
using VarCharWeightedRegexList = SelsaRen.DataGenerator.Generators.WeightedRegexList.VarCharWeightedRegexList;
using VarCharTextGenerator = SelsaRen.DataGenerator.Generators.TextGenerator;
using CheckForeignKeyGenerator = SelsaRen.DataGenerator.Generators.Other.ManualForeignKeyGenerator;
using IronPythonGeneratorsString = SelsaRen.DataGenerator.Generators.IronPython.String;
using RangedListGeneratorsNumeric = SelsaRen.DataGenerator.Generators.RangedList.Numeric;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// The GeneratorFactory is a factory design pattern that is used to 
    /// control static generator creation, Table caches and methods that
    /// are used in wrapper.
    /// </summary>
	public partial class GeneratorFactory
    {
        #region constants

        /// <summary>
        /// Check constraint violation message format
        /// </summary>
        private static readonly string CHECK_CONSTRAINT_VIOLATION_MESSAGE = "{0}: Check constraint {1} for column \'{0}\' is violated. Invalid parameter: {2}";

        /// <summary>
        /// Types of data that do not have range properties
        /// </summary>
        private static readonly string[] s_randomTypesToIgnoreRange = {
            "geography",
            "geometry",
            "uniqueidentifier",
            "xml",
            "varbinary",
            "bit",
            "image",
            "text",
            "sql_variant",
            "binary",
            "hierarchyid",
            "datetimeoffset"
        };

        #endregion

        #region static fields

        /// <summary>
        /// Mapper that maps all SQL Server data types to Predefined generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_PREDEFINED_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(BigIntPredefinedGenerator) },
                { "bit", typeof (BitPredefinedGenerator) },
                { "tinyint", typeof (TinyIntPredefinedGenerator) },
                { "smallint", typeof (SmallIntPredefinedGenerator) },
                { "int", typeof (IntPredefinedGenerator) },
                { "float", typeof (FloatPredefinedGenerator) },
                { "real", typeof (RealPredefinedGenerator) },
                { "money", typeof (MoneyPredefinedGenerator) },
                { "smallmoney", typeof (SmallMoneyPredefinedGenerator) },
                { "date", typeof (DateTimePredefinedGenerator) },
                { "smalldatetime", typeof (DateTimePredefinedGenerator) },
                { "time", typeof (TimePredefinedGenerator) },
                { "datetime", typeof (DateTimePredefinedGenerator) },
                { "datetime2", typeof (DateTimePredefinedGenerator) },
                { "datetimeoffset", typeof (DateTimeOffsetPredefinedGenerator) },
                { "decimal", typeof (DecimalPredefinedGenerator) },
                { "numeric", typeof (DecimalPredefinedGenerator) },
                { "binary", typeof (VarBinaryPredefinedGenerator) },
                { "varbinary", typeof (VarBinaryPredefinedGenerator) },
                { "image", typeof (ImagePredefinedGenerator) },
                { "varchar", typeof (VarCharGenerator) },
                { "text", typeof (VarCharGenerator) },
                { "char", typeof (VarCharGenerator) },
                { "nvarchar", typeof (VarCharGenerator) },
                { "ntext", typeof (VarCharGenerator) },
                { "nchar", typeof (VarCharGenerator) },
                { "xml", typeof (XmlPredefinedGenerator) },
                { "uniqueidentifier", typeof (UniqueIdentifierPredefinedGenerator) },
                { "geography", typeof (GeographyPredefinedGenerator) },
                { "geometry", typeof (GeometryPredefinedGenerator) },
                { "hierarchyid", typeof (HierarchyIdPredefinedGenerator) },
                { "sql_variant", typeof (SqlVariantPredefinedGenerator) }
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to random generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_RANDOM_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(BigIntRandomGenerator) },
                { "bit", typeof (BitRandomGenerator) },
                { "tinyint", typeof (TinyIntRandomGenerator) },
                { "smallint", typeof (SmallIntRandomGenerator) },
                { "int", typeof (IntRandomGenerator) },
                { "float", typeof (FloatRandomGenerator) },
                { "real", typeof (RealRandomGenerator) },
                { "money", typeof (MoneyRandomGenerator) },
                { "smallmoney", typeof (SmallMoneyRandomGenerator) },
                { "date", typeof (DateRandomGenerator) },
                { "smalldatetime", typeof (DateTime2RandomGenerator) },
                { "time", typeof (TimeRandomGenerator) },
                { "datetime", typeof (DateTime2RandomGenerator) },
                { "datetime2", typeof (DateTime2RandomGenerator) },
                { "datetimeoffset", typeof (DateTimeOffsetRandomGenerator) },
                { "timestamp", typeof (TimeStampRandomGenerator) },
                { "decimal", typeof (DecimalRandomGenerator) },
                { "numeric", typeof (DecimalRandomGenerator) },
                { "binary", typeof (VarBinaryRandomGenerator) },
                { "varbinary", typeof (VarBinaryRandomGenerator) },
                { "image", typeof (ImageRandomGenerator) },
                { "varchar", typeof (VarCharRandomGenerator) },
                { "text", typeof (VarCharRandomGenerator) },
                { "char", typeof (VarCharRandomGenerator) },
                { "nvarchar", typeof (VarCharRandomGenerator) },
                { "ntext", typeof (VarCharRandomGenerator) },
                { "nchar", typeof (VarCharRandomGenerator) },
                { "xml", typeof (XmlRandomGenerator) },
                { "uniqueidentifier", typeof (UniqueIdentifierRandomGenerator) },
                { "geography", typeof (GeographyRandomGenerator) },
                { "geometry", typeof (GeometryRandomGenerator) },
                { "hierarchyid", typeof (HierarchyIdRandomGenerator) },
                { "sql_variant", typeof (SqlVariantRandomGenerator) }
            };

        /// <summary>
        /// Mapper that maps SQL Server data types to IronPython generator classes
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_IRONPYTHON_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(IronPythonGeneratorsString.BigIntIronPythonGenerator) },
                { "bit", typeof (IronPythonGeneratorsString.BitIronPythonGenerator) },
                { "tinyint", typeof (IronPythonGeneratorsString.TinyIntIronPythonGenerator) },
                { "smallint", typeof (IronPythonGeneratorsString.SmallIntIronPythonGenerator) },
                { "int", typeof (IronPythonGeneratorsString.IntIronPythonGenerator) },
                { "float", typeof (IronPythonGeneratorsString.FloatIronPythonGenerator) },
                { "real", typeof (IronPythonGeneratorsString.RealIronPythonGenerator) },
                { "money", typeof (IronPythonGeneratorsString.MoneyIronPythonGenerator) },
                { "smallmoney", typeof (IronPythonGeneratorsString.SmallMoneyIronPythonGenerator) },
                { "date", typeof (IronPythonGeneratorsString.DateIronPythonGenerator) },
                { "smalldatetime", typeof (IronPythonGeneratorsString.DateTimeIronPythonGenerator) },
                { "time", typeof (IronPythonGeneratorsString.TimeIronPythonGenerator) },
                { "datetime", typeof (IronPythonGeneratorsString.DateTimeIronPythonGenerator) },
                { "datetime2", typeof (IronPythonGeneratorsString.DateTimeIronPythonGenerator) },
                { "datetimeoffset", typeof (IronPythonGeneratorsString.DateTimeOffsetIronPythonGenerator) },
                { "timestamp", typeof (IronPythonGeneratorsString.DateTimeIronPythonGenerator) },
                { "decimal", typeof (IronPythonGeneratorsString.DecimalIronPythonGenerator) },
                { "numeric", typeof (IronPythonGeneratorsString.DecimalIronPythonGenerator) },
                { "varchar", typeof (IronPythonGeneratorsString.StringIronPythonGenerator) },
                { "text", typeof (IronPythonGeneratorsString.StringIronPythonGenerator) },
                { "char", typeof (IronPythonGeneratorsString.StringIronPythonGenerator) },
                { "nvarchar", typeof (IronPythonGeneratorsString.StringIronPythonGenerator) },
                { "ntext", typeof (IronPythonGeneratorsString.StringIronPythonGenerator) },
                { "nchar", typeof (IronPythonGeneratorsString.StringIronPythonGenerator) },
                { "xml", typeof (IronPythonGeneratorsString.XmlIronPythonGenerator) },
                { "uniqueidentifier", typeof (IronPythonGeneratorsString.UniqueIdentifierIronPythonGenerator) },
                { "geography", typeof (IronPythonGeneratorsString.GeographyIronPythonGenerator) },
                { "geometry", typeof (IronPythonGeneratorsString.GeometryIronPythonGenerator) },
                { "hierarchyid", typeof (IronPythonGeneratorsString.HierarchyIdIronPythonGenerator) }
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to Directory generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_DIR_MAPPER = new Dictionary<string, Type>()
            {
                { "binary", typeof (VarBinaryDirectoryGenerator) },
                { "varbinary", typeof (VarBinaryDirectoryGenerator) },
                { "image", typeof (ImageDirectoryGenerator) },
                { "varchar", typeof (VarCharDirectoryGenerator) },
                { "text", typeof (VarCharDirectoryGenerator) },
                { "char", typeof (VarCharDirectoryGenerator) },
                { "nvarchar", typeof (VarCharDirectoryGenerator) },
                { "ntext", typeof (VarCharDirectoryGenerator) },
                { "nchar", typeof (VarCharDirectoryGenerator) },
                { "xml", typeof (XmlDirectoryGenerator) },
                { "sql_variant", typeof (SqlVariantDirectoryGenerator) }
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to Comma-Separated-Values (CSV) generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_CSV_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(BigIntCSVGenerator) },
                { "bit", typeof (BitCSVGenerator) },
                { "tinyint", typeof (TinyIntCSVGenerator) },
                { "smallint", typeof (SmallIntCSVGenerator) },
                { "int", typeof (IntCSVGenerator) },
                { "float", typeof (FloatCSVGenerator) },
                { "real", typeof (RealCSVGenerator) },
                { "money", typeof (MoneyCSVGenerator) },
                { "smallmoney", typeof (SmallMoneyCSVGenerator) },
                { "date", typeof (DateTimeCSVGenerator) },
                { "smalldatetime", typeof (DateTimeCSVGenerator) },
                { "time", typeof (TimeCSVGenerator) },
                { "datetime", typeof (DateTimeCSVGenerator) },
                { "datetime2", typeof (DateTimeCSVGenerator) },
                { "datetimeoffset", typeof (DateTimeOffsetCSVGenerator) },
                { "decimal", typeof (DecimalCSVGenerator) },
                { "numeric", typeof (DecimalCSVGenerator) },
                { "binary", typeof (VarBinaryCSVGenerator) },
                { "varbinary", typeof (VarBinaryCSVGenerator) },
                { "image", typeof (ImageCSVGenerator) },
                { "varchar", typeof (VarCharCSVGenerator) },
                { "text", typeof (VarCharCSVGenerator) },
                { "char", typeof (VarCharCSVGenerator) },
                { "nvarchar", typeof (VarCharCSVGenerator) },
                { "ntext", typeof (VarCharCSVGenerator) },
                { "nchar", typeof (VarCharCSVGenerator) },
                { "xml", typeof (XmlCSVGenerator) },
                { "uniqueidentifier", typeof (UniqueIdentifierCSVGenerator) },
                { "geography", typeof (GeographyCSVGenerator) },
                { "geometry", typeof (GeometryCSVGenerator) },
                { "hierarchyid", typeof (HierarchyIdCSVGenerator) },
                { "sql_variant", typeof (SqlVariantCSVGenerator) }
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to Excel workbook generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_EXCEL_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(BigIntExcelGenerator) },
                { "bit", typeof (BitExcelGenerator) },
                { "tinyint", typeof (TinyIntExcelGenerator) },
                { "smallint", typeof (SmallIntExcelGenerator) },
                { "int", typeof (IntExcelGenerator) },
                { "float", typeof (FloatExcelGenerator) },
                { "real", typeof (RealExcelGenerator) },
                { "money", typeof (MoneyExcelGenerator) },
                { "smallmoney", typeof (SmallMoneyExcelGenerator) },
                { "date", typeof (DateTimeExcelGenerator) },
                { "smalldatetime", typeof (DateTimeExcelGenerator) },
                { "time", typeof (TimeExcelGenerator) },
                { "datetime", typeof (DateTimeExcelGenerator) },
                { "datetime2", typeof (DateTimeExcelGenerator) },
                { "datetimeoffset", typeof (DateTimeOffsetExcelGenerator) },
                { "decimal", typeof (DecimalExcelGenerator) },
                { "numeric", typeof (DecimalExcelGenerator) },
                { "binary", typeof (VarBinaryExcelGenerator) },
                { "varbinary", typeof (VarBinaryExcelGenerator) },
                { "varchar", typeof (VarCharExcelGenerator) },
                { "text", typeof (VarCharExcelGenerator) },
                { "char", typeof (VarCharExcelGenerator) },
                { "nvarchar", typeof (VarCharExcelGenerator) },
                { "ntext", typeof (VarCharExcelGenerator) },
                { "nchar", typeof (VarCharExcelGenerator) }
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to JavaScript object notation (JSON) generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_JSON_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(BigIntJsonGenerator) },
                { "bit", typeof (BitJsonGenerator) },
                { "tinyint", typeof (TinyIntJsonGenerator) },
                { "smallint", typeof (SmallIntJsonGenerator) },
                { "int", typeof (IntJsonGenerator) },
                { "float", typeof (FloatJsonGenerator) },
                { "real", typeof (RealJsonGenerator) },
                { "money", typeof (MoneyJsonGenerator) },
                { "smallmoney", typeof (SmallMoneyJsonGenerator) },
                { "date", typeof (DateTimeJsonGenerator) },
                { "smalldatetime", typeof (DateTimeJsonGenerator) },
                { "time", typeof (TimeJsonGenerator) },
                { "datetime", typeof (DateTimeJsonGenerator) },
                { "datetime2", typeof (DateTimeJsonGenerator) },
                { "datetimeoffset", typeof (DateTimeOffsetJsonGenerator) },
                { "decimal", typeof (DecimalJsonGenerator) },
                { "numeric", typeof (DecimalJsonGenerator) },
                { "binary", typeof (VarBinaryJsonGenerator) },
                { "varbinary", typeof (VarBinaryJsonGenerator) },
                { "varchar", typeof (VarCharJsonGenerator) },
                { "text", typeof (VarCharJsonGenerator) },
                { "char", typeof (VarCharJsonGenerator) },
                { "nvarchar", typeof (VarCharJsonGenerator) },
                { "ntext", typeof (VarCharJsonGenerator) },
                { "nchar", typeof (VarCharJsonGenerator) }
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to Extensible Markup Language (XML) generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_XML_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(BigIntXmlGenerator) },
                { "bit", typeof (BitXmlGenerator) },
                { "tinyint", typeof (TinyIntXmlGenerator) },
                { "smallint", typeof (SmallIntXmlGenerator) },
                { "int", typeof (IntXmlGenerator) },
                { "float", typeof (FloatXmlGenerator) },
                { "real", typeof (RealXmlGenerator) },
                { "money", typeof (MoneyXmlGenerator) },
                { "smallmoney", typeof (SmallMoneyXmlGenerator) },
                { "date", typeof (DateTimeXmlGenerator) },
                { "smalldatetime", typeof (DateTimeXmlGenerator) },
                { "time", typeof (TimeXmlGenerator) },
                { "datetime", typeof (DateTimeXmlGenerator) },
                { "datetime2", typeof (DateTimeXmlGenerator) },
                { "datetimeoffset", typeof (DateTimeOffsetXmlGenerator) },
                { "decimal", typeof (DecimalXmlGenerator) },
                { "numeric", typeof (DecimalXmlGenerator) },
                { "binary", typeof (VarBinaryXmlGenerator) },
                { "varbinary", typeof (VarBinaryXmlGenerator) },
                { "varchar", typeof(VarCharXmlGenerator) },
                { "text", typeof (VarCharXmlGenerator) },
                { "char", typeof (VarCharXmlGenerator) },
                { "nvarchar", typeof (VarCharXmlGenerator) },
                { "ntext", typeof (VarCharXmlGenerator) },
                { "nchar", typeof (VarCharXmlGenerator) }
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to TEXT file generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_TEXTFILE_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(BigIntTextFileGenerator) },
                { "bit", typeof (BitTextFileGenerator) },
                { "tinyint", typeof (TinyIntTextFileGenerator) },
                { "smallint", typeof (SmallIntTextFileGenerator) },
                { "int", typeof (IntTextFileGenerator) },
                { "float", typeof (FloatTextFileGenerator) },
                { "real", typeof (RealTextFileGenerator) },
                { "money", typeof (MoneyTextFileGenerator) },
                { "smallmoney", typeof (SmallMoneyTextFileGenerator) },
                { "date", typeof (DateTimeTextFileGenerator) },
                { "smalldatetime", typeof (DateTimeTextFileGenerator) },
                { "time", typeof (TimeTextFileGenerator) },
                { "datetime", typeof (DateTimeTextFileGenerator) },
                { "datetime2", typeof (DateTimeTextFileGenerator) },
                { "datetimeoffset", typeof (DateTimeOffsetTextFileGenerator) },
                { "decimal", typeof (DecimalTextFileGenerator) },
                { "numeric", typeof (DecimalTextFileGenerator) },
                { "binary", typeof (VarBinaryTextFileGenerator) },
                { "varbinary", typeof (VarBinaryTextFileGenerator) },
                { "varchar", typeof (VarCharTextFileGenerator) },
                { "text", typeof (VarCharTextFileGenerator) },
                { "char", typeof (VarCharTextFileGenerator) },
                { "nvarchar", typeof (VarCharTextFileGenerator) },
                { "ntext", typeof (VarCharTextFileGenerator) },
                { "nchar", typeof (VarCharTextFileGenerator) }
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to Query generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_QUERY_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(BigIntQueryGenerator) },
                { "bit", typeof (BitQueryGenerator) },
                { "tinyint", typeof (TinyIntQueryGenerator) },
                { "smallint", typeof (SmallIntQueryGenerator) },
                { "int", typeof (IntQueryGenerator) },
                { "float", typeof (FloatQueryGenerator) },
                { "real", typeof (RealQueryGenerator) },
                { "money", typeof (MoneyQueryGenerator) },
                { "smallmoney", typeof (SmallMoneyQueryGenerator) },
                { "date", typeof (DateTimeQueryGenerator) },
                { "smalldatetime", typeof (DateTimeQueryGenerator) },
                { "time", typeof (TimeQueryGenerator) },
                { "datetime", typeof (DateTimeQueryGenerator) },
                { "datetime2", typeof (DateTimeQueryGenerator) },
                { "datetimeoffset", typeof (DateTimeOffsetQueryGenerator) },
                { "decimal", typeof (DecimalQueryGenerator) },
                { "numeric", typeof (DecimalQueryGenerator) },
                { "binary", typeof (VarBinaryQueryGenerator) },
                { "varbinary", typeof (VarBinaryQueryGenerator) },
                { "image", typeof (ImageQueryGenerator) },
                { "varchar", typeof (VarCharQueryGenerator) },
                { "text", typeof (VarCharQueryGenerator) },
                { "char", typeof (VarCharQueryGenerator) },
                { "nvarchar", typeof (VarCharQueryGenerator) },
                { "ntext", typeof (VarCharQueryGenerator) },
                { "nchar", typeof (VarCharQueryGenerator) },
                { "xml", typeof(XmlQueryGenerator) },
                { "uniqueidentifier", typeof (UniqueIdentifierQueryGenerator) },
                { "geography", typeof (GeographyQueryGenerator) },
                { "geometry", typeof (GeometryQueryGenerator) },
                { "hierarchyid", typeof (HierarchyIdQueryGenerator) },
                { "sql_variant", typeof (SqlVariantQueryGenerator) }
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to Table generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_TABLE_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(BigIntTableGenerator) },
                { "bit", typeof (BitTableGenerator) },
                { "tinyint", typeof (TinyIntTableGenerator) },
                { "smallint", typeof (SmallIntTableGenerator) },
                { "int", typeof (IntTableGenerator) },
                { "float", typeof (FloatTableGenerator) },
                { "real", typeof (RealTableGenerator) },
                { "money", typeof (MoneyTableGenerator) },
                { "smallmoney", typeof (SmallMoneyTableGenerator) },
                { "date", typeof (DateTimeTableGenerator) },
                { "smalldatetime", typeof (DateTimeTableGenerator) },
                { "time", typeof (TimeTableGenerator) },
                { "datetime", typeof (DateTimeTableGenerator) },
                { "datetime2", typeof (DateTimeTableGenerator) },
                { "datetimeoffset", typeof (DateTimeOffsetTableGenerator) },
                { "decimal", typeof (DecimalTableGenerator) },
                { "numeric", typeof (DecimalTableGenerator) },
                { "binary", typeof (VarBinaryTableGenerator) },
                { "varbinary", typeof (VarBinaryTableGenerator) },
                { "image", typeof (ImageTableGenerator) },
                { "varchar", typeof (VarCharTableGenerator) },
                { "text", typeof (VarCharTableGenerator) },
                { "char", typeof (VarCharTableGenerator) },
                { "nvarchar", typeof (VarCharTableGenerator) },
                { "ntext", typeof (VarCharTableGenerator) },
                { "nchar", typeof (VarCharTableGenerator) },
                { "xml", typeof(XmlTableGenerator) },
                { "uniqueidentifier", typeof (UniqueIdentifierTableGenerator) },
                { "geography", typeof (GeographyTableGenerator) },
                { "geometry", typeof (GeometryTableGenerator) },
                { "hierarchyid", typeof (HierarchyIdTableGenerator) },
                { "sql_variant", typeof (SqlVariantTableGenerator) }
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to Incremental generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_INC_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(BigIntIncrementalGenerator) },
                { "bit", typeof (BitIncrementalGenerator) },
                { "tinyint", typeof (TinyIntIncrementalGenerator) },
                { "smallint", typeof (SmallIntIncrementalGenerator) },
                { "int", typeof (IntIncrementalGenerator) },
                { "float", typeof (FloatIncrementalGenerator) },
                { "real", typeof (RealIncrementalGenerator) },
                { "money", typeof (MoneyIncrementalGenerator) },
                { "smallmoney", typeof (SmallMoneyIncrementalGenerator) },
                { "date", typeof (DateIncrementalGenerator) },
                { "smalldatetime", typeof (SmallDateIncrementalGenerator) },
                { "time", typeof (TimeIncrementalGenerator) },
                { "datetime", typeof (DateTimeIncrementalGenerator) },
                { "datetime2", typeof (DateTime2IncrementalGenerator) },
                { "datetimeoffset", typeof (DateTimeOffsetIncrementalGenerator) },
                { "decimal", typeof (DecimalIncrementalGenerator) },
                { "numeric", typeof (NumericIncrementalGenerator) },
                { "binary", typeof (VarBinaryIncrementalGenerator) },
                { "varbinary", typeof (VarBinaryIncrementalGenerator) },
                { "varchar", typeof (VarCharIncrementalGenerator) },
                { "text", typeof (VarCharIncrementalGenerator) },
                { "char", typeof (VarCharIncrementalGenerator) },
                { "nvarchar", typeof (VarCharIncrementalGenerator) },
                { "ntext", typeof (VarCharIncrementalGenerator) },
                { "nchar", typeof (VarCharIncrementalGenerator) },
                { "uniqueidentifier", typeof (UniqueIdentifierIncrementalGenerator) },
                { "geography", typeof (GeographyIncrementalGenerator) },
                { "geometry", typeof (GeometryIncrementalGenerator) },
                { "hierarchyid", typeof (HierarchyIdIncrementalGenerator) }
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to List generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_LIST_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(BigIntListGenerator) },
                { "bit", typeof (BitListGenerator) },
                { "tinyint", typeof (TinyIntListGenerator) },
                { "smallint", typeof (SmallIntListGenerator) },
                { "int", typeof (IntListGenerator) },
                { "float", typeof (FloatListGenerator) },
                { "real", typeof (RealListGenerator) },
                { "money", typeof (MoneyListGenerator) },
                { "smallmoney", typeof (SmallMoneyListGenerator) },
                { "date", typeof (DateTimeListGenerator) },
                { "smalldatetime", typeof (DateTimeListGenerator) },
                { "time", typeof (TimeListGenerator) },
                { "datetime", typeof (DateTimeListGenerator) },
                { "datetime2", typeof (DateTimeListGenerator) },
                { "datetimeoffset", typeof (DateTimeOffsetListGenerator) },
                { "decimal", typeof (DecimalListGenerator) },
                { "numeric", typeof (DecimalListGenerator) },
                { "binary", typeof (VarBinaryListGenerator) },
                { "varbinary", typeof (VarBinaryListGenerator) },
                { "image", typeof (ImageListGenerator) },
                { "varchar", typeof(VarCharListGenerator) },
                { "text", typeof (VarCharListGenerator) },
                { "char", typeof (VarCharListGenerator) },
                { "nvarchar", typeof (VarCharListGenerator) },
                { "ntext", typeof (VarCharListGenerator) },
                { "nchar", typeof (VarCharListGenerator) },
                { "xml", typeof(XmlListGenerator) },
                { "uniqueidentifier", typeof (UniqueIdentifierListGenerator) },
                { "geography", typeof (GeographyListGenerator) },
                { "geometry", typeof (GeometryListGenerator) },
                { "hierarchyid", typeof (HierarchyIdListGenerator) },
                { "sql_variant", typeof (SqlVariantListGenerator) }
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to WeightedRegexList generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_LIST_REGEX_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(BigIntWeightedRegexListGenerator) },
                { "bit", typeof (BitWeightedRegexListGenerator) },
                { "tinyint", typeof (TinyIntWeightedRegexListGenerator) },
                { "smallint", typeof (SmallIntWeightedRegexListGenerator) },
                { "int", typeof (IntWeightedRegexListGenerator) },
                { "float", typeof (FloatWeightedRegexListGenerator) },
                { "real", typeof (RealWeightedRegexListGenerator) },
                { "money", typeof (MoneyWeightedRegexListGenerator) },
                { "smallmoney", typeof (SmallMoneyWeightedRegexListGenerator) },
                { "date", typeof (DateTimeWeightedRegexListGenerator) },
                { "smalldatetime", typeof (DateTimeWeightedRegexListGenerator) },
                { "time", typeof (TimeWeightedRegexListGenerator) },
                { "datetime", typeof (DateTimeWeightedRegexListGenerator) },
                { "datetime2", typeof (DateTimeWeightedRegexListGenerator) },
                { "datetimeoffset", typeof (DateTimeOffsetWeightedRegexListGenerator) },
                { "decimal", typeof (DecimalWeightedRegexListGenerator) },
                { "numeric", typeof (DecimalWeightedRegexListGenerator) },
                { "binary", typeof (VarBinaryWeightedRegexListGenerator) },
                { "varbinary", typeof (VarBinaryWeightedRegexListGenerator) },
                { "image", typeof (ImageWeightedRegexListGenerator) },
                { "varchar", typeof(VarCharWeightedRegexList) },
                { "text", typeof (VarCharWeightedRegexList) },
                { "char", typeof (VarCharWeightedRegexList) },
                { "nvarchar", typeof (VarCharWeightedRegexList) },
                { "ntext", typeof (VarCharWeightedRegexList) },
                { "nchar", typeof (VarCharWeightedRegexList) },
                { "xml", typeof (XmlWeightedRegexListGenerator) },
                { "uniqueidentifier", typeof (UniqueIdentifierWeightedRegexListGenerator) },
                { "geography", typeof (GeographyWeightedRegexLIstGenerator) },
                { "geometry", typeof (GeometryWeightedRegexListGenerator) },
                { "hierarchyid", typeof (HierarchyWeightedRegexListGenerator) },
                { "sql_variant", typeof (SqlVariantWeightedRegexListGenerator) }
            };

        /// <summary>
        /// Mapper that maps SQL Server data types to RangedList generator classes
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_RANGED_LIST_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(RangedListGeneratorsNumeric.BigIntRangedListGenerator) },
                { "tinyint", typeof (RangedListGeneratorsNumeric.TinyIntRangedListGenerator) },
                { "smallint", typeof (RangedListGeneratorsNumeric.SmallIntRangedListGenerator) },
                { "int", typeof (RangedListGeneratorsNumeric.IntRangedListGenerator) },
                { "float", typeof (RangedListGeneratorsNumeric.FloatRangedListGenerator) },
                { "real", typeof (RangedListGeneratorsNumeric.RealRangedListGenerator) },
                { "money", typeof (RangedListGeneratorsNumeric.MoneyRangedListGenerator) },
                { "smallmoney", typeof (RangedListGeneratorsNumeric.SmallMoneyRangedListGenerator) },
                { "decimal", typeof (RangedListGeneratorsNumeric.DecimalRangedListGenerator) },
                { "numeric", typeof (RangedListGeneratorsNumeric.DecimalRangedListGenerator) }
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to Regular expression generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_REGEXP_MAPPER = new Dictionary<string, Type>()
            {
                { "bigint", typeof(BigIntRegExpGenerator) },
                { "bit", typeof (BitRegExpGenerator) },
                { "tinyint", typeof (TinyIntRegExpGenerator) },
                { "smallint", typeof (SmallIntRegExpGenerator) },
                { "int", typeof (IntRegExpGenerator) },
                { "float", typeof (FloatRegExpGenerator) },
                { "real", typeof (RealRegExpGenerator) },
                { "money", typeof (MoneyRegExpGenerator) },
                { "smallmoney", typeof (SmallMoneyRegExpGenerator) },
                { "date", typeof (DateTimeRegExpGenerator) },
                { "smalldatetime", typeof (DateTimeRegExpGenerator) },
                { "time", typeof (TimeRegExpGenerator) },
                { "datetime", typeof (DateTimeRegExpGenerator) },
                { "datetime2", typeof (DateTimeRegExpGenerator) },
                { "datetimeoffset", typeof (DateTimeOffsetRegExpGenerator) },
                { "decimal", typeof (DecimalRegExpGenerator) },
                { "numeric", typeof (DecimalRegExpGenerator) },
                { "binary", typeof (VarBinaryRegExpGenerator) },
                { "varbinary", typeof (VarBinaryRegExpGenerator) },
                { "image", typeof (ImageRegExpGenerator) },
                { "varchar", typeof(VarCharRegExpGenerator) },
                { "text", typeof (VarCharRegExpGenerator) },
                { "char", typeof (VarCharRegExpGenerator) },
                { "nvarchar", typeof (VarCharRegExpGenerator) },
                { "ntext", typeof (VarCharRegExpGenerator) },
                { "nchar", typeof (VarCharRegExpGenerator) },
                { "xml", typeof (XmlRegExpGenerator) },
                { "uniqueidentifier", typeof (UniqueIdentifierRegExpGenerator) },
                { "geography", typeof (GeographyRegExpGenerator) },
                { "geometry", typeof (GeometryRegExpGenerator) },
                { "hierarchyid", typeof (HierarchyIdRegExpGenerator) },
                { "sql_variant", typeof (SqlVariantRegExpGenerator) }
            };

        /// <summary>
        /// Mapper that maps SQL Server data types to Cross column generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_CROSS_MAPPER = new Dictionary<string, Type>()
            {
                { "bit", typeof (CrossColumnGenerator) },
                { "bigint", typeof(CrossColumnGenerator) },
                { "tinyint", typeof (CrossColumnGenerator) },
                { "smallint", typeof (CrossColumnGenerator) },
                { "int", typeof (CrossColumnGenerator) },
                { "float", typeof (CrossColumnGenerator) },
                { "real", typeof (CrossColumnGenerator) },
                { "money", typeof (CrossColumnGenerator) },
                { "smallmoney", typeof (CrossColumnGenerator) },
                { "date", typeof (CrossColumnGenerator) },
                { "smalldatetime", typeof (CrossColumnGenerator) },
                { "datetime", typeof (CrossColumnGenerator) },
                { "datetime2", typeof (CrossColumnGenerator) },
                { "decimal", typeof (CrossColumnGenerator) },
                { "numeric", typeof (CrossColumnGenerator) },
                { "varchar", typeof(CrossColumnGenerator) },
                { "text", typeof (CrossColumnGenerator) },
                { "char", typeof (CrossColumnGenerator) },
                { "nvarchar", typeof (CrossColumnGenerator) },
                { "ntext", typeof (CrossColumnGenerator) },
                { "nchar", typeof (CrossColumnGenerator) }
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to Text generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_TEXT_MAPPER = new Dictionary<string, Type>()
            {
                { "varchar", typeof(VarCharTextGenerator) },
                { "text", typeof (VarCharTextGenerator) },
                { "char", typeof (VarCharTextGenerator) },
                { "nvarchar", typeof (VarCharTextGenerator) },
                { "ntext", typeof (VarCharTextGenerator) },
                { "nchar", typeof (VarCharTextGenerator) },
            };

        /// <summary>
        /// Mapper that maps all SQL Server data types to Manual foreign key generator class
        /// </summary>
        private static readonly Dictionary<string, Type> TYPE_TO_MANUAL_FK_MAPPER = new Dictionary<string, Type>()
        {
            { "bigint", typeof(CheckForeignKeyGenerator) },
            { "bit", typeof (CheckForeignKeyGenerator) },
            { "tinyint", typeof (CheckForeignKeyGenerator) },
            { "smallint", typeof (CheckForeignKeyGenerator) },
            { "int", typeof (CheckForeignKeyGenerator) },
            { "float", typeof (CheckForeignKeyGenerator) },
            { "real", typeof (CheckForeignKeyGenerator) },
            { "money", typeof (CheckForeignKeyGenerator) },
            { "smallmoney", typeof (CheckForeignKeyGenerator) },
            { "date", typeof (CheckForeignKeyGenerator) },
            { "smalldatetime", typeof (CheckForeignKeyGenerator) },
            { "time", typeof (CheckForeignKeyGenerator) },
            { "datetime", typeof (CheckForeignKeyGenerator) },
            { "datetime2", typeof (CheckForeignKeyGenerator) },
            { "datetimeoffset", typeof (CheckForeignKeyGenerator) },
            { "timestamp", typeof (CheckForeignKeyGenerator) },
            { "decimal", typeof (CheckForeignKeyGenerator) },
            { "numeric", typeof (CheckForeignKeyGenerator) },
            { "binary", typeof (CheckForeignKeyGenerator) },
            { "varbinary", typeof (CheckForeignKeyGenerator) },
            { "image", typeof (CheckForeignKeyGenerator) },
            { "varchar", typeof (CheckForeignKeyGenerator) },
            { "text", typeof (CheckForeignKeyGenerator) },
            { "char", typeof (CheckForeignKeyGenerator) },
            { "nvarchar", typeof (CheckForeignKeyGenerator) },
            { "ntext", typeof (CheckForeignKeyGenerator) },
            { "nchar", typeof (CheckForeignKeyGenerator) },
            { "xml", typeof (CheckForeignKeyGenerator) },
            { "uniqueidentifier", typeof (CheckForeignKeyGenerator) },
            { "geography", typeof (CheckForeignKeyGenerator) },
            { "geometry", typeof (CheckForeignKeyGenerator) },
            { "hierarchyid", typeof (CheckForeignKeyGenerator) },
            { "sql_variant", typeof (CheckForeignKeyGenerator) }
        };

        #endregion

        #region fields 

        /// <summary>
        /// Because it is static, one Table reference is shared by the whole class and every
        /// instance of it. It starts as null, so any code that reads it must handle null until
        /// something assigns it.
        /// </summary>
        private static Table table = null;

        #endregion
    }
}
