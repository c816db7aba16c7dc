// Stand-in for AOT.MonoPInvokeCallbackAttribute (marks static methods called back from native code under AOT builds): a marker, nothing more.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
