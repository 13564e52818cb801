// Stand-in for the third-party DevComponents.DotNetBar library, written for this project from its
// callers (UI NewDmsConfigurationWizard, TransferListForm). Only what they use.
// The wizard shows one page at a time under a header with the page's title and description, and
// steps through its pages with Back, Next, Finish and Cancel buttons.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
	/// <summary>
	/// Colours and borders of a wizard part. The wizard paints BackColor and the etched
	/// top/bottom borders; the other settings are kept only.
	/// </summary>
	public class ElementStyle
	{
		private Color backColor = Color.Empty;

		internal event EventHandler Changed;

		public Color BackColor
		{
			get { return backColor; }
			set { backColor = value; Changed?.Invoke(this, EventArgs.Empty); }
		}

		public int BackColorGradientAngle { get; set; }
		public eStyleBorderType BorderTop { get; set; }
		public eStyleBorderType BorderBottom { get; set; }
		public int BorderTopWidth { get; set; }
		public int BorderBottomWidth { get; set; }
		public int BorderLeftWidth { get; set; }
		public int BorderRightWidth { get; set; }
		public Color BorderColor { get; set; }
		public Color BorderTopColor { get; set; }
		public eStyleTextAlignment TextAlignment { get; set; }
		public eColorSchemePart TextColorSchemePart { get; set; }
		public eStyleBackgroundImage BackgroundImagePosition { get; set; }
	}

	public class WizardPage : Panel
	{
		private string pageTitle = string.Empty;
		private string pageDescription = string.Empty;

		public WizardPage()
		{
			Style = new ElementStyle();
		}

		internal Wizard Wizard { get; set; }

		/// <summary>
		/// Shown in the wizard's header while this page is shown.
		/// </summary>
		public string PageTitle
		{
			get { return pageTitle; }
			set { pageTitle = value ?? string.Empty; Wizard?.UpdateHeader(); }
		}

		public string PageDescription
		{
			get { return pageDescription; }
			set { pageDescription = value ?? string.Empty; Wizard?.UpdateHeader(); }
		}

		public bool AntiAlias { get; set; }

		public ElementStyle Style { get; private set; }
	}

	public class WizardPageCollection : Collection<WizardPage>
	{
		private readonly Wizard wizard;

		internal WizardPageCollection(Wizard wizard)
		{
			this.wizard = wizard;
		}

		public void AddRange(WizardPage[] pages)
		{
			foreach (WizardPage page in pages)
				Add(page);
		}

		protected override void InsertItem(int index, WizardPage item)
		{
			base.InsertItem(index, item);
			wizard.PageAdded(item);
		}
	}

	public class WizardCancelPageChangeEventArgs : CancelEventArgs
	{
		public WizardCancelPageChangeEventArgs(WizardPage oldPage, WizardPage newPage)
		{
			OldPage = oldPage;
			NewPage = newPage;
		}

		public WizardPage OldPage { get; private set; }

		public WizardPage NewPage { get; private set; }
	}

	public delegate void WizardCancelPageChangeEventHandler(object sender, WizardCancelPageChangeEventArgs e);

	public class Wizard : Control
	{
		private readonly Panel header = new Panel();
		private readonly Label titleLabel = new Label();
		private readonly Label descriptionLabel = new Label();
		private readonly Panel footer = new Panel();
		private readonly Button backButton = new Button();
		private readonly Button nextButton = new Button();
		private readonly Button finishButton = new Button();
		private readonly Button cancelButton = new Button();
		private WizardPage selectedPage;
		private int headerHeight = 60;
		private int buttonHeight = 23;

		/// <summary>
		/// Raised before Back or Next changes the page; setting Cancel keeps the current page.
		/// </summary>
		public event WizardCancelPageChangeEventHandler WizardPageChanging;

		/// <summary>
		/// Raised when Finish is clicked on the last page.
		/// </summary>
		public event CancelEventHandler FinishButtonClick;

		public Wizard()
		{
			WizardPages = new WizardPageCollection(this);
			HeaderStyle = new ElementStyle();
			FooterStyle = new ElementStyle();
			HeaderStyle.Changed += (sender, e) => header.BackColor = HeaderStyle.BackColor.IsEmpty ? SystemColors.Window : HeaderStyle.BackColor;
			FooterStyle.Changed += (sender, e) => footer.BackColor = FooterStyle.BackColor.IsEmpty ? SystemColors.Control : FooterStyle.BackColor;

			titleLabel.AutoSize = true;
			titleLabel.Location = new Point(12, 14);
			titleLabel.Font = new Font(Font, FontStyle.Bold);
			descriptionLabel.AutoSize = true;
			descriptionLabel.Location = new Point(24, 38);
			header.BackColor = SystemColors.Window;
			header.Controls.Add(titleLabel);
			header.Controls.Add(descriptionLabel);
			header.Paint += (sender, e) => paintBorder(e.Graphics, HeaderStyle.BorderBottom, header.Height - 2, header.Width);
			footer.Paint += (sender, e) => paintBorder(e.Graphics, FooterStyle.BorderTop, 0, footer.Width);

			backButton.Text = "< Back";
			nextButton.Text = "Next >";
			finishButton.Text = "Finish";
			cancelButton.Text = "Cancel";
			backButton.Width = nextButton.Width = finishButton.Width = cancelButton.Width = 75;
			backButton.TabIndex = 0;
			nextButton.TabIndex = 1;
			finishButton.TabIndex = 2;
			cancelButton.TabIndex = 3;
			backButton.Click += (sender, e) => step(-1);
			nextButton.Click += (sender, e) => step(1);
			finishButton.Click += finishButton_Click;
			cancelButton.Click += cancelButton_Click;
			footer.Controls.AddRange(new Control[] { backButton, nextButton, finishButton, cancelButton });

			Controls.Add(header);
			Controls.Add(footer);
		}

		#region Settings
		public WizardPageCollection WizardPages { get; private set; }

		public ElementStyle HeaderStyle { get; private set; }

		public ElementStyle FooterStyle { get; private set; }

		public int HeaderHeight
		{
			get { return headerHeight; }
			set { headerHeight = value; PerformLayout(); }
		}

		public int ButtonHeight
		{
			get { return buttonHeight; }
			set { buttonHeight = value; PerformLayout(); }
		}

		public int BackButtonWidth
		{
			get { return backButton.Width; }
			set { backButton.Width = value; PerformLayout(); }
		}

		public int FinishButtonWidth
		{
			get { return finishButton.Width; }
			set { finishButton.Width = value; PerformLayout(); }
		}

		public int CancelButtonWidth
		{
			get { return cancelButton.Width; }
			set { cancelButton.Width = value; PerformLayout(); }
		}

		public int FinishButtonTabIndex
		{
			get { return finishButton.TabIndex; }
			set { finishButton.TabIndex = value; }
		}

		public string BackButtonText
		{
			get { return backButton.Text; }
			set { backButton.Text = value; }
		}

		public string NextButtonText
		{
			get { return nextButton.Text; }
			set { nextButton.Text = value; }
		}

		public string FinishButtonText
		{
			get { return finishButton.Text; }
			set { finishButton.Text = value; }
		}

		public string CancelButtonText
		{
			get { return cancelButton.Text; }
			set { cancelButton.Text = value; }
		}

		public Size HeaderImageSize { get; set; }

		public bool HeaderImageVisible { get; set; }

		/// <summary>
		/// This stand-in has no Help button; the setting is kept only.
		/// </summary>
		public bool HelpButtonVisible { get; set; }

		/// <summary>
		/// Not checked by this stand-in.
		/// </summary>
		public string LicenseKey { get; set; }
		#endregion

		#region Pages
		/// <summary>
		/// The page shown; the first page added is shown first.
		/// </summary>
		public WizardPage SelectedPage
		{
			get { return selectedPage; }
		}

		internal void PageAdded(WizardPage page)
		{
			page.Wizard = this;
			page.Visible = selectedPage == null;
			Controls.Add(page);
			if (selectedPage == null)
				selectedPage = page;
			UpdateHeader();
			PerformLayout();
		}

		private void showPage(WizardPage page)
		{
			selectedPage = page;
			foreach (WizardPage each in WizardPages)
				each.Visible = each == page;
			UpdateHeader();
		}

		internal void UpdateHeader()
		{
			int index = WizardPages.IndexOf(selectedPage);
			titleLabel.Text = selectedPage?.PageTitle ?? string.Empty;
			descriptionLabel.Text = selectedPage?.PageDescription ?? string.Empty;
			backButton.Enabled = index > 0;
			nextButton.Enabled = index >= 0 && index < WizardPages.Count - 1;
			finishButton.Enabled = index >= 0 && index == WizardPages.Count - 1;
		}

		/// <summary>
		/// Moves by one page back (-1) or forward (1), unless a WizardPageChanging handler cancels.
		/// </summary>
		private void step(int direction)
		{
			int index = WizardPages.IndexOf(selectedPage) + direction;
			if (index < 0 || index >= WizardPages.Count)
				return;

			WizardCancelPageChangeEventArgs e = new WizardCancelPageChangeEventArgs(selectedPage, WizardPages[index]);
			WizardPageChanging?.Invoke(this, e);
			if (!e.Cancel)
				showPage(WizardPages[index]);
		}

		private void finishButton_Click(object sender, EventArgs e)
		{
			FinishButtonClick?.Invoke(this, new CancelEventArgs());
		}

		/// <summary>
		/// Cancel closes the wizard's form with DialogResult.Cancel.
		/// </summary>
		private void cancelButton_Click(object sender, EventArgs e)
		{
			Form form = FindForm();
			if (form == null)
				return;

			form.DialogResult = DialogResult.Cancel;
			if (!form.Modal)
				form.Close();
		}
		#endregion

		#region Layout
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			PerformLayout();
		}

		/// <summary>
		/// Header on top, buttons in the footer at the bottom right, the pages in between.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			int footerHeight = buttonHeight + 35;
			header.SetBounds(0, 0, Width, headerHeight);
			footer.SetBounds(0, Height - footerHeight, Width, footerHeight);

			int top = (footerHeight - buttonHeight) / 2;
			int right = Width - 12;
			foreach (Button button in new[] { cancelButton, finishButton })
			{
				button.SetBounds(right - button.Width, top, button.Width, buttonHeight);
				right -= button.Width + 8;
			}
			right -= 8;
			foreach (Button button in new[] { nextButton, backButton })
			{
				button.SetBounds(right - button.Width, top, button.Width, buttonHeight);
				right -= button.Width;
			}

			int pageTop = headerHeight + 12;
			foreach (WizardPage page in WizardPages)
				page.SetBounds(7, pageTop, Math.Max(0, Width - 14), Math.Max(0, Height - pageTop - footerHeight));
		}

		private static void paintBorder(Graphics graphics, eStyleBorderType border, int y, int width)
		{
			if (border != eStyleBorderType.Etched)
				return;

			graphics.DrawLine(SystemPens.ControlDark, 0, y, width, y);
			graphics.DrawLine(SystemPens.ControlLightLight, 0, y + 1, width, y + 1);
		}
		#endregion
	}
}
