/*
 * A Windows Forms view that shows a list of transfer items in a GridEX grid, with DotNetBar menus
 * and toolbars, and reports user actions as events instead of acting on them. A presenter
 * subscribes to the ITransferListView events and pushes items in through DataSource. It then reads
 * the selected rows and the two free-form text boxes back through properties. All toolbar and menu
 * clicks pass through one ItemClick handler that dispatches by item name, and a grid double-click
 * raises the same event as Transfer. On load the form translates its captions from lexicon
 * entries, applies a style and then raises ViewLoaded; closing the form raises ViewClosed. Bars,
 * items and columns are found by string keys, so the designer names, the enum member names and the
 * grid layout's column keys must stay in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;
using Janus.Windows.GridEX;
using System.Linq;
using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.UI
{
    /// <summary>
    /// Each event is raised only when a handler is attached; every raise site checks for null
    /// first. A click with no subscriber therefore does nothing, apart from the focus change after
    /// Add to List.
    /// </summary>
    public class TransferListForm : Form, ITransferListView
    {
        #region Variables

        /// <summary>
        /// Lexicon entries for the grids.
        /// </summary>
        enum GridText
        {
            /// <summary>
            /// Member names here and in LexiconText are used with ToString() as the grid column
            /// keys. The layout's column keys must keep these names, or the column lookups fail at
            /// runtime.
            /// </summary>
            [LexiconDescriptionAttribute(6471, "Transfer List", Context = "Grid Title")]
            TransferList,
            [LexiconDescriptionAttribute(8466, "Field Group", Context = "Grid Column Title")]
            ItemFieldGroup,
            [LexiconDescriptionAttribute(3341, "Item", Context = "Grid Column Title")]
            Item,
            [LexiconDescriptionAttribute(213, "Quantity", Context = "Grid Column Title")]
            Quantity,
            [LexiconDescriptionAttribute(202, "Price", Context = "Grid Column Title")]
            Price,
            [LexiconDescriptionAttribute(72, "Description", Context = "Grid Column Title")]
            Description
        }

        /// <summary>
        /// Lexicon entries for this Form.
        /// </summary>
        enum LexiconText
        {
            /// <summary>
            /// These members repeat the grid entries with the same lexicon numbers. translate()
            /// uses them both as column keys and as caption sources, so a name changed here must
            /// also change in GridText and in the layout.
            /// </summary>
            [LexiconDescriptionAttribute(6471, "Transfer List")]
            TransferList,
            [LexiconDescriptionAttribute(8466, "Field Group")]
            ItemFieldGroup,
            [LexiconDescriptionAttribute(3341, "Item")]
            Item,
            [LexiconDescriptionAttribute(213, "Quantity")]
            Quantity,
            [LexiconDescriptionAttribute(72, "Description")]
            Description,
            [LexiconDescriptionAttribute(202, "Price")]
            Price,
            [LexiconDescriptionAttribute(284, "Transfer")]
            Transfer,
            [LexiconDescriptionAttribute(6470, "Transfer All")]
            TransferAll,
            [LexiconDescriptionAttribute(6304, "Inquire")]
            Inquire,
            [LexiconDescriptionAttribute(6185, "Add to List")]
            AddToList,
            [LexiconDescriptionAttribute(1048, "File")]
            File,
            [LexiconDescriptionAttribute(1042, "Exit")]
            Exit,
            [LexiconDescriptionAttribute(6467, "Tools")]
            Tools,
            [LexiconDescriptionAttribute(511, "Options...")]
            Options,
            [LexiconDescriptionAttribute(115, "Help")]
            Help,
            [LexiconDescriptionAttribute(4831, "Microcat(r) LIVE(tm) Help")]
            MicrocatLIVEHelp
        }
        #endregion

        #region Form Variables
        /// <summary>
        /// Container passed to the DotNetBarManager and the binding source when they are created,
        /// so Dispose can release both through it.
        /// </summary>
        private IContainer components;
        private DotNetBarManager dotNetBarManager;
        private DockSite barBottomDockSite;
        private DockSite barLeftDockSite;
        private DockSite barRightDockSite;
        private DockSite barTopDockSite;
        /// <summary>
        /// The designer sets MultipleSelection, so SelectedItemIndices can return several positions
        /// and SelectItems can add more than one row.
        /// </summary>
        private GridEX transferListGridEX;
        private DockSite dockSite1;
        private DockSite dockSite2;
        private DockSite dockSite3;
        private Bar mainmenu;
        private ButtonItem ButtonItemFileMenu;
        private ButtonItem ButtonItemExitMenu;
        private ButtonItem ButtonItemToolsMenu;
        private ButtonItem ButtonItemTransferLineMenu;
        private ButtonItem ButtonItemTransferBatchMenu;
        private ButtonItem ButtonItemInquireMenu;
        private ButtonItem ButtonItemOptionsMenu;
        private ButtonItem ButtonItemHelpMenu;
        private ButtonItem ButtonItemLaunchHelpMenu;
        /// <summary>
        /// The designer creates this bar and all three of its items hidden. The free-form add route
        /// stays invisible until something makes it visible.
        /// </summary>
        private Bar barAddPart;
        private TextBoxItem TextBoxItemNumber;
        private TextBoxItem TextBoxItemQuantity;
        private ButtonItem ButtonItemAddPart;
        private Bar barTransfer;
        private ButtonItem ButtonItemTransfer;
        private ButtonItem ButtonItemTransferAll;
        private ButtonItem ButtonItemInquire;
        private DockSite dockSite4;
        private BindingSource iTransferItemElementBindingSource;
        #endregion

        #region ITransferListView Members
        /// <summary>
        /// Every event passes only EventArgs or the sender's own args, so handlers read any state
        /// they need back through the view's properties.
        /// </summary>
        public event EventHandler ViewLoaded;
        public event EventHandler TransferClicked;
        public event EventHandler TransferAllClicked;
        public event EventHandler InquireClicked;
        public event EventHandler AddToListClicked;
        public event EventHandler OptionsClicked;
        public event EventHandler ViewClosed;

        public void RefreshView()
        {
        }
        /// <summary>
        /// Moves and resizes the whole form in one call, so the form's Resize and Move handling
        /// runs once for the combined change.
        /// </summary>
        public void SetViewBounds(int x, int y, int width, int height)
        {
            SetBounds(x, y, width, height);
        }
        /// <summary>
        /// When no rows are selected, this returns an empty list rather than null.
        /// </summary>
        public List<int> SelectedItemIndices
        {
            get
            {
                // Positions are row positions in the grid, listed in the order the grid reports
                // its selected items.
                return
                    transferListGridEX.SelectedItems
                        .OfType<GridEXSelectedItem>()
                        .Select(item => item.Position)
                        .ToList();
            }

        }
        public IList<ITransferItemElement> DataSource
        {
            // This returns null when the grid's source is not an IList<ITransferItemElement>.
            get { return transferListGridEX.DataSource as IList<ITransferItemElement>; }
            set
            {
                bool displayFieldGroup = false;
                // The field group column is shown only when the first element's runtime type is
                // named exactly "SsmTransferItem". Elements after the first are not checked, and
                // an empty list hides the column. A null value throws here, before the grid is
                // touched.
                if (value.Count > 0)
                {
                    // Decide whether to display field group - only for SSM TIs.
                    Type type = value[0].GetType();
                    // This matches on the short type name, so a subclass or a renamed class falls
                    // through and hides the field group column.
                    switch (type.Name)
                    {
                        case "TransferItem":
                            break;
                        case "SsmTransferItem":
                            displayFieldGroup = true;
                            break;
                    }
                }

                // Display field group - only for SSM TIs.
                transferListGridEX.RootTable.Columns[GridText.ItemFieldGroup.ToString()].Visible = displayFieldGroup;

                // Display Transfer Items.
                transferListGridEX.DataSource = value;
                // The grid is redrawn straight after the new list is assigned, with the field
                // group column already shown or hidden as decided above.
                transferListGridEX.Refresh();
            }
        }
        /// <summary>
        /// The getter and setter work on the control text directly, so a value set here shows in
        /// the box at once, and typed text is read back as it stands.
        /// </summary>
        public string FreeFromItem
        {
            // The text boxes are reached by bar and item name strings. Renaming either in the
            // designer breaks this only at runtime.
            get { return ((TextBoxItem)dotNetBarManager.Bars["barAddPart"].Items["TextBoxItemNumber"]).ControlText; }
            set { ((TextBoxItem)dotNetBarManager.Bars["barAddPart"].Items["TextBoxItemNumber"]).ControlText = value; }
        }
        public string FreeFromQuantity
        {
            get { return ((TextBoxItem)dotNetBarManager.Bars["barAddPart"].Items["TextBoxItemQuantity"]).ControlText; }
            set { ((TextBoxItem)dotNetBarManager.Bars["barAddPart"].Items["TextBoxItemQuantity"]).ControlText = value; }
        }
        /// <summary>
        /// Built from the form's current Location and Size. It matches the last SetViewBounds call
        /// only until the user moves or resizes the window.
        /// </summary>
        public Rectangle Rectangle
        {
            get { return new Rectangle(Location, Size); }
        }

        public void SelectItem(int index)
        {
            // A negative index, or one at or beyond RowCount, clears the selection. Only an
            // in-range index moves the current row, for example index 2 with RowCount 5.
            if (index < 0)
            {
                transferListGridEX.SelectedItems.Clear();
                return;
            }
            else if (index < transferListGridEX.RowCount)
            {
                // This is the only branch that changes the current row; the other two just empty
                // the selection.
                transferListGridEX.MoveToRowIndex(index);
                return;
            }

            transferListGridEX.SelectedItems.Clear();
        }

        /// <summary>
        /// The selection is cleared first, so afterwards it holds only the given indices. An empty
        /// list leaves nothing selected, and unlike SelectItem the indices go to the grid as given.
        /// </summary>
        public void SelectItems(List<int> indices)
        {
            transferListGridEX.SelectedItems.Clear();

            foreach (int index in indices)
                transferListGridEX.SelectedItems.Add(index);
        }



        public bool DisplayDescription
        {
            get { return transferListGridEX.RootTable.Columns[GridText.Description.ToString()].Visible; }

            set
            {
                // Columns are resized after every visibility change, so the remaining columns take
                // up the freed width.
                transferListGridEX.RootTable.Columns[GridText.Description.ToString()].Visible = value;
                transferListGridEX.AutoSizeColumns();
            }
        }

        /// <summary>
        /// The getter reports the toolbar button's visibility, which is the opposite sense to the
        /// setter. After DisableTransferAll = true it reads false, and the menu entry is not
        /// consulted.
        /// </summary>
        public bool DisableTransferAll
        {
            get { return ButtonItemTransferAll.Visible; }

            set
            {
                // The toolbar button and the Tools menu entry are hidden and shown together, so
                // neither route stays available on its own.
                if (value == true)
                {
                    ButtonItemTransferAll.Visible = false;
                    ButtonItemTransferBatchMenu.Visible = false;
                }
                else
                {
                    ButtonItemTransferAll.Visible = true;
                    ButtonItemTransferBatchMenu.Visible = true;
                }
            }
        }
        /// <summary>
        /// Follows the same pattern as DisplayDescription: visibility is changed, then the columns
        /// are auto-sized.
        /// </summary>
        public bool DisplayPrice
        {
            get { return transferListGridEX.RootTable.Columns[GridText.Price.ToString()].Visible; }

            set
            {
                transferListGridEX.RootTable.Columns[GridText.Price.ToString()].Visible = value;
                transferListGridEX.AutoSizeColumns();
            }
        }

        public void PostionToolBars(WindowMode windowMode)
        {
            // Transfer Toolbar
            if (windowMode == WindowMode.Portrait)
                dotNetBarManager.Bars["barTransfer"].DockLine = 2;
            else
                dotNetBarManager.Bars["barTransfer"].DockLine = 1;
        }

        #endregion

        #region constructor
        /// <summary>
        /// Builds the controls and sizes the columns only. The lexicon lookups, the style change
        /// and the presenter notification all wait for Load.
        /// </summary>
        public TransferListForm()
        {
            InitializeComponent();
            // Columns are sized once against the design-time layout; the captions are replaced
            // later, on load.
            transferListGridEX.AutoSizeColumns();
        }
        #endregion

        #region Toolbar Event Handlers
        /// <summary>
        /// Commands are dispatched by item Name, so each toolbar button and its Tools menu twin
        /// raise the same event. Clicks on items that are not ButtonItems, such as the text boxes,
        /// are ignored.
        /// </summary>
        private void dotNetBarManager_ItemClick(object sender, EventArgs e)
        {
            if (sender is ButtonItem)
            {
                switch (((ButtonItem)sender).Name)
                {
                    // Goes through addToList, not a direct raise, so the focus returns to the
                    // number box even when no handler is attached.
                    case "ButtonItemAddPart":
                        addToList();
                        break;

                    case "ButtonItemTransferLineMenu":
                    case "ButtonItemTransfer":

                        if (TransferClicked != null)
                            TransferClicked(sender, e);

                        break;

                    case "ButtonItemTransferBatchMenu":
                    case "ButtonItemTransferAll":

                        if (TransferAllClicked != null)
                            TransferAllClicked(sender, e);

                        break;

                    case "ButtonItemInquireMenu":
                    case "ButtonItemInquire":

                        if (InquireClicked != null)
                            InquireClicked(sender, e);

                        break;

                    // Options has no toolbar twin, and the designer creates its menu entry hidden,
                    // so this case runs only if that entry is made visible.
                    case "ButtonItemOptionsMenu":

                        if (OptionsClicked != null)
                            OptionsClicked(sender, e);
                        break;

                    case "ButtonItemLaunchHelpMenu":

                        HelpFile.Show();
                        break;

                    case "ButtonItemExitMenu":

                        // Closing here raises FormClosed, which raises ViewClosed. Exit and the
                        // window's close box therefore reach the presenter the same way.
                        Close();
                        break;
                }
            }
        }
        #endregion

        #region Form Event Handlers
        /// <summary>
        /// The FormClosedEventArgs are passed on unchanged as the EventArgs of ViewClosed.
        /// </summary>
        private void TransferListForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (ViewClosed != null)
                ViewClosed(sender, e);
        }

        private void TransferListForm_Load(object sender, EventArgs e)
        {
            // Translation, styling and ViewLoaded run only at runtime, and in that order.
            // ViewLoaded handlers therefore see localized captions and can still override column
            // visibility.
            if (!DesignMode)
            {
                translate();
                dotNetBarManager.Style = getApplicationStyle();

                if (ViewLoaded != null)
                    ViewLoaded(sender, e);
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// After the presenter handles the add, focus returns to the number box so the next part
        /// can be typed straight away.
        /// </summary>
        private void addToList()
        {
            // Raised with this form as the sender, unlike the toolbar events, which pass the
            // clicked ButtonItem.
            if (AddToListClicked != null)
                AddToListClicked(this, EventArgs.Empty);

            ((TextBoxItem)dotNetBarManager.Bars["barAddPart"].Items["TextBoxItemNumber"]).TextBox.Focus();
        }
        #endregion

        #region control event handling

        /// <summary>
        /// The sender here is the grid, not a ButtonItem, so TransferClicked handlers must not rely
        /// on the sender's type.
        /// </summary>
        private void transferListGridEX_RowDoubleClick(object sender, RowActionEventArgs e)
        {
            // A fresh EventArgs is sent, carrying no row data. Handlers must read the selection to
            // know which rows to transfer.
            if (TransferClicked != null)
                TransferClicked(sender, new EventArgs());
        }
        #endregion

        #region translation methods

        /// <summary>
        /// Column captions are looked up by LexiconText member names. This works only while those
        /// names match the GridText names and the layout's column keys.
        /// </summary>
        private void translate()
        {
            // Form
            Text = LexiconText.TransferList.GetLexiconizedDescription();

            // Transfer Toolbar
            dotNetBarManager.Bars["barTransfer"].Items["ButtonItemTransfer"].Text = LexiconText.Transfer.GetLexiconizedDescription();
            // Items are found through the barTransfer bar's own collection, so moving a button to
            // another bar in the designer breaks this lookup.
            dotNetBarManager.Bars["barTransfer"].Items["ButtonItemTransferAll"].Text = LexiconText.TransferAll.GetLexiconizedDescription();
            dotNetBarManager.Bars["barTransfer"].Items["ButtonItemInquire"].Text = LexiconText.Inquire.GetLexiconizedDescription();

            // AddPart Toolbar
            dotNetBarManager.Bars["barAddPart"].Items["ButtonItemAddPart"].Text = LexiconText.AddToList.GetLexiconizedDescription();

            // Grid
            transferListGridEX.RootTable.Columns[LexiconText.ItemFieldGroup.ToString()].Caption = LexiconText.ItemFieldGroup.GetLexiconizedDescription();
            // The column keys here come from LexiconText names, while the DataSource and Display
            // properties use GridText names. Both must match the same column keys in the layout.
            transferListGridEX.RootTable.Columns[LexiconText.Item.ToString()].Caption = LexiconText.Item.GetLexiconizedDescription();
            transferListGridEX.RootTable.Columns[LexiconText.Quantity.ToString()].Caption = LexiconText.Quantity.GetLexiconizedDescription();
            transferListGridEX.RootTable.Columns[LexiconText.Description.ToString()].Caption = LexiconText.Description.GetLexiconizedDescription();
            transferListGridEX.RootTable.Columns[LexiconText.Price.ToString()].Caption = LexiconText.Price.GetLexiconizedDescription();

            // Main Menu
            dotNetBarManager.Bars["mainmenu"].Items["ButtonItemFileMenu"].Text = LexiconText.File.GetLexiconizedDescription();
            // The Exit entry is nested under File, so it is reached through SubItems rather than
            // the bar's top-level Items.
            dotNetBarManager.Bars["mainmenu"].Items["ButtonItemFileMenu"].SubItems["ButtonItemExitMenu"].Text = LexiconText.Exit.GetLexiconizedDescription();

            dotNetBarManager.Bars["mainmenu"].Items["ButtonItemToolsMenu"].Text = LexiconText.Tools.GetLexiconizedDescription();
            // The menu entries reuse the toolbar's lexicon texts, so the menu and the toolbar show
            // identical wording.
            dotNetBarManager.Bars["mainmenu"].Items["ButtonItemToolsMenu"].SubItems["ButtonItemTransferLineMenu"].Text = LexiconText.Transfer.GetLexiconizedDescription();
            // The menu entries' designer texts, such as Transfer Batch, are replaced on load by
            // the toolbar wording.
            dotNetBarManager.Bars["mainmenu"].Items["ButtonItemToolsMenu"].SubItems["ButtonItemTransferBatchMenu"].Text = LexiconText.TransferAll.GetLexiconizedDescription();
            dotNetBarManager.Bars["mainmenu"].Items["ButtonItemToolsMenu"].SubItems["ButtonItemInquireMenu"].Text = LexiconText.Inquire.GetLexiconizedDescription();
            dotNetBarManager.Bars["mainmenu"].Items["ButtonItemToolsMenu"].SubItems["ButtonItemOptionsMenu"].Text = LexiconText.Options.GetLexiconizedDescription();

            dotNetBarManager.Bars["mainmenu"].Items["ButtonItemHelpMenu"].Text = LexiconText.Help.GetLexiconizedDescription();
            // The designer creates the Help menu hidden, so this caption is set even though the
            // entry is not shown unless something makes it visible.
            dotNetBarManager.Bars["mainmenu"].Items["ButtonItemHelpMenu"].SubItems["ButtonItemLaunchHelpMenu"].Text = LexiconText.MicrocatLIVEHelp.GetLexiconizedDescription();
        }
        #endregion

        #region House Keeping methods

        /// <summary>
        /// Converts between the two enums by member name. If the name is missing in
        /// eDotNetBarStyle, Parse throws, the catch swallows it and OfficeXP is kept. The result
        /// replaces the designer's Office2003 style on load.
        /// </summary>
        private eDotNetBarStyle getApplicationStyle()
        {
            // The fallback, returned if the conversion below throws.
            eDotNetBarStyle result = eDotNetBarStyle.OfficeXP;
            try
            {
                // The source value is fixed at ApplicationStyle.OfficeXP. This line maps that
                // member's name onto the DotNetBar style enum with the same name.
                result = (eDotNetBarStyle)Enum.Parse(typeof(eDotNetBarStyle), Enum.GetName(typeof(ApplicationStyle), ApplicationStyle.OfficeXP));
            }
            catch { }

            return result;
        }

        /// <summary>
        /// components owns the DotNetBarManager and the binding source, because both were created
        /// with it, so disposing it releases them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // Releases the components created with the container, the DotNetBarManager and the
                // binding source, before the base class disposes the form.
                components.Dispose();
            }
            // The Form base disposes its child controls, including the grid and the dock sites,
            // which are not owned by the container.
            base.Dispose(disposing);
        }

        #endregion

        #region Designer generated code

        /// <summary>
        /// Designer-built setup. It wires ItemClick, RowDoubleClick, Load and FormClosed, and it
        /// sets the Name and GlobalName values that the string lookups elsewhere rely on. The
        /// grid's columns come from a layout string in the form's resources. Several items start
        /// hidden: the add-part bar and its items, the Inquire and Options menu entries, and the
        /// Help menu. The three toolbars share dockSite3 at the top, and the grid fills the space
        /// that remains.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            GridEXLayout transferListGridEXDesignTimeLayout = new GridEXLayout();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TransferListForm));
            dotNetBarManager = new DotNetBarManager(components);
            barBottomDockSite = new DockSite();
            barLeftDockSite = new DockSite();
            barRightDockSite = new DockSite();
            dockSite4 = new DockSite();
            dockSite1 = new DockSite();
            dockSite2 = new DockSite();
            dockSite3 = new DockSite();
            mainmenu = new Bar();
            ButtonItemFileMenu = new ButtonItem();
            ButtonItemExitMenu = new ButtonItem();
            ButtonItemToolsMenu = new ButtonItem();
            ButtonItemTransferLineMenu = new ButtonItem();
            ButtonItemTransferBatchMenu = new ButtonItem();
            ButtonItemInquireMenu = new ButtonItem();
            ButtonItemOptionsMenu = new ButtonItem();
            ButtonItemHelpMenu = new ButtonItem();
            ButtonItemLaunchHelpMenu = new ButtonItem();
            barAddPart = new Bar();
            TextBoxItemNumber = new TextBoxItem();
            TextBoxItemQuantity = new TextBoxItem();
            ButtonItemAddPart = new ButtonItem();
            barTransfer = new Bar();
            ButtonItemTransfer = new ButtonItem();
            ButtonItemTransferAll = new ButtonItem();
            ButtonItemInquire = new ButtonItem();
            barTopDockSite = new DockSite();
            transferListGridEX = new GridEX();
            iTransferItemElementBindingSource = new BindingSource(components);
            dockSite3.SuspendLayout();
            ((ISupportInitialize)mainmenu).BeginInit();
            ((ISupportInitialize)barAddPart).BeginInit();
            ((ISupportInitialize)barTransfer).BeginInit();
            ((ISupportInitialize)transferListGridEX).BeginInit();
            ((ISupportInitialize)iTransferItemElementBindingSource).BeginInit();
            SuspendLayout();
            //
            // dotNetBarManager
            //
            dotNetBarManager.AutoDispatchShortcuts.Add(eShortcut.F1);
            dotNetBarManager.AutoDispatchShortcuts.Add(eShortcut.CtrlC);
            dotNetBarManager.AutoDispatchShortcuts.Add(eShortcut.CtrlA);
            dotNetBarManager.AutoDispatchShortcuts.Add(eShortcut.CtrlV);
            dotNetBarManager.AutoDispatchShortcuts.Add(eShortcut.CtrlX);
            dotNetBarManager.AutoDispatchShortcuts.Add(eShortcut.CtrlZ);
            dotNetBarManager.AutoDispatchShortcuts.Add(eShortcut.CtrlY);
            dotNetBarManager.AutoDispatchShortcuts.Add(eShortcut.Del);
            dotNetBarManager.AutoDispatchShortcuts.Add(eShortcut.Ins);
            dotNetBarManager.BottomDockSite = barBottomDockSite;
            dotNetBarManager.DefinitionName = "";
            dotNetBarManager.LeftDockSite = barLeftDockSite;
            dotNetBarManager.LicenseKey = "00000000-0000-0000-0000-000000000000";
            dotNetBarManager.ParentForm = this;
            dotNetBarManager.RightDockSite = barRightDockSite;
            dotNetBarManager.Style = eDotNetBarStyle.Office2003;
            dotNetBarManager.ToolbarBottomDockSite = dockSite4;
            dotNetBarManager.ToolbarLeftDockSite = dockSite1;
            dotNetBarManager.ToolbarRightDockSite = dockSite2;
            dotNetBarManager.ToolbarTopDockSite = dockSite3;
            dotNetBarManager.TopDockSite = barTopDockSite;
            dotNetBarManager.ItemClick += new EventHandler(dotNetBarManager_ItemClick);
            //
            // barBottomDockSite
            //
            barBottomDockSite.AccessibleRole = AccessibleRole.Window;
            barBottomDockSite.Dock = DockStyle.Bottom;
            barBottomDockSite.DocumentDockContainer = new DocumentDockContainer();
            barBottomDockSite.Location = new Point(0, 194);
            barBottomDockSite.Name = "barBottomDockSite";
            barBottomDockSite.Size = new Size(466, 0);
            barBottomDockSite.TabIndex = 10;
            barBottomDockSite.TabStop = false;
            //
            // barLeftDockSite
            //
            barLeftDockSite.AccessibleRole = AccessibleRole.Window;
            barLeftDockSite.Dock = DockStyle.Left;
            barLeftDockSite.DocumentDockContainer = new DocumentDockContainer();
            barLeftDockSite.Location = new Point(0, 50);
            barLeftDockSite.Name = "barLeftDockSite";
            barLeftDockSite.Size = new Size(0, 144);
            barLeftDockSite.TabIndex = 7;
            barLeftDockSite.TabStop = false;
            //
            // barRightDockSite
            //
            barRightDockSite.AccessibleRole = AccessibleRole.Window;
            barRightDockSite.Dock = DockStyle.Right;
            barRightDockSite.DocumentDockContainer = new DocumentDockContainer();
            barRightDockSite.Location = new Point(466, 50);
            barRightDockSite.Name = "barRightDockSite";
            barRightDockSite.Size = new Size(0, 144);
            barRightDockSite.TabIndex = 8;
            barRightDockSite.TabStop = false;
            //
            // dockSite4
            //
            dockSite4.AccessibleRole = AccessibleRole.Window;
            dockSite4.Dock = DockStyle.Bottom;
            dockSite4.Location = new Point(0, 194);
            dockSite4.Name = "dockSite4";
            dockSite4.Size = new Size(466, 0);
            dockSite4.TabIndex = 15;
            dockSite4.TabStop = false;
            //
            // dockSite1
            //
            dockSite1.AccessibleRole = AccessibleRole.Window;
            dockSite1.Dock = DockStyle.Left;
            dockSite1.Location = new Point(0, 50);
            dockSite1.Name = "dockSite1";
            dockSite1.Size = new Size(0, 144);
            dockSite1.TabIndex = 12;
            dockSite1.TabStop = false;
            //
            // dockSite2
            //
            dockSite2.AccessibleRole = AccessibleRole.Window;
            dockSite2.Dock = DockStyle.Right;
            dockSite2.Location = new Point(466, 50);
            dockSite2.Name = "dockSite2";
            dockSite2.Size = new Size(0, 144);
            dockSite2.TabIndex = 13;
            dockSite2.TabStop = false;
            //
            // dockSite3
            //
            dockSite3.AccessibleRole = AccessibleRole.Window;
            dockSite3.Controls.Add(mainmenu);
            dockSite3.Controls.Add(barAddPart);
            dockSite3.Controls.Add(barTransfer);
            dockSite3.Dock = DockStyle.Top;
            dockSite3.Location = new Point(0, 0);
            dockSite3.Name = "dockSite3";
            dockSite3.Size = new Size(466, 50);
            dockSite3.TabIndex = 14;
            dockSite3.TabStop = false;
            //
            // mainmenu
            //
            mainmenu.AccessibleDescription = "DotNetBar Bar (mainmenu)";
            mainmenu.AccessibleName = "DotNetBar Bar";
            mainmenu.AccessibleRole = AccessibleRole.MenuBar;
            mainmenu.DockSide = eDockSide.Top;
            mainmenu.Items.AddRange(new BaseItem[] { ButtonItemFileMenu, ButtonItemToolsMenu, ButtonItemHelpMenu });
            mainmenu.Location = new Point(0, 0);
            mainmenu.MenuBar = true;
            mainmenu.Name = "mainmenu";
            mainmenu.Size = new Size(466, 24);
            mainmenu.Stretch = true;
            mainmenu.Style = eDotNetBarStyle.Office2003;
            mainmenu.TabIndex = 0;
            mainmenu.TabStop = false;
            mainmenu.Text = "Main Menu";
            //
            // ButtonItemFileMenu
            //
            ButtonItemFileMenu.GlobalName = "ButtonItemFileMenu";
            ButtonItemFileMenu.ImagePaddingHorizontal = 8;
            ButtonItemFileMenu.Name = "ButtonItemFileMenu";
            ButtonItemFileMenu.SubItems.AddRange(new BaseItem[] { ButtonItemExitMenu });
            ButtonItemFileMenu.Text = "File";
            //
            // ButtonItemExitMenu
            //
            ButtonItemExitMenu.GlobalName = "ButtonItemExitMenu";
            ButtonItemExitMenu.ImagePaddingHorizontal = 8;
            ButtonItemExitMenu.Name = "ButtonItemExitMenu";
            ButtonItemExitMenu.Text = "Exit";
            //
            // ButtonItemToolsMenu
            //
            ButtonItemToolsMenu.GlobalName = "ButtonItemToolsMenu";
            ButtonItemToolsMenu.ImagePaddingHorizontal = 8;
            ButtonItemToolsMenu.Name = "ButtonItemToolsMenu";
            ButtonItemToolsMenu.SubItems.AddRange(new BaseItem[] { ButtonItemTransferLineMenu, ButtonItemTransferBatchMenu, ButtonItemInquireMenu, ButtonItemOptionsMenu });
            ButtonItemToolsMenu.Text = "Tools";
            //
            // ButtonItemTransferLineMenu
            //
            ButtonItemTransferLineMenu.GlobalName = "ButtonItemTransferLineMenu";
            ButtonItemTransferLineMenu.Image = (Image)resources.GetObject("ButtonItemTransferLineMenu.Image");
            ButtonItemTransferLineMenu.ImagePaddingHorizontal = 8;
            ButtonItemTransferLineMenu.Name = "ButtonItemTransferLineMenu";
            ButtonItemTransferLineMenu.Text = "Transfer Line";
            //
            // ButtonItemTransferBatchMenu
            //
            ButtonItemTransferBatchMenu.GlobalName = "ButtonItemTransferBatchMenu";
            ButtonItemTransferBatchMenu.Image = (Image)resources.GetObject("ButtonItemTransferBatchMenu.Image");
            ButtonItemTransferBatchMenu.ImagePaddingHorizontal = 8;
            ButtonItemTransferBatchMenu.Name = "ButtonItemTransferBatchMenu";
            ButtonItemTransferBatchMenu.Text = "Transfer Batch";
            //
            // ButtonItemInquireMenu
            //
            ButtonItemInquireMenu.BeginGroup = true;
            ButtonItemInquireMenu.GlobalName = "ButtonItemInquireMenu";
            ButtonItemInquireMenu.Image = (Image)resources.GetObject("ButtonItemInquireMenu.Image");
            ButtonItemInquireMenu.ImagePaddingHorizontal = 8;
            ButtonItemInquireMenu.Name = "ButtonItemInquireMenu";
            ButtonItemInquireMenu.Text = "Inquire on Line";
            ButtonItemInquireMenu.Visible = false;
            //
            // ButtonItemOptionsMenu
            //
            ButtonItemOptionsMenu.BeginGroup = true;
            ButtonItemOptionsMenu.GlobalName = "ButtonItemOptionsMenu";
            ButtonItemOptionsMenu.ImagePaddingHorizontal = 8;
            ButtonItemOptionsMenu.Name = "ButtonItemOptionsMenu";
            ButtonItemOptionsMenu.Text = "Options";
            ButtonItemOptionsMenu.Visible = false;
            //
            // ButtonItemHelpMenu
            //
            ButtonItemHelpMenu.GlobalName = "ButtonItemHelpMenu";
            ButtonItemHelpMenu.ImagePaddingHorizontal = 8;
            ButtonItemHelpMenu.Name = "ButtonItemHelpMenu";
            ButtonItemHelpMenu.SubItems.AddRange(new BaseItem[] { ButtonItemLaunchHelpMenu });
            ButtonItemHelpMenu.Text = "Help";
            ButtonItemHelpMenu.Visible = false;
            //
            // ButtonItemLaunchHelpMenu
            //
            ButtonItemLaunchHelpMenu.GlobalName = "ButtonItemLaunchHelpMenu";
            ButtonItemLaunchHelpMenu.Image = (Image)resources.GetObject("ButtonItemLaunchHelpMenu.Image");
            ButtonItemLaunchHelpMenu.ImagePaddingHorizontal = 8;
            ButtonItemLaunchHelpMenu.Name = "ButtonItemLaunchHelpMenu";
            ButtonItemLaunchHelpMenu.Shortcuts.Add(eShortcut.F1);
            ButtonItemLaunchHelpMenu.Text = "Microcat LIVE Help";
            //
            // barAddPart
            //
            barAddPart.AccessibleDescription = "Add Part (barAddPart)";
            barAddPart.AccessibleName = "Add Part";
            barAddPart.AccessibleRole = AccessibleRole.ToolBar;
            barAddPart.DockLine = 1;
            barAddPart.DockSide = eDockSide.Top;
            barAddPart.Items.AddRange(new BaseItem[] { TextBoxItemNumber, TextBoxItemQuantity, ButtonItemAddPart });
            barAddPart.ItemSpacing = -5;
            barAddPart.Location = new Point(0, 25);
            barAddPart.Name = "barAddPart";
            barAddPart.Size = new Size(235, 25);
            barAddPart.Style = eDotNetBarStyle.Office2003;
            barAddPart.TabIndex = 1;
            barAddPart.TabNavigation = true;
            barAddPart.TabStop = false;
            barAddPart.Text = "Add Part";
            barAddPart.Visible = false;
            //
            // TextBoxItemNumber
            //
            TextBoxItemNumber.GlobalName = "TextBoxItemNumber";
            TextBoxItemNumber.Name = "TextBoxItemNumber";
            TextBoxItemNumber.Shortcuts.Add(eShortcut.Ins);
            TextBoxItemNumber.TextBoxWidth = 120;
            TextBoxItemNumber.Visible = false;
            //
            // TextBoxItemQuantity
            //
            TextBoxItemQuantity.GlobalName = "TextBoxItemQuantity";
            TextBoxItemQuantity.Name = "TextBoxItemQuantity";
            TextBoxItemQuantity.TextBoxWidth = 32;
            TextBoxItemQuantity.Visible = false;
            //
            // ButtonItemAddPart
            //
            ButtonItemAddPart.ButtonStyle = eButtonStyle.ImageAndText;
            ButtonItemAddPart.GlobalName = "ButtonItemAddPart";
            ButtonItemAddPart.Image = (Image)resources.GetObject("ButtonItemAddPart.Image");
            ButtonItemAddPart.ImagePaddingHorizontal = 8;
            ButtonItemAddPart.Name = "ButtonItemAddPart";
            ButtonItemAddPart.Text = "Add to List";
            ButtonItemAddPart.Visible = false;
            //
            // barTransfer
            //
            barTransfer.AccessibleDescription = "Transfer (barTransfer)";
            barTransfer.AccessibleName = "Transfer";
            barTransfer.AccessibleRole = AccessibleRole.ToolBar;
            barTransfer.DockLine = 1;
            barTransfer.DockOffset = 1;
            barTransfer.DockSide = eDockSide.Top;
            barTransfer.Items.AddRange(new BaseItem[] { ButtonItemTransfer, ButtonItemTransferAll, ButtonItemInquire });
            barTransfer.Location = new Point(237, 25);
            barTransfer.Name = "barTransfer";
            barTransfer.Size = new Size(215, 25);
            barTransfer.Style = eDotNetBarStyle.Office2003;
            barTransfer.TabIndex = 2;
            barTransfer.TabStop = false;
            barTransfer.Text = "Transfer";
            //
            // ButtonItemTransfer
            //
            ButtonItemTransfer.ButtonStyle = eButtonStyle.ImageAndText;
            ButtonItemTransfer.GlobalName = "ButtonItemTransfer";
            ButtonItemTransfer.Image = (Image)resources.GetObject("ButtonItemTransfer.Image");
            ButtonItemTransfer.ImagePaddingHorizontal = 8;
            ButtonItemTransfer.Name = "ButtonItemTransfer";
            ButtonItemTransfer.Text = "Transfer";
            //
            // ButtonItemTransferAll
            //
            ButtonItemTransferAll.ButtonStyle = eButtonStyle.ImageAndText;
            ButtonItemTransferAll.GlobalName = "ButtonItemTransferAll";
            ButtonItemTransferAll.Image = (Image)resources.GetObject("ButtonItemTransferAll.Image");
            ButtonItemTransferAll.ImagePaddingHorizontal = 8;
            ButtonItemTransferAll.Name = "ButtonItemTransferAll";
            ButtonItemTransferAll.Text = "Transfer All";
            //
            // ButtonItemInquire
            //
            ButtonItemInquire.ButtonStyle = eButtonStyle.ImageAndText;
            ButtonItemInquire.GlobalName = "ButtonItemInquire";
            ButtonItemInquire.Image = (Image)resources.GetObject("ButtonItemInquire.Image");
            ButtonItemInquire.ImagePaddingHorizontal = 8;
            ButtonItemInquire.Name = "ButtonItemInquire";
            ButtonItemInquire.Text = "Inquire";
            //
            // barTopDockSite
            //
            barTopDockSite.AccessibleRole = AccessibleRole.Window;
            barTopDockSite.Dock = DockStyle.Top;
            barTopDockSite.DocumentDockContainer = new DocumentDockContainer();
            barTopDockSite.Location = new Point(0, 50);
            barTopDockSite.Name = "barTopDockSite";
            barTopDockSite.Size = new Size(466, 0);
            barTopDockSite.TabIndex = 9;
            barTopDockSite.TabStop = false;
            //
            // transferListGridEX
            //
            transferListGridEX.AlternatingColors = true;
            transferListGridEX.CausesValidation = false;
            transferListGridEXDesignTimeLayout.LayoutString = resources.GetString("transferListGridEX_DesignTimeLayout.LayoutString");
            transferListGridEX.DesignTimeLayout = transferListGridEXDesignTimeLayout;
            transferListGridEX.Dock = DockStyle.Fill;
            transferListGridEX.Font = new Font("Microsoft Sans Serif", 8.25F);
            transferListGridEX.GroupByBoxVisible = false;
            transferListGridEX.HideSelection = HideSelection.HighlightInactive;
            transferListGridEX.Location = new Point(0, 50);
            transferListGridEX.Name = "transferListGridEX";
            transferListGridEX.SelectedInactiveFormatStyle.BackColor = SystemColors.Highlight;
            transferListGridEX.SelectedInactiveFormatStyle.ForeColor = SystemColors.HighlightText;
            transferListGridEX.SelectionMode = Janus.Windows.GridEX.SelectionMode.MultipleSelection;
            transferListGridEX.Size = new Size(466, 144);
            transferListGridEX.TabIndex = 11;
            transferListGridEX.RowDoubleClick += new RowActionEventHandler(transferListGridEX_RowDoubleClick);
            //
            // iTransferItemElementBindingSource
            //
            iTransferItemElementBindingSource.DataSource = typeof(ITransferItemElement);
            //
            // TransferListForm
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(466, 194);
            Controls.Add(transferListGridEX);
            Controls.Add(barLeftDockSite);
            Controls.Add(barRightDockSite);
            Controls.Add(barTopDockSite);
            Controls.Add(barBottomDockSite);
            Controls.Add(dockSite1);
            Controls.Add(dockSite2);
            Controls.Add(dockSite3);
            Controls.Add(dockSite4);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(263, 160);
            Name = "TransferListForm";
            Text = "Transfer List";
            FormClosed += new FormClosedEventHandler(TransferListForm_FormClosed);
            Load += new EventHandler(TransferListForm_Load);
            dockSite3.ResumeLayout(false);
            ((ISupportInitialize)mainmenu).EndInit();
            ((ISupportInitialize)barAddPart).EndInit();
            ((ISupportInitialize)barTransfer).EndInit();
            ((ISupportInitialize)transferListGridEX).EndInit();
            ((ISupportInitialize)iTransferItemElementBindingSource).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
