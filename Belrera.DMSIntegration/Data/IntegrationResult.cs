using System;
using System.Data;

using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// IntegrationResult contains a structured return value from integration service requests.
	/// </summary>
	public class IntegrationResult
	{
		// Data Members
		private IntegrationReturnCodes	_result;
		private string					_description;
		private DataTable				_dataTable;
		private object					_extraInfo;

		#region Public Construction

		/// <summary>
		/// Sets the <see cref="Code"/> to <see cref="IntegrationReturnCodes.OK"/>.
		/// </summary>
		/// <param name="dataTable">Results table.</param>
		public IntegrationResult( DataTable dataTable )
		{
			// The DataTable constructors leave Description null. ToString prints a null
			// description as empty.
			_result		= IntegrationReturnCodes.OK;
			_dataTable	= dataTable;
		}

		/// <summary>
		/// Sets the <see cref="Code"/> to <see cref="IntegrationReturnCodes.Error"/>.
		/// </summary>
		public IntegrationResult()
		{
			// The default is failure, with Description and Data left null.
			_result = IntegrationReturnCodes.Error;
		}

		/// <summary>
		/// Constructor which takes the result and a description
		/// </summary>
		/// <param name="result"></param>
		public IntegrationResult( IntegrationReturnCodes result )
		{
			_result = result;
			// The description comes from the code's lexicon attribute.
			_description = LexiconDescriptionAttribute.GetLexiconizedDescription( result, new object[0] );
		}

		/// <summary>
		/// The description is taken as given, not derived from the code. A null table leaves Data
		/// null.
		/// </summary>
		public IntegrationResult( IntegrationReturnCodes result, string description, DataTable dataTable = null )
		{
			_result = result;
			_description = description;
			_dataTable = dataTable;
		}

		/// <summary>
		/// Sets the <see cref="Code"/> to <see cref="IntegrationReturnCodes.Error"/>.
		/// </summary>
		/// <param name="description"></param>
		/// <param name="dataTable"></param>
		public IntegrationResult(string description, DataTable dataTable = null )
		{
			_result = IntegrationReturnCodes.Error;
			_description = description;
			_dataTable = dataTable;
		}

		/// <summary>
		/// Sets the <see cref="Code"/> to <see cref="IntegrationReturnCodes.OK"/>.
		/// </summary>
		/// <param name="dataTable">Results table.</param>
		/// <param name="extraInformation">Extra Information.</param>
		public IntegrationResult( DataTable dataTable, object extraInformation )
		{
			_result		= IntegrationReturnCodes.OK;
			_dataTable	= dataTable;
			_extraInfo	= extraInformation;
		}

		/// <summary>
		/// Sets the <see cref="Code"/> to <see cref="IntegrationReturnCodes.Error"/>.
		/// <see cref="Description"/> is set to the exception message.
		/// </summary>
		/// <param name="ex"></param>
		public IntegrationResult(Exception ex)
		{
			_result		= IntegrationReturnCodes.Error;
			// A null exception throws NullReferenceException here.
			_description = ex.Message;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// The return code.
		/// </summary>
		public IntegrationReturnCodes Code
		{
			get { return _result; }
		}

		/// <summary>
		/// Description of the result.
		/// </summary>
		public string Description
		{
			set { _description = value; }
			get { return _description; }
		}

		/// <summary>
		/// Only the two-argument DataTable constructor and this setter assign it. Every other
		/// constructor leaves it null.
		/// </summary>
		public object ExtraInfo
		{
			set
			{
				if( _extraInfo != value )
				{
					_extraInfo = value;
				}
			}
			get { return _extraInfo; }
		}

		/// <summary>
		/// The Table of results.
		/// </summary>
		public DataTable Data
		{
			get { return _dataTable; }
		}

		#endregion

		#region Public Methods

		public override string ToString()
		{
			// Example: an OK result with a 3-row table and no description gives "IntegrationResult
			// : Code=OK; Desription=; TableRowCount=3".
			return String.Format
				( "IntegrationResult : Code={0}; Desription={1}; TableRowCount={2}", 
				  _result.ToString(), 
				  (_description != null ? _description : string.Empty),
				  (_dataTable != null ? _dataTable.Rows.Count.ToString() : string.Empty) );
		}
		#endregion
	}
}
