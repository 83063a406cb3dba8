using System;
using System.Linq.Expressions;

namespace TinyIoC
{
    #region Enum types
    /// <summary>
    /// Registration type for AsMultiInstance()
    /// </summary>
    public enum DuplicateImplementationActions
    {
        /// <summary>
        /// Register the implementation, but don't do any checks
        /// </summary>
        RegisterSingle,

        /// <summary>
        /// Register the implementation, checking it can be safely cast to each registered service it supports.
        /// </summary>
        RegisterMultiple,

        /// <summary>
        /// Fail without registering if another implementation is already registered
        /// </summary>
        Fail
    }

    /// <summary>
    /// Registration/resolution action on failure
    /// </summary>
    public enum NamedResolutionFailureActions
    {
        /// <summary>
        /// Attempt to resolve the type using an unnamed registration or creating the instance
        /// </summary>
        AttemptUnnamedResolution,

        /// <summary>
        /// Fail
        /// </summary>
        Fail
    }

    /// <summary>
    /// Attempt an unregistered resolution
    /// </summary>
    public enum UnregisteredResolutionActions
    {
        /// <summary>
        /// Attempt to resolve the unregistered type
        /// </summary>
        /// <remarks>n.b. This checks that the type is itself registered and not abstract</remarks>
        AttemptResolve,

        /// <summary>
        /// Fail
        /// </summary>
        Fail,

        /// <summary>
        /// Generics only.
        /// </summary>
        /// <remarks>n.b. This checks that the type is itself registered and not abstract</remarks>
        GenericsOnly
    }
    #endregion
}
