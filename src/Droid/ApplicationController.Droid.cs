namespace cyriLia.Certificati
{
    public partial class ApplicationController
    {
        /// <summary>
        /// L'activity in primo piano, tenuta dal workflow.
        /// </summary>
        public Android.App.Activity TopActivity
        {
            get { return (GetService<IApplicationWorkflow>() as Droid.AndroidApplicationWorkflow)?.CurrentActivity; }
        }
    }
}
