using Android.App;
using Android.OS;
using Android.Views;

namespace SoundCheckMono.AndroidApp
{
    /// <summary>
    /// Shows the app's information; its texts come from string resources.
    /// </summary>
    public class AppInformationFragment : Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.AppInformationView, container, false);
        }
    }
}
