using System;
using Belrera.Common;
using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Core.AddField
{
    /// <summary>
    /// Use your FieldTypeOptions enum in the constructor
    /// where to display the next input fields go.
    /// </summary>

    public class ComboItem : LexiconEnumBinder
    {
        /// <summary>
        /// Decides how the add-field view is laid out and how the example text is shown for this
        /// field type.
        /// </summary>
        private Customiser customHandler;
        
        public ComboItem(Enum item)
            : base(item)
        {
            // Without a specific handler, a plain Customiser is used.
            customHandler = new Customiser();
        }

        public ComboItem(Enum item, Customiser customHandler)
            : base(item)
        {
            this.customHandler = customHandler;
        }

        /// <summary>
        /// The enum name is what is stored in FieldRow.FieldType, for example "RetailPrice", which
        /// AddFieldPresenter matches as a string.
        /// </summary>
        public string EnumStringValue
        {
            get { return Value.ToString(); }
        }

        public Customiser Handler
        {
            get { return customHandler; }
        }
    }
}
