using System;
using System.Collections.Generic;
using System.Data;
using Belrera.Common;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.MMP;

namespace Belrera.DMSIntegration.Core {
  public class AssignUserPortsPresenter {
    #region Constructor / Destructor.
    private IAssignUserPortsView view;
    private DmsConnection model;
    private DmsConnection.MmpUserSettingsDataTable userPorts;
    private const ushort portDefaultValue = 1998;

    /// <summary>
    /// Edits go to a copy of the user table, and reach the model only on OK. MmpSettings must hold
    /// at least one row.
    /// </summary>
    public AssignUserPortsPresenter(IAssignUserPortsView view, DmsConnection model) {
      this.view = view;
      this.model = model;

      userPorts = new DmsConnection.MmpUserSettingsDataTable();
      setupUserPortsList();

      this.view.OkClicked += new EventHandler(view_OkClicked);
      this.view.AutoCompleteClicked += new EventHandler(view_AutoCompleteClicked);

      this.view.SetDataSource(this.userPorts.DefaultView);
      this.view.UniquePortPerUser = this.model.MmpSettings[0].UniquePortPerUser;
    }
    #endregion Constructor / Destructor.
    #region Event Handlers.
    private void view_AutoCompleteClicked(object sender, EventArgs e) {
      assignPorts();
    }
    
    private void view_OkClicked(object sender, EventArgs e) {
      updateModelUserPorts();
      model.MmpSettings[0].UniquePortPerUser = this.view.UniquePortPerUser;
    }

    #endregion Event Handlers.

    /// <summary>
    /// Numbers ports consecutively in list order, starting from the first row's port, or 1998 if
    /// that is 0. For example, a first row of 2000 and three users give 2000, 2001 and 2002. The
    /// ushort wraps to 0 past 65535.
    /// </summary>
    private void assignPorts() {
      if(userPorts.Count > 0) {
        ushort numEnd;
        if (userPorts[0].PortNumber > 0) {
          numEnd = userPorts[0].PortNumber;
        } else {
          numEnd = portDefaultValue;
        }
        for (int currentRow = 0; currentRow < userPorts.Count; currentRow++) {
          userPorts[currentRow].PortNumber = (ushort)numEnd;
          numEnd++;
        }
      }
    }

    /// <summary>
    /// Builds one row per known user. For an existing setting, only the user and the first matching
    /// row's port are copied, and the other columns stay at their defaults.
    /// </summary>
    private void setupUserPortsList() {
      foreach(string user in GetUserList()) {
        DataRow[] existingRows = model.MmpUserSettings.Select(model.MmpUserSettings.UserColumn.ColumnName + "= '" + escapeFilterValue(user) + "'");
        if (existingRows.Length == 0) {
          userPorts.AddMmpUserSettingsRow(user, string.Empty, string.Empty, 0);
        } else {
          DmsConnection.MmpUserSettingsRow mmpUserSettingsRow = (DmsConnection.MmpUserSettingsRow)existingRows[0];
          DmsConnection.MmpUserSettingsRow settingsRow = userPorts.NewMmpUserSettingsRow();
          userPorts.AddMmpUserSettingsRow(settingsRow);
          settingsRow.User = mmpUserSettingsRow.User;
          settingsRow.PortNumber = mmpUserSettingsRow.PortNumber;
        }
      }
    }
   
    /// <summary>
    /// Adds rows for new users and updates ports of existing ones. Model rows for users no longer
    /// listed are left in place.
    /// </summary>
    private void updateModelUserPorts() {
      foreach (DmsConnection.MmpUserSettingsRow row in userPorts) {
        DataRow[] result = model.MmpUserSettings.Select(model.MmpUserSettings.UserColumn.ColumnName + "= '" + escapeFilterValue(row.User) + "'");
        if (result.Length == 0) {
          model.MmpUserSettings.AddMmpUserSettingsRow(row.User, string.Empty, string.Empty, row.PortNumber);
        } else {
          DmsConnection.MmpUserSettingsRow settingsRow = (DmsConnection.MmpUserSettingsRow)result[0];
          settingsRow.PortNumber = row.PortNumber;
        }
      }
    }

    /// <summary>
    /// DataTable.Select filters quote text in single quotes, so embedded quotes are doubled.
    /// O'Brien becomes O''Brien.
    /// </summary>
    private static string escapeFilterValue(string value) {
      return value == null ? value : value.Replace("'", "''");
    }

    public IList<string> GetUserList() {
      return TemporaryStaticClass.Instance.UserList;
    }

  }
}
