using System;

namespace GalbeLix.DNC.UI.Annotations
{
    /// <summary>
    ///     Defines a condition for Contract Clause.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once UnusedMember.Global
    public enum AssertionConditionType
    {
        /// <summary>
        ///     Marked parameter should be evaluated to true.
        /// </summary>
        IS_TRUE = 0,

        /// <summary>
        ///     Marked parameter should be evaluated to false.
        /// </summary>
        IS_FALSE = 1,

        /// <summary>
        ///     Marked parameter should be evaluated to null value.
        /// </summary>
        IS_NULL = 2,

        /// <summary>
        ///     Marked parameter should be evaluated to not null value.
        /// </summary>
        IS_NOT_NULL = 3
    }

    /// <summary>
    ///     Indicates the type of parameter usage supported by the framework.
    /// </summary>
    /// <remarks>
    ///     Used to specify how method, constructor and <c>delegate</c> parameters are being used.
    /// </remarks>
    // ReSharper disable once InconsistentNaming
    [Flags]
    // ReSharper disable once UnusedType.Global
    public enum CollectionAccessType
    {
        /// <summary>
        ///     Method does not use or modify content of the collection.
        /// </summary>
        None = 0,

        /// <summary>
        ///     Method only reads content of the collection but does not modify it.
        /// </summary>
        Read = 1,

        /// <summary>
        ///     Method can change content of the collection but does not add new elements.
        /// </summary>
        ModifyExistingContent = 2,

        /// <summary>
        ///     Method can add new elements to the collection.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4
    }

    /// <summary>
    ///     Allows specifying a usage context when a member must be flagged as used (by default, it's not a case).
    // ReSharper disable once InconsistentNaming
    /// </summary>
    [Flags]
    // ReSharper disable once UnusedType.Global
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        ///     Means only usage explicit enough to be reviewed and ensured it's a correct usage is flagged as used
        ///     (assignment is not enough to detect this case).
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>
        ///     Only entity marked with attribute considered used.
        /// </summary>
        Access = 1,

        /// <summary>
        ///     Indicates implicit assignment to a member.
        /// </summary>
        Assign = 2,

        /// <summary>
        ///     Indicates implicit instantiation of a type with fixed constructor signature.
        ///     That means any unused constructor parameters won't be reported as such.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        ///     Indicates implicit instantiation of a type.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8
    }

    /// <summary>
    ///     Specify what is considered to be used implicitly when marked with <see cref="ImplicitUseKindFlags.Access" /> or
    ///     <see cref="ImplicitUseKindFlags.Assign" />.
    // ReSharper disable once InconsistentNaming
    /// </summary>
    [Flags]
    // ReSharper disable once UnusedType.Global
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        ///     Entity marked with attribute is considered used.
        /// </summary>
        Default = Itself,

        /// <summary>
        ///     Entity marked with attribute is considered used.
        /// </summary>
        Itself = 1,

        /// <summary>
        ///     Members of entity marked with attribute are considered used.
        /// </summary>
        Members = 2,

        /// <summary>
        ///     Entity marked with attribute and all its members considered used.
        /// </summary>
        WithMembers = Itself | Members
    }
}
