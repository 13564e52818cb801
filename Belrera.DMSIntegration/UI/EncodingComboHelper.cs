/*
 * Fills a WinForms combo box with a localized default entry followed by the sorted display names
 * of every encoding the runtime reports, and converts between a code page and the selection. Index
 * 0 stands for code page 0; other items map to encodings by display name, so PopulateEncodings
 * must run before the other two methods.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.UI
{
    public static class EncodingComboHelper
    {
        enum LexiconText
        {
            [LexiconDescription(4556, Context = "Default option from a list of encodings")]
            Default,
        }

        public static void PopulateEncodings(ComboBox comboBoxEncoding)
        {
            comboBoxEncoding.Items.Clear();

            comboBoxEncoding.Items.Add(LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.Default));

            EncodingInfo[] encodings = Encoding.GetEncodings();
            string[] encodingNames = new string[encodings.Length];
            for (int encIndex = 0; encIndex < encodings.Length; encIndex++)
            {
                EncodingInfo encodingInfo = encodings[encIndex];
                encodingNames[encIndex] = encodingInfo.DisplayName;
            }

            // Sorting breaks any link to GetEncodings order, which is why the other methods match
            // by display name rather than index.
            Array.Sort(encodingNames);

            for (int encNameIndex = 0; encNameIndex < encodingNames.Length; encNameIndex++)
            {
                comboBoxEncoding.Items.Add(encodingNames[encNameIndex]);
            }

            comboBoxEncoding.SelectedIndex = 0;
        }

        public static void SetSelectedCodePage(ComboBox comboBoxEncoding, int codePage)
        {
            if (codePage == 0)
            {
                comboBoxEncoding.SelectedIndex = 0;
            }
            else
            {
                foreach (EncodingInfo ei in Encoding.GetEncodings())
                {
                    if (ei.CodePage == codePage)
                    {
                        // There is no break, so the last matching encoding wins; an unknown code
                        // page leaves the selection as it was.
                        comboBoxEncoding.SelectedItem = ei.DisplayName;
                    }
                }
            }
        }

        public static int GetSelectedCodePage(ComboBox comboBoxEncoding)
        {
            int retVal = 0;
            // A SelectedIndex of 0 (default) or -1 (nothing selected) returns 0, as does a name
            // that matches no encoding.
            if (comboBoxEncoding.SelectedIndex > 0)
            {
                foreach (EncodingInfo ei in Encoding.GetEncodings())
                {
                    if (ei.DisplayName == (string)comboBoxEncoding.SelectedItem)
                    {
                        retVal = ei.CodePage;
                        break;
                    }
                }
            }
            return retVal;
        }

    }
}
