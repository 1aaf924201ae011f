/*
 * Names two list columns, Item as 0 and Delete as 1.
 */
using SelsaRen.Generate.UI.Enums;

public enum FromListColumns
{
    Item = 0,
    Delete = 1
}
