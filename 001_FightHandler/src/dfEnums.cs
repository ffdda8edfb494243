/*
 * Declares small value sets for anchoring, orientation, drag-and-drop, gestures, markup text
 * layout, input, pivots, tweens and text scaling, plus one generic gesture callback. Three of them
 * (dfAnchorStyle, dfMouseButtons, dfSpriteFlip) are [Flags] bit sets to combine with |; the rest
 * are single choices. Every enum here has a member at 0, which is its default value.
 */
using System;

[Flags]
public enum dfAnchorStyle
{
   Top = 1,
   Bottom = 2,
   Left = 4,
   Right = 8,
   /// <summary>
   /// All is 15, Top|Bottom|Left|Right (1+2+4+8). It does not include CenterHorizontal,
   /// CenterVertical or Proportional, and no member uses 16 or 32.
   /// </summary>
   All = 15,
   CenterHorizontal = 64,
   CenterVertical = 128,
   Proportional = 256,
   /// <summary>
   /// Because None is 0, HasFlag(dfAnchorStyle.None) is true for every value; test for no anchors
   /// with == None.
   /// </summary>
   None = 0,
}
/// <summary>
/// Same values as dfFillDirection, but a separate type, so moving a value between the two needs a
/// cast.
/// </summary>
public enum dfControlOrientation
{
   Horizontal = 0,
   Vertical = 1,
}
public enum dfDragDropState
{
   None = 0,
   Dragging = 1,
   Dropped = 2,
   Denied = 3,
   Cancelled = 4,
   CancelledNoTarget = 5,
}
public enum dfFillDirection
{
   Horizontal = 0,
   Vertical = 1,
}
/// <summary>
/// The type parameter must be dfGestureBase or derive from it, so one handler shape serves each
/// gesture type and receives the gesture already typed.
/// </summary>
public delegate void dfGestureEventHandler<T>(T gesture) where T : dfGestureBase;
public enum dfGestureState
{
   None = 0,
   Possible = 1,
   Began = 2,
   Changed = 3,
   Ended = 4,
   Cancelled = 5,
   Failed = 6,
   /// <summary>
   /// Ready (7) and Detecting (8) come after the end states, so a test such as state &gt;= Ended
   /// also matches them.
   /// </summary>
   Ready = 7,
   Detecting = 8,
}
public enum dfIntersectionType
{
   None = 0,
   Inside = 1,
   Intersecting = 2,
}
public enum dfLanguageCode
{
   /// <summary>
   /// None is 0. The codes take 1 upward in listed order, which is not alphabetical (AB is 1, AA is
   /// 2), so sorting by value and sorting by name give different orders.
   /// </summary>
   None = 0,
   AB = 1,
   AA = 2,
   AF = 3,
   SQ = 4,
   AM = 5,
   AR = 6,
   AN = 7,
   HY = 8,
   AS = 9,
   AE = 10,
   AY = 11,
   AZ = 12,
   BA = 13,
   EU = 14,
   BE = 15,
   BN = 16,
   BH = 17,
   BI = 18,
   BS = 19,
   BR = 20,
   BG = 21,
   MY = 22,
   CA = 23,
   CH = 24,
   CE = 25,
   ZH = 26,
   CU = 27,
   CV = 28,
   KW = 29,
   CO = 30,
   HR = 31,
   CS = 32,
   DA = 33,
   DV = 34,
   NL = 35,
   DZ = 36,
   EN = 37,
   EO = 38,
   ET = 39,
   FO = 40,
   FJ = 41,
   FI = 42,
   FR = 43,
   GD = 44,
   GL = 45,
   KA = 46,
   DE = 47,
   EL = 48,
   GN = 49,
   GU = 50,
   HT = 51,
   HA = 52,
   HE = 53,
   HZ = 54,
   HI = 55,
   HO = 56,
   HU = 57,
   IS = 58,
   IO = 59,
   ID = 60,
   IA = 61,
   IE = 62,
   IU = 63,
   IK = 64,
   GA = 65,
   IT = 66,
   JA = 67,
   JV = 68,
   KL = 69,
   KN = 70,
   KS = 71,
   KK = 72,
   KM = 73,
   KI = 74,
   RW = 75,
   KY = 76,
   KV = 77,
   KO = 78,
   KJ = 79,
   KU = 80,
   LO = 81,
   LA = 82,
   LV = 83,
   LI = 84,
   LN = 85,
   LT = 86,
   LB = 87,
   MK = 88,
   MG = 89,
   MS = 90,
   ML = 91,
   MT = 92,
   GV = 93,
   MI = 94,
   MR = 95,
   MH = 96,
   MO = 97,
   MN = 98,
   NA = 99,
   NV = 100,
   ND = 101,
   NR = 102,
   NG = 103,
   NE = 104,
   SE = 105,
   NO = 106,
   NB = 107,
   NN = 108,
   NY = 109,
   OC = 110,
   OR = 111,
   OM = 112,
   OS = 113,
   PI = 114,
   PA = 115,
   FA = 116,
   PL = 117,
   PT = 118,
   PS = 119,
   QU = 120,
   RM = 121,
   RO = 122,
   RN = 123,
   RU = 124,
   SM = 125,
   SG = 126,
   SA = 127,
   SC = 128,
   SH = 129,
   SR = 130,
   SN = 131,
   II = 132,
   SD = 133,
   SI = 134,
   SK = 135,
   SL = 136,
   SO = 137,
   ST = 138,
   ES = 139,
   SU = 140,
   SW = 141,
   SS = 142,
   SV = 143,
   TL = 144,
   TY = 145,
   TG = 146,
   TA = 147,
   TT = 148,
   TE = 149,
   TH = 150,
   BO = 151,
   TI = 152,
   TO = 153,
   TS = 154,
   TN = 155,
   TR = 156,
   TK = 157,
   TW = 158,
   UG = 159,
   UK = 160,
   UR = 161,
   UZ = 162,
   VI = 163,
   VO = 164,
   WA = 165,
   CY = 166,
   FY = 167,
   WO = 168,
   XH = 169,
   YI = 170,
   YO = 171,
   ZA = 172,
   ZU = 173,
}
public enum dfMarkupDisplayType
{
   inline = 0,
   block = 1,
   listItem = 2,
   inlineBlock = 3,
   table = 4,
   inlineTable = 5,
   tableRowGroup = 6,
   tableHeaderGroup = 7,
   tableFooterGroup = 8,
   tableRow = 9,
   tableColumnGroup = 10,
   tableColumn = 11,
   tableCell = 12,
   tableCaption = 13,
   /// <summary>
   /// none is 14, not 0, so an unset value is inline.
   /// </summary>
   none = 14,
   inherit = 15,
}
public enum dfMarkupTextAlign
{
   Left = 0,
   Right = 1,
   Center = 2,
   Justify = 3,
}
public enum dfMarkupTextDecoration
{
   None = 0,
   Underline = 1,
   Overline = 2,
   /// <summary>
   /// Not a [Flags] enum: LineThrough is 3, so Underline | Overline also gives LineThrough rather
   /// than both decorations.
   /// </summary>
   LineThrough = 3,
}
public enum dfMarkupTokenType
{
   Invalid = 0,
   Text = 1,
   Whitespace = 2,
   Newline = 3,
   StartTag = 4,
   EndTag = 5,
}
public enum dfMarkupVerticalAlign
{
   Baseline = 0,
   Top = 1,
   Middle = 2,
   Bottom = 3,
   /// <summary>
   /// None is 4, so an unset value is Baseline, not None.
   /// </summary>
   None = 4,
}
public enum dfMobileKeyboardTrigger
{
   Manual = 0,
   ShowOnFocus = 1,
   ShowOnClick = 2,
}
[Flags]
public enum dfMouseButtons
{
   None = 0,
   Left = 1,
   Right = 2,
   /// <summary>
   /// Buttons combine as bits: Left | Right is 3, and Left | Middle is 5.
   /// </summary>
   Middle = 4,
}
public enum dfPivotPoint
{
   /// <summary>
   /// Members run row by row, value = row * 3 + column: MiddleRight is row 1, column 2, giving 1 *
   /// 3 + 2 = 5.
   /// </summary>
   TopLeft = 0,
   TopCenter = 1,
   TopRight = 2,
   MiddleLeft = 3,
   MiddleCenter = 4,
   MiddleRight = 5,
   BottomLeft = 6,
   BottomCenter = 7,
   BottomRight = 8,
}
public enum dfPlayDirection
{
   Forward = 0,
   Reverse = 1,
}
public enum dfProgressFillMode
{
   Stretch = 0,
   Fill = 1,
}
[Flags]
public enum dfSpriteFlip
{
   None = 0,
   FlipHorizontal = 1,
   /// <summary>
   /// FlipHorizontal | FlipVertical is 3, which has no name of its own.
   /// </summary>
   FlipVertical = 2,
}
public enum dfTextScaleMode
{
   None = 0,
   ControlSize = 1,
   ScreenResolution = 2,
}
public enum dfTweenLoopType
{
   Once = 0,
   Loop = 1,
   PingPong = 2,
}
public enum dfVerticalAlignment
{
   Top = 0,
   Middle = 1,
   Bottom = 2,
}
