/*
 * Delegate pairs that describe Objective-C method implementations by argument and return shape:
 * each IMP type takes the receiver and selector, and each matching ReplacementMethod type gets the
 * original implementation first so a replacement can call through to it.
 */
using System;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace MonoTouch.Design
{

    public delegate void IMP0(IntPtr id, IntPtr sel);
    public delegate void ReplacementMethod0(IMP0 original, IntPtr id, IntPtr sel);

    public delegate IntPtr IMP1(IntPtr id, IntPtr sel, IntPtr arg1);
    public delegate IntPtr ReplacementMethod1(IMP1 original, IntPtr id, IntPtr sel, IntPtr arg1);

    public delegate void IMP3(IntPtr id, IntPtr sel, IntPtr arg1, IntPtr arg2, IntPtr arg3);
    public delegate void ReplacementMethod3(IMP3 original, IntPtr id, IntPtr sel, IntPtr arg1, IntPtr arg2, IntPtr arg3);

    public delegate CGSize IMP0CGSize(IntPtr id, IntPtr sel);
    public delegate CGSize ReplacementMethod0CGSize(IMP0CGSize original, IntPtr id, IntPtr sel);

}
