using System;
using Belrera.DMSIntegration.Data;
using System.Windows.Forms;

namespace Belrera.DMSIntegration.Core.AddField
{
    public interface IAddFieldView
    {
        #region Events
        event EventHandler FieldTypeChanged;
        event EventHandler ContentsChanged;
        event EventHandler FormatLayout;
        event EventHandler OkClicked;
        event EventHandler CancelClicked;
        #endregion
        void Configure(Configuration config);
        void LoadModel(AddFieldModel model, Configuration config);
        /// <summary>
        /// Set-only: the view shows the preview text but never reports it back.
        /// </summary>
        string ExampleText { set; }
        void HideAllPanels();
        void ShowFormatWithPanel();
        void ShowFormatPricePanel();
        void ShowTextPanel();
        void DisableFormat();
        void ShowCharacterCodePanel();
        void ShowSpecialKeyPanel();
        void ShowDelayPanel();
        #region Getters/Setters
        int FieldTypeSelected { get; }
        ComboItem FieldTypeSelectedComboItem {get; set;}
        /// <summary>
        /// Read-only here, while IAddFieldLayoutView exposes a settable width.
        /// </summary>
        int FieldWidthSize { get; }
        bool FormatWithSelected {get; set;}
        bool FormatPriceSelected { get; set; } 
        string FormatWithOption {get; set;}
        string FormatPriceOption { get; set; }
        bool ChangeCaseToSelected {get; set;}
        string ChangeCaseToOption {get; set;}
        string CustomText {get; set;}
        int CharacterCode {get; set;}
        string SpecialKey {get; set;}
        /// <summary>
        /// Shift, Ctrl and Alt are separate flags from SpecialKey. SendKeysCodes holds the prefix
        /// character for each.
        /// </summary>
        bool SpecialKeyShift { get; set; }
        bool SpecialKeyCtrl { get; set; }
        bool SpecialKeyAlt { get; set; }
        int Delay {get; set;}
        #endregion
    }
}
