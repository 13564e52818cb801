using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Belrera.Common;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
    #region Transfer elements ------------

    /// <summary>
    /// An element that can be transferred to the DMS
    /// </summary>
    public interface ITransferElement
    {
        /// <summary>
        /// Gets the sequence used to transfer this element over the connection
        /// </summary>
        IList<SequenceItem> GetTransferSequence(DmsConnection dmsConnection);
    }

    /// <summary>
    /// An item in the transfer list
    /// </summary>
    public interface ITransferItemElement : ITransferElement
    {
        /// <summary>
        /// Number, Quantity, Description and Price are the row's display values. They are strings,
        /// so nothing here checks that quantity or price are numeric.
        /// </summary>
        String Number { get; }

        String Quantity { get; }

        String Description { get; }

        String Price { get; }

        /// <summary>
        /// The order item behind this row, for callers that need more than the four text values.
        /// </summary>
        OrderItem WorkbenchItem { get; }

        /// <summary>
        /// Gets the sequence used to inquire about this item over the connection
        /// </summary>
        IList<SequenceItem> GetInquirySequence(DmsConnection dmsConnection);
    }

    #endregion

    #region TransferListView interface definition ------------

    /// <summary>
    /// View representing belrera order item list 
    /// </summary>
    /// <remarks>
    /// This interface is required by the presenter responsible for managing user interface events
    /// </remarks>
    public interface ITransferListView
    {
        #region Events ------------------------------

        /// <summary>
        /// These events carry no data, so handlers read the properties below. SelectedItemIndices
        /// may be null with one item or nothing selected, so check it before use.
        /// </summary>
        event EventHandler ViewLoaded;
        event EventHandler ViewClosed;
        event EventHandler TransferClicked;
        /// <summary>
        /// The button that raises this is disabled while DisableTransferAll is true, leaving only
        /// single-item transfers.
        /// </summary>
        event EventHandler TransferAllClicked;
        event EventHandler InquireClicked;
        event EventHandler AddToListClicked;
        event EventHandler OptionsClicked;

        #endregion

        #region Properties --------------------------

        /// <summary>
        /// Gets a collection of selected items from the list
        /// </summary>
        /// <remarks>
        /// This may return a null if user only has got 1 item in the list, or nothing is selected
        /// </remarks>
        List<Int32> SelectedItemIndices { get; }

        /// <summary>
        /// Gets/Sets the data bound item from the list
        /// </summary>
        IList<ITransferItemElement> DataSource { get; set; }

        /// <summary>
        /// Set/Get the free from item
        /// </summary>
        /// <remarks>
        /// May return empty if label is empty
        /// </remarks>
        String FreeFromItem { get; set; }

        /// <summary>
        /// Set/Get the free from quantity
        /// </summary>
        /// <remarks>
        /// May return empty if label is empty
        /// </remarks>
        String FreeFromQuantity { get; set; }


        /// <summary>
        /// Gets a rectangle of the form
        /// </summary>
        System.Drawing.Rectangle Rectangle { get; }

        /// <summary>
        /// Set or get whether the Transfer list form is in Description mode
        /// </summary>
        Boolean DisplayDescription { get; set; }

        /// <summary>
        /// Set or get whether the Transfer list form is in Price mode
        /// </summary>
        Boolean DisplayPrice { get; set; }
        /// <summary>
        /// When transferring orders in a Windo32 API Calls based DMS (KeyStroke Based DMS),
        /// there is a 'Custom Rule'. If this rule is set to True, then the TransferAll Button is 
        /// disable and only single item transfers will be using. 
        /// </summary>
        Boolean DisableTransferAll { get; set; }
        #endregion

        #region Methods -----------------------------

        /// <summary>
        /// Refresh the View to make it look current
        /// </summary>
        void RefreshView();

        /// <summary>
        /// Set the form to appear at a certain position
        /// </summary>
        /// <param name="x">The x co ordinate</param>
        /// <param name="y">The y co ordinate</param>
        /// <param name="width">The width of the form</param>
        /// <param name="height">The height of the form</param>
        void SetViewBounds(Int32 x, Int32 y, Int32 width, Int32 height);

        /// <summary>
        /// Select a single item from the list
        /// </summary>
        /// <param name="index">The index of the item to select</param>
        void SelectItem(Int32 index);

        /// <summary>
        /// Select a set of items from the list
        /// </summary>
        /// <param name="indices">The indices of the items to select</param>
        void SelectItems(List<Int32> indices);


        /// <summary>
        /// Postions the tool button items so that the display the correct images for the 
        /// type of window mode selected
        /// </summary>
        /// <param name="windowMode">The mode the window is going to be in</param>
        void PostionToolBars(WindowMode windowMode);

        #endregion

    }

    #endregion

}
