// Stand-in for the third-party Janus.Windows.GridEX library, written for this project from its
// callers (UI TransferListForm, CustomizeMMPVersionForm; MMPTest DmsDataForm). Only what they use.
namespace Janus.Windows.GridEX
{
	/// <summary>
	/// True/False, or Default to keep the grid's own behaviour.
	/// </summary>
	public enum InheritableBoolean
	{
		Default,
		True,
		False
	}

	/// <summary>
	/// Setting Off ends (commits) a cell edit in progress; On starts editing the current cell.
	/// </summary>
	public enum EditMode
	{
		Off,
		On
	}

	public enum SelectionMode
	{
		SingleSelection,
		MultipleSelection
	}

	public enum CellSelectionMode
	{
		EntireRow,
		SingleCell
	}

	/// <summary>
	/// The selection stays highlighted while the grid has no focus.
	/// </summary>
	public enum HideSelection
	{
		HighlightInactive
	}

	public enum ButtonAppearance
	{
		Default,
		Regular
	}

	public enum ScrollBars
	{
		None,
		Horizontal,
		Vertical,
		Both
	}

	public enum ConditionOperator
	{
		Equal
	}
}
