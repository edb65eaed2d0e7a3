/*
 * Maps platform names to device families and decides whether a member is available on a target
 * platform from its availability attributes. The attribute-provider overloads pass their
 * attributes on to the sequence overload, and the host overloads use PlatformInfo.Host as the
 * target, so every check ends in the same loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ObjCRuntime;
using MonoTouch.Design;

namespace TouchUnit.Bindings
{
    public static class PlatformNameExtensions
    {
        /// <summary>
        /// Only tvOS, iOS and watchOS have a family; any other name throws NotSupportedException.
        /// </summary>
        public static DeviceFamily ToDeviceFamily(this PlatformName name)
        {
            DeviceFamily family;
            switch (name)
            {
                case PlatformName.TvOS:
                    family = DeviceFamily.AppleTV;
                    break;
                case PlatformName.iOS:
                    family = DeviceFamily.iPhone;
                    break;
                case PlatformName.WatchOS:
                    family = DeviceFamily.Watch;
                    break;
                default:
                    throw new NotSupportedException($"We don't support {name}");
            }

            return family;
        }
    }

    public static class AvailabilityExtensions
    {
        public static bool IsAvailableOnHostPlatform(this ICustomAttributeProvider attributeProvider)
        {
            return attributeProvider.IsAvailable(PlatformInfo.Host);
        }

        public static bool IsAvailable(this ICustomAttributeProvider attributeProvider, PlatformInfo targetPlatform)
        {
            // Inherited attributes are included, and attributes of other kinds are dropped before
            // the check.
            return attributeProvider.GetCustomAttributes(inherit: true)
                .OfType<AvailabilityBaseAttribute>()
                .IsAvailable(targetPlatform);
        }

        public static bool IsAvailableOnHostPlatform(this IEnumerable<AvailabilityBaseAttribute> attributes)
        {
            return attributes.IsAvailable(PlatformInfo.Host);
        }

        public static bool IsAvailable(this IEnumerable<AvailabilityBaseAttribute> attributes, PlatformInfo targetPlatform)
        {
            // Starts as available, so an empty sequence, or one with no attributes for the target
            // platform, gives true.
            bool isAvailable = true;
            foreach (var attribute in attributes)
            {
                if (attribute.Platform != targetPlatform.Name)
                {
                    continue;
                }
                switch (attribute.AvailabilityKind)
                {
                    case AvailabilityKind.Introduced:
                        if (attribute.Version != null)
                        {
                            // Introduced versions are inclusive: with 9.0 introduced, a 9.0 target
                            // is available and an 8.0 target is not.
                            isAvailable &= targetPlatform.Version >= attribute.Version;
                        }
                        // A default or All architecture sets no limit; otherwise the attribute's
                        // flags must contain the target architecture.
                        if (attribute.Architecture != default && attribute.Architecture != PlatformArchitecture.All)
                        {
                            isAvailable &= attribute.Architecture.HasFlag(targetPlatform.Architecture);
                        }
                        break;
                    case AvailabilityKind.Deprecated:
                    case AvailabilityKind.Obsoleted:
                        if (attribute.Version != null)
                        {
                            // Deprecated and obsoleted versions are exclusive: with 10.0
                            // deprecated, a 10.0 target is unavailable and a 9.3 target is
                            // available.
                            isAvailable &= targetPlatform.Version < attribute.Version;
                        }
                        break;
                    case AvailabilityKind.Unavailable:
                        isAvailable = false;
                        break;
                }

                // Results are combined with AND, so a later attribute cannot restore availability
                // and the loop stops at the first failure.
                if (!isAvailable)
                    return false;
            }

            return isAvailable;
        }
    }
}
