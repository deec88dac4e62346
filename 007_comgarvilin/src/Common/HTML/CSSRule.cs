/*
 * Turns CSS declarations into typed style properties on one rule object. Each property is a
 * CSSValue that starts out empty. AddProperty takes one declaration at a time, strips an important
 * marker and dispatches on the property name to a Read method. The Read methods use static lookup
 * tables and regexes, and either return a new CSSValue or hand it to Replace on the existing
 * property. The shorthands font, margin and padding spread one string over several properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.HTML
{
  public class CSSRule
  {
    /// <summary>
    /// ReadAlign never produces No; a text-align it cannot read leaves Value unset instead.
    /// </summary>
    public enum Align { No, Left, Right, Center, Justify }

    public CSSValue<CSSNumber> LineHeight { get; set; }
    public CSSValue<CSSNumber> TextIndent { get; set; }
    public CSSValue<Align?> TextAlign { get; set; }
    public CSSValue<CSSNumber> Width { get; set; }
    public CSSValue<CSSNumber> Height { get; set; }
    public CSSValue<CSSNumber> LeftMargin { get; set; }
    public CSSValue<CSSNumber> TopMargin { get; set; }
    public CSSValue<CSSNumber> RightMargin { get; set; }
    public CSSValue<CSSNumber> BottomMargin { get; set; }
    public CSSValue<CSSNumber> LeftPadding { get; set; }
    public CSSValue<CSSNumber> TopPadding { get; set; }
    public CSSValue<CSSNumber> RightPadding { get; set; }
    public CSSValue<CSSNumber> BottomPadding { get; set; }
    public CSSValue<String> FontName { get; set; }
    public CSSValue<CSSNumber> FontSize { get; set; }
    /// <summary>
    /// Holds a relative weight step from _fontWeights, not the CSS number: 400 and normal are 0,
    /// and bold is 3.
    /// </summary>
    public CSSValue<int?> FontWeight { get; set; }
    public CSSValue<bool?> FontItalic { get; set; }
    public CSSValue<bool?> FontSmallCaps { get; set; }
    public CSSValue<Color> ForegroundColor { get; set; }

    /// <summary>
    /// Every property starts as a fresh CSSValue, so the Read methods that call Replace on a
    /// property never meet a null.
    /// </summary>
    public CSSRule()
    {
      LineHeight = new CSSValue<CSSNumber>();
      TextIndent = new CSSValue<CSSNumber>();
      TextAlign = new CSSValue<Align?>();
      Width = new CSSValue<CSSNumber>();
      Height = new CSSValue<CSSNumber>();
      LeftMargin = new CSSValue<CSSNumber>();
      TopMargin = new CSSValue<CSSNumber>();
      RightMargin = new CSSValue<CSSNumber>();
      BottomMargin = new CSSValue<CSSNumber>();
      LeftPadding = new CSSValue<CSSNumber>();
      TopPadding = new CSSValue<CSSNumber>();
      RightPadding = new CSSValue<CSSNumber>();
      BottomPadding = new CSSValue<CSSNumber>();
      FontName = new CSSValue<String>();
      FontSize = new CSSValue<CSSNumber>();
      FontWeight = new CSSValue<int?>();
      FontItalic = new CSSValue<bool?>();
      FontSmallCaps = new CSSValue<bool?>();
      ForegroundColor = new CSSValue<Color>();
    }

    /// <summary>
    /// Builds a new CSSValue for each property, copying Type and Important; numbers and colours go
    /// through their own copy constructors. Because each other.X.Type is read first, other and
    /// every one of its properties must be non-null.
    /// </summary>
    public CSSRule(CSSRule other)
    {
      LineHeight = new CSSValue<CSSNumber>() { Type = other.LineHeight.Type, Value = new CSSNumber(other.LineHeight.Value), Important = other.LineHeight.Important };
      TextIndent = new CSSValue<CSSNumber>() { Type = other.TextIndent.Type, Value = new CSSNumber(other.TextIndent.Value), Important = other.TextIndent.Important };
      TextAlign = new CSSValue<Align?>() { Type = other.TextAlign.Type, Value = other.TextAlign != null ? other.TextAlign.Value : default(Align?), Important = other.TextAlign.Important };
      Width = new CSSValue<CSSNumber>() { Type = other.Width.Type, Value = new CSSNumber(other.Width.Value), Important = other.Width.Important };
      Height = new CSSValue<CSSNumber>() { Type = other.Height.Type, Value = new CSSNumber(other.Height.Value), Important = other.Height.Important };
      LeftMargin = new CSSValue<CSSNumber>() { Type = other.LeftMargin.Type, Value = new CSSNumber(other.LeftMargin.Value), Important = other.LeftMargin.Important };
      TopMargin = new CSSValue<CSSNumber>() { Type = other.TopMargin.Type, Value = new CSSNumber(other.TopMargin.Value), Important = other.TopMargin.Important };
      RightMargin = new CSSValue<CSSNumber>() { Type = other.RightMargin.Type, Value = new CSSNumber(other.RightMargin.Value), Important = other.RightMargin.Important };
      BottomMargin = new CSSValue<CSSNumber>() { Type = other.BottomMargin.Type, Value = new CSSNumber(other.BottomMargin.Value), Important = other.BottomMargin.Important };
      LeftPadding = new CSSValue<CSSNumber>() { Type = other.LeftPadding.Type, Value = new CSSNumber(other.LeftPadding.Value), Important = other.LeftPadding.Important };
      TopPadding = new CSSValue<CSSNumber>() { Type = other.TopPadding.Type, Value = new CSSNumber(other.TopPadding.Value), Important = other.TopPadding.Important };
      RightPadding = new CSSValue<CSSNumber>() { Type = other.RightPadding.Type, Value = new CSSNumber(other.RightPadding.Value), Important = other.RightPadding.Important };
      BottomPadding = new CSSValue<CSSNumber>() { Type = other.BottomPadding.Type, Value = new CSSNumber(other.BottomPadding.Value), Important = other.BottomPadding.Important };
      FontName = new CSSValue<string>() { Type = other.FontName.Type, Value = other.FontName.Value, Important = other.FontName.Important };
      FontSize = new CSSValue<CSSNumber>() { Type = other.FontSize.Type, Value = new CSSNumber(other.FontSize.Value), Important = other.FontSize.Important };
      FontWeight = new CSSValue<int?>() { Type = other.FontWeight.Type, Value = other.FontWeight != null ? other.FontWeight.Value : default(int?), Important = other.FontWeight.Important };
      FontItalic = new CSSValue<bool?>() { Type = other.FontItalic.Type, Value = other.FontItalic != null ? other.FontItalic.Value : default(bool?), Important = other.FontItalic.Important };
      FontSmallCaps = new CSSValue<bool?>() { Type = other.FontSmallCaps.Type, Value = other.FontSmallCaps != null ? other.FontSmallCaps.Value : default(bool?), Important = other.FontSmallCaps.Important };
      ForegroundColor = new CSSValue<Color>() { Type = other.ForegroundColor.Type, Value = new Color(other.ForegroundColor.Value), Important = other.ForegroundColor.Important };
    }

    /// <summary>
    /// Applies one declaration, for example key "margin" with value "1px 2px". A null key or value
    /// throws from ToLower or EndsWith. The value is not lowercased here; each Read method decides
    /// that for itself.
    /// </summary>
    public void AddProperty(string key, string value)
    {
      var important = false;
      // The suffix is matched exactly, with its space and in lower case, and its 11 characters are
      // cut off, so "12px! important" becomes "12px" with important set.
      if (value.EndsWith("! important")) { important = true; value = value.Substring(0, (value).Count() - ("! important").Count()); }
      // Keys are compared in lower case. A key not listed below falls through the switch and
      // leaves the rule unchanged.
      switch (key.ToLower())
      {
        case "font-family":
          ReadFontFamily(value, important); break;
        case "font-style":
          ReadFontStyle(value, important); break;
        case "font-variant":
          ReadFontVariant(value, important); break;
        case "font-weight":
          ReadFontWeight(value, important); break;
        case "font-size":
          ReadFontSize(value, important); break;
        case "font":
          ReadFont(value, important); break;
        case "color":
          // Color, line-height and the shorthands go through Replace on the existing object.
          // Width, height, the single-side margins and paddings, text-indent and text-align put a
          // whole new CSSValue in the property, so Replace is not involved for them.
          ForegroundColor.Replace(ReadColor(value, important)); break;
        case "width":
          Width = ReadNumber(value, important); break;
        case "height":
          Height = ReadNumber(value, important); break;
        case "line-height":
          ReadLineHeight(value, important); break;
        case "margin-right":
          RightMargin = ReadNumber(value, important); break;
        case "margin-left":
          LeftMargin = ReadNumber(value, important); break;
        case "margin-top":
          TopMargin = ReadNumber(value, important); break;
        case "margin-bottom":
          BottomMargin = ReadNumber(value, important); break;
        case "margin":
          ReadMargin(value, important); break;
        case "padding-top":
          TopPadding = ReadNumber(value, important); break;
        case "padding-right":
          RightPadding = ReadNumber(value, important); break;
        case "padding-bottom":
          BottomPadding = ReadNumber(value, important); break;
        case "padding-left":
          LeftPadding = ReadNumber(value, important); break;
        case "padding":
          ReadPadding(value, important); break;
        case "text-indent":
          TextIndent = ReadNumber(value, important); break;
        case "text-align":
          TextAlign = ReadAlign(value, important); break;
      }
    }

    /// <summary>
    /// Returns a colour value without touching ForegroundColor; AddProperty passes it to Replace.
    /// The input is lowercased first, so named colours and hex digits match in any case.
    /// </summary>
    public CSSValue<Color> ReadColor(string value, bool important)
    {
      var result = new CSSValue<Color>() { Important = important };
      value = value.ToLower();
      // For "transparent", Type and Value stay as the constructor left them, so it is treated the
      // same as an unreadable colour.
      if (value.Equals("transparent"))
      {
      }
      else if (value.Equals("inherit"))
      {
        result.Type = CSSValue<Color>.ValueType.Inherit;
      }
      else if (_colors.ContainsKey(value))
      {
        result.Type = CSSValue<Color>.ValueType.Value;
        result.Value = _colors[value];
      }
      else
      {
        // Byte.Parse with HexNumber throws FormatException for letters the regexes admit but hex
        // does not have, such as "#ggg". That case is swallowed and the result stays unset.
        try
        {
          // Neither regex is anchored, so a hash followed by enough characters anywhere in the
          // string counts.
          Match match1 = _color1RE.Match(value);
          Match match2 = _color2RE.Match(value);
          // The six-digit form is tested first, because the three-digit regex also matches the
          // first three digits of "#ff8800".
          if (match2.Success)
          {
            result.Type = CSSValue<Color>.ValueType.Value;
            result.Value = new Color(
                Byte.Parse(match2.Groups["R"].Value, System.Globalization.NumberStyles.HexNumber),
                Byte.Parse(match2.Groups["G"].Value, System.Globalization.NumberStyles.HexNumber),
                Byte.Parse(match2.Groups["B"].Value, System.Globalization.NumberStyles.HexNumber)
            );
          }
          else if (match1.Success)
          {
            result.Type = CSSValue<Color>.ValueType.Value;
            // Each short digit is repeated to make a full byte: 17 × 0xf = 255, so "#f80" gives
            // 255, 136, 0, the same as "#ff8800". The largest product, 255, still fits a byte.
            result.Value = new Color(
                (Byte)(17 * Byte.Parse(match1.Groups["R"].Value, System.Globalization.NumberStyles.HexNumber)),
                (Byte)(17 * Byte.Parse(match1.Groups["G"].Value, System.Globalization.NumberStyles.HexNumber)),
                (Byte)(17 * Byte.Parse(match1.Groups["B"].Value, System.Globalization.NumberStyles.HexNumber))
            );
          }
        }
        catch (FormatException)
        { }
      }
      // Important is always carried over, even when Type was never set.
      return result;
    }

    /// <summary>
    /// A number must be followed by either a percent sign or exactly two letters. "12px", "-.5em"
    /// and "50%" match, but a bare "0" or "1.5" does not, so unitless values are left unset. For
    /// "1.5em", the integer branch first matches "1", fails on ".", and the regex backtracks to the
    /// decimal branch.
    /// </summary>
    private static Regex _numberRE = new Regex(@"(?<Number>-?[0-9]+|-?[0-9]*\.[0-9]+)((?<Percent>%)|(?<Unit>[a-zA-Z][a-zA-Z]))");
    /// <summary>
    /// Maps the two-letter units the regex captures. A pair not listed, such as "zz", still yields
    /// an absolute number with Unit left at its default.
    /// </summary>
    private static Dictionary<string, CSSNumber.NumberUnit> _units = new Dictionary<string, CSSNumber.NumberUnit>()
    {
      { "em", CSSNumber.NumberUnit.EM },
      { "ex", CSSNumber.NumberUnit.EX },
      { "in", CSSNumber.NumberUnit.IN },
      { "cm", CSSNumber.NumberUnit.CM },
      { "mm", CSSNumber.NumberUnit.MM },
      { "pt", CSSNumber.NumberUnit.PT },
      { "pc", CSSNumber.NumberUnit.PC },
      { "px", CSSNumber.NumberUnit.PX },
    };

    /// <summary>
    /// Returns a new value and sets no property itself. "inherit" is compared case-sensitively
    /// here; ReadFontSize, ReadLineHeight, ReadMargin and ReadPadding lowercase before calling.
    /// </summary>
    public CSSValue<CSSNumber> ReadNumber(string value, bool important)
    {
      var result = new CSSValue<CSSNumber>() { Important = important };
      if (value.Equals("inherit"))
      {
        result.Type = CSSValue<CSSNumber>.ValueType.Inherit;
      }
      else
      {
        try
        {
          // The match is unanchored, so "abc12pxz" reads as 12px, and only the first number in the
          // string is used.
          Match match = _numberRE.Match(value);
          if (match.Success)
          {
            CSSNumber newnumber = new CSSNumber();
            // A percentage records no unit; the percent sign alone marks it.
            if (match.Groups["Percent"].Success)
            {
              newnumber.Type = CSSNumber.NumberType.Percentage;
              // Double.Parse uses the invariant culture. A FormatException here is caught below and
              // leaves the result unset.
              newnumber.Value = Double.Parse(match.Groups["Number"].Value, System.Globalization.CultureInfo.InvariantCulture);
              newnumber.Unit = CSSNumber.NumberUnit.NO;
            }
            else
            {
              // The unit letters are lowercased before lookup, so "12PX" is read as pixels.
              newnumber.Type = CSSNumber.NumberType.Absolute;
              string unit = match.Groups["Unit"].Value.ToLower();
              if (_units.ContainsKey(unit))
                newnumber.Unit = _units[unit];
              newnumber.Value = Double.Parse(match.Groups["Number"].Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            // Type is set to Value only after the parse succeeds, so a value that fails to parse
            // keeps its initial Type.
            result.Type = CSSValue<CSSNumber>.ValueType.Value;
            result.Value = newnumber;
          }
        }
        catch (FormatException)
        { }
      }
      return result;
    }

    /// <summary>
    /// Reads the font shorthand as tokens separated by comma-space, in a fixed order. For example,
    /// "bold, 12pt, /, 1.2em, serif" sets weight 3, size 12pt, line height 1.2em and the font
    /// Cambria. Each stage returns early once the tokens run out.
    /// </summary>
    public void ReadFont(string value, bool important)
    {
      // Splitting on ", " means the whole shorthand, including the slash, must be written with
      // comma-space between parts.
      string[] values = value.Split(new String[] { ", " }, StringSplitOptions.None);
      int pos = 0;
      if (values.Count() <= pos)
        return;
      //First, [ font-style || font-variant || font-weight ] # it can occur up to three times:
      if (ReadFontStyle(values[pos], important) || ReadFontVariant(values[pos], important) || ReadFontWeight(values[pos], important))
      {
        // Only one token is used here. Style is tried before variant and weight, and the || stops
        // at the first that accepts, so "normal" is always taken as font-style.
        pos++;
        if (values.Count() <= pos)
          return;
      }
      //Second, after an optional normal value for [ font-style || font-variant || font-weight ], the font-size value is required:
      if (ReadFontSize(values[pos], important))
      {
        // If the size token does not parse, pos stays put, and the same token is then tested as
        // "/" and as the family.
        pos++;
        if (values.Count() <= pos)
          return;
      }
      //Third, optionally another value separated by / and then a line-height value:
      if (values[pos].Equals("/"))
      {
        // The slash must be its own token; "12pt/14pt" would not be split.
        pos++;
        if (values.Count() <= pos)
          return;
        // ReadNumber requires a unit, so a unitless line height here leaves Type unset before
        // Replace.
        LineHeight.Replace(ReadNumber(values[pos], important));
        pos++;
        if (values.Count() <= pos)
          return;
      }
      //Fourth, after [ font-size [ / line-height ] ], finally the font-family value....:
      if (ReadFontFamily(values[pos], important))
      {
        // ReadFontFamily accepts any token and falls back to the serif face for unknown names, so
        // a leftover token always ends up as the family.
        pos++;
      }
    }

    /// <summary>
    /// Walks a comma-space separated list in lower case and ends by handing the choice to
    /// FontName.Replace.
    /// </summary>
    public bool ReadFontFamily(string value, bool important)
    {
      var result = new CSSValue<String>() { Important = important };
      value = value.ToLower();
      string[] values = value.Split(new String[] { ", " }, StringSplitOptions.None);
      if (values.Count() == 0)
        return false;
      // A generic keyword in _fonts returns at once. Named faces and "inherit" only overwrite
      // result and the loop goes on, so a later entry wins: "calibri, serif" ends as Cambria.
      foreach (string font in values)
      {
        // "inherit" sets Type but keeps any Value already set by an earlier entry in the list.
        if (font.Equals("inherit"))
        {
          result.Type = CSSValue<String>.ValueType.Inherit;
        }
        else if (_fonts.ContainsKey(font))
        {
          // Stops at the first generic family, so anything after it in the list is ignored.
          result.Type = CSSValue<String>.ValueType.Value;
          result.Value = _fonts[font];
          FontName.Replace(result);
          return true;
        }
        else if (_serifFonts.Contains(font))
        {
          // Only the three face names below are recognised as named fonts; they are compared in
          // lower case.
          result.Type = CSSValue<String>.ValueType.Value;
          result.Value = Serif;
        }
        else if (_sansserifFonts.Contains(font))
        {
          result.Type = CSSValue<String>.ValueType.Value;
          result.Value = SansSerif;
        }
        else if (_monospacedFonts.Contains(font))
        {
          result.Type = CSSValue<String>.ValueType.Value;
          result.Value = Monospaced;
        }
      }
      // When nothing in the list was recognised, the serif face is used, so "foo" becomes Cambria.
      if (result.Type == CSSValue<String>.ValueType.NotSpecified)
      {
        result.Type = CSSValue<String>.ValueType.Value;
        result.Value = Serif;
      }
      // Reached only when no generic family returned early.
      FontName.Replace(result);
      return true;
    }

    /// <summary>
    /// The boolean tells ReadFont whether the token was a font-style and so should be consumed.
    /// </summary>
    public bool ReadFontStyle(string value, bool important)
    {
      var result = new CSSValue<bool?>() { Important = important };
      value = value.ToLower();
      // Both italic and oblique map to true; there is no separate oblique state.
      switch (value)
      {
        case "inherit":
          result.Type = CSSValue<bool?>.ValueType.Inherit;
          FontItalic.Replace(result);
          return true;
        case "italic":
        case "oblique":
          result.Type = CSSValue<bool?>.ValueType.Value;
          result.Value = true;
          FontItalic.Replace(result);
          return true;
        // "normal" passes a value whose Type stays as constructed and whose Value is not set to
        // false, then still reports success.
        case "normal":
          FontItalic.Replace(result);
          return true;
      }
      // Any other word leaves FontItalic unchanged.
      return false;
    }

    /// <summary>
    /// Same pattern as ReadFontStyle, but for small caps on FontSmallCaps.
    /// </summary>
    public bool ReadFontVariant(string value, bool important)
    {
      var result = new CSSValue<bool?>() { Important = important };
      value = value.ToLower();
      switch (value)
      {
        case "inherit":
          result.Type = CSSValue<bool?>.ValueType.Inherit;
          FontSmallCaps.Replace(result);
          return true;
        case "small-caps":
          result.Type = CSSValue<bool?>.ValueType.Value;
          result.Value = true;
          FontSmallCaps.Replace(result);
          return true;
        // As with font-style, "normal" records an unset value rather than false.
        case "normal":
          FontSmallCaps.Replace(result);
          return true;
      }
      return false;
    }

    /// <summary>
    /// Keyword sizes such as "small" are not in any table, and ReadNumber rejects them, so they
    /// return false and FontSize is unchanged.
    /// </summary>
    public bool ReadFontSize(string value, bool important)
    {
      var result = new CSSValue<CSSNumber>() { Important = important };
      value = value.ToLower();
      if (value.Equals("inherit"))
      {
        result.Type = CSSValue<CSSNumber>.ValueType.Inherit;
      }
      else
      {
        // The NotSpecified test relies on ReadNumber leaving Type alone when it cannot read the
        // text.
        var attempt = ReadNumber(value, important);
        if (attempt.Type == CSSValue<CSSNumber>.ValueType.NotSpecified)
          return false;
        result.Type = CSSValue<CSSNumber>.ValueType.Value;
        result.Value = attempt.Value;
      }
      FontSize.Replace(result);
      return true;
    }

    /// <summary>
    /// Weights are steps from normal, one per hundred: 400 is 0, 600 is 2 and 900 is 5. "bold" and
    /// "bolder" both equal 700, and "lighter" equals 100. Any other number, such as "650", is not a
    /// key.
    /// </summary>
    private static Dictionary<string, int> _fontWeights = new Dictionary<string, int>()
    {
      { "normal", 0 },
      { "bold", 3 },
      { "bolder", 3 },
      { "lighter", -3 },
      { "100", -3 },
      { "200", -2 }, //a lighter face
      { "300", -1 },
      { "400", 0 }, //normal
      { "500", 1 },
      { "600", 2 }, //a bolder face
      { "700", 3 }, //bold
      { "800", 4 },
      { "900", 5 }
    };

    /// <summary>
    /// Returns false for a word not in _fontWeights, which lets ReadFont try the next stage with
    /// the same token.
    /// </summary>
    public bool ReadFontWeight(string value, bool important)
    {
      var result = new CSSValue<int?>() { Important = important };
      value = value.ToLower();
      if (value.Equals("inherit"))
      {
        result.Type = CSSValue<int?>.ValueType.Inherit;
      }
      else
      {
        if (!_fontWeights.ContainsKey(value))
          return false;
        result.Type = CSSValue<int?>.ValueType.Value;
        result.Value = _fontWeights[value];
      }
      FontWeight.Replace(result);
      return true;
    }

    /// <summary>
    /// Named colours accepted by ReadColor, keyed in lower case and matched after the input is
    /// lowercased.
    /// </summary>
    private static Dictionary<string, Color> _colors = new Dictionary<string, Color>()
    {
      { "black", new Color(0x00, 0x00, 0x00) },
      { "silver", new Color(0xc0, 0xc0, 0xc0) },
      { "gray", new Color(0x80, 0x80, 0x80) },
      { "navy", new Color(0x00, 0x00, 0x80) },
      { "blue", new Color(0x00, 0x00, 0xff) },
      { "aqua", new Color(0x00, 0xff, 0xff) },
      { "teal", new Color(0x00, 0x80, 0x80) },
      { "purple", new Color(0x80, 0x00, 0x80) },
      { "fuchsia", new Color(0xff, 0x00, 0xff) },
      { "white", new Color(0xff, 0xff, 0xff) },
      { "lime", new Color(0x00, 0xff, 0x00) },
      { "green", new Color(0x00, 0x80, 0x00) },
      { "maroon", new Color(0x80, 0x00, 0x00) },
      { "red", new Color(0xff, 0x00, 0x00) },
      { "orange", new Color(0xff, 0xA5, 0x00) },
      { "yellow", new Color(0xff, 0xff, 0x00) },
      { "olive", new Color(0x80, 0x80, 0x00) }
    };
    /// <summary>
    /// The three-digit short form, one character per channel.
    /// </summary>
    private static Regex _color1RE = new Regex(@"#(?<R>[0-9a-zA-Z])(?<G>[0-9a-zA-Z])(?<B>[0-9a-zA-Z])");
    /// <summary>
    /// The six-digit form, two characters per channel.
    /// </summary>
    private static Regex _color2RE = new Regex(@"#(?<R>[0-9a-zA-Z][0-9a-zA-Z])(?<G>[0-9a-zA-Z][0-9a-zA-Z])(?<B>[0-9a-zA-Z][0-9a-zA-Z])");

    /// <summary>
    /// Face names that stand in for the generic families. Static initialisers run in textual order,
    /// so these must stay above _fonts and the sets that read them; otherwise they would see null.
    /// </summary>
    private static string Serif = "Cambria";
    private static string SansSerif = "Calibri";
    private static string Monospaced = "Courier New";
    /// <summary>
    /// cursive and fantasy share the sans-serif face.
    /// </summary>
    private static Dictionary<string, string> _fonts = new Dictionary<string, string>()
    {
      { "serif", Serif },
      { "sans-serif", SansSerif },
      { "cursive", SansSerif },
      { "fantasy", SansSerif },
      { "monospace", Monospaced }
    };
    /// <summary>
    /// The sets hold the face names in lower case so they match ReadFontFamily's lowercased input.
    /// </summary>
    private static HashSet<string> _serifFonts = new HashSet<string>() { Serif.ToLower() };
    private static HashSet<string> _sansserifFonts = new HashSet<string>() { SansSerif.ToLower() };
    private static HashSet<string> _monospacedFonts = new HashSet<string>() { Monospaced.ToLower() };
    private static Dictionary<string, Align> _aligns = new Dictionary<string, Align>()
    {
      { "left", Align.Left },
      { "right", Align.Right },
      { "center", Align.Center },
      { "justify", Align.Justify }
    };

    /// <summary>
    /// Returns a new value. A word not in _aligns leaves Type as constructed and Value unset.
    /// </summary>
    public CSSValue<Align?> ReadAlign(string value, bool important)
    {
      var result = new CSSValue<Align?>() { Important = important };
      value = value.ToLower();
      if (value.Equals("inherit"))
      {
        result.Type = CSSValue<Align?>.ValueType.Inherit;
      }
      else if (_aligns.ContainsKey(value))
      {
        result.Type = CSSValue<Align?>.ValueType.Value;
        result.Value = _aligns[value];
      }
      return result;
    }

    /// <summary>
    /// Unlike ReadNumber, this writes LineHeight itself and handles "normal".
    /// </summary>
    public void ReadLineHeight(string value, bool important)
    {
      var result = new CSSValue<CSSNumber>() { Important = important };
      value = value.ToLower();
      if (value.Equals("inherit"))
      {
        result.Type = CSSValue<CSSNumber>.ValueType.Inherit;
      }
      else if (value.Equals("normal"))
      {
        result.Type = CSSValue<CSSNumber>.ValueType.Value;
        // "normal" is stored as an absolute 1ex.
        result.Value = new CSSNumber() { Value = 1, Type = CSSNumber.NumberType.Absolute, Unit = CSSNumber.NumberUnit.EX };
      }
      else
      {
        // This replaces result entirely; Important still comes through because it is passed to
        // ReadNumber.
        result = ReadNumber(value, important);
      }
      // Replace is called even when the text could not be read.
      LineHeight.Replace(result);
    }

    /// <summary>
    /// Follows CSS order top, right, bottom, left for one to four space-separated values. For
    /// example, "1px 2px 3px" sets top 1px, left and right 2px, and bottom 3px.
    /// </summary>
    public void ReadMargin(string value, bool important)
    {
      value = value.ToLower();
      // "inherit" is accepted only on its own, and then all four sides inherit.
      if (value.Equals("inherit"))
      {
        RightMargin.Replace(new CSSValue<CSSNumber>() { Type = CSSValue<CSSNumber>.ValueType.Inherit, Important = important });
        LeftMargin.Replace(new CSSValue<CSSNumber>() { Type = CSSValue<CSSNumber>.ValueType.Inherit, Important = important });
        TopMargin.Replace(new CSSValue<CSSNumber>() { Type = CSSValue<CSSNumber>.ValueType.Inherit, Important = important });
        BottomMargin.Replace(new CSSValue<CSSNumber>() { Type = CSSValue<CSSNumber>.ValueType.Inherit, Important = important });
        return;
      }
      // The split is on single spaces, so a double space makes an empty token. ReadNumber leaves
      // that token unset, but it still counts towards the number of values.
      string[] values = value.Split(new String[] { " " }, StringSplitOptions.None);
      List<CSSValue<CSSNumber>> vales = new List<CSSValue<CSSNumber>>();
      foreach (string v in values)
        vales.Add(ReadNumber(v, important));
      if (vales.Count() == 1)
      {
        RightMargin.Replace(vales[0]);
        LeftMargin.Replace(vales[0]);
        TopMargin.Replace(vales[0]);
        BottomMargin.Replace(vales[0]);
      }
      else if (vales.Count() == 2)
      {
        // Two values: the first is vertical and the second horizontal.
        RightMargin.Replace(vales[1]);
        LeftMargin.Replace(vales[1]);
        TopMargin.Replace(vales[0]);
        BottomMargin.Replace(vales[0]);
      }
      else if (vales.Count() == 3)
      {
        // Three values: top, then both horizontal sides, then bottom.
        RightMargin.Replace(vales[1]);
        LeftMargin.Replace(vales[1]);
        TopMargin.Replace(vales[0]);
        BottomMargin.Replace(vales[2]);
      }
      else if (vales.Count() == 4)
      {
        // Four values go clockwise from the top. With more than four, no side is changed.
        RightMargin.Replace(vales[1]);
        LeftMargin.Replace(vales[3]);
        TopMargin.Replace(vales[0]);
        BottomMargin.Replace(vales[2]);
      }
    }
    /// <summary>
    /// Mirrors ReadMargin value for value, writing the four padding properties instead.
    /// </summary>
    public void ReadPadding(string value, bool important)
    {
      value = value.ToLower();
      if (value.Equals("inherit"))
      {
        RightPadding.Replace(new CSSValue<CSSNumber>() { Type = CSSValue<CSSNumber>.ValueType.Inherit, Important = important });
        LeftPadding.Replace(new CSSValue<CSSNumber>() { Type = CSSValue<CSSNumber>.ValueType.Inherit, Important = important });
        TopPadding.Replace(new CSSValue<CSSNumber>() { Type = CSSValue<CSSNumber>.ValueType.Inherit, Important = important });
        BottomPadding.Replace(new CSSValue<CSSNumber>() { Type = CSSValue<CSSNumber>.ValueType.Inherit, Important = important });
        return;
      }
      // Splits on single spaces in the same way, so empty tokens from double spaces count here
      // too.
      string[] values = value.Split(new String[] { " " }, StringSplitOptions.None);
      List<CSSValue<CSSNumber>> vales = new List<CSSValue<CSSNumber>>();
      foreach (string v in values)
        vales.Add(ReadNumber(v, important));
      // The one-to-four mapping is the same as in ReadMargin.
      if (vales.Count() == 1)
      {
        RightPadding.Replace(vales[0]);
        LeftPadding.Replace(vales[0]);
        TopPadding.Replace(vales[0]);
        BottomPadding.Replace(vales[0]);
      }
      else if (vales.Count() == 2)
      {
        RightPadding.Replace(vales[1]);
        LeftPadding.Replace(vales[1]);
        TopPadding.Replace(vales[0]);
        BottomPadding.Replace(vales[0]);
      }
      else if (vales.Count() == 3)
      {
        RightPadding.Replace(vales[1]);
        LeftPadding.Replace(vales[1]);
        TopPadding.Replace(vales[0]);
        BottomPadding.Replace(vales[2]);
      }
      else if (vales.Count() == 4)
      {
        RightPadding.Replace(vales[1]);
        LeftPadding.Replace(vales[3]);
        TopPadding.Replace(vales[0]);
        BottomPadding.Replace(vales[2]);
      }
    }

    /// <summary>
    /// Returns the stored Value whatever its Unit or Type, so 12pt, 12px and 12% all give 12.
    /// </summary>
    public double CSSNumberToPixel(CSSNumber number)
    {
      return number.Value;
    }
  }
}
