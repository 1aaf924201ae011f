using System;

namespace SelsaRen.DataGenerator.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Value 7, i.e. Access, Assign and InstantiatedWithFixedConstructorSignature together.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>Only entity marked with attribute considered used.</summary>
        Access = 1,

        /// <summary>Indicates implicit assignment to a member.</summary>
        Assign = 2,

        InstantiatedWithFixedConstructorSignature = 4,

        InstantiatedNoFixedConstructorSignature = 8,
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,

        Itself = 1,
        
        Members = 2,
        
        /// <summary>
        /// Value 3, both bits set.
        /// </summary>
        WithMembers = Itself | Members,
    }

}
