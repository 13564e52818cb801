using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;

namespace Belrera.Common
{
	/// <summary>
	/// Sealed staic class for a collection of Reflection helper utilities.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This class hold a collection of static methods that assist in the manipulation of the .Net reflection,
	/// specifically related to instances and their members. The majority of what you need from Reflection is
	/// typically related to instances in C# (CLR) code and the Invoke methods of the
	/// System.Type.InvokeMember(...) method. The .Net framework was not providing all the functionality needed,
	/// but every Reflection method this class provides revolves around the Type's InvokeMember.
	/// </para>
	/// </remarks>
	public sealed class ReflectionHelper
	{
		// Make the constructor private to prevent instantiation.
		private ReflectionHelper()
		{}

		/// <summary>
		/// Returns the value of a private field on an instance.
		/// </summary>
		/// <param name="FieldName">The name of the private field</param>
		/// <param name="instance">The object containing the private field</param>
		/// <returns>The value of the private field</returns>
		public static Object GetField(string FieldName,Object instance)
		{
			Type  thisType = instance.GetType();
			// GetField with NonPublic does not return private fields declared on a base class; use
			// the overload taking a type for those. An unknown name gives a null FieldInfo and so
			// a NullReferenceException.
			FieldInfo field = thisType.GetField(FieldName,BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			return field.GetValue(instance);
		}

		/// <summary>
		/// Returns the value of a private field on an instance using the type specified.
		/// </summary>
		/// <param name="FieldName">The name of the private field.</param>
		/// <param name="instance">The object containing the private field.</param>
		/// <param name="type">The type to use for Reflection in retrieving the field value.</param>
		/// <returns>The value of the private field.</returns>
		public static Object GetField(string FieldName,Object instance,Type type)
		{
			FieldInfo field = type.GetField(FieldName,BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			return field.GetValue(instance);
		}

		/// <summary>
		/// Sets the value of a private field on an instance.
		/// </summary>
		/// <param name="FieldName">The name of the private field.</param>
		/// <param name="instance">The object containing the private field.</param>
		/// <param name="value">The value to set.</param>
		public static void SetField(string FieldName,Object instance,Object value)
		{
			Type thisType = instance.GetType();
			// Public is not in these flags, so only non-public fields are found; a public field
			// name gives a null FieldInfo and a NullReferenceException.
			FieldInfo field = thisType.GetField(FieldName,BindingFlags.Instance | BindingFlags.NonPublic);
			field.SetValue(instance,value);
		}

		/// <summary>
		/// Sets the value of a private field on an instance using a specified type. 
		/// </summary>
		/// <param name="FieldName">The name of the private field.</param>
		/// <param name="instance">The object containing the private field.</param>
		/// <param name="type">The type to use for Reflection in setting the field value.</param>
		/// <param name="value">The value to set.</param>
		public static void SetField(string FieldName,Object instance,Type type,Object value)
		{
			// As in the other SetField overload, only non-public instance fields declared on type
			// are matched.
			FieldInfo field = type.GetField(FieldName,BindingFlags.Instance | BindingFlags.NonPublic);
			field.SetValue(instance,value);
		}

		/// <summary>
		/// Calls a method (public or private) on an instance.
		/// </summary>
		/// <param name="methodName">The name of the method to call.</param>
		/// <param name="instance">The object to perform the method on.</param>
		/// <param name="args">The arguments to use to call the method.</param>
		/// <returns>The returning object from the method (if any).</returns>
		/// <exception cref="System.ArgumentException">Anything thrown by the method.</exception>
		public static Object InvokeMethod(string methodName,Object instance,Object[] args)
		{
			try
			{
				// A null args array means a call with no arguments. The current culture is passed
				// to the default binder for any argument conversions.
				return instance.GetType().InvokeMember(
					methodName,
					BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,Type.DefaultBinder,
						instance,args,Thread.CurrentThread.CurrentCulture);
			}
			catch(Exception exception)
			{
				// InvokeMember wraps anything thrown by the invoked method in a
				// TargetInvocationException, so the inner exception is rethrown to give callers
				// the method's own exception. Lookup failures that have no inner exception, such
				// as no matching member, surface as ArgumentException.
				if(exception.InnerException != null)
					throw exception.InnerException;
				throw new ArgumentException("InvokeMethod in Utils.Reflection failed.");
			}
		}

		/// <summary>
		/// Calls a method (public or private) on an instance using the specified type for Reflection.
		/// </summary>
		/// <param name="methodName">The name of the method to call.</param>
		/// <param name="instance">The object to perform the method on.</param>
		/// <param name="args">The arguments to use to call the method.</param>
		/// <param name="type">An alternate type to use for the instance's type in Reflection.</param>
		/// <returns>The returning object from the method (if any).</returns>
		/// <exception cref="System.ArgumentException">Anything thrown by the method.</exception>
		public static Object InvokeMethod(string methodName,Object instance,Object[] args,Type type)
		{
			try
			{
				return type.InvokeMember(
					methodName,
					BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,Type.DefaultBinder,
					instance,args,Thread.CurrentThread.CurrentCulture);
			}
			catch(Exception exception)
			{
				if(exception.InnerException != null)
					throw exception.InnerException;
				throw new ArgumentException("InvokeMethod in Utils.Reflection failed.");
			}
		}

		/// <summary>
		/// Returns the number of delegates attached to a 'smart' event of a control.
		/// </summary>
		/// <param name="eventName">The name of the event</param>
		/// <param name="instance">The object containing the private field</param>
		/// <returns>The count of attached delegates</returns>
		/// <remarks>This method should work for Control events and private events, but not 
		/// regular class events.</remarks>
		public static int EventInvocationCount(string eventName,Object instance)
		{
			return EventInvocationCount(eventName,instance,instance.GetType());
		}

		/// <summary>
		/// Returns the number of delegates attached to a 'smart' event of a control specifying the type to use.
		/// </summary>
		/// <param name="eventName">The name of the event</param>
		/// <param name="instance">The object containing the private field</param>
		/// <param name="type">The type to use for Reflection</param>
		/// <returns>The count of attached delegates</returns>
		/// <remarks>This method should work for Control events and private events, but not 
		/// regular class events.</remarks>
		public static int EventInvocationCount(string eventName,Object instance,Type type)
		{
			// A backing field named after the event is tried first. If there is none, a Control's
			// Events list is tried. When neither yields a delegate the result is 0, not an
			// exception.
			int delegateCount = 0;
			Delegate delegateList = null;

			// Get field type for control event
			FieldInfo eventField = type.GetField(eventName,BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (eventField != null)
			{
				// Get Control event's delegates
				delegateList = (Delegate)eventField.GetValue(instance);
			}
			else
			{
				// A Control keeps its handlers in the protected Events list, keyed by a private
				// static object named "Event" plus the event name, instead of in a per-event
				// field.
				if (instance is Control)
				{
					// Try getting control event key object
					for (Type keyType = type; eventField == null && keyType != null; keyType = keyType.BaseType)
						eventField = keyType.GetField("Event" + eventName,BindingFlags.Static | BindingFlags.NonPublic);
					if (eventField != null)
					{
						// Get key object for event
						Object key = eventField.GetValue(instance);
						// Get delegate list from control event key object
						delegateList = (Delegate)((EventHandlerList)ReadProperty("Events",instance,type))[key];
					}
				}
			}
			if (delegateList != null)
			{
				// Get the control's event delegate count 
				delegateCount = delegateList.GetInvocationList().Length;
			}
			return delegateCount;
		}
		
		/// <summary>
		/// Returns true if the object is a control and has a CheckedChanged (event) delegated attached.
		/// </summary>
		/// <param name="instance">An object (typically a control)</param>
		/// <returns>True if a CheckedChanged delegate is attached</returns>
		public static bool ControlHasCheckedChangedEvent(Object instance)
		{
			bool returnValue = false;
			Type type = instance.GetType();

			// Get field type for control event
			FieldInfo eventField = type.GetField("EVENT_CHECKEDCHANGED",BindingFlags.Static | BindingFlags.NonPublic);
			if (eventField != null)
			{
				// Get key object for event
				Object key = eventField.GetValue(instance);
				// Get delegate list from control event key object
				Delegate delegateList = (Delegate)((EventHandlerList)ReadProperty("Events",instance,type))[key];
				if (delegateList != null)
				{
					// If there are any delegates in the list (invocation list)
					//   then we want to raise the event.
					returnValue = (delegateList.GetInvocationList().Length > 0);
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Returns a delegate object for a particular 'smart' event using the specified Type.
		/// </summary>
		/// <remarks>
		/// This method should work for any delegate that is referenced by an event such as Control
		/// events and private events, but not regular class events. This method can also be used to
		/// test to see if any delegates are attached to the event (null - none attached).
		/// </remarks>
		/// <param name="eventName">The name of the event field.</param>
		/// <param name="instance">The object containing the event field.</param>
		/// <param name="type">The type to use for Reflection.</param>
		/// <returns>The delegate or null if no delegates are attached.</returns>
		public static Delegate GetEventDelegate(string eventName,Object instance, Type type)
		{
			Delegate returnValue = null;

			// Get field type for control event
			FieldInfo eventField = type.GetField(eventName,BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (eventField != null)
			{
				// Get Control event's delegates
				returnValue = (Delegate)eventField.GetValue(instance);
			}
			else
			{
				if (instance is Control)
				{
					// Try getting control event key object
					eventField = type.GetField("Event" + eventName,BindingFlags.Static | BindingFlags.NonPublic);
					if (eventField != null)
					{
						// Get key object for event
						Object key = eventField.GetValue(instance);
						// Get delegate list from control event key object
						returnValue = (Delegate)((EventHandlerList)ReadProperty("Events",instance,type))[key];
					}
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Simple method to determine if a control has a Click event attached.
		/// </summary>
		/// <remarks>
		/// This method uses EventInvocationCount(...) to test if any Click event delegates are attached.
		/// </remarks>
		/// <param name="control">The control to test for a Click event.</param>
		public static bool ControlHasClickEvent(Control control)
		{
			// Passing typeof(Control) reads the Events property as Control declares it. Control
			// has no instance field named "Click", so the lookup always takes the key path.
			return (EventInvocationCount("Click",control,typeof(Control)) > 0);
		}

		/// <summary>
		/// Gets the value of a property on an instance.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="instance">An object.</param>
		/// <returns>The property value.</returns>
		public static Object ReadProperty(string propertyName,Object instance)
		{
			// Reads go through the accessor method "get_" plus the name, so non-public properties
			// are reached too and exceptions from the getter arrive unwrapped.
			return InvokeMethod("get_" + propertyName,instance,null);
		}

		/// <summary>
		/// Gets the value of a property on an instance.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="instance">An object.</param>
		/// <param name="type">The type to use.</param>
		/// <returns>The property value.</returns>
		public static Object ReadProperty(string propertyName,Object instance,Type type)
		{
			return InvokeMethod("get_" + propertyName,instance,null,type);
		}

		/// <summary>
		/// Sets the value of a property on an instance.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="instance">An object.</param>
		/// <param name="value">The value to set.</param>
		public static void WriteProperty(string propertyName,Object instance,Object value)
		{
			// The value is wrapped in a one-element array so that a null value is still passed as
			// one argument instead of meaning "no arguments".
			InvokeMethod("set_" + propertyName,instance,(object[])new Object[] { value });
		}

		/// <summary>
		/// Returns the static value of a private field on a type.
		/// </summary>
		/// <param name="fieldName">The name of the private field.</param>
		/// <param name="type">The type containing the field.</param>
		/// <returns>The field's value.</returns>
		public static Object GetStaticField(string fieldName,Type type)
		{
			FieldInfo field = type.GetField(fieldName,BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			// A null target is required for a static field.
			return field.GetValue(null);
		}

		/// <summary>
		/// Sets the static value of a private field on a type.
		/// </summary>
		/// <param name="fieldName">The name of the private field.</param>
		/// <param name="type">The type containing the field.</param>
		/// <param name="value">The field's value.</param>
		public static void SetStaticField(string fieldName,Type type,Object value)
		{
			FieldInfo field = type.GetField(fieldName,BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			field.SetValue(null,value);
		}

		/// <summary>
		/// Calls a static method (public or private) on a type.
		/// </summary>
		/// <param name="methodName">The name of the method to call.</param>
		/// <param name="type">The type to perform the method on.</param>
		/// <param name="args">The arguments to use to call the method.</param>
		/// <returns>The returning object from the method (if any).</returns>
		/// <exception cref="System.ArgumentException">Anything thrown by the method.</exception>
		public static Object InvokeStaticMethod(string methodName,Type type,Object[] args)
		{
			try
			{
				// The target is null because only static methods are matched.
				return type.InvokeMember(
					methodName,
					BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static,Type.DefaultBinder,
					null,args,Thread.CurrentThread.CurrentCulture);
			}
			catch(Exception exception)
			{
				if ( exception.InnerException != null )
					throw exception.InnerException;
				throw new ArgumentException("InvokeMethod in Utils.Reflection failed.");
			}
		}

		/// <summary>
		/// Returns an array of attributes for a specified property.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="type">The type to use to find the property info.</param>
		/// <param name="attribute">The attribute type to find.</param>
		/// <returns>All attributes of the property.</returns>
		public static Object[] GetPropertyAttributes(string propertyName,Type type,Type attribute)
		{
			try
			{
				// Two properties of the same name, as with one hiding another, make GetProperty
				// throw AmbiguousMatchException, which has no inner exception and so becomes an
				// ArgumentException.
				PropertyInfo propInfo = type.GetProperty(propertyName,
					BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
				// With inherit false only attributes declared directly on this property are
				// returned. A missing property gives null, while a property without attributes
				// gives an empty array.
				if(propInfo != null)
					return propInfo.GetCustomAttributes(attribute,false);
			}
			catch(Exception exception)
			{
				if(exception.InnerException != null)
					throw exception.InnerException;
				throw new ArgumentException("GetPropertyAttributes in Utils.Reflection failed.");
			}
			return null;
		}

		/// <summary>
		/// Returns an array of all attributes for a specified property.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="type">The type to use to find the property info.</param>
		/// <returns>All attributes of the property.</returns>
		public static Object[] GetPropertyAttributes(string propertyName,Type type)
		{
			try
			{
				PropertyInfo propInfo = type.GetProperty(propertyName,
					BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
				if(propInfo != null)
					return propInfo.GetCustomAttributes(false);
			}
			catch(Exception exception)
			{
				if(exception.InnerException != null)
					throw exception.InnerException;
				throw new ArgumentException("GetPropertyAttributes in Utils.Reflection failed.");
			}
			return null;
		}

		/// <summary>
		/// Returns an array of attributes for a specified field.
		/// </summary>
		/// <param name="fieldName">The name of the field.</param>
		/// <param name="type">The type to use to find the field info.</param>
		/// <param name="attribute">The attribute type to find.</param>
		/// <returns>All attributes of the field.</returns>
		public static Object[] GetFieldAttributes(string fieldName,Type type,Type attribute)
		{
			try
			{
				FieldInfo fieldInfo = type.GetField(fieldName,
					BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
				// A missing field gives null, while a field without matching attributes gives an
				// empty array.
				if(fieldInfo != null)
					return fieldInfo.GetCustomAttributes(attribute,false);
			}
			catch(Exception exception)
			{
				if(exception.InnerException != null)
					throw exception.InnerException;
				throw new ArgumentException("GetFieldAttributes in Utils.Reflection failed.");
			}
			return null;
		}

		/// <summary>
		/// Returns an array of all attributes for a specified field.
		/// </summary>
		/// <param name="fieldName">The name of the field.</param>
		/// <param name="type">The type to use to find the field info.</param>
		/// <returns>All attributes of the field.</returns>
		public static Object[] GetFieldAttributes(string fieldName,Type type)
		{
			try
			{
				FieldInfo fieldInfo = type.GetField(fieldName,
					BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
				if(fieldInfo != null)
					return fieldInfo.GetCustomAttributes(false);
			}
			catch(Exception exception)
			{
				if(exception.InnerException != null)
					throw exception.InnerException;
				throw new ArgumentException("GetFieldAttributes in Utils.Reflection failed.");
			}
			return null;
		}

		/// <summary>
		/// Returns true if a property has a getter.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="type">The type of the property.</param>
		/// <returns>True if the property has a getter.</returns>
		public static bool PropertyHasGetter(string propertyName,Type type)
		{
			try
			{
				// GetProperty without flags finds only public properties. A missing or non-public
				// one gives a NullReferenceException, which is rethrown as ArgumentException.
				return type.GetProperty(propertyName).CanRead;
			}
			catch(Exception exception)
			{
				if(exception.InnerException != null)
					throw exception.InnerException;
				throw new ArgumentException("PropertyHasGetter in Utils.Reflection failed.");
			}
		}
	
		/// <summary>
		/// Returns true if a property has a setter.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="type">The type of the property.</param>
		/// <returns>True if the property has a setter.</returns>
		public static bool PropertyHasSetter(string propertyName,Type type)
		{
			try
			{
				// Same lookup rule as PropertyHasGetter: only public properties are found, and a
				// missing name ends in ArgumentException.
				return type.GetProperty(propertyName).CanWrite;
			}
			catch(Exception exception)
			{
				if(exception.InnerException != null)
					throw exception.InnerException;
				throw new ArgumentException("PropertyHasSetter in Utils.Reflection failed.");
			}
		}

		/// <summary>
		/// Returns a nested (public or private) type of a type by its name.
		/// </summary>
		/// <param name="parentType">The type containing the nested type.</param>
		/// <param name="privateTypeName">The name of the nested type.</param>
		/// <returns>The nested type or null if not found.</returns>
		public static Type GetPrivateType(Type parentType,string privateTypeName)
		{
			// GetNestedTypes only honours Public and NonPublic; the Static flag does not narrow
			// the result.
			Type[] allTypes = parentType.GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
			foreach(Type type in allTypes)
			{
				// The simple name is compared case-sensitively and the first match wins, so a
				// generic nested type must be named with its arity suffix, as in "Item`1".
				if(type.Name == privateTypeName)
					return type;
			}

			return null;
		}

		/// <summary>
		/// Returns a value of a nested (public or private) enum type by its name.
		/// </summary>
		/// <param name="parentType">The type containing the nested enum type.</param>
		/// <param name="privateEnumTypeName">The name of the nested enum type.</param>
		/// <param name="privateEnumValueName">The name of the enum value.</param>
		/// <returns>The enum value or null.</returns>
		public static Enum GetPrivateEnumValue(Type parentType,string privateEnumTypeName,string privateEnumValueName)
		{
			Type privateType = GetPrivateType(parentType,privateEnumTypeName);
			// Enum members are public static fields of the enum type, so each value is read by
			// name as a static field. A missing nested type passes null here and fails with a
			// NullReferenceException.
			Object enumType = GetStaticField(privateEnumValueName,privateType);
			// If the field is not an enum value, null is returned rather than an exception.
			return enumType as System.Enum;
		}
	}
}
