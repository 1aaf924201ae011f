/*
 * Holds the package and command-set identifiers as string constants usable in attributes, plus the
 * command set as a Guid.
 */
using System;

namespace SelsaRen.IxvaVel_Package
{
    static class GuidList
    {
        public const string guidIxvaVel_PackagePkgString = "328da9c0-ac88-4a08-bbe3-926018464310";
        public const string guidIxvaVel_PackageCmdSetString = "ba2be91a-5111-48c3-800f-11fe16627c5c";
        /// <summary>
        /// Built from the string constant above, so both forms always name the same command set.
        /// </summary>
        public static readonly Guid guidIxvaVel_PackageCmdSet = new Guid(guidIxvaVel_PackageCmdSetString);
    };
}
