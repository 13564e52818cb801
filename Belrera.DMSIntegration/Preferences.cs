using System;
using System.ComponentModel;
using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration
{
    /// <summary>
    /// Indicates the view supports the IChangeTracking interface and the RaisePreferenceChanged method.
    /// </summary>
    public interface IBasePreferencesView : IChangeTracking
    {
        /// <summary>
        /// Event raised when a property on the view is changed and that property
        /// value should be preserved
        /// </summary>
        /// <remarks>
        /// Call SetChanged() to raise this event
        /// </remarks>
        event EventHandler PreferenceChanged;

        /// <summary>
        /// Event raised when the view implementation is asked to Save its property values
        /// to the DMS Preferences file.  The view implementation is responsible for
        /// persisting its properties in its AcceptChanges() implementation.
        /// </summary>
        event EventHandler AcceptChangesCalled;

        /// <summary>
        /// Raises the PreferenceChanged event.
        /// </summary>
        void SetChanged();
    }

    /// <summary>
    /// The Intego Preferences view
    /// </summary>
    public interface IIntegrationPreferencesView
    {
        /// <summary>
        /// Gets the view to configure DMS connections
        /// </summary>
        IDmsPreferencesView DmsView { get; }
    }
}
