// Stand-in for UnityEngine.Scripting (engine is absent): the namespace is imported by two scripts; nothing is stripped here.
using System;

namespace UnityEngine.Scripting
{
    public class PreserveAttribute : Attribute { }
}
