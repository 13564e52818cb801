/*
 * Holds one DmsConnection.FieldRow, which can be read or replaced through Row.
 */
namespace Belrera.DMSIntegration.Data;

public class AddFieldModel
{
    private DmsConnection.FieldRow row;
    public AddFieldModel(DmsConnection.FieldRow row)
    {
        this.row = row;
    }

    public DmsConnection.FieldRow Row { get => row; set => row = value; }
}
