/*
 * Carries a question for the user, its title and its answer options, checked once at construction
 * and exposed read-only.
 */
using System;

using Belrera.DMSIntegration.Common;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Event arguments used when requesting a user response
	/// </summary>
	public class UserRequestEventArgs : MessageHandledEventArgs
	{
		private UserRequestQuestionTypes requestType;
		private string title;
		private string[] options;

		/// <summary>
		/// type arrives as an int and must equal Dialog or MessageBox; an empty title passes, but a
		/// null title or a null or empty options array throws a plain Exception.
		/// </summary>
		public UserRequestEventArgs(int type, string title, string[] options)
		{
			if (type != (int)UserRequestQuestionTypes.Dialog && type != (int)UserRequestQuestionTypes.MessageBox)
			{
				throw new Exception("IntegrationUserRequestResponseArgs - Invalid type.");
			}

			if (title == null)
			{
				throw new Exception("IntegrationUserRequestResponseArgs - Invalid title.");
			}

			if (options == null || options.Length == 0)
			{
				throw new Exception("IntegrationUserRequestResponseArgs - Invalid options.");
			}

			requestType = (UserRequestQuestionTypes)type;

			this.title = title;
			// The array is kept by reference, so later changes by the caller show through Options.
			this.options = options;
		}

		public UserRequestQuestionTypes RequestType
		{
			get { return requestType; }
		}

		public string Title
		{
			get { return title; }
		}

		public string[] Options
		{
			get { return options; }
		}
	}
}
