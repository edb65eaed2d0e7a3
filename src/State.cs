/*
 * Holds one control state's titles, colors and images for a UIButton, so that a button's per-state
 * appearance can be captured and reapplied. FromButton reads these values for one state, or lazily
 * for each state in ButtonStates. ApplyTo writes back only the values that are set, each under the
 * stored control state.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Foundation;
using UIKit;

namespace MonoTouch.Design
{
    public class State
    {
        /// <summary>
        /// The states captured by the one-argument FromButton, in this order; combined states such
        /// as highlighted and selected together are not included.
        /// </summary>
        public static readonly UIControlState[] ButtonStates = { UIControlState.Normal, UIControlState.Highlighted, UIControlState.Selected, UIControlState.Disabled };

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        UIControlState controlState;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        NSAttributedString attributedTitle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string title;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        UIColor titleColor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        UIColor titleShadowColor;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        UIImage image;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        UIImage backgroundImage;

        public UIControlState ControlState { get { return controlState; } set { controlState = value; } }

        public NSAttributedString AttributedTitle { get { return attributedTitle; } set { attributedTitle = value; } }

        public string Title { get { return title; } set { title = value; } }

        public UIColor TitleColor { get { return titleColor; } set { titleColor = value; } }

        public UIColor TitleShadowColor { get { return titleShadowColor; } set { titleShadowColor = value; } }

        public UIImage Image { get { return image; } set { image = value; } }

        public UIImage BackgroundImage { get { return backgroundImage; } set { backgroundImage = value; } }

        public void ApplyTo(UIButton btn)
        {
            // Null properties are skipped, so a partly filled State leaves the button's existing
            // settings for that state in place rather than clearing them.
            if (AttributedTitle != null)
                btn.SetAttributedTitle(AttributedTitle, ControlState);
            // When both AttributedTitle and Title are set, both calls are made, the attributed
            // title first.
            if (Title != null)
                btn.SetTitle(Title, ControlState);
            if (TitleColor != null)
                btn.SetTitleColor(TitleColor, ControlState);
            if (TitleShadowColor != null)
                btn.SetTitleShadowColor(TitleShadowColor, ControlState);
            if (Image != null)
                btn.SetImage(Image, ControlState);
            if (BackgroundImage != null)
                btn.SetBackgroundImage(BackgroundImage, ControlState);
        }

        public static State FromButton(UIButton btn, UIControlState state)
        {
            // AttributedTitle is left null here, so applying a captured State sets only the plain
            // title.
            return new State
            {
                ControlState = state,
                Title = btn.Title(state),
                TitleColor = btn.TitleColor(state),
                TitleShadowColor = btn.TitleShadowColor(state),
                Image = btn.ImageForState(state),
                BackgroundImage = btn.BackgroundImageForState(state)
            };
        }

        public static IEnumerable<State> FromButton(UIButton btn)
        {
            // Select is lazy: the button is read each time the result is enumerated, so the values
            // reflect the button at that moment rather than at this call.
            return ButtonStates.Select(state => FromButton(btn, state));
        }
    }
}
