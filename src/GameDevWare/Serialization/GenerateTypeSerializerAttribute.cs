/*
 * Member-less marker attribute for classes and structs; derived types do not inherit it.
 */
using System;

namespace GameDevWare.Serialization
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public class GenerateTypeSerializerAttribute : Attribute {}
}
