#region

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Belrera.Common;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Data;

#endregion

namespace Belrera.DMSIntegration.Core
{
    public class TransferListPresenter
    {
        /// <summary>
        /// The Force values resize the DMS window to fit the list, and the others only place the
        /// list.
        /// </summary>
        private enum WindowPosition
        {
            Right,
            Left,
            Bottom,
            Top,
            ForceRight,
            ForceBottom,
            Custom
        }

        private const int portraitViewWidth = 266;
        private const int landscapeViewHeight = 300;
        private ITransferListView view;
        private Order order;
        private ITransferElement modelHeader;
        private ITransferElement modelFooter;
        private List<ITransferItemElement> modelItems;
        private DmsConnection dmsConnection;
        private DmsApplication dmsApplication;
        private bool deleteLineAfterTransfer;
        private WindowMode windowMode;
        private Rectangle windowLocation;
        private bool disableTransferAll;
        private Timer checkDmsTimer;

        public delegate bool ChangeOptionsDelegate (DmsConnection model);

        public delegate bool ClearListDelegate ();

        public delegate void DmsClosedDelegate ();

        public delegate void ViewClosedDelegate ();

        public event ChangeOptionsDelegate ChangeOptions;

        public event ClearListDelegate ClearList;

        public event DmsClosedDelegate DmsClosed;

        public event ViewClosedDelegate ViewClosed;

        public TransferListPresenter (
            ITransferListView view,
            DmsConnection dmsConnection,
            Order order,
            ITransferElement header,
            List<ITransferItemElement> items,
            ITransferElement footer
        )
        {
            this.view = view;
            this.order = order;
            modelHeader = header;
            modelItems = items;
            modelFooter = footer;
            // The view is bound to this same list, so later Add and Remove calls show after
            // RefreshView.
            view.DataSource = modelItems;
            view.ViewLoaded += view_ViewLoaded;
            view.ViewClosed += view_ViewClosed;
            view.TransferClicked += view_TransferClicked;
            view.TransferAllClicked += view_TransferAllClicked;
            view.InquireClicked += view_InquireClicked;
            view.OptionsClicked += view_OptionsClicked;
            view.AddToListClicked += view_AddToList;
            this.dmsConnection = dmsConnection;
            dmsApplication = new DmsApplication (dmsConnection, null);
            configureSettings (dmsConnection);
        }

        public void StartTransfer ()
        {
            Log.Info.In ();
            if (dmsApplication != null) {
                transferAll ();
            }
            Log.Info.Out ();
        }

        private void view_OptionsClicked (object sender, EventArgs e)
        {
            // Settings are reloaded and the DMS link is rebuilt only when the options handler
            // reports a change.
            if (ChangeOptions != null && ChangeOptions (dmsConnection)) {
                configureSettings (dmsConnection);
                dmsApplication = new DmsApplication (dmsConnection, null);
            }
        }

        private void view_ViewLoaded (object sender, EventArgs e)
        {
            view.PostionToolBars (windowMode);
            positionWindows ();
            dmsApplication.BringToFront ();
            if (checkDmsTimer != null) {
                checkDmsTimer.Stop ();
                checkDmsTimer.Dispose ();
            }
            checkDmsTimer = new Timer ();
            checkDmsTimer.Tick += checkDmsTimer_Tick;
            checkDmsTimer.Interval = 100;
            checkDmsTimer.Enabled = true;
            checkDmsTimer.Start ();
            view.SelectItem (0);
            bool priceFound = false;
            // The price column is shown if any line has a non-empty price.
            foreach (ITransferItemElement e1 in modelItems) {
                if (e1.Price != null && e1.Price != string.Empty) {
                    priceFound = true;
                    break;
                }
            }
            if (priceFound) {
                view.DisplayPrice = true;
            }
            else {
                view.DisplayPrice = false;
            }
            // The description is hidden in Portrait mode, which is the narrow layout.
            if (windowMode == WindowMode.Portrait) {
                view.DisplayDescription = false;
            }
            else {
                view.DisplayDescription = true;
            }
            view.DisableTransferAll = disableTransferAll;
        }

        private void checkDmsTimer_Tick (object sender, EventArgs e)
        {
            // This runs every 100 ms. The timer is stopped before DmsClosed is raised, so closing
            // or minimizing the DMS raises the event only once.
            if (!dmsApplication.IsRunning () || dmsApplication.IsMinimized ()) {
                checkDmsTimer.Stop ();
                if (DmsClosed != null) {
                    DmsClosed ();
                }
            }
        }

        private void view_ViewClosed (object sender, EventArgs e)
        {
            // Set windowMode back to the configured mode, because setTransferListWindowSize can
            // switch Custom to Landscape while the view is open.
            windowMode = EnumHelper.StringToEnum<WindowMode> (dmsConnection.KeystrokeSettings[0].WindowMode);
            if (checkDmsTimer != null) {
                checkDmsTimer.Stop ();
                checkDmsTimer.Dispose ();
                checkDmsTimer = null;
            }
            if (ViewClosed != null) {
                ViewClosed ();
            }
        }

        private IList<ITransferItemElement> GetSelectedItems (out int max)
        {
            // Indices past the end of the list are dropped. Sorting keeps the transfer order the
            // same as the list order and gives the highest selected index.
            List<int> indexes =
                view.SelectedItemIndices.Where (i => i < modelItems.Count).OrderBy (i => i).ToList ();
            if (indexes.Count == 0) {
                // A null result with max -1 means nothing is selected, and callers return on null.
                max = -1;
                return null;
            }
            max = indexes.Max ();
            return indexes.Select (i => modelItems[i]).ToList ();
        }

        private void view_TransferClicked (object sender, EventArgs e)
        {
            Log.Info.In ();
            if (modelItems != null) {
                int maxSelectedIndex;
                IList<ITransferItemElement> transferItems = GetSelectedItems (out maxSelectedIndex);
                if (transferItems == null) {
                    return;
                }
                dmsApplication.TransferBatchLineItems (modelHeader, transferItems, modelFooter);
                if (deleteLineAfterTransfer) {
                    foreach (ITransferItemElement transferItem in transferItems) {
                        // The line is removed from both the order and the shown list so the two
                        // stay matched.
                        order.OrderItems.Remove (transferItem.WorkbenchItem);
                        modelItems.Remove (transferItem);
                    }
                    view.RefreshView ();
                    // After deleting, select the row that now follows the last removed one.
                    // Example: rows 2, 3 and 5 are selected and removed, so 5 - 3 + 1 = 3, the
                    // index where the old row 6 now sits.
                    view.SelectItem (maxSelectedIndex - transferItems.Count + 1);
                }
                else {
                    view.SelectItem (maxSelectedIndex + 1);
                }
            }
            Log.Info.Out ();
        }

        private void view_InquireClicked (object sender, EventArgs e)
        {
            if (modelItems != null) {
                int maxSelectedIndex;
                IList<ITransferItemElement> transferItems = GetSelectedItems (out maxSelectedIndex);
                // An inquiry needs exactly one selected line.
                if (transferItems == null || transferItems.Count != 1) {
                    return;
                }
                dmsApplication.InquireOnLineItem (transferItems[0]);
                view.SelectItem (maxSelectedIndex + 1);
            }
        }

        private void view_TransferAllClicked (object sender, EventArgs e)
        {
            if (modelItems != null && modelItems.Count > 0) {
                transferAll ();
            }
        }

        private void view_AddToList (object sender, EventArgs e)
        {
            if (view.FreeFromItem != null && view.FreeFromItem.Length > 0) {
                // The selection is read before RefreshView so it can be applied again after the
                // refresh.
                List<int> indexes = view.SelectedItemIndices;
                string item = view.FreeFromItem;
                string quantity = view.FreeFromQuantity;
                TransferItem ti = new TransferItem (item, quantity, string.Empty);
                modelItems.Add (ti);
                view.FreeFromItem = string.Empty;
                view.FreeFromQuantity = string.Empty;
                view.RefreshView ();
                view.SelectItems (indexes);
                // The new line's item is also added to the order so the order and the list stay
                // matched.
                order.OrderItems.Add ((OrderItem)ti.WorkbenchItem);
            }
        }

        private void transferAll ()
        {
            Log.Info.In ();
            dmsApplication.TransferBatchLineItems (modelHeader, modelItems, modelFooter);

            // The list is cleared only when the DMS is still running and a ClearList handler
            // returns true. With no handler, every line is kept.
            if (dmsApplication.IsRunning () && ClearList != null && ClearList ()) {
                order.OrderItems.Clear ();
                modelItems.Clear ();
                view.RefreshView ();
            }
            Log.Info.Out ();
        }

        private void configureSettings (DmsConnection dmsConnection)
        {
            deleteLineAfterTransfer = dmsConnection.KeystrokeSettings[0].DeleteLineAfterTransfer;
            // A missing or unknown mode falls back to Custom.
            windowMode = EnumHelper.StringToEnum<WindowMode> (dmsConnection.KeystrokeSettings[0].WindowMode, WindowMode.Custom);
            int wLeft = 50;
            int wTop = 50;
            int wWidth = 100;
            int wHeight = 100;
            windowLocation = new Rectangle (wLeft, wTop, wWidth, wHeight);
            if (!dmsConnection.KeystrokeSettings[0].IsDisableTransferAllNull ()) {
                disableTransferAll = dmsConnection.KeystrokeSettings[0].DisableTransferAll;
            }
            else {
                bool test;
                // A missing or unparseable app setting leaves test false, so Transfer All stays
                // enabled.
                Boolean.TryParse (ConfigurationManager.AppSettings["DisableTransferAllDefault"]?.ToLower (), out test);
                disableTransferAll = test;
            }
        }

        private void positionWindows ()
        {
            Rectangle dmsWindow = dmsApplication.GetWindowRectangle ();
            Rectangle transferWindow = view.Rectangle;
            // The working area used is the one on the screen that shows the DMS window.
            Rectangle screenSize = Screen.GetWorkingArea (dmsWindow);

            // The size must be set first, because getWindowPosition compares the list's width or
            // height against the free space.
            setTransferListWindowSize (ref transferWindow);
            switch (getWindowPosition (transferWindow, dmsWindow, screenSize)) {
                case WindowPosition.Custom:
                    view.SetViewBounds (transferWindow.Left, transferWindow.Top, transferWindow.Width, transferWindow.Height);
                    break;

                case WindowPosition.Right:
                    view.SetViewBounds (dmsWindow.Right, dmsWindow.Top, transferWindow.Width, dmsWindow.Height);
                    break;

                case WindowPosition.Left:
                    view.SetViewBounds (
                        dmsWindow.Left - transferWindow.Width,
                        dmsWindow.Top,
                        transferWindow.Width,
                        dmsWindow.Height);
                    break;

                case WindowPosition.Bottom:
                    view.SetViewBounds (dmsWindow.Left, dmsWindow.Bottom, dmsWindow.Width, transferWindow.Height);
                    break;

                case WindowPosition.Top:
                    view.SetViewBounds (
                        dmsWindow.Left,
                        dmsWindow.Top - transferWindow.Height,
                        dmsWindow.Width,
                        transferWindow.Height);
                    break;

                case WindowPosition.ForceBottom:
                    // ForceBottom moves the DMS to the top and shortens it to make room. Example:
                    // a working height of 1040 gives the DMS 740 and puts the list at y 740 with
                    // height 300.
                    dmsApplication.MoveWindow (
                        dmsWindow.Left,
                        screenSize.Top,
                        dmsWindow.Width,
                        screenSize.Height - transferWindow.Height);
                    view.SetViewBounds (
                        dmsWindow.Left,
                        screenSize.Bottom - transferWindow.Height,
                        dmsWindow.Width,
                        transferWindow.Height);
                    break;

                case WindowPosition.ForceRight:
                    // ForceRight narrows the DMS. Example: a working width of 1920 gives the DMS
                    // 1654 and puts the list at x 1654.
                    dmsApplication.MoveWindow (
                        screenSize.Left,
                        dmsWindow.Top,
                        screenSize.Width - transferWindow.Width,
                        dmsWindow.Height);
                    view.SetViewBounds (
                        screenSize.Right - transferWindow.Width,
                        dmsWindow.Top,
                        transferWindow.Width,
                        dmsWindow.Height);
                    break;
            }
        }

        private WindowPosition getWindowPosition (Rectangle transferWindow, Rectangle dmsWindow, Rectangle screenSize)
        {
            WindowPosition position = WindowPosition.ForceRight;
            switch (windowMode) {
                case WindowMode.Custom:
                    position = WindowPosition.Custom;
                    break;

                case WindowMode.Portrait:
                    position = WindowPosition.ForceRight;
                    // Portrait mode puts the list right of the DMS if it fits, else left of it if
                    // there is room, else ForceRight shrinks the DMS. Example: on a 1920-wide
                    // screen with the DMS right edge at 1600, 1600 + 266 < 1920, so the list is
                    // placed at x 1600.
                    if (dmsWindow.Width + transferWindow.Width < screenSize.Width) {
                        if (dmsWindow.Right + transferWindow.Width < screenSize.Width) {
                            position = WindowPosition.Right;
                        }
                        else if (dmsWindow.Left > transferWindow.Width) {
                            position = WindowPosition.Left;
                        }
                    }
                    break;

                case WindowMode.Landscape:
                    // Landscape mode tries below the DMS, then above it, then ForceBottom.
                    position = WindowPosition.ForceBottom;
                    if (dmsWindow.Height + transferWindow.Height < screenSize.Height) {
                        if (dmsWindow.Bottom + transferWindow.Height < screenSize.Height) {
                            position = WindowPosition.Bottom;
                        }
                        else if (dmsWindow.Top > transferWindow.Height) {
                            position = WindowPosition.Top;
                        }
                    }
                    break;
            }
            return position;
        }

        private void setTransferListWindowSize (ref Rectangle transferWindow)
        {
            switch (windowMode) {
                case WindowMode.Custom:
                    // A zero-size custom rectangle switches to Landscape mode, both here and for
                    // later positioning.
                    if (windowLocation.Width == 0 || windowLocation.Height == 0) {
                        transferWindow.X = 0;
                        transferWindow.Width = landscapeViewHeight;
                        windowMode = WindowMode.Landscape;
                    }
                    else {
                        transferWindow.X = windowLocation.X;
                        transferWindow.Y = windowLocation.Y;
                        transferWindow.Width = windowLocation.Width;
                        transferWindow.Height = windowLocation.Height;
                    }
                    break;

                case WindowMode.Portrait:
                    transferWindow.Width = portraitViewWidth;
                    break;

                case WindowMode.Landscape:
                    transferWindow.Height = landscapeViewHeight;
                    break;
            }
        }
    }
}
