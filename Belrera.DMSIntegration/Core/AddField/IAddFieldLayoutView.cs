using System;
using Belrera.DMSIntegration.Data;
using System.Windows.Forms;

namespace Belrera.DMSIntegration.Core.AddField
{
    public interface IAddFieldLayoutView
    {
        #region Events
        event EventHandler OkClicked;
        #endregion
        bool FixedWidthSelected { get; set; }
        bool FixedWidthEnabled { get; set; }
        int FieldWidthSize { get; set; }
        string AlignToOption { get; set; }
        /// <summary>
        /// Padding is passed as a string here, not as a PadWith value.
        /// </summary>
        string PadWithOption { get; set; }
    }
}
