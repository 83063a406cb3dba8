/*
 * Shows hearing protection details for the current stadium event: its image, description, detailed
 * description and footer. The host must be a NoiseCheckActivity, stored in OnAttach before the
 * view is created. Init reads the event from the host and leaves the views unchanged when there is
 * none. The image is recycled when the view is destroyed, and Dispose releases the text views and
 * any remaining image once.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SoundCheckMono.Common;
using TinyIoC;

namespace SoundCheckMono.AndroidApp
{
    public class StadiumHearingProtectionFragment : Fragment
    {
        private ImageView _image;
        private TextView _topText, _middleText, _bottomText;
        private Activities.NoiseCheckActivity _parent;
        private bool _isDisposed;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Logged each time the view is created, so returning to this screen logs it again.
            TinyIoCContainer.Current.Resolve<ILogger>().LogScreen("Stadium Screen");
            View rootView = inflater.Inflate(Resource.Layout.StadiumHearingProtection, container, false);

            // These fields must be filled before Init runs, because Init writes into them.
            _image = rootView.FindViewById<ImageView>(Resource.Id.imageViewStadium);
            _topText = rootView.FindViewById<TextView>(Resource.Id.textView1);
            _middleText = rootView.FindViewById<TextView>(Resource.Id.textView3);
            _bottomText = rootView.FindViewById<TextView>(Resource.Id.textView9);

            Init();

            return rootView;
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            // Throws if the host is not a NoiseCheckActivity; Init and OnDestroyView both depend
            // on _parent.
            _parent = (Activities.NoiseCheckActivity)activity;
        }

        public override void OnTrimMemory(TrimMemory level)
        {
            base.OnTrimMemory(level);
            // The image is still shown while the view lives; OnDestroyView releases it.
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // The image goes with the view; OnCreateView shows it again.
            if (_parent.GetSoundCheckEvent() != null && _image != null) {
                        Utils.RecycleBitmap(_image);
                        _image.SetImageBitmap(null);
                _image.SetImageDrawable(null);
                        _image.Dispose();
                        _image = null;
                    }
        }

        void Init()
        {
            var evt = _parent.GetSoundCheckEvent();
            if (evt != null)
            {
                _image.SetImageBitmap(evt.GetEventImage());
                _topText.Text = evt.Description;
                _middleText.Text = evt.DetailedDescription;
                _bottomText.Text = evt.Footer;
            }
        }

        public override void OnDestroy() 
        {
            base.OnDestroy();
            // Disposes the managed peer after destruction, which runs the Dispose(bool) override
            // below with disposing set to true.
            base.Dispose();
        }

        /// <summary>
        /// Releases the three text views and any image that OnDestroyView left behind, then asks
        /// the garbage collector to run; each field is null-checked because the view may already be
        /// gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Makes disposal run once, even though the same fields may already be cleared with
            // the view.
            if (_isDisposed) return;

            if (disposing)
            {
                if (_topText != null) {
                    _topText.Dispose();
                    _topText = null;
                }
                if (_middleText != null) {
                    _middleText.Dispose();
                    _middleText = null;
                }
                if (_bottomText != null) {
                    _bottomText.Dispose();
                    _bottomText = null;
                }
                if (_image != null) {
                    Utils.RecycleBitmap(_image);
                    _image.SetImageBitmap(null);
                    _image.SetImageDrawable(null);
                    _image.Dispose();
                    _image = null;
                }
                System.GC.Collect();
            }
            _isDisposed = true;
            base.Dispose(disposing);
        }
    }
}
