/*
 * Declares a marker attribute that applies only to a module and has no members.
 */
using System;

namespace EDJM.NetcodePatcher;

[AttributeUsage(AttributeTargets.Module)]
internal class NetcodePatchedAssemblyAttribute : Attribute
{
}
