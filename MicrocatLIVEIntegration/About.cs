using System;
using System.Windows.Forms;

using Belrera.Common;
using Belrera.Common.Languages;

namespace MicrocatLIVEIntegration
{
  /// <summary>
  /// The product name and version, and the build it comes from (BuildInfo).
  /// </summary>
  public class About : Form
  {
    public About()
    {
      InitializeComponent();
      this.Text = LexiconText.About.GetLexiconizedDescription() + " " + Application.ProductName;
      // labelDetails reads: product name; "Version" and the version; a blank line; environment /
      // build type; branch and commit hash; build date, each on its own line.
      this.labelDetails.Text = string.Format("{0}\r\n{1} {2}\r\n\r\n{3} / {4}\r\n{5} {6}\r\n{7}",
        Application.ProductName,
        LexiconText.Version.GetLexiconizedDescription(), BuildInfo.Instance.Version,
        BuildInfo.Instance.EnvironmentType, BuildInfo.Instance.BuildType,
        BuildInfo.Instance.BranchName, BuildInfo.Instance.CommitHash,
        BuildInfo.Instance.BuildDate);
    }

    private void InitializeComponent()
    {
      this.labelDetails = new System.Windows.Forms.Label();
      this.buttonOK = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // labelDetails
      // 
      this.labelDetails.Location = new System.Drawing.Point(12, 12);
      this.labelDetails.Name = "labelDetails";
      this.labelDetails.Size = new System.Drawing.Size(300, 100);
      // 
      // buttonOK
      // 
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Location = new System.Drawing.Point(237, 118);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 0;
      this.buttonOK.Text = "OK";
      // 
      // About
      // 
      this.AcceptButton = this.buttonOK;
      this.CancelButton = this.buttonOK;
      this.ClientSize = new System.Drawing.Size(324, 153);
      this.Controls.AddRange(new System.Windows.Forms.Control[] { this.labelDetails, this.buttonOK });
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "About";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.Label labelDetails;
    private System.Windows.Forms.Button buttonOK;

    private enum LexiconText
    {
      [LexiconDescription(5692, "About")]
      About,
      [LexiconDescription(-1, "Version")]
      Version
    }
  }
}
