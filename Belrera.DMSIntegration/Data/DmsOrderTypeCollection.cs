#region Using

using System;
using System.Collections;

#endregion Using

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// A strongly typed collection of objects.
	/// </summary>
	public class DmsOrderTypeCollection : CollectionBase
	{

		/// <summary>
		/// Invariant: this is null or a member of the list. The OnInsert, OnRemove, OnSet and
		/// OnClearComplete hooks keep it in step.
		/// </summary>
		private DmsOrderType _defaultDmsOrderType;

		public DmsOrderTypeCollection()
		{
			_defaultDmsOrderType = null;
		}
		
		/// <summary>
		/// Indexer
		/// </summary>
		public DmsOrderType this[int index]
		{
			get { return (DmsOrderType)List[index]; }
			set { List[index] = value; }
		}

		public int Add(DmsOrderType value)
		{
			return List.Add( value );
		}

		public int IndexOf(DmsOrderType value)
		{
			return List.IndexOf( value );
		}

		public void Insert(int index, DmsOrderType value)
		{
			List.Insert( index, value );
		}

		public void Remove(DmsOrderType value)
		{
			List.Remove( value );
		}

		public bool Contains(DmsOrderType value)
		{
			return List.Contains( value );
		}

		/// <summary>
		/// Find the order type with the specified value.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public DmsOrderType FindByValue(int value)
		{
			// Returns the first match, or null if none matches. Value is not kept unique, so later
			// items with the same Value are never found here.
			foreach( DmsOrderType item in this )
			{
				if( item.Value == value )
					return item;
			}
			return null;
		}

		/// <summary>
		/// Gets or Sets the Collection Default.
		/// </summary>
		/// <exception cref="ArgumentException">Throws if assigned value is not a member of collection.</exception>
		public DmsOrderType Default
		{
			set
			{
				// Membership is by reference, because DmsOrderType does not override Equals. A
				// null value throws, since the list never holds null.
				if ( !Contains( value ) )
					throw new ArgumentException( "Value must be a member of the collection", "value" );
				_defaultDmsOrderType = value;
			}
			get { return _defaultDmsOrderType; }
		}

		// *****************************************
		// NOTE : following extends the collectionBase
		// *****************************************

		#region Extensions To CollectionBase

		/// <summary>
		/// Called whenever an item is inserted at a given position in the list.
		/// </summary>
		/// <param name="index">Index</param>
		/// <param name="value">Value</param>
		protected override void OnInsert(int index, object value)
		{
			// The first item added becomes the default. Later inserts leave the default unchanged.
			if (_defaultDmsOrderType == null ) 
				_defaultDmsOrderType = (DmsOrderType)value;
		}

		/// <summary>
		/// Called after the contents of the list are cleared.
		/// </summary>
		protected override void OnClearComplete()
		{
			_defaultDmsOrderType = null;
		}

		/// <summary>
		///  Called whenever an item is removed from a given position in the list.
		/// </summary>
		/// <param name="index">Index</param>
		/// <param name="value">Value</param>
		protected override void OnRemove(int index, object value)
		{
			if (value == _defaultDmsOrderType) 
			{
				// OnRemove runs before the item leaves the list, so Count still includes it.
				// Example: removing the default at index 0 of three items makes item 1 the new
				// default.
				if ( Count > 1 )
				{
					if ( index == 0 )
					{
						_defaultDmsOrderType = this[1];
					}
					else
					{
						_defaultDmsOrderType = this[0];
					}
				}
				else
				{
					_defaultDmsOrderType = null;
				}
			}
		}
		/// <summary>
		///  Called whenever an item is set at a given position in the list.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="oldValue"></param>
		/// <param name="newValue"></param>
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			// Replacing the default's slot makes the new item the default.
			if (oldValue == _defaultDmsOrderType) 
				_defaultDmsOrderType = (DmsOrderType)newValue;
		}

		/// <summary>
		/// Called whenever an inserion, removal, or set operation is performed on the list.
		/// </summary>
		/// <param name="value"></param>
		protected override void OnValidate(Object value)
		{
			// The base method throws ArgumentNullException for null, before the type check runs.
			base.OnValidate(value);

			if (value is DmsOrderType == false)
			{
				throw new ArgumentException("value must be of type DmsOrderType.", "value");
			}
		}

		#endregion

	}
}
