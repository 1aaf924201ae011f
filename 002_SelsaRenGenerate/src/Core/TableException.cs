/*
 * Carries no data; Violations puts it in row-count warnings only as a tag for finding them again.
 */
using System;

namespace SelsaRen.Generate.Core
{
    internal class TableException : Exception
    {
        public TableException()
        {
        }
    }
}
