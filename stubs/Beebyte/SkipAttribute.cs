// Stand-in for the Beebyte obfuscator's attributes: markers with no effect outside obfuscation.
using System;

namespace Beebyte.Obfuscator
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class SkipAttribute : Attribute
    {
    }
}
