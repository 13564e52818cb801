using System;
using Belrera.Common;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core.AddField
{
    /// <summary>
    /// Edits the fixed-width layout of one field row. Values are only written back to the row when
    /// OK is clicked.
    /// </summary>
    public class AddFieldLayoutPresenter
    {
        private IAddFieldLayoutView view;
        private AddFieldModel model;
        private Configuration config;
        public const int DEFAULT_DELIMITED_FIXED_WIDTH_SIZE = 0;

        public AddFieldLayoutPresenter(IAddFieldLayoutView view, AddFieldModel model, Configuration config)
        {
            this.view = view;
            this.model = model;

            this.config = config;

            view.OkClicked += new EventHandler(view_OkClicked);

            // When the whole configuration is fixed-width, the per-field option is forced on and
            // locked. Otherwise the width starts at 0 unless the row already has its own
            // fixed-width layout, which overrides both.
            view.FixedWidthEnabled = !config.FixedWidth;
            view.FixedWidthSelected = config.FixedWidth;
            view.FieldWidthSize = config.FixedWidth ? model.Row.FixedWidthSize : DEFAULT_DELIMITED_FIXED_WIDTH_SIZE;
            if (model.Row.IsFixedWidthLayout)
            {
                view.FixedWidthSelected = true;
                view.FieldWidthSize = model.Row.FixedWidthSize;
            }
            view.AlignToOption = EnumHelper.StringToEnum<AlignTo>(model.Row.LayoutAlignTo).ToString();
            view.PadWithOption = EnumHelper.StringToEnum<PadWith>(model.Row.LayoutPadWith).ToString();
        }

        public void Disconnect()
        {
            // Removing a new delegate works because delegates compare equal by target and method.
            view.OkClicked -= new EventHandler(view_OkClicked);
        }

        private void view_OkClicked(object sender, EventArgs e)
        {
            transferViewContentsToRowData(model.Row);
        }

        private void transferViewContentsToRowData(DMSIntegration.Data.DmsConnection.FieldRow row)
        {
            row.IsFixedWidthLayout = view.FixedWidthSelected;
            row.FixedWidthSize = view.FieldWidthSize;
            row.LayoutAlignTo = view.AlignToOption;
            row.LayoutPadWith = view.PadWithOption;
        }
    }
}
