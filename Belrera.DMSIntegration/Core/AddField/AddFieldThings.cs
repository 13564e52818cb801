using System.Drawing.Design;
using System.Windows.Forms;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Data;
using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Core.AddField
{
    /// <summary>
    /// Members get 0 and 1 from declaration order. Each carries the lexicon entry for its combo
    /// text, and the Context string tells translators where the text appears.
    /// </summary>
    public enum AlignTo
    {
        [LexiconDescription(1125, "Left", Context = "Field Layout Aligned To: left  combo option")]
        Left,

        [LexiconDescription(1332, "Right", Context = "Field Layout Aligned To: right combo option")]
        Right,
    }

    /// <summary>
    /// Sets up the add-field view for one kind of field. The base class hides every panel and shows
    /// none, which suits field types that have no options.
    /// </summary>
    public class Customiser
    {
        /// <summary>
        /// Every override calls HideAllPanels first so that panels from the previously chosen field
        /// type never stay visible.
        /// </summary>
        public virtual void UpdateDisplay(IAddFieldView v)
        {
            v.HideAllPanels();
        }

        /// <summary>
        /// Not virtual, so every field type writes the example text the same way.
        /// </summary>
        public void UpdateExampleText(IAddFieldView v, string contents)
        {
            v.ExampleText = contents;
        }
    }

    public class ItemNumberCustomiser : Customiser
    {
        public override void UpdateDisplay(IAddFieldView v)
        {
            v.HideAllPanels();
            v.ShowFormatWithPanel();
        }
    }

    public class PriceCustomiser : Customiser
    {
        public override void UpdateDisplay(IAddFieldView v)
        {
            v.HideAllPanels();
            v.ShowFormatPricePanel();
        }
    }

    /// <summary>
    /// Shows no panel and disables formatting. BlankFieldCustomiser takes the same two steps.
    /// </summary>
    public class UnformattableCustomiser : Customiser
    {
        public override void UpdateDisplay(IAddFieldView v)
        {
            v.HideAllPanels();
            v.DisableFormat();
        }
    }

    public class TextCustomiser : Customiser
    {
        public override void UpdateDisplay(IAddFieldView v)
        {
            v.HideAllPanels();
            v.ShowTextPanel();
        }
    }

    public class CharacterCodeCustomiser : Customiser
    {
        public override void UpdateDisplay(IAddFieldView v)
        {
            v.HideAllPanels();
            v.ShowCharacterCodePanel();
        }
    }

    public class SpecialKeyCustomiser : Customiser
    {
        public override void UpdateDisplay(IAddFieldView v)
        {
            v.HideAllPanels();
            v.ShowSpecialKeyPanel();
        }
    }

    public class BlankFieldCustomiser : Customiser
    {
        public override void UpdateDisplay(IAddFieldView view)
        {
            view.HideAllPanels();
            view.DisableFormat();
        }
    }

    public class DelayCustomiser : Customiser
    {
        public override void UpdateDisplay(IAddFieldView v)
        {
            v.HideAllPanels();
            v.ShowDelayPanel();
        }
    }

    /// <summary>
    /// Same as the base class: header fields get no option panel.
    /// </summary>
    public class HeaderCustomiser : Customiser
    {
        public override void UpdateDisplay(IAddFieldView v)
        {
            v.HideAllPanels();
        }
    }
}
