// Stand-in for the Unity engine's package Unity.Burst.
// src/ only imports the namespace; the attribute marks code for the Burst compiler and does nothing here.
using System;

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public sealed class BurstCompileAttribute : Attribute { }
}
