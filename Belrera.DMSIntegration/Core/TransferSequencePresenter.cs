using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
    public class SequenceItem
    {
        private string sequence = string.Empty;
        private int delay = 0;

        /// <summary>
        /// A null sequence becomes empty and the delay stays 0. The two-argument constructor stores
        /// its values as given.
        /// </summary>
        public SequenceItem(string sequence)
        {
            if (sequence != null) this.sequence = sequence;
        }

        public SequenceItem(string sequence, int delay)
        {
            this.sequence = sequence;
            this.delay = delay;
        }

        public string Seqence
        {
            get { return sequence; }
        }

        public int Delay
        {
            get { return delay; }
        }
    }

    public class TransferSequencePresenter
    {
        /// <summary>
        /// This wraps a field row so the list shows its display name through ToString.
        /// </summary>
        private class SequenceFieldBinder
        {
            private DmsConnection.FieldRow field;

            public SequenceFieldBinder(DmsConnection.FieldRow field)
            {
                this.field = field;
            }

            public DmsConnection.FieldRow Field
            {
                get { return this.field; }
            }

            public override string ToString()
            {
                return FieldDisplay.GetName(field);
            }
        }

        public event AddFieldDelegate AddFieldTyped;

        public event AddFieldDelegate AddField;

        public event AddFieldDelegate AddFieldWithValues;

        private DmsConnection model;
        private ITransferSequenceView view;
        private string franchiseCode;

        public TransferSequencePresenter(
            DmsConnection model,
            ITransferSequenceView view,
            string franchiseCode)
        {
            this.model = model;
            this.view = view;
            this.franchiseCode = franchiseCode;

            FieldSequencer sequencer = new FieldSequencer(model);
            // This loads the saved sequence for the view's group and inquiry flag.
            foreach (DmsConnection.FieldRow row in ((DmsConnection.FieldDataTable)sequencer.GetSequence(view.FieldGroup, view.IsInquiry)).Rows)
                view.TransferSequence.Add(new SequenceFieldBinder(row));

            updateExample();

            view.AddAdvanced += view_AddAdvanced;
            view.AddWellKnownField += view_AddWellKnownField;
            view.Clear += view_Clear;
            view.Edit += view_Edit;
            view.ClearAll += view_ClearAll;
            view.MoveDown += view_MoveDown;
            view.MoveUp += view_MoveUp;
            view.AcceptChangesCalled += view_AcceptChangesCalled;
        }

        private void view_AcceptChangesCalled(object sender, EventArgs e)
        {
            // Each row's values are copied into a new table, because a DataRow can belong to only
            // one table.
            DmsConnection.FieldDataTable newData = new DmsConnection.FieldDataTable();
            foreach (SequenceFieldBinder binder in view.TransferSequence)
            {
                DmsConnection.FieldRow newRow = newData.NewFieldRow();
                newRow.ItemArray = binder.Field.ItemArray;
                newData.AddFieldRow(newRow);
            }
            FieldSequencer sequencer = new FieldSequencer(model);
            // The saved sequence follows the current order of the list.
            sequencer.WriteSequence(view.FieldGroup, view.IsInquiry, newData);
        }

        private void view_MoveUp(object sender, EventArgs e)
        {
            int index = view.TransferSequence.IndexOf(view.CurrentSelectedSequence);
            object currentItem = view.CurrentSelectedSequence;
            if (index > 0)
            {
                view.TransferSequence.RemoveAt(index);
                view.TransferSequence.Insert(index - 1, currentItem);
                view.CurrentSelectedSequence = currentItem;
            }
            updateExample();
        }

        private void view_MoveDown(object sender, EventArgs e)
        {
            int index = view.TransferSequence.IndexOf(view.CurrentSelectedSequence);
            object currentItem = view.CurrentSelectedSequence;
            if (index >= 0 && index < view.TransferSequence.Count - 1)
            {
                view.TransferSequence.RemoveAt(index);
                view.TransferSequence.Insert(index + 1, currentItem);
                view.CurrentSelectedSequence = currentItem;
            }
            updateExample();
        }

        private void view_ClearAll(object sender, EventArgs e)
        {
            view.TransferSequence.Clear();
            updateExample();
        }

        private void view_Edit(object sender, EventArgs e)
        {
            if (AddFieldWithValues != null && view.CurrentSelectedSequence != null)
            {
                int index = view.TransferSequence.IndexOf(view.CurrentSelectedSequence);
                SequenceFieldBinder sequenceItem = view.CurrentSelectedSequence as SequenceFieldBinder;
                DmsConnection.FieldRow row = sequenceItem.Field;
                if (AddFieldWithValues(view.DmsConnectionType, row))
                {
                    // The same item is removed and inserted again at its index so the list shows
                    // the edited row's new name.
                    view.TransferSequence.RemoveAt(index);
                    view.TransferSequence.Insert(index, sequenceItem);
                    view.CurrentSelectedSequence = sequenceItem;
                }
            }
            updateExample();
        }

        private void view_Clear(object sender, EventArgs e)
        {
            int index = view.TransferSequence.IndexOf(view.CurrentSelectedSequence);
            view.TransferSequence.Remove(view.CurrentSelectedSequence);
            // After removal, the item that moved into the freed slot is selected. If the last item
            // was removed, the selection is not reset.
            if (index >= 0 && index < view.TransferSequence.Count)
            {
                view.CurrentSelectedSequence = view.TransferSequence[index];
            }
            updateExample();
        }

        private void view_AddWellKnownField(AddField.FieldType fieldType)
        {
            DmsConnection.FieldRow row = getRow(fieldType);
            // Types that need a dialog are added only if the handler confirms. The others are
            // added at once with just their type set.
            if (isAdditionalDialogRequired(fieldType))
            {
                if (AddFieldTyped != null && AddFieldTyped(view.DmsConnectionType, row))
                {
                    SequenceFieldBinder newItem = new SequenceFieldBinder(row);
                    view.TransferSequence.Add(newItem);
                    view.CurrentSelectedSequence = newItem;
                }
            }
            else
            {
                SequenceFieldBinder newItem = new SequenceFieldBinder(row);
                view.TransferSequence.Add(newItem);
                view.CurrentSelectedSequence = newItem;
            }
            updateExample();
        }

        private DmsConnection.FieldRow getRow(AddField.FieldType fieldType)
        {
            // The row is created from the model table but not added to it. It enters the data only
            // through the copy made in view_AcceptChangesCalled.
            DmsConnection.FieldRow newRow = model.Field.NewRow() as DmsConnection.FieldRow;
            newRow.IsInquiry = view.IsInquiry;
            newRow.Group = view.FieldGroup.ToString();
            newRow.FieldType = fieldType.ToString();
            return newRow;
        }

        private void updateExample()
        {
            StringBuilder sb = new StringBuilder();
            foreach (SequenceFieldBinder binder in view.TransferSequence)
            {
                // The example joins each field's example with no separator.
                sb.Append(FieldDisplay.GetExample(binder.Field, franchiseCode));
            }
            view.Example = sb.ToString();
        }

        private void view_AddAdvanced(object sender, EventArgs e)
        {
            if (AddField != null)
            {
                DmsConnection.FieldRow newRow = model.Field.NewRow() as DmsConnection.FieldRow;
                newRow.IsInquiry = view.IsInquiry;
                newRow.Group = view.FieldGroup.ToString();
                // An advanced field starts as ItemNumber, and the dialog may change it.
                newRow.FieldType = Belrera.DMSIntegration.Core.AddField.FieldType.ItemNumber.ToString();
                if (AddField(view.DmsConnectionType, newRow))
                {
                    SequenceFieldBinder newItem = new SequenceFieldBinder(newRow);
                    view.TransferSequence.Add(newItem);
                    view.CurrentSelectedSequence = newItem;
                }
            }
            updateExample();
        }

        /// <summary>
        /// This is virtual so each transfer mode can choose which field types open a dialog before
        /// they are added.
        /// </summary>
        protected virtual bool isAdditionalDialogRequired(AddField.FieldType fieldType)
        {
            return (
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.Delay ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.Text ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.PausePrompt ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.CurrentDateTime ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.SpecialKey ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.Delay ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.CharacterCode
            );
        }
    }

    /// <summary>
    /// In this mode, data fields such as VIN and ItemNumber also open a dialog, while SpecialKey
    /// and CharacterCode are added without one.
    /// </summary>
    public class TransferSequencePresenterBatchFileFixed : TransferSequencePresenter
    {
        public TransferSequencePresenterBatchFileFixed(DmsConnection model, ITransferSequenceView view, string franchiseCode) : base(model, view, franchiseCode)
        {
        }

        protected override bool isAdditionalDialogRequired(AddField.FieldType fieldType)
        {
            return (
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.VIN ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.ItemNumber ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.QuantityToOrder ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.Description ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.Text ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.PausePrompt ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.Delay ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.RegistrationNumber ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.CustomerName || 
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.AccountNumber ||
                fieldType == Belrera.DMSIntegration.Core.AddField.FieldType.CurrentDateTime
            );
        }
    }
}
