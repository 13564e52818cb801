using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration {

    public class IntegrationPreferencesPresenter {
        private IIntegrationPreferencesView view = null;

        public IntegrationPreferencesPresenter(IIntegrationPreferencesView view) {
            this.view = view;
            view.DmsView.PreferenceChanged += new System.EventHandler(DmsView_PreferenceChanged);
        }

        /// <summary>
        /// Called on every preference change, so pending edits in DmsView are accepted as soon as
        /// they happen.
        /// </summary>
        private void saveChildViews() {
            if(view.DmsView.IsChanged)
                view.DmsView.AcceptChanges();
        }

        private void DmsView_PreferenceChanged(object sender, System.EventArgs e) {
            saveChildViews();
        }
    }
}
