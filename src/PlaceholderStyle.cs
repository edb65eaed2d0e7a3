using System;

namespace MonoTouch.Design
{
    /// <summary>
    /// Bits combine. Default is zero, so HasFlag(Default) is true for every value. The last three
    /// members are presets, e.g. TableView = CenterSuperview | Inset = 0x08 | 0x02 = 0x0A.
    /// </summary>
    [Flags]
    public enum PlaceholderStyle
    {
        /// <summary>
        /// Used to select the default placeholder.
        /// </summary>
        Default = 0x00,

        /// <summary>
        /// Placeholder used to report errors on design-time.
        /// </summary>
        Error = 0x01,

        /// <summary>
        /// Slighly reduces the size of the placeholder.
        /// Only used together with View-related placeholder styles.
        /// </summary>
        Inset = 0x02,

        /// <summary>
        /// Use a placeholder that is displayed in the center of the view.
        /// </summary>
        CenterView = 0x04,

        /// <summary>
        /// Use a placeholder that is displayed in the center of the superview.
        /// </summary>
        CenterSuperview = 0x08,

        /// <summary>
        /// Use a placeholder that is displayed in the center of the view controller.
        /// </summary>
        CenterViewController = 0x10,

        /// <summary>
        /// Use the default settings for regular views.
        /// </summary>
        View = CenterView,

        /// <summary>
        /// Use the default settings for table views.
        /// </summary>
        TableView = CenterSuperview | Inset,

        /// <summary>
        /// Use the default settings for view controllers.
        /// </summary>
        ViewController = CenterViewController,
    }
}
