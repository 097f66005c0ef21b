using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using Server;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ZALVEFEN.Models
{
    /// <summary>
    /// Result text and width live in instance fields, and each Convert starts by resetting
    /// both.
    /// </summary>
    public class MultiLanguageConveter : IValueConverter, IMultiValueConverter
    {
        #region no agregate values
        private string Translated_text;
        private double Max_width;

        /// <summary>
        /// The single-value form translates the control's own text in place and also returns it. A
        /// finite Width wins, then a finite MaxWidth, and otherwise the width is 0, meaning no
        /// fixed width.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Translated_text = string.Empty;
            Max_width = 0.0;
            try
            {
                switch (value)
                {
                    #region TextBlock
                    case TextBlock block:
                        TextBlock d = block;
                        if (!double.IsNaN(d.Width) && !double.IsInfinity(d.Width))
                        {
                            Max_width = d.Width;
                        }
                        else if (!double.IsNaN(d.MaxWidth) && !double.IsInfinity(d.MaxWidth))
                        {
                            Max_width = d.MaxWidth;
                        }
                        if (Max_width != 0.0 && d.TextWrapping != TextWrapping.NoWrap)
                        {
                            // Wrapping text with no height limit can grow downward, so its width
                            // is treated as 0. E.g. Width 120 with wrapping on, Height unset and
                            // MaxHeight infinite gives 0.
                            if (double.IsInfinity(d.MaxHeight) && double.IsNaN(d.Height))
                            {
                                Max_width = 0.0;
                            }
                        }
                        if (d.Text != null)
                        {
                            Translated_text = Get_translation(d.Text, d.Name, Max_width, d.FontWeight.ToString(), d.FontFamily.ToString(), d.FontStyle.ToString(), d.FontStretch.ToString(), d.FontSize);
                            // The control is updated directly, as well as through the return
                            // value.
                            d.Text = Translated_text;
                            d.GetBindingExpression(TextBlock.TextProperty);
                        }
                        break;
                    #endregion

                    #region Label
                    case Label label:
                        Label l = label;
                        if (!double.IsNaN(l.Width) && !double.IsInfinity(l.Width))
                        {
                            Max_width = l.Width;
                        }
                        else if (!double.IsNaN(l.MaxWidth) && !double.IsInfinity(l.MaxWidth))
                        {
                            Max_width = l.MaxWidth;
                        }
                        // Only plain string content is translated. Content that is another element
                        // is left alone.
                        if (l.Content is string)
                        {

                            Translated_text = Get_translation(l.Content.ToString(), l.Name, Max_width, l.FontWeight.ToString(), l.FontFamily.ToString(), l.FontStyle.ToString(), l.FontStretch.ToString(), l.FontSize);
                            l.Content = Translated_text;
                        }
                        break;
                    #endregion

                    #region Button
                    case Button button:
                        Button b = button;
                        if (!double.IsNaN(b.Width) && !double.IsInfinity(b.Width))
                        {
                            Max_width = b.Width;
                        }
                        else if (!double.IsNaN(b.MaxWidth) && !double.IsInfinity(b.MaxWidth))
                        {
                            Max_width = b.MaxWidth;
                        }
                        if (b.Content is string)
                        {
                            Translated_text = Get_translation(b.Content.ToString(), b.Name, Max_width, b.FontWeight.ToString(), b.FontFamily.ToString(), b.FontStyle.ToString(), b.FontStretch.ToString(), b.FontSize);
                            b.Content = Translated_text;
                        }
                        break;
                    #endregion

                    #region CheckBox
                    case CheckBox checkBox:
                        CheckBox c = checkBox;
                        if (!double.IsNaN(c.Width) && !double.IsInfinity(c.Width))
                        {
                            Max_width = c.Width;
                        }
                        else if (!double.IsNaN(c.MaxWidth) && !double.IsInfinity(c.MaxWidth))
                        {
                            Max_width = c.MaxWidth;
                        }
                        if (c.Content is string)
                        {
                            Translated_text = Get_translation(c.Content.ToString(), c.Name, Max_width, c.FontWeight.ToString(), c.FontFamily.ToString(), c.FontStyle.ToString(), c.FontStretch.ToString(), c.FontSize);
                            c.Content = Translated_text;
                        }
                        break;
                    #endregion

                    // Combo boxes are skipped and get an empty result.
                    case ComboBox comboBox:
                        break;

                    #region MetroTabItem
                    case MetroTabItem tabItem:
                        MetroTabItem t = tabItem;

                        if (!double.IsNaN(t.Width) && !double.IsInfinity(t.Width))
                        {
                            Max_width = t.Width;
                        }
                        else if (!double.IsNaN(t.MaxWidth) && !double.IsInfinity(t.MaxWidth))
                        {
                            Max_width = t.MaxWidth;
                        }
                        // Any non-null header is translated through ToString, so a non-string
                        // header is replaced by its text form.
                        if (t.Header != null)
                        {
                            Translated_text = Get_translation(t.Header.ToString(), t.Name, Max_width, t.FontWeight.ToString(), t.FontFamily.ToString(), t.FontStyle.ToString(), t.FontStretch.ToString(), t.FontSize);
                            t.Header = Translated_text;
                        }
                        break;
                    #endregion

                    #region Expander
                    case Expander expander:
                        Expander e = expander;
                        
                        if (!double.IsNaN(e.Width) && !double.IsInfinity(e.Width))
                        {
                            Max_width = e.Width;
                        }
                        else if (!double.IsNaN(e.MaxWidth) && !double.IsInfinity(e.MaxWidth))
                        {
                            Max_width = e.MaxWidth;
                        }
                        if (e.Header is string)
                        {
                            Translated_text = Get_translation(e.Header.ToString(), e.Name, Max_width, e.FontWeight.ToString(), e.FontFamily.ToString(), e.FontStyle.ToString(), e.FontStretch.ToString(), e.FontSize);
                            e.Header = Translated_text;
                        }
                        break;
                    #endregion

                    #region RadioButton
                    case RadioButton radioButton:
                        RadioButton r = radioButton;
                        if (!double.IsNaN(r.Width) && !double.IsInfinity(r.Width))
                        {
                            Max_width = r.Width;
                        }
                        else if (!double.IsNaN(r.MaxWidth) && !double.IsInfinity(r.MaxWidth))
                        {
                            Max_width = r.MaxWidth;
                        }
                        if (r.Content is string)
                        {
                            Translated_text = Get_translation(r.Content.ToString(), r.Name, Max_width, r.FontWeight.ToString(), r.FontFamily.ToString(), r.FontStyle.ToString(), r.FontStretch.ToString(), r.FontSize);
                            r.Content = Translated_text;
                        }
                        break;
                    #endregion
                    default:
                        // For any other value, a string passes through untranslated and anything
                        // else gives an empty string.
                        if (value is string)
                            Translated_text = (value as string);
                        break;
                }
            }
            catch (System.Exception)
            { }
            // Any exception is swallowed, and the text set so far is returned, which is empty if
            // translation never finished.
            return Translated_text;
        }

        /// <summary>
        /// Looks up text by the pair of source string and control name. It also records the
        /// control's width and font, so new or changed controls get registered with Manager.
        /// </summary>
        private string Get_translation(string source_string, string controller_name, double max_width, string font_weight = "", string font_family = "",
            string font_style = "", string font_stretch = "", double font_size = 0)
        {
            string _Translated_text = source_string;
            // Empty text, or text with no Latin letter, is returned as is, e.g. "12.5" or "%".
            if (source_string == string.Empty || System.Text.RegularExpressions.Regex.Matches(source_string, "[a-zA-Z]").Count == 0)
                return source_string;
            // Every call scans all keys in turn.
            GlobalVariables.TranslationRowType currentKey = GlobalVariables.Languages_dictionary.Keys.FirstOrDefault(key => (key.Source_string == source_string) && (key.Controller_name == controller_name));
            if (currentKey != null)
            {
                // The stored translation is used only when a language other than Blank is selected
                // and the entry is non-empty.
                if (GlobalVariables.Selected_language != GlobalVariables.LanguagesType.Blank && GlobalVariables.Languages_dictionary[currentKey] != string.Empty)
                    _Translated_text = GlobalVariables.Languages_dictionary[currentKey];
                else if (GlobalVariables.Languages_dictionary[currentKey] == string.Empty )
                {
                    // An empty entry may borrow from the same text on another control, but only
                    // when this control has no fixed width.
                    if (max_width == 0)
                    {
                        GlobalVariables.TranslationRowType similar_key =
                            GlobalVariables.Languages_dictionary.Keys.FirstOrDefault(key => (key.Source_string ==
                            source_string && key.Controller_name != controller_name));
                        if (similar_key != null && GlobalVariables.Languages_dictionary[similar_key] != null && GlobalVariables.Languages_dictionary[similar_key] != string.Empty)
                            _Translated_text = GlobalVariables.Languages_dictionary[similar_key];
                    }
                }
                // If the width or any font value differs from the stored key, the key is
                // registered again with these values. Known keys pass true here and new ones pass
                // false.
                if ((currentKey.Max_witdh != max_width || currentKey.Font_weight != font_weight ||
                    currentKey.Font_family != font_family || currentKey.Font_style != font_style ||
                    currentKey.Font_stretch != font_stretch) || currentKey.Font_size != font_size)
                {
                    Manager.Add_language_key(new GlobalVariables.TranslationRowType(source_string, controller_name, max_width, font_weight, 
                        font_family, font_style, font_stretch, font_size, -1, true));
                }
            }
            else
            {
                // For an unknown pair, reuse the non-empty entry of another control with the same
                // text and the same width.
                GlobalVariables.TranslationRowType similar_key = GlobalVariables.Languages_dictionary.Keys.FirstOrDefault(key =>
                (key.Source_string == source_string && key.Controller_name != controller_name && key.Max_witdh == max_width));
                if (similar_key != null && GlobalVariables.Languages_dictionary[similar_key] != null && GlobalVariables.Languages_dictionary[similar_key] != string.Empty)
                {
                    _Translated_text = GlobalVariables.Languages_dictionary[similar_key];
                }
                else if (source_string != null && source_string != string.Empty)
                {
                    // Otherwise register the new key, and the source text stays as the result.
                    Manager.Add_language_key(new GlobalVariables.TranslationRowType(source_string, controller_name, max_width, font_weight,
                        font_family, font_style, font_stretch, font_size, -1, false));
                }
            }
            return _Translated_text;
        }
        #endregion

        #region aggregate values

        /// <summary>
        /// The conversion is one-way, and translated text is never written back.
        /// </summary>
        public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// In the multi-value form, values[0] is the control and values[1] the bound text. The
        /// result is only returned, and the control is not modified. The width starts at 0, as in
        /// the single-value form, so no control takes the width of the one before it.
        /// </summary>
        public object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            Translated_text = string.Empty;
            Max_width = 0.0;
            try
            {
                switch (values[0])
                {
                    #region TextBlock
                    case TextBlock block:
                        TextBlock d = block;
                        // Unlike the single-value form, an unset Width falls back to MaxWidth even
                        // when that is infinite.
                        if (!double.IsNaN(d.Width))
                        {
                            Max_width = d.Width;
                        }
                        else if (!double.IsInfinity(d.MaxWidth))
                        {
                            Max_width = d.MaxWidth;
                        }
                        else
                            Max_width = d.MaxWidth;
                        if (d.Text != null)
                        {
                            // This translates the bound text in values[1], not d.Text, which only
                            // has to be non-null.
                            Translated_text = Get_translation(values[1].ToString(), d.Name, Max_width, d.FontWeight.ToString(), d.FontFamily.ToString(), d.FontStyle.ToString(), d.FontStretch.ToString(), d.FontSize);
                        }
                        break;
                    #endregion

                    #region Label
                    case Label label:
                        Label l = label;
                        if (l.Content is string)
                        {
                            Translated_text = Get_translation(l.Content.ToString(), l.Name, Max_width, l.FontWeight.ToString(), l.FontFamily.ToString(), l.FontStyle.ToString(), l.FontStretch.ToString(), l.FontSize);
                        }
                        break;
                    #endregion

                    #region Button
                    case Button button:
                        Button b = button;
                        if (b.Content is string)
                        {
                            Translated_text = Get_translation(b.Content.ToString(), b.Name, Max_width, b.FontWeight.ToString(), b.FontFamily.ToString(), b.FontStyle.ToString(), b.FontStretch.ToString(), b.FontSize);
                        }
                        break;
                    #endregion

                    #region ComboBox
                    // A literal "ComboBox" in values[0] marks a combo box, and it gets an empty
                    // result.
                    case string c when c == "ComboBox":
                        break;
                    #endregion

                    default:
                        // The fallback is the bound text in values[1], untranslated.
                        if (values[1] is string)
                            Translated_text = (values[1] as string);
                        break;
                }
            }
            catch (System.Exception)
            { }
            return Translated_text;
        }

        public object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
