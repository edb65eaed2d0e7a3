/*
 * Turns one line of constraint-conflict log output into a ConflictingConstraint: the constraint's
 * class name, its hex handle and the handles of the views its description mentions. ParseLine
 * drives a hand-written recursive-descent reader that consumes a TextReader one character at a
 * time. It picks the autoresizing-mask, visual-format or equation form by peeking ahead. Any
 * unexpected character or early end of input throws ParseException. The token readers share a
 * per-thread StringBuilder, and IsConstraintEngineOutputLog checks a whole log before lines are
 * parsed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Text;

namespace MonoTouch.Design.Server
{
    public static class ConstraintEngineOutputParser
    {
        public class ParseException : ApplicationException
        {
            public ParseException (string message)
                : base (message)
            {
            }
        }
        
        static void ParseFail (string message)
        {
            throw new ParseException (message);
        }
        
        static void ParseAssert (bool condition, string message = "Assert failed")
        {
            if (!condition)
                ParseFail (message);
        }
        
        /// <summary>
        /// Each thread gets its own builder, created lazily by ObtainBuilder. Because ObtainBuilder
        /// clears it, a caller must copy the text out with ToString before any further call that
        /// obtains it.
        /// </summary>
        [ThreadStatic]
        static StringBuilder sb;
        
        /// <summary>
        /// Expects the whole line inside angle brackets, with nothing between the expression and
        /// '&gt;'. Example: &lt;NSLayoutConstraint:0x7f8 V:|-(20)-[UIView:0x7f9]   (Names:
        /// '|':UIWindow:0x7fa )&gt; gives type Layout, handle 0x7f8 and hints [0x7fa, 0x7f9].
        /// </summary>
        public static ConflictingConstraint ParseLine (TextReader reader)
        {
            ParseAssert (ReadChar (reader) == '<', "Line should begin with '<'");
            
            var description = ParseObjectDescription (reader);
            var cc = new ConflictingConstraint (description.Item2, description.Item1);
            switch (cc.ConstraintType) {
            case ConflictingConstraint.Type.AutoresizingMask:
                cc.HintViewIds = ParseAutoresizingMaskConstraint (reader);
                break;
            case ConflictingConstraint.Type.Layout:
                cc.HintViewIds = ParseLayoutConstraint (reader);
                break;
            // Unknown constraint classes are still read as a layout expression so that the closing
            // '>' check sees the right position. Their view handles are discarded and HintViewIds
            // stays empty.
            default:
                ParseLayoutConstraint (reader);
                break;
            }
            
            ParseAssert (ReadChar (reader) == '>', "Line should end with '>'");
            
            return cc;
        }
        
        /// <summary>
        /// Reads two masks such as h=--&amp; v=-&amp;-, then the expression that follows. Only that
        /// expression's view handles are returned.
        /// </summary>
        static long[] ParseAutoresizingMaskConstraint (TextReader reader)
        {
            CleanWhiteSpace (reader);
            ParseAutoresizingMaskDefinition (reader);
            CleanWhiteSpace (reader);
            ParseAutoresizingMaskDefinition (reader);
            CleanWhiteSpace (reader);
            return ParseLayoutExpression (reader);
        }
        
        /// <summary>
        /// Accepts 'h' or 'v', then '=', then exactly three characters, each '-' or '&amp;'.
        /// </summary>
        static void ParseAutoresizingMaskDefinition (TextReader reader)
        {
            var d = ReadChar (reader);
            ParseAssert (d == 'h' || d == 'v');
            ParseAssert (ReadChar (reader) == '=');
            for (int i = 0; i < 3; i++) {
                d = ReadChar (reader);
                ParseAssert (d == '-' || d == '&');
            }
        }
        
        static long[] ParseLayoutConstraint (TextReader reader)
        {
            CleanWhiteSpace (reader);
            return ParseLayoutExpression (reader);
        }
        
        /// <summary>
        /// A leading 'V' or 'H' selects the visual-format form. Anything else is taken as the start
        /// of an object description such as UIView:0x2.width.
        /// </summary>
        static long[] ParseLayoutExpression (TextReader reader)
        {
            var start = PeekChar (reader);
            if (start == 'V' || start == 'H')
                return ParseLayoutAxisExpression (reader);
            else
                return ParseLayoutEquationExpression (reader);
        }
        
        /// <summary>
        /// Handles two shapes. A single sized view, H:[UIView:0x2(30)], gives [0x2]. A spacing
        /// between two ends, each a bracketed view or '|', gives both handles. A '|' end is
        /// resolved from the trailing (Names: '|':...) clause, which keeps the written
        /// left-to-right order.
        /// </summary>
        static long[] ParseLayoutAxisExpression (TextReader reader)
        {
            var c = ReadChar (reader);
            ParseAssert (c == 'V' || c == 'H');
            ParseAssert (ReadChar (reader) == ':');
            
            Tuple<long, string> firstItem = null, secondItem = null;
            if (PeekChar (reader) != '|') {
                ParseAssert (ReadChar (reader) == '[');
                firstItem = ParseObjectDescription (reader);
                if (PeekChar (reader) == '(') {
                    ParseAssert (ReadChar (reader) == '(');
                    ParseNumber (reader);
                    ParseAssert (ReadChar (reader) == ')');
                    ParseAssert (ReadChar (reader) == ']');
                    return new long[] {
                        firstItem.Item1,
                    };
                } else
                    ParseAssert (ReadChar (reader) == ']');
            } else
                ParseAssert (ReadChar (reader) == '|');
            
            ParseAssert (ReadChar (reader) == '-');
            ParseAssert (ReadChar (reader) == '(', "Assert failed");
            // The spacing may be a plain number or a system space written as NSSpace(8).
            if (PeekChar (reader) == 'N') {
                foreach (char d in "NSSpace") {
                    ParseAssert (ReadChar (reader) == d);
                }
                ParseAssert (ReadChar (reader) == '(', "Assert failed");
                ParseNumber (reader);
                ParseAssert (ReadChar (reader) == ')');
            } else
                ParseNumber (reader);
            ParseAssert (ReadChar (reader) == ')');
            ParseAssert (ReadChar (reader) == '-');
            
            if (PeekChar (reader) != '|') {
                ParseAssert (ReadChar (reader) == '[');
                secondItem = ParseObjectDescription (reader);
                ParseAssert (ReadChar (reader) == ']');
            } else
                ParseAssert (ReadChar (reader) == '|');
            
            // The names clause is read only when one end was '|', and its single object fills the
            // missing end.
            if (firstItem == null || secondItem == null) {
                CleanWhiteSpace (reader);
                foreach (char d in "(Names: '|':") {
                    ParseAssert (ReadChar (reader) == d, "Didn't find: " + d);
                }
                var superviewItem = ParseObjectDescription (reader);
                if (firstItem == null)
                    firstItem = superviewItem;
                else if (secondItem == null)
                    secondItem = superviewItem;
                CleanWhiteSpace (reader);
                ParseAssert (ReadChar (reader) == ')');
            }
            
            return new long[] {
                firstItem.Item1,
                secondItem.Item1,
            };
        }
        
        /// <summary>
        /// ParseObjectMember stops as soon as the characters read so far spell one of these names.
        /// </summary>
        static readonly HashSet<string> equationMembers = new HashSet<string> { "top", "bottom", "left", "right", "width", "height", "baseline", "midY", "midX", "leading", "trailing" };
        static readonly HashSet<char> equationOperators = new HashSet<char> { '<', '=', '>' };
        /// <summary>
        /// Sign, decimal point and multiplication sign are included so values such as "-8", "+0.5"
        /// or "* 0.5" are read as one number.
        /// </summary>
        static readonly HashSet<char> numberElements = new HashSet<char> { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '+', '-', '.', '*' };
        
        /// <summary>
        /// Reads item.member and an operator of one or two characters such as = or &lt;=. Then
        /// comes either a constant (UIView:0x2.width == 100 gives [0x2]) or a second item.member
        /// with an optional trailing term (UIView:0x2.width == UIView:0x3.width + 10 gives [0x2,
        /// 0x3]).
        /// </summary>
        static long[] ParseLayoutEquationExpression (TextReader reader)
        {
            var firstItem = ParseObjectDescription (reader);
            ParseObjectMember (reader);
            CleanWhiteSpace (reader);
            ParseAssert (equationOperators.Contains (ReadChar (reader)));
            if (equationOperators.Contains (PeekChar (reader)))
                ReadChar (reader);
            CleanWhiteSpace (reader);
            if (numberElements.Contains (PeekChar (reader))) {
                ParseNumber (reader);
                return new long[] {
                    firstItem.Item1,
                };
            } else {
                var secondItem = ParseObjectDescription (reader);
                ParseObjectMember (reader);
                // A space right after the second member means a multiplier or constant follows,
                // such as " * 0.5 + 8". It is consumed but not kept.
                if (PeekChar (reader) == ' ') {
                    CleanWhiteSpace (reader);
                    ParseNumber (reader);
                    CleanWhiteSpace (reader);
                }
                return new long[] {
                    firstItem.Item1,
                    secondItem.Item1,
                };
            }
        }
        
        /// <summary>
        /// Skips a run of number characters and the whitespace after each, so "* 0.5 + 8" is
        /// consumed in one call. The run may be empty, and no value is returned.
        /// </summary>
        static void ParseNumber (TextReader reader)
        {
            while (numberElements.Contains (PeekChar (reader))) {
                ReadChar (reader);
                CleanWhiteSpace (reader);
            }
        }
        
        /// <summary>
        /// Reads '.' and then one character at a time until the text so far is a known member, e.g.
        /// .midX matches after four letters.
        /// </summary>
        static void ParseObjectMember (TextReader reader)
        {
            ParseAssert (ReadChar (reader) == '.');
            var sb = ObtainBuilder ();
            do {
                sb.Append (ReadChar (reader));
            } while (!equationMembers.Contains (sb.ToString ()));
        }

        /// <summary>
        /// Reads the class name up to the first ':', then a 0x-prefixed handle made of the letters
        /// and digits that follow. For example, UIView:0x7f9] gives (0x7f9, "UIView") and stops
        /// before ']'. A letter outside a-f makes long.Parse throw FormatException rather than
        /// ParseException.
        /// </summary>
        static Tuple<long,string> ParseObjectDescription (TextReader reader)
        {
            var sb = ObtainBuilder ();
            {
                char c;
                while ((c = ReadChar (reader)) != ':') {
                    sb.Append (c);
                }
            }
            var type = sb.ToString ();
            sb.Clear ();
            ParseAssert (ReadChar (reader) == '0');
            ParseAssert (ReadChar (reader) == 'x');
            while (char.IsLetterOrDigit (PeekChar (reader))) {
                sb.Append (ReadChar (reader));
            }
            var handle = long.Parse(sb.ToString(), System.Globalization.NumberStyles.HexNumber);
            return Tuple.Create (handle, type);
        }

        /// <summary>
        /// Unlike CleanWhiteSpace, ReadChar and PeekChar treat end of input as a parse error.
        /// </summary>
        static char ReadChar (TextReader reader)
        {
            var r = reader.Read ();
            if (r == -1)
                ParseFail ("Expected character but got end of stream");
            return (char) r;
        }

        static char PeekChar (TextReader reader)
        {
            var r = reader.Peek ();
            if (r == -1)
                ParseFail ("Expected character but got end of stream");
            return (char) r;
        }

        static void CleanWhiteSpace (TextReader reader)
        {
            int c = -1;
            while ((c = reader.Peek ()) != -1 && char.IsWhiteSpace ((char) c)) {
                reader.Read ();
            }
        }

        static StringBuilder ObtainBuilder ()
        {
            if (sb == null)
                sb = new StringBuilder ();
            else
                sb.Clear ();
            return sb;
        }

        /// <summary>
        /// Returns true only when the log contains Environment.NewLine and its first line ends with
        /// the conflict message. A null or single-line log gives false.
        /// </summary>
        public static bool IsConstraintEngineOutputLog (string log)
        {
            if (log == null)
                return false;

            var i = log.IndexOf (Environment.NewLine);
            if (i == -1)
                return false;

            var firstLine = log.Substring (0, i);
            return firstLine.EndsWith ("Unable to simultaneously satisfy constraints.");
        }
    }

    /// <summary>
    /// Holds a parsed constraint: its kind, its handle and the view handles found in its
    /// description.
    /// </summary>
    public struct ConflictingConstraint
    {
        long[] hintViewIds;
        
        public ConflictingConstraint (string constraintType, long constraintHandle)
            : this (ParseConstraintType (constraintType), constraintHandle)
        {
        }
        
        /// <summary>
        /// : this() zeroes every field so the auto-property setters can be used inside the struct
        /// constructor.
        /// </summary>
        public ConflictingConstraint (ConflictingConstraint.Type constraintType, long constraintHandle)
            : this ()
        {
            hintViewIds = null;
            ConstraintType = constraintType;
            ConstraintHandle = constraintHandle;
        }
        
        public Type ConstraintType { get; set; }
        public long ConstraintHandle { get; set; }
        /// <summary>
        /// Never returns null: a null array, including in default(ConflictingConstraint), is
        /// replaced with an empty one on first read.
        /// </summary>
        public long[] HintViewIds {
            get {
                if (hintViewIds == null)
                    hintViewIds = new long[0];
                return hintViewIds;
            }
            set { hintViewIds = value; }
        }

        /// <summary>
        /// Handles print as uppercase hex, e.g. ConstraintHandle=7F8, HintViewIds=(7FA, 7F9).
        /// </summary>
        public override string ToString ()
        {
            return string.Format ("[ConflictingConstraint: ConstraintType={0}, ConstraintHandle={1}, HintViewIds={2}]",
                ConstraintType, ConstraintHandle.ToString ("X"), "(" + string.Join (", ", HintViewIds.Select (h => h.ToString ("X"))) + ")");
        }
        
        public enum Type
        {
            Unknown,
            Layout,
            AutoresizingMask,
        }
        
        /// <summary>
        /// Matches the class name exactly and case-sensitively. Any other name, including null,
        /// maps to Unknown.
        /// </summary>
        public static Type ParseConstraintType (string type)
        {
            switch (type) {
            case "NSAutoresizingMaskLayoutConstraint":
                return Type.AutoresizingMask;
            case "NSLayoutConstraint":
                return Type.Layout;
            default:
                return Type.Unknown;
            }
        }
    }
}
