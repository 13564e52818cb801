using System;

using System.Windows.Forms;
using System.Threading;
using static Belrera.Common.Log;
using System.Reflection;
using Belrera.Common;

namespace Belrera.DMSIntegration.Core.TransferMechanisms
{
    /// <summary>
    /// Sends text with Windows Forms SendKeys, optionally in SendInput mode, with Caps Lock held
    /// off during the send.
    /// </summary>
    public class SendKeysTransfer : IKeystrokeTransfer
    {
        private CapsLockHelper capsLockHelper;
        private bool sendInput;
        /// <summary>
        /// Mirrors the private static SendKeys.sendMethod field. The field is process-wide, so this
        /// flag is shared by every instance and the field is only written when the requested mode
        /// differs.
        /// </summary>
        private static bool setToSendInput = false;

        /// <summary>
        /// Creates a new instance of the <see cref="SendKeysTransfer"/> class.
        /// </summary>
        public SendKeysTransfer(bool sendInput)
        {
            this.capsLockHelper = new CapsLockHelper();
            this.sendInput = sendInput;
        }

        /// <see cref="IKeystrokeTransfer.Transfer"/>
        public void Transfer(string dataToTransfer, IntPtr windowHandle)
        {
            // Check if there is data to transfer 
            if (dataToTransfer == null || dataToTransfer == string.Empty)
            {
                return;
            }

            Belrera.Common.Log.Debug.Write("SKT send: " + dataToTransfer);

            // If Caps Lock is on, turn it off
            bool isCapsLockOn;
            // With Caps Lock on, SendKeys would invert the case of the letters it sends. It is
            // turned off here and turned back on after the send.
            if (capsLockHelper.IsCapsLockOn())
            {
                capsLockHelper.ToggleCapsLock();
                isCapsLockOn = true;
            }
            else
            {
                isCapsLockOn = false;
            }
            
            try
            {
                if (sendInput)
                {
                    if (!setToSendInput)
                    {
                        // set the sendMethod to SendInput instead of the default, change is static so shared across all clients
                        Type sendKeysType = typeof(SendKeys);
                        // Sets a private framework field by reflection. If the lookup fails, the
                        // error is logged and the send continues with whatever method is current.
                        FieldInfo field = sendKeysType.GetField("sendMethod", BindingFlags.NonPublic | BindingFlags.Static);
                        Enum enumSendInput = ReflectionHelper.GetPrivateEnumValue(sendKeysType, "SendMethodTypes", "SendInput");
                        field.SetValue(null, enumSendInput);
                        setToSendInput = true;
                    }
                }
                else
                {
                    // reset the sendMethod to Default
                    if (setToSendInput)
                    {
                        Type sendKeysType = typeof(SendKeys);
                        FieldInfo field = sendKeysType.GetField("sendMethod", BindingFlags.NonPublic | BindingFlags.Static);
                        Enum enumSendInput = ReflectionHelper.GetPrivateEnumValue(sendKeysType, "SendMethodTypes", "Default");
                        field.SetValue(null, enumSendInput);
                        setToSendInput = false;
                    }
                }
            }
            catch (Exception e)
            {
                Error.Exception("Error attempting to set the SendKeys SendInput value to " + sendInput.ToString(), e);
            }

            // Transfer the data
            SendKeys.SendWait(dataToTransfer);

            // Toggle Caps Lock back
            if (isCapsLockOn)
            {
                capsLockHelper.ToggleCapsLock();
            }            
            
        }

        /// <summary>
        /// Gets a Boolean that represents whether this <see cref="IKeystrokeTransfer"/> is a 
        /// SendKeys implementation.   
        /// </summary>
        public bool IsSendKeysTransfer
        {
            get { return true; }
        }
    }
}
