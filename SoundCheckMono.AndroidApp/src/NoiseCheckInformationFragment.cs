/*
 * Shows a static information screen by inflating NoiseCheckInformationView and attaching no
 * behaviour, since InitView does nothing. When no container is given, no view is created.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.App;
using Android.Net;
using TinyIoC;
using SoundCheckMono.Common;

namespace SoundCheckMono.AndroidApp
{
    public class NoiseCheckInformationFragment : Fragment
    {       
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (container == null) return null;
            View rootView = inflater.Inflate(Resource.Layout.NoiseCheckInformationView, container, false);

            InitView();

            return rootView;
        }

        void InitView()
        {
        }
    }
}
