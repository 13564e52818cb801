namespace Belrera.Common.Win32
{
    /// <summary>
    /// Window messages sent to we windows combobox
    /// </summary>
    public enum ComboBoxMessages
    {
        /// <summary>
        /// Determines whether or not a combo box is dropped down.
        /// Return value
        /// If the drop-down list box is dropped down, the return value is TRUE. 
        /// Otherwise, the return value is FALSE.
        /// </summary>
        CB_GETDROPPEDSTATE = 0x0157
    }   
}
