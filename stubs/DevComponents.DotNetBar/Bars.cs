// Stand-in for the third-party DevComponents.DotNetBar library, written for this project from its
// callers (UI NewDmsConfigurationWizard, TransferListForm). Only what they use.
// A Bar shows its items in a WinForms MenuStrip (menu bar) or ToolStrip (toolbar); bars sit in
// dock sites, in rows by DockLine. A click on an item raises the manager's ItemClick with the
// item as sender.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
	public class ShortcutsCollection : Collection<eShortcut>
	{
		internal event EventHandler Changed;

		protected override void InsertItem(int index, eShortcut item)
		{
			base.InsertItem(index, item);
			Changed?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Items of a bar, or sub-items (drop-down menu) of an item; found by index or by Name.
	/// </summary>
	public class SubItemsCollection : Collection<BaseItem>
	{
		private readonly Bar bar;
		private readonly BaseItem parent;

		internal SubItemsCollection(Bar bar, BaseItem parent)
		{
			this.bar = bar;
			this.parent = parent;
		}

		/// <summary>
		/// The item with this Name, or null.
		/// </summary>
		public BaseItem this[string name]
		{
			get { return this.FirstOrDefault(item => item.Name == name); }
		}

		public void AddRange(BaseItem[] items)
		{
			foreach (BaseItem item in items)
				Add(item);
		}

		protected override void InsertItem(int index, BaseItem item)
		{
			base.InsertItem(index, item);
			item.Parent = parent;
			item.ContainerBar = bar;
			if (bar != null)
				bar.ItemAdded(item);
			else
				parent.SubItemAdded(item);
		}
	}

	public abstract class BaseItem : Component
	{
		private string text = string.Empty;
		private bool visible = true;
		private bool beginGroup;
		private ToolStripSeparator separator;

		public event EventHandler Click;

		protected BaseItem()
		{
			SubItems = new SubItemsCollection(null, this);
			Shortcuts = new ShortcutsCollection();
			Shortcuts.Changed += (sender, e) => Apply();
		}

		public string Name { get; set; }

		public string GlobalName { get; set; }

		public string Text
		{
			get { return text; }
			set { text = value; Apply(); }
		}

		/// <summary>
		/// The item's own setting, whether or not its bar is shown.
		/// </summary>
		public bool Visible
		{
			get { return visible; }
			set { visible = value; Apply(); }
		}

		/// <summary>
		/// A separator line goes before the item.
		/// </summary>
		public bool BeginGroup
		{
			get { return beginGroup; }
			set { beginGroup = value; Apply(); }
		}

		public SubItemsCollection SubItems { get; private set; }

		public ShortcutsCollection Shortcuts { get; private set; }

		public BaseItem Parent { get; internal set; }

		internal Bar ContainerBar { get; set; }

		internal ToolStripItem ToolStripItem { get; private set; }

		/// <summary>
		/// The item shown on a menu bar or in a drop-down menu (inMenu), or on a toolbar.
		/// </summary>
		internal abstract ToolStripItem CreateToolStripItem(bool inMenu);

		/// <summary>
		/// Puts the item (after its separator) into a strip or a drop-down menu.
		/// </summary>
		internal void Attach(ToolStripItemCollection target, bool inMenu)
		{
			if (ToolStripItem == null)
			{
				ToolStripItem = CreateToolStripItem(inMenu);
				ToolStripItem.Name = Name;
				ToolStripItem.Click += (sender, e) => OnClick();
			}
			separator = new ToolStripSeparator();
			target.Add(separator);
			target.Add(ToolStripItem);
			Apply();

			foreach (BaseItem item in SubItems)
				SubItemAdded(item);
		}

		internal void SubItemAdded(BaseItem item)
		{
			if (ToolStripItem is ToolStripDropDownItem dropDown)
				item.Attach(dropDown.DropDownItems, true);
		}

		/// <summary>
		/// Shows the item's settings on its strip item and lets the bars arrange again.
		/// </summary>
		internal virtual void Apply()
		{
			if (ToolStripItem == null)
				return;

			if (!(this is TextBoxItem))
				ToolStripItem.Text = text;
			ToolStripItem.Available = visible;
			separator.Available = visible && beginGroup;
			if (ToolStripItem is ToolStripMenuItem menuItem)
				menuItem.ShortcutKeys = Shortcuts.Select(ShortcutKeys.ToKeys).FirstOrDefault();

			BaseItem top = this;
			while (top.Parent != null)
				top = top.Parent;
			top.ContainerBar?.ItemsChanged();
		}

		/// <summary>
		/// Raises Click, then the ItemClick of the manager that owns the item's bar.
		/// </summary>
		protected virtual void OnClick()
		{
			Click?.Invoke(this, EventArgs.Empty);

			BaseItem top = this;
			while (top.Parent != null)
				top = top.Parent;
			(top.ContainerBar?.Parent as DockSite)?.Manager?.RaiseItemClick(this);
		}
	}

	public class ButtonItem : BaseItem
	{
		private Image image;
		private eButtonStyle buttonStyle;

		public Image Image
		{
			get { return image; }
			set { image = value; Apply(); }
		}

		public int ImagePaddingHorizontal { get; set; }

		/// <summary>
		/// ImageAndText shows text beside the image on a toolbar; Default shows only the image
		/// when there is one.
		/// </summary>
		public eButtonStyle ButtonStyle
		{
			get { return buttonStyle; }
			set { buttonStyle = value; Apply(); }
		}

		internal override ToolStripItem CreateToolStripItem(bool inMenu)
		{
			if (inMenu || SubItems.Count > 0)
				return new ToolStripMenuItem();
			return new ToolStripButton();
		}

		internal override void Apply()
		{
			if (ToolStripItem != null)
			{
				ToolStripItem.Image = image;
				ToolStripItem.DisplayStyle = ToolStripItem is ToolStripButton && image != null && buttonStyle != eButtonStyle.ImageAndText
					? ToolStripItemDisplayStyle.Image
					: ToolStripItemDisplayStyle.ImageAndText;
			}
			base.Apply();
		}
	}

	public class TextBoxItem : BaseItem
	{
		private readonly ToolStripTextBox textBoxHost = new ToolStripTextBox();

		public TextBoxItem()
		{
			textBoxHost.AutoSize = false;
		}

		/// <summary>
		/// The WinForms text box of the item.
		/// </summary>
		public TextBox TextBox
		{
			get { return textBoxHost.TextBox; }
		}

		public string ControlText
		{
			get { return textBoxHost.Text; }
			set { textBoxHost.Text = value; }
		}

		public int TextBoxWidth
		{
			get { return textBoxHost.Width; }
			set
			{
				textBoxHost.Width = value;
				// Mono's strip sizes hosted controls from their own size: keep the box this wide.
				textBoxHost.TextBox.MinimumSize = new Size(value, 0);
				Apply();
			}
		}

		internal override ToolStripItem CreateToolStripItem(bool inMenu)
		{
			return textBoxHost;
		}
	}

	public class DocumentDockContainer
	{
	}

	/// <summary>
	/// A bar: a menu bar (MenuBar) or a toolbar, placed by its dock site in row DockLine,
	/// ordered by DockOffset.
	/// </summary>
	public class Bar : Control, ISupportInitialize
	{
		private ToolStrip strip;
		private bool shown = true;
		private int dockLine;

		public Bar()
		{
			Items = new SubItemsCollection(this, null);
		}

		public SubItemsCollection Items { get; private set; }

		public bool MenuBar { get; set; }

		/// <summary>
		/// The bar takes the whole width of its dock site.
		/// </summary>
		public bool Stretch { get; set; }

		public eDockSide DockSide { get; set; }

		public int DockLine
		{
			get { return dockLine; }
			set { dockLine = value; Parent?.PerformLayout(); }
		}

		public int DockOffset { get; set; }

		public int ItemSpacing { get; set; }

		public bool TabNavigation { get; set; }

		public eDotNetBarStyle Style { get; set; }

		/// <summary>
		/// The bar's own Visible setting, whether or not its form is shown yet.
		/// </summary>
		internal bool Shown
		{
			get { return shown; }
		}

		protected override void SetVisibleCore(bool value)
		{
			shown = value;
			base.SetVisibleCore(value);
		}

		/// <summary>
		/// Width and height the bar needs for its items.
		/// </summary>
		internal Size PreferredBarSize
		{
			get
			{
				if (strip == null)
					return Size;
				Size preferred = strip.GetPreferredSize(Size.Empty);
				return new Size(preferred.Width, Math.Max(preferred.Height, Height));
			}
		}

		/// <summary>
		/// The strip is made once the bar's settings are all known (EndInit, or when the bar is
		/// first shown).
		/// </summary>
		private void createStrip()
		{
			if (strip != null)
				return;

			strip = MenuBar ? new MenuStrip() : new ToolStrip();
			strip.Dock = DockStyle.Fill;
			strip.GripStyle = ToolStripGripStyle.Hidden;
			strip.Text = Text;
			Controls.Add(strip);
			foreach (BaseItem item in Items)
				item.Attach(strip.Items, MenuBar);
			ItemsChanged();
		}

		internal void ItemAdded(BaseItem item)
		{
			if (strip != null)
				item.Attach(strip.Items, MenuBar);
		}

		internal void ItemsChanged()
		{
			Parent?.PerformLayout();
		}

		protected override void OnCreateControl()
		{
			createStrip();
			base.OnCreateControl();
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			createStrip();
		}
	}

	/// <summary>
	/// A docking area of the form; it stacks its visible bars in rows (by DockLine) and takes the
	/// height of those rows.
	/// </summary>
	public class DockSite : Control
	{
		public DocumentDockContainer DocumentDockContainer { get; set; }

		internal DotNetBarManager Manager { get; set; }

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			List<Bar> bars = Controls.OfType<Bar>().Where(bar => bar.Shown).ToList();
			int top = 0;
			foreach (var line in bars.GroupBy(bar => bar.DockLine).OrderBy(line => line.Key))
			{
				int left = 0;
				int lineHeight = 0;
				foreach (Bar bar in line.OrderBy(bar => bar.DockOffset).ThenBy(bar => Controls.IndexOf(bar)))
				{
					Size size = bar.PreferredBarSize;
					int width = bar.Stretch ? Math.Max(0, Width - left) : size.Width;
					bar.SetBounds(left, top, width, size.Height);
					left += width;
					lineHeight = Math.Max(lineHeight, size.Height);
				}
				top += lineHeight;
			}

			if ((Dock == DockStyle.Top || Dock == DockStyle.Bottom) && Height != top)
				Height = top;
		}
	}

	public class BarCollection
	{
		private readonly DotNetBarManager manager;

		internal BarCollection(DotNetBarManager manager)
		{
			this.manager = manager;
		}

		/// <summary>
		/// The bar with this Name in any of the manager's dock sites, or null.
		/// </summary>
		public Bar this[string name]
		{
			get
			{
				return manager.DockSites
					.SelectMany(site => site.Controls.OfType<Bar>())
					.FirstOrDefault(bar => bar.Name == name);
			}
		}
	}

	/// <summary>
	/// Owns the dock sites of a form and reports clicks on the items of their bars.
	/// </summary>
	public class DotNetBarManager : Component
	{
		private DockSite topDockSite, bottomDockSite, leftDockSite, rightDockSite;
		private DockSite toolbarTopDockSite, toolbarBottomDockSite, toolbarLeftDockSite, toolbarRightDockSite;

		/// <summary>
		/// Raised when an item of a bar is clicked; the sender is the item.
		/// </summary>
		public event EventHandler ItemClick;

		public DotNetBarManager()
		{
			AutoDispatchShortcuts = new ShortcutsCollection();
			Bars = new BarCollection(this);
		}

		public DotNetBarManager(IContainer container)
			: this()
		{
			container.Add(this);
		}

		public BarCollection Bars { get; private set; }

		public ShortcutsCollection AutoDispatchShortcuts { get; private set; }

		public string DefinitionName { get; set; }

		public string LicenseKey { get; set; }

		public Form ParentForm { get; set; }

		public eDotNetBarStyle Style { get; set; }

		public DockSite TopDockSite { get { return topDockSite; } set { topDockSite = own(value); } }
		public DockSite BottomDockSite { get { return bottomDockSite; } set { bottomDockSite = own(value); } }
		public DockSite LeftDockSite { get { return leftDockSite; } set { leftDockSite = own(value); } }
		public DockSite RightDockSite { get { return rightDockSite; } set { rightDockSite = own(value); } }
		public DockSite ToolbarTopDockSite { get { return toolbarTopDockSite; } set { toolbarTopDockSite = own(value); } }
		public DockSite ToolbarBottomDockSite { get { return toolbarBottomDockSite; } set { toolbarBottomDockSite = own(value); } }
		public DockSite ToolbarLeftDockSite { get { return toolbarLeftDockSite; } set { toolbarLeftDockSite = own(value); } }
		public DockSite ToolbarRightDockSite { get { return toolbarRightDockSite; } set { toolbarRightDockSite = own(value); } }

		internal IEnumerable<DockSite> DockSites
		{
			get
			{
				return new[] { toolbarTopDockSite, toolbarBottomDockSite, toolbarLeftDockSite, toolbarRightDockSite, topDockSite, bottomDockSite, leftDockSite, rightDockSite }
					.Where(site => site != null);
			}
		}

		private DockSite own(DockSite site)
		{
			if (site != null)
				site.Manager = this;
			return site;
		}

		internal void RaiseItemClick(BaseItem item)
		{
			ItemClick?.Invoke(item, EventArgs.Empty);
		}
	}
}
