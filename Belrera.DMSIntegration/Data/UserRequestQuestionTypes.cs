using System;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Type of question in a USER_REQUEST message (see <see cref="Constants.QuestionTypeFixed"/>
	/// and <see cref="Constants.QuestionTypeRequestInformation"/>).
	/// </summary>
	[Serializable()]
	public enum UserRequestQuestionTypes : int
	{
		/// <summary>
		/// The user chooses one of the fixed options.
		/// </summary>
		MessageBox = Constants.QuestionTypeFixed,
		/// <summary>
		/// The user enters the requested information.
		/// </summary>
		Dialog = Constants.QuestionTypeRequestInformation
	}
}
