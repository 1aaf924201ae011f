/*
 * Database object kinds Table, Column and Database with fixed values 0, 1 and 2.
 */
using SelsaRen.Generate.UI.Enums;
using System;
using System.Reflection;

[Serializable]
[Obfuscation(Exclude = true, ApplyToMembers = true)]
public enum DbObjectsStructure
{
    Table = 0,
    Column = 1,
    Database = 2,
}
