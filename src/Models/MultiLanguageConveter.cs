/*
 * Translates WPF control text through GlobalVariables.Languages_dictionary, whose keys pair a
 * source string with a control name and carry a width and font details. The single-value Convert
 * receives the control itself, works out a width from Width or MaxWidth, asks Get_translation for
 * text, then writes the result back into the control's Text, Content or Header. The multi-value
 * Convert does the lookup but only returns the text. Get_translation also submits a key to
 * Manager.Add_language_key when a pair is new or its layout details differ, so any conversion may
 * submit one.
 */
using MahApps.Metro.Controls;
using Server;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZALVEFEN.Models
{
    /// <summary>
    /// Result text and width live in instance fields, and each Convert starts by resetting
    /// both.
    /// </summary>
    public class MultiLanguageConveter : IValueConverter, IMultiValueConverter
    {
        #region no agregate values
        /// <summary>
        /// Each Convert drops every exception, so the value returned is whatever this field held
        /// when the throw happened. That is the empty string if the failure came before
        /// Get_translation returned.
        /// </summary>
        private string Translated_text;
        /// <summary>
        /// A value of 0.0 marks a control without a usable width, and Get_translation treats that
        /// value specially when a stored entry is empty.
        /// </summary>
        private double Max_width;

        /// <summary>
        /// value must be the control, not its text. The translated text is both written back into
        /// that control and returned.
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
                    case TextBlock text_block:
                        // Width is used if it is a finite number, otherwise MaxWidth if finite,
                        // otherwise 0. A TextBlock with Width NaN and MaxWidth 180 gets 180, and
                        // one with both unset (NaN and Infinity) gets 0. The same rule repeats for
                        // the other control types below.
                        if (!double.IsNaN(text_block.Width) && !double.IsInfinity(text_block.Width))
                        {
                            Max_width = text_block.Width;
                        }
                        else if (!double.IsNaN(text_block.MaxWidth) && !double.IsInfinity(text_block.MaxWidth))
                        {
                            Max_width = text_block.MaxWidth;
                        }
                        // A wrapping TextBlock whose height is unbounded (Height NaN, MaxHeight
                        // Infinity) has its width recorded as 0. With Width 200, wrapping and no
                        // height limit the result is 0, while adding MaxHeight 40 keeps 200.
                        if (Max_width != 0.0 && text_block.TextWrapping != TextWrapping.NoWrap)
                        {
                            if (double.IsInfinity(text_block.MaxHeight) && double.IsNaN(text_block.Height))
                            {
                                Max_width = 0.0;
                            }
                        }
                        // A null Text skips translation, so the control stays as it was and the
                        // empty string is returned.
                        if (text_block.Text != null)
                        {
                            Translated_text = Get_translation(text_block.Text, text_block.Name, Max_width, text_block.FontWeight.ToString(), text_block.FontFamily.ToString(), text_block.FontStyle.ToString(), text_block.FontStretch.ToString(), text_block.FontSize);
                            // Writing back replaces the text this converter reads, so a later
                            // Convert on the same control looks up the already translated string
                            // as its source.
                            text_block.Text = Translated_text;
                            text_block.GetBindingExpression(TextBlock.TextProperty);
                        }
                        break;
                    #endregion

                    #region Label
                    case Label label:
                        if (!double.IsNaN(label.Width) && !double.IsInfinity(label.Width))
                        {
                            Max_width = label.Width;
                        }
                        else if (!double.IsNaN(label.MaxWidth) && !double.IsInfinity(label.MaxWidth))
                        {
                            Max_width = label.MaxWidth;
                        }
                        // Only string content is translated. A control holding any other content,
                        // such as a nested element, keeps it, and the empty string is returned.
                        if (label.Content is string)
                        {

                            Translated_text = Get_translation(label.Content.ToString(), label.Name, Max_width, label.FontWeight.ToString(), label.FontFamily.ToString(), label.FontStyle.ToString(), label.FontStretch.ToString(), label.FontSize);
                            label.Content = Translated_text;
                        }
                        break;
                    #endregion

                    #region Button
                    case Button button:
                        if (!double.IsNaN(button.Width) && !double.IsInfinity(button.Width))
                        {
                            Max_width = button.Width;
                        }
                        else if (!double.IsNaN(button.MaxWidth) && !double.IsInfinity(button.MaxWidth))
                        {
                            Max_width = button.MaxWidth;
                        }
                        if (button.Content is string)
                        {
                            Translated_text = Get_translation(button.Content.ToString(), button.Name, Max_width, button.FontWeight.ToString(), button.FontFamily.ToString(), button.FontStyle.ToString(), button.FontStretch.ToString(), button.FontSize);
                            button.Content = Translated_text;
                        }
                        break;
                    #endregion

                    #region CheckBox
                    case CheckBox check_box:
                        if (!double.IsNaN(check_box.Width) && !double.IsInfinity(check_box.Width))
                        {
                            Max_width = check_box.Width;
                        }
                        else if (!double.IsNaN(check_box.MaxWidth) && !double.IsInfinity(check_box.MaxWidth))
                        {
                            Max_width = check_box.MaxWidth;
                        }
                        if (check_box.Content is string)
                        {
                            Translated_text = Get_translation(check_box.Content.ToString(), check_box.Name, Max_width, check_box.FontWeight.ToString(), check_box.FontFamily.ToString(), check_box.FontStyle.ToString(), check_box.FontStretch.ToString(), check_box.FontSize);
                            check_box.Content = Translated_text;
                        }
                        break;
                    #endregion

                    // A ComboBox is left alone and yields the empty string.
                    case ComboBox comboBox:
                        break;

                    #region MetroTabItem
                    case MetroTabItem tab_item:

                        if (!double.IsNaN(tab_item.Width) && !double.IsInfinity(tab_item.Width))
                        {
                            Max_width = tab_item.Width;
                        }
                        else if (!double.IsNaN(tab_item.MaxWidth) && !double.IsInfinity(tab_item.MaxWidth))
                        {
                            Max_width = tab_item.MaxWidth;
                        }
                        // Unlike the other cases, any non-null Header is accepted here. Its
                        // ToString text is translated, and the header is replaced by a string.
                        if (tab_item.Header != null)
                        {
                            Translated_text = Get_translation(tab_item.Header.ToString(), tab_item.Name, Max_width, tab_item.FontWeight.ToString(), tab_item.FontFamily.ToString(), tab_item.FontStyle.ToString(), tab_item.FontStretch.ToString(), tab_item.FontSize);
                            tab_item.Header = Translated_text;
                        }
                        break;
                    #endregion

                    #region Expander
                    case Expander expander:
                        
                        if (!double.IsNaN(expander.Width) && !double.IsInfinity(expander.Width))
                        {
                            Max_width = expander.Width;
                        }
                        else if (!double.IsNaN(expander.MaxWidth) && !double.IsInfinity(expander.MaxWidth))
                        {
                            Max_width = expander.MaxWidth;
                        }
                        if (expander.Header is string)
                        {
                            Translated_text = Get_translation(expander.Header.ToString(), expander.Name, Max_width, expander.FontWeight.ToString(), expander.FontFamily.ToString(), expander.FontStyle.ToString(), expander.FontStretch.ToString(), expander.FontSize);
                            expander.Header = Translated_text;
                        }
                        break;
                    #endregion

                    #region RadioButton
                    case RadioButton radio_button:
                        if (!double.IsNaN(radio_button.Width) && !double.IsInfinity(radio_button.Width))
                        {
                            Max_width = radio_button.Width;
                        }
                        else if (!double.IsNaN(radio_button.MaxWidth) && !double.IsInfinity(radio_button.MaxWidth))
                        {
                            Max_width = radio_button.MaxWidth;
                        }
                        if (radio_button.Content is string)
                        {
                            Translated_text = Get_translation(radio_button.Content.ToString(), radio_button.Name, Max_width, radio_button.FontWeight.ToString(), radio_button.FontFamily.ToString(), radio_button.FontStyle.ToString(), radio_button.FontStretch.ToString(), radio_button.FontSize);
                            radio_button.Content = Translated_text;
                        }
                        break;
                    #endregion
                    // A plain string passes through untranslated, and any other unmatched value
                    // yields the empty string.
                    default:
                        if (value is string)
                            Translated_text = (value as string);
                        break;
                }
            }
            catch (System.Exception)
            { }
            return Translated_text;
        }

        /// <summary>
        /// Returns the text to show for source_string on the control named controller_name, and may
        /// submit a key describing that control's width and font. Each lookup scans the dictionary
        /// keys in order and takes the first match.
        /// </summary>
        private string Get_translation(string source_string, string controller_name, double max_width, string font_weight = "", string font_family = "",
            string font_style = "", string font_stretch = "", double font_size = 0)
        {
            string _Translated_text = source_string;
            // Text with no ASCII letter, such as "12:30" or "%", is returned as is and never
            // recorded, and the empty string is treated the same way.
            if (source_string == string.Empty || System.Text.RegularExpressions.Regex.Matches(source_string, "[a-zA-Z]").Count == 0)
                return source_string;
            GlobalVariables.TranslationRowType currentKey = GlobalVariables.Languages_dictionary.Keys.FirstOrDefault(key => (key.Source_string == source_string) && (key.Controller_name == controller_name));
            if (currentKey != null)
            {
                // A stored non-empty translation is used only when a language other than Blank is
                // selected. With Blank selected, the source text is kept even though the entry
                // exists.
                if (GlobalVariables.Selected_language != GlobalVariables.LanguagesType.Blank && GlobalVariables.Languages_dictionary[currentKey] != string.Empty)
                    _Translated_text = GlobalVariables.Languages_dictionary[currentKey];
                else if (GlobalVariables.Languages_dictionary[currentKey] == string.Empty )
                {
                    // An empty entry is filled from another control's non-empty entry for the same
                    // text only when this control's width is 0, so a control 120 wide keeps its
                    // source text. This borrowing does not check the selected language.
                    if (max_width == 0)
                    {
                        GlobalVariables.TranslationRowType similar_key =
                            GlobalVariables.Languages_dictionary.Keys.FirstOrDefault(key => (key.Source_string ==
                            source_string && key.Controller_name != controller_name));
                        if (similar_key != null && GlobalVariables.Languages_dictionary[similar_key] != null && GlobalVariables.Languages_dictionary[similar_key] != string.Empty)
                            _Translated_text = GlobalVariables.Languages_dictionary[similar_key];
                    }
                }
                // If the stored width or any font detail differs from the current one, the pair is
                // submitted again with the current values and true as the last argument. For
                // example, a key stored with Max_witdh 100 on a control now 150 wide is submitted
                // with 150. Font_size is compared with exact double equality.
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
                // When a translation is borrowed, nothing is submitted for this pair, so the same
                // search runs again on every later conversion of it.
                if (similar_key != null && GlobalVariables.Languages_dictionary[similar_key] != null && GlobalVariables.Languages_dictionary[similar_key] != string.Empty)
                {
                    _Translated_text = GlobalVariables.Languages_dictionary[similar_key];
                }
                else if (source_string != null && source_string != string.Empty)
                {
                    // The pair is submitted with false as its last argument, and the source text
                    // is returned. source_string can't be empty here, because empty input returned
                    // early.
                    Manager.Add_language_key(new GlobalVariables.TranslationRowType(source_string, controller_name, max_width, font_weight,
                        font_family, font_style, font_stretch, font_size, -1, false));
                }
            }
            return _Translated_text;
        }
        #endregion

        #region aggregate values

        /// <summary>
        /// Both ConvertBack overloads throw NotSupportedException, so bindings that use this
        /// converter must be one-way.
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
                    case TextBlock text_block:
                        // A Width that is not NaN is taken; otherwise both remaining branches take
                        // MaxWidth, even when it is Infinity. An auto-width TextBlock with no
                        // MaxWidth therefore reports Infinity rather than 0, so the width-0
                        // borrowing in Get_translation skips it, and any key it submits records
                        // Infinity.
                        if (!double.IsNaN(text_block.Width))
                        {
                            Max_width = text_block.Width;
                        }
                        else if (!double.IsInfinity(text_block.MaxWidth))
                        {
                            Max_width = text_block.MaxWidth;
                        }
                        else
                            Max_width = text_block.MaxWidth;
                        if (text_block.Text != null)
                        {
                            // This translates the bound text in values[1], not text_block.Text, which
                            // only has to be non-null.
                            Translated_text = Get_translation(values[1].ToString(), text_block.Name, Max_width, text_block.FontWeight.ToString(), text_block.FontFamily.ToString(), text_block.FontStyle.ToString(), text_block.FontStretch.ToString(), text_block.FontSize);
                        }
                        break;
                    #endregion

                    #region Label
                    case Label label:
                        // Label and Button set no width in this form, so they always pass 0. They
                        // also translate their own Content rather than values[1].
                        if (label.Content is string)
                        {
                            Translated_text = Get_translation(label.Content.ToString(), label.Name, Max_width, label.FontWeight.ToString(), label.FontFamily.ToString(), label.FontStyle.ToString(), label.FontStretch.ToString(), label.FontSize);
                        }
                        break;
                    #endregion

                    #region Button
                    case Button button:
                        if (button.Content is string)
                        {
                            Translated_text = Get_translation(button.Content.ToString(), button.Name, Max_width, button.FontWeight.ToString(), button.FontFamily.ToString(), button.FontStyle.ToString(), button.FontStretch.ToString(), button.FontSize);
                        }
                        break;
                    #endregion

                    #region ComboBox
                    // This case matches only when values[0] is the string "ComboBox", and the
                    // result is the empty string.
                    case string c when c == "ComboBox":
                        break;
                    #endregion

                    default:
                        // When the first value is not a listed control, a string in values[1]
                        // passes through untranslated. An array with fewer than two elements
                        // throws IndexOutOfRangeException inside the try, and the empty string is
                        // returned.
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
