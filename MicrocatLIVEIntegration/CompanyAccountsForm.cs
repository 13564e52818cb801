using System;
using System.Linq;
using System.Windows.Forms;

using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;

namespace MicrocatLIVEIntegration
{
  /// <summary>
  /// The company accounts the cloud link serves (StompConfig.Companies): one is the preferred
  /// (current) company; any other can be removed. Changes are saved at once, and the list follows
  /// StompConfig's company events. One window at a time: CurrentInstance.
  /// </summary>
  public class CompanyAccountsForm : Form
  {
    private static CompanyAccountsForm currentInstance;

    /// <summary>
    /// A closed window is disposed, so the next call makes a new one.
    /// </summary>
    public static CompanyAccountsForm CurrentInstance
    {
      get
      {
        if (currentInstance == null || currentInstance.IsDisposed)
        {
          currentInstance = new CompanyAccountsForm();
        }
        return currentInstance;
      }
    }

    public CompanyAccountsForm()
    {
      InitializeComponent();
      this.Text = LexiconText.Title.GetLexiconizedDescription();
      this.columnHeaderName.Text = LexiconText.CompanyName.GetLexiconizedDescription();
      this.columnHeaderTopic.Text = LexiconText.Topic.GetLexiconizedDescription();
      this.columnHeaderPreferred.Text = LexiconText.Preferred.GetLexiconizedDescription();
      this.buttonPreferred.Text = LexiconText.SetPreferred.GetLexiconizedDescription();
      this.buttonRemove.Text = LexiconText.Remove.GetLexiconizedDescription();
      this.buttonClose.Text = LexiconText.Close.GetLexiconizedDescription();
      // These are static events, so they keep this form alive until Dispose unsubscribes.
      // Subscribing before fillList means a change made during the first fill still triggers a
      // refill.
      StompConfig.CompanyAdded += StompConfig_CompanyChanged;
      StompConfig.CompanyUpdated += StompConfig_CompanyChanged;
      StompConfig.CompanyRemoved += StompConfig_CompanyChanged;
      StompConfig.CurrentCompanyChanged += StompConfig_CompanyChanged;
      fillList();
    }

    /// <summary>
    /// The events come from whichever thread changed the companies (the cloud link's among them).
    /// </summary>
    private void StompConfig_CompanyChanged(object sender, StompCompanyInfo e)
    {
      if (this.InvokeRequired)
      {
        // BeginInvoke rather than Invoke, so the thread raising the event never waits on the UI
        // thread.
        this.BeginInvoke((MethodInvoker)fillList);
      }
      else
      {
        fillList();
      }
    }

    private void fillList()
    {
      // A rebuild drops the selection, so updateButtons at the end disables both buttons until the
      // user selects again.
      this.listViewCompanies.Items.Clear();
      // Sorted by name, so the order never depends on the dictionary.
      foreach (StompCompanyInfo company in StompConfig.Companies.Values.OrderBy(c => c.Name))
      {
        ListViewItem item = new ListViewItem(new string[] { company.Name, company.Topic, company.Preferred ? LexiconText.Yes.GetLexiconizedDescription() : "" });
        // SelectedCompany reads the company back from the Tag.
        item.Tag = company;
        this.listViewCompanies.Items.Add(item);
      }
      updateButtons();
    }

    private StompCompanyInfo SelectedCompany
    {
      get { return this.listViewCompanies.SelectedItems.Count == 0 ? null : (StompCompanyInfo)this.listViewCompanies.SelectedItems[0].Tag; }
    }

    private void updateButtons()
    {
      // StompConfig, not this form, decides which companies can be removed.
      this.buttonPreferred.Enabled = this.SelectedCompany != null && !this.SelectedCompany.Preferred;
      this.buttonRemove.Enabled = this.SelectedCompany != null && StompConfig.CanRemoveCompany(this.SelectedCompany);
    }

    private void listViewCompanies_SelectedIndexChanged(object sender, EventArgs e)
    {
      updateButtons();
    }

    private void buttonPreferred_Click(object sender, EventArgs e)
    {
      // Nothing here refills the list. Only StompConfig's company events refresh it.
      StompConfig.CurrentCompany = this.SelectedCompany;
      StompConfig.Save();
    }

    private void buttonRemove_Click(object sender, EventArgs e)
    {
      // Saved whether or not the removal took place.
      StompConfig.TryRemoveCompany(this.SelectedCompany);
      StompConfig.Save();
    }

    private void buttonClose_Click(object sender, EventArgs e)
    {
      Close();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Without this, StompConfig keeps calling a disposed form on every company change.
        StompConfig.CompanyAdded -= StompConfig_CompanyChanged;
        StompConfig.CompanyUpdated -= StompConfig_CompanyChanged;
        StompConfig.CompanyRemoved -= StompConfig_CompanyChanged;
        StompConfig.CurrentCompanyChanged -= StompConfig_CompanyChanged;
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.listViewCompanies = new System.Windows.Forms.ListView();
      this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderTopic = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderPreferred = new System.Windows.Forms.ColumnHeader();
      this.buttonPreferred = new System.Windows.Forms.Button();
      this.buttonRemove = new System.Windows.Forms.Button();
      this.buttonClose = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // listViewCompanies
      // 
      this.listViewCompanies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName, this.columnHeaderTopic, this.columnHeaderPreferred});
      this.listViewCompanies.FullRowSelect = true;
      this.listViewCompanies.HideSelection = false;
      this.listViewCompanies.Location = new System.Drawing.Point(12, 12);
      this.listViewCompanies.MultiSelect = false;
      this.listViewCompanies.Name = "listViewCompanies";
      this.listViewCompanies.Size = new System.Drawing.Size(420, 200);
      this.listViewCompanies.TabIndex = 0;
      this.listViewCompanies.View = System.Windows.Forms.View.Details;
      this.listViewCompanies.SelectedIndexChanged += new System.EventHandler(this.listViewCompanies_SelectedIndexChanged);
      this.columnHeaderName.Width = 200;
      this.columnHeaderTopic.Width = 140;
      this.columnHeaderPreferred.Width = 70;
      // 
      // buttonPreferred
      // 
      this.buttonPreferred.Location = new System.Drawing.Point(12, 220);
      this.buttonPreferred.Name = "buttonPreferred";
      this.buttonPreferred.Size = new System.Drawing.Size(110, 23);
      this.buttonPreferred.TabIndex = 1;
      this.buttonPreferred.Click += new System.EventHandler(this.buttonPreferred_Click);
      // 
      // buttonRemove
      // 
      this.buttonRemove.Location = new System.Drawing.Point(128, 220);
      this.buttonRemove.Name = "buttonRemove";
      this.buttonRemove.Size = new System.Drawing.Size(90, 23);
      this.buttonRemove.TabIndex = 2;
      this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
      // 
      // buttonClose
      // 
      this.buttonClose.Location = new System.Drawing.Point(357, 220);
      this.buttonClose.Name = "buttonClose";
      this.buttonClose.Size = new System.Drawing.Size(75, 23);
      this.buttonClose.TabIndex = 3;
      this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
      // 
      // CompanyAccountsForm
      // 
      this.CancelButton = this.buttonClose;
      this.ClientSize = new System.Drawing.Size(444, 255);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.listViewCompanies, this.buttonPreferred, this.buttonRemove, this.buttonClose});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CompanyAccountsForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.ListView listViewCompanies;
    private System.Windows.Forms.ColumnHeader columnHeaderName;
    private System.Windows.Forms.ColumnHeader columnHeaderTopic;
    private System.Windows.Forms.ColumnHeader columnHeaderPreferred;
    private System.Windows.Forms.Button buttonPreferred;
    private System.Windows.Forms.Button buttonRemove;
    private System.Windows.Forms.Button buttonClose;

    private enum LexiconText
    {
      [LexiconDescription(7613, "Company Accounts")]
      Title,
      [LexiconDescription(-1, "Company")]
      CompanyName,
      [LexiconDescription(-1, "Topic")]
      Topic,
      [LexiconDescription(-1, "Preferred")]
      Preferred,
      [LexiconDescription(-1, "Yes")]
      Yes,
      [LexiconDescription(-1, "Set Preferred")]
      SetPreferred,
      [LexiconDescription(-1, "Remove")]
      Remove,
      [LexiconDescription(-1, "Close")]
      Close
    }
  }
}
