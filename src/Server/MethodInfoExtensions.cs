using System;
using System.Reflection;

namespace MonoTouch.Design.Server
{
    public static class MethodInfoExtensions
    {
        /// <summary>
        /// True only when the type itself or a base below NSObject overrides the parameterless
        /// AwakeFromNib.
        /// </summary>
        public static bool OverridesAwakeFromNib (this Type type)
        {
            var nsObjectMethod = typeof (Foundation.NSObject).GetMethod ("AwakeFromNib", Type.EmptyTypes);
            var typeMethod = type.GetMethod ("AwakeFromNib", Type.EmptyTypes);
            return typeMethod != null && typeMethod.IsOverrideOf (nsObjectMethod); 
        }

        static bool IsOverrideOf (this MethodInfo method, MethodInfo baseMethod)
        {
            // NSObject's own method, also when inherited, has itself as base definition, so it is
            // excluded by its declaring type to mean an override only.
            return method.DeclaringType != baseMethod.DeclaringType && method.GetBaseDefinition () == baseMethod;
        }
    }
}
