using System;
using System.Runtime.CompilerServices;

namespace Microsoft.CodeAnalysis
{
#pragma warning disable CS0436
    /// <summary>
    /// Declared here so the library builds without the runtime supplying this type; CS0436 is
    /// silenced because the same name may also come from a referenced assembly.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute { }
#pragma warning restore CS0436
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// State if the property is unmanaged type (i.e. a blittable type).
    /// <b>NOTE:</b> This will never be present on (what will be) inputted code, it is
    /// injected by the compiler.
    /// </summary>
#pragma warning disable CS0436
    internal sealed class IsUnmanagedAttribute : Attribute
#pragma warning restore CS0436
    {
    }

    /// <summary>
    /// Used to figure out the nullability of tokens and types.
    /// <b>NOTE:</b> This will never be present on (what will be) inputted code, it is
    /// injected by the compiler.
    /// </summary>
    [
        AttributeUsage(
            AttributeTargets.GenericParameter
                | AttributeTargets.Parameter
                | AttributeTargets.Property
                | AttributeTargets.ReturnValue
                | AttributeTargets.Field
                | AttributeTargets.Event
                | AttributeTargets.Class,
            AllowMultiple = false,
            Inherited = false
        )
    ]
#pragma warning disable CS0436
    internal sealed partial class NullableAttribute : Attribute
#pragma warning restore CS0436
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte flag)
        {
            // A single byte is wrapped as a one-element array so readers always get NullableFlags
            // as an array, whether one flag covers the whole type or there is one flag per part.
            NullableFlags = new[] { flag };
        }

        /// <summary>
        /// Takes one flag per part of a constructed type, in order, e.g. a generic type with one
        /// type argument gives two entries: the outer type, then its argument.
        /// </summary>
        public NullableAttribute(byte[] flags)
        {
            NullableFlags = flags;
        }
    }

    /// <summary>
    /// Used to figure out the nullability of code, in this instance context (i.e. classes).
    /// <b>NOTE:</b> This will never be present on (what will be) inputted code, it is
    /// injected by the compiler.
    /// </summary>
    [
        AttributeUsage(
            AttributeTargets.Class |
            AttributeTargets.Struct |
            AttributeTargets.Interface |
            AttributeTargets.Delegate |
            AttributeTargets.Method,
            AllowMultiple = false,
            Inherited = false
        )
    ]
#pragma warning disable CS0436
    internal sealed partial class NullableContextAttribute : Attribute
#pragma warning restore CS0436
    {
        public readonly byte Flag;

        /// <summary>
        /// Stores one byte as the nullable context for members declared inside the annotated type
        /// or method; those members then need no NullableAttribute of their own when they match
        /// this context.
        /// </summary>
        public NullableContextAttribute(byte flag)
        {
            Flag = flag;
        }
    }
    
    /// <summary>
    /// Used to figure out which types are native-sized integers.
    /// <b>NOTE:</b> This will never be present on (what will be) inputted code, it is
    /// injected by the compiler.
    /// </summary>
    [
        AttributeUsage(
            AttributeTargets.GenericParameter
            | AttributeTargets.Parameter
            | AttributeTargets.Property
            | AttributeTargets.ReturnValue
            | AttributeTargets.Field
            | AttributeTargets.Event
            | AttributeTargets.Class,
            AllowMultiple = false,
            Inherited = false
                )
    ]
#pragma warning disable CS0436
    internal sealed partial class NativeIntegerAttribute : Attribute
#pragma warning restore CS0436
    {
        public readonly bool[] TransformFlags;

        public NativeIntegerAttribute()
        {
            // A single true marks the annotated type as native-sized; the array shape matches how
            // NullableFlags is stored.
            TransformFlags = new[] { true };
        }

        /// <summary>
        /// Takes one flag per part of a constructed type, in order, as NullableFlags does.
        /// </summary>
        public NativeIntegerAttribute(bool[] flags)
        {
            TransformFlags = flags;
        }
    }
}
