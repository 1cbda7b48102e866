/*
 * Generic base for the app's activities; the constructor pairs each one with a new view model of
 * type TModel. A PropertyObserver listens to the model's PropertyChanged and maps property names
 * to callbacks, so subclasses register view updates after base.OnCreate. The base reacts to
 * HasError by showing an error dialog. It reacts to IsLoading by showing or dismissing a
 * per-activity spinner kept in the static Progress class. Back navigation, navigation arguments
 * and their cleanup go through ApplicationController.Current, keyed by the PageIdentifier intent
 * extra.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;
using cyriLia.Certificati.Core.ViewModels;
using Android.Content;
using System.Linq.Expressions;

namespace cyriLia.Certificati.Droid.Activities
{
    [Android.App.Activity(Label = "")]
    public class ActivityBase<TModel> : Android.App.Activity where TModel : ViewModelBase, new()
    {
        /// <summary>
        /// Dialog id used by ShowCustomDialog and OnCreateDialog, and also compared against request
        /// codes in OnActivityResult.
        /// </summary>
        public const int ShowError = 2;

        /// <summary>
        /// One observer per activity; it holds at most one callback per property name.
        /// </summary>
        PropertyObserver observer = new PropertyObserver();

        /// <summary>
        /// Builds an alert builder with a centered custom title view; the context is the
        /// application's top activity rather than this instance.
        /// </summary>
        protected virtual Android.App.AlertDialog.Builder GetDialogBuilder(string title)
        {
            Android.App.Activity context = ApplicationController.Current.TopActivity;

            // Create a vertical LinearLayout
            var layout = new Android.Widget.LinearLayout(context);
            layout.SetPadding(20, 20, 20, 20);
            // Center the layout contents horizontally
            layout.SetGravity(Android.Views.GravityFlags.Center);

            // Create a StyledTextView
            var msg = new StyledTextView(context);
            msg.TextSize = 20;
            msg.Text = title;
            // Add it to our layout
            layout.AddView(msg);

            // Create an alert builder
            var builder = new Android.App.AlertDialog.Builder(context);
            builder.SetCustomTitle(layout);

            return builder;
        }
        private TModel _viewModel;
        public TModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                // Assigning the same model again is ignored, so the observer is not subscribed
                // twice.
                if (value == _viewModel)
                    return;

                _viewModel = value;
                // Every PropertyChanged of the model is routed through the observer to the
                // callback registered for that property name.
                _viewModel.PropertyChanged += observer.HandlePropertyChanged;
            }
        }

        public ActivityBase()
            : base()
        {
            // The model exists before OnCreate runs, so subclasses can use ViewModel there.
            ViewModel = new TModel();
        }

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            // The window feature must be requested before any content is set; subclasses call
            // SetContentView only after base.OnCreate returns, which keeps that order.
            Window.RequestFeature(Android.Views.WindowFeatures.ActionBar);

            base.OnCreate(bundle);

            RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;

            // ActionBar can be null, for example under a theme without an action bar.
            if (ActionBar != null)
            {
                ActionBar.NavigationMode = Android.App.ActionBarNavigationMode.Standard;
                ActionBar.SetHomeButtonEnabled(true);
                ActionBar.SetDisplayShowHomeEnabled(true);
                ActionBar.SetIcon(Resource.Drawable.icon_light);
            }

            // Subclass observers added later replace these only if they target HasError or
            // IsLoading.
            RegisterObserver(vm => vm.HasError, ViewModel_HasError);
            RegisterObserver(vm => vm.IsLoading, ViewModel_IsLoadingChanged);
        }

        private void ViewModel_HasError()
        {
            // Only a true HasError continues; a change back to false does nothing.
            if (ViewModel.HasError != true)
                return;

            var cancelEventArgs = new CancelEventArgs();
            // A subclass sets Cancel to handle the error itself; then no dialog is shown and the
            // after-hook runs at once.
            OnBeforeErrorHandling(cancelEventArgs);
            if (cancelEventArgs.Cancel)
                OnAfterErrorHandling();
            else
                ShowCustomDialog(ShowError);
        }

        protected virtual void OnBeforeErrorHandling(CancelEventArgs e)
        {

        }

        protected virtual void OnAfterErrorHandling()
        {

        }

        /// <summary>
        /// Shows the spinner with LoadingMessage while IsLoading is true and dismisses it
        /// otherwise; it reads IsLoading.Value, so null must be ruled out first, as
        /// ViewModel_IsLoadingChanged does.
        /// </summary>
        protected virtual void OnLoading()
        {
            if (ViewModel.IsLoading.Value)
                Progress.Show(this, ViewModel.LoadingMessage);
            else Progress.Dismiss(this);
        }

        private void ViewModel_IsLoadingChanged()
        {
            // With IsLoading null, neither show nor dismiss is attempted.
            if (ViewModel.IsLoading == null)
                return;

            OnLoading();
        }

        /// <summary>
        /// An unknown id leaves builder null, and nothing is shown.
        /// </summary>
        public void ShowCustomDialog(int id)
        {
            Android.App.AlertDialog.Builder builder = null;

            switch (id)
            {
                case ShowError:
                    builder = this.GetDialogBuilder("cyriLia Certificati");
                    builder.SetMessage(ViewModel.ErrorMessage);
                    // Tapping OK reports the id and pressed button to CustomDialogClosed, then
                    // runs the after-error hook, in that order.
                    builder.SetPositiveButton("OK", (s, args) =>
                    {
                        CustomDialogClosed(id, args.Which);
                        OnAfterErrorHandling();
                    });
                    break;
            }
            if (builder != null)
            {
                builder.Show();
            }
        }

        protected virtual void CustomDialogClosed(int id, int which)
        {
        }

        /// <summary>
        /// Managed-dialog path used by ShowDialog(id); unlike ShowCustomDialog, its OK button calls
        /// neither CustomDialogClosed nor OnAfterErrorHandling.
        /// </summary>
        protected override Android.App.Dialog OnCreateDialog(int id, Android.OS.Bundle bundle)
        {
            switch (id)
            {
                case ShowError:
                    var builder = this.GetDialogBuilder("cyriLia Certificati");
                    builder.SetMessage(ViewModel.ErrorMessage);
                    builder.SetPositiveButton("OK", (s, args) => { });
                    return builder.Create();
            }

            // Null tells Android there is no dialog for this id.
            return null;
        }

        #region BackNavigation

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Drops the navigation arguments stored under this page's identifier once the activity
            // is destroyed.
            ApplicationController.Current.CleanUpArguments(Intent.GetStringExtra("PageIdentifier"));
        }

        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            this.LayoutInflater.Factory = new LayoutInflaterFactory();
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // The action-bar home button is treated like a back press; the item still reaches the
            // base handler.
            if (item.ItemId == Android.Resource.Id.Home)
                this.OnBack();

            return base.OnOptionsItemSelected(item);
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A canceled result for a request made with code ShowError (2) also closes this
            // activity.
            if (resultCode == Android.App.Result.Canceled && requestCode == ShowError)
            {
                Finish();
            }
        }

        public override void OnBackPressed()
        {
            // The base call finishes the activity by default; the view model is told afterwards
            // through OnBack.
            base.OnBackPressed();
            this.OnBack();
        }

        protected virtual void OnBack()
        {
            ViewModel.GoBack(null);
        }

        /// <summary>
        /// Removes the action-bar back path; the hardware back key still goes through
        /// OnBackPressed.
        /// </summary>
        protected virtual void DisableBackButton()
        {
            ActionBar.SetDisplayShowHomeEnabled(false);
            ActionBar.SetDisplayHomeAsUpEnabled(false);
            ActionBar.SetHomeButtonEnabled(false);
        }

        #endregion

        /// <summary>
        /// The key is the PageIdentifier extra of the intent that launched this activity.
        /// </summary>
        public T GetNavigationArgument<T>(string name)
        {
            return ApplicationController.Current.GetArgument<T>(Intent.GetStringExtra("PageIdentifier"), name);
        }

        public T GetNavigationReturnArgument<T>(Intent returningIntent, string name)
        {
            // Uses the ReturnArgumentIdentifier extra of the intent a child activity sent back,
            // not this activity's own intent.
            return ApplicationController.Current.GetArgument<T>(returningIntent.GetStringExtra("ReturnArgumentIdentifier"), name);
        }

        protected void RegisterObserver(string propertyName, Action executor)
        {
            observer.RegisterObserver(propertyName, executor);
        }

        protected void RegisterObserver(Expression<Func<TModel, object>> property, Action executor)
        {
            observer.RegisterObserver(property, executor);
        }
    }

    /// <summary>
    /// Dispatches PropertyChanged notifications to a single Action per property name.
    /// </summary>
    public class PropertyObserver
    {
        private Dictionary<string, Action> _handlers = new Dictionary<string, Action>();

        public void RegisterObserver(string propertyName, Action executor)
        {
            // Registering an existing name overwrites the old callback rather than adding a second
            // one.
            if (_handlers.ContainsKey(propertyName))
                _handlers[propertyName] = executor;
            else
                _handlers.Add(propertyName, executor);
        }

        public void RegisterObserver<TModel>(Expression<Func<TModel, object>> property, Action executor)
        {
            MemberExpression memberExpression;
            // Value-type properties such as bool are boxed to object, so the lambda body is a
            // Convert node wrapping the member access and is unwrapped here.
            if (property.Body is UnaryExpression)
            {
                var unaryExpression = property.Body as UnaryExpression;
                memberExpression = unaryExpression.Operand as MemberExpression;
            }
            else
            {
                memberExpression = property.Body as MemberExpression;
            }
            // Members that are not properties, such as fields, are not registered.
            if (memberExpression.Member is System.Reflection.PropertyInfo)
            {
                var propertyInfo = (System.Reflection.PropertyInfo)memberExpression.Member;
                this.RegisterObserver(propertyInfo.Name, executor);
            }
        }

        public void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Invoke(e.PropertyName);
        }

        public void Invoke(string propertyName)
        {
            // Notifications with no registered callback are ignored.
            if (_handlers.ContainsKey(propertyName))
                _handlers[propertyName]();
        }
    }

    /// <summary>
    /// Keeps at most one spinner dialog per context, so repeated Show calls reuse it.
    /// </summary>
    public static class Progress
    {
        private static IDictionary<Context, Android.App.ProgressDialog> progressDictionary = new Dictionary<Context, Android.App.ProgressDialog>();

        public static void Show(Context context, string message)
        {
            // The first Show for a context creates a non-cancelable indeterminate spinner; later
            // calls only change its message.
            if (!progressDictionary.ContainsKey(context))
            {
                var pd = new Android.App.ProgressDialog(context);
                pd.SetCancelable(false);
                pd.Indeterminate = true;
                pd.SetProgressStyle(Android.App.ProgressDialogStyle.Spinner);
                pd.SetMessage(message);
                progressDictionary.Add(context, pd);
            }
            else
            {
                progressDictionary[context].SetMessage(message);
            }
            // The dialog is shown on the UI thread, so callers need not be on it.
            var dialog = progressDictionary[context];
            ((Android.App.Activity)context).RunOnUiThread(() =>
            {
                dialog.Show();
            });
        }

        public static void Dismiss(Context context)
        {
            if (progressDictionary.ContainsKey(context))
            {
                var dialog = progressDictionary[context];
                ((Android.App.Activity)context).RunOnUiThread(() =>
                {
                    dialog.Dismiss();
                });
                // The entry is removed at once while the dismissal is posted, so a following Show
                // creates a fresh dialog.
                progressDictionary.Remove(context);
            }
        }
    }
    
}
