/*
 * Turns a password into Base64 text of its UTF-16 bytes and back again.
 */
using System;
using System.Text;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Summary description for PasswordSettingHelper.
	/// </summary>
	public static class PasswordSettingHelper
	{
		public static string EncryptPassword( string password )
		{
			return Convert.ToBase64String( UnicodeEncoding.Unicode.GetBytes( password ) );
		}

		public static string DecryptPassword( string password )
		{
			// Null, empty or non-Base64 input yields an empty string instead of an exception.
			if( password != null && password.Length > 0 )
			{
				try
				{
					password = UnicodeEncoding.Unicode.GetString( Convert.FromBase64String( password ) );
				}
				catch
				{
					password = string.Empty;
				}
			}
			else
			{
				password = string.Empty;
			}

			return password;
		}
	}
}
