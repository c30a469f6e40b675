/*
 * Declares a module-level marker attribute with no members or behavior.
 */
using System;

namespace NorreRel.NetcodePatcher
{
    [AttributeUsage(AttributeTargets.Module)]
    class NetcodePatchedAssemblyAttribute : Attribute
    {}
}
