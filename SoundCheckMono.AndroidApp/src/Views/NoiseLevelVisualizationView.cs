/*
 * Draws an animated noise-level display and two helper layouts. NoiseLevelVisualizationView stacks
 * three animated flare images keyed by thresholds 30, 80 and 110. A noise category is mapped to a
 * level, and each image is faded in when its key is at or below that level. A 210 ms timer
 * re-applies the same rule, and a rotation spins the container. SetActivity must be called to
 * start the flare animations, because both start-up and timer ticks post UI work through that
 * activity. SquareLayout makes its height equal to its measured width, and PeakLevelMeter slides
 * two markers along a gradient bar scaled from 40 to 110 dB.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Reactive.Linq;

using Android.App;
using Android.Animation;
using Android.Widget;
using Android.Views.Animations;
using Android.Views;
using Android.Content;
using Android.Graphics;
using Android.Util;

using Android.Graphics.Drawables;
using SoundCheckMono.Common;

namespace SoundCheckMono.AndroidApp.Views
{
    public class NoiseLevelVisualizationView : FrameLayout
    {
        /// <summary>
        /// Set by SetActivity; StartAll and every key-frame tick post their UI work through this
        /// activity.
        /// </summary>
        private Activity _activity;
        /// <summary>
        /// Set by StartAll, so a later SetActivity call only swaps the activity without restarting
        /// the animations or resetting the level.
        /// </summary>
        private bool _init;
        /// <summary>
        /// Keys are the thresholds 30, 80 and 110 that are compared against _currentLevel;
        /// DisposeImages sets this to null.
        /// </summary>
        private Dictionary<int, ImageView> _noiseLevelImageViews;
        private IDisposable _keyFrameTimerObserver;
        private RotateAnimation _rotationAnimation;
        /// <summary>
        /// Starts at the enum's default value, so a first SetNoiseLevelCategory call with that same
        /// value is skipped.
        /// </summary>
        private NoiseLevelCategory _category;
        private TextView _currentLevelTextView;
        /// <summary>
        /// The level the flares are shown against: 50 after StartAll, then the value chosen by
        /// UpdateImageViews.
        /// </summary>
        private int _currentLevel;
        /// <summary>
        /// Once true, key-frame ticks and level updates return early, and further Dispose calls do
        /// nothing.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// All three constructors run Initialize, so the layout, rotation and timer exist whether
        /// the view is created in code or inflated from XML.
        /// </summary>
        public NoiseLevelVisualizationView(Context context)
            :base(context)
        {
            Initialize();
        }

        public NoiseLevelVisualizationView(Context context, IAttributeSet attrs)
            :base(context, attrs)
        {
            Initialize();
        }

        public NoiseLevelVisualizationView(Context context, IAttributeSet attrs, int defStyle)
            :base(context, attrs, defStyle)
        {
            Initialize();
        }

        public void SetActivity(Activity activity)
        {
            _activity = activity;
            StartAll();
        }

        private void StartAll()
        {
            if (_init)
            {
                return;
            }
            // With 50, the next key-frame tick shows only the 30 flare (30 ≤ 50) and hides 80 and
            // 110 until a category sets a new level.
            _currentLevel = 50;
            _noiseLevelImageViews.Keys.ToList().ForEach(level => {
                _activity.RunOnUiThread(() => {
                    // The cast requires each image resource set in Initialize to be an
                    // AnimationDrawable; any other drawable throws InvalidCastException here.
                    var animation = (AnimationDrawable)_noiseLevelImageViews[level].Drawable;
                    animation.Start();
                });
            });
            _init = true;
        }

        private void Initialize()
        {
            // Inflates the flare layout into this view, so the FindViewById lookups below search
            // its children.
            View.Inflate(Context, Resource.Layout.solar_flare_view, this);
            _noiseLevelImageViews = new Dictionary<int, ImageView>();

            _noiseLevelImageViews[30] = FindViewById<ImageView>(Resource.Id.ivLowest);
            _noiseLevelImageViews[30].SetScaleType(ImageView.ScaleType.CenterInside);
            _noiseLevelImageViews[30].SetImageResource(Resource.Drawable.main);

            _noiseLevelImageViews[80] = FindViewById<ImageView>(Resource.Id.ivMedium);
            _noiseLevelImageViews[80].SetScaleType(ImageView.ScaleType.CenterInside);
            _noiseLevelImageViews[80].SetImageResource(Resource.Drawable.solarflaremedium);
            // The 80 and 110 flares start fully transparent, so only the 30 flare is visible until
            // a level is applied.
            _noiseLevelImageViews[80].Alpha = 0;

            _noiseLevelImageViews[110] = FindViewById<ImageView>(Resource.Id.ivHigh);
            _noiseLevelImageViews[110].SetScaleType(ImageView.ScaleType.CenterInside);
            _noiseLevelImageViews[110].SetImageResource(Resource.Drawable.solarflarep);
            _noiseLevelImageViews[110].Alpha = 0;

            _currentLevelTextView = FindViewById<TextView>(Resource.Id.tvCurrentLevel);
            // The header stays hidden until ShowHeader makes it visible.
            FindViewById<TextView>(Resource.Id.tvCurrentLevelHeader).Visibility = ViewStates.Gone;
            // Rotation and timer start at construction, before SetActivity has supplied an
            // activity.
            StartRotationAnimation();
            StartKeyFrameTimer();
        }

        private void StartKeyFrameTimer()
        {

            // The null check stops a second call from adding another subscription.
            if (_keyFrameTimerObserver == null)
            {
                // Ticks every 210 ms and delivers each tick on the synchronization context that is
                // current when the view is constructed.
                var observable = System.Reactive.Linq.Observable.Interval(TimeSpan.FromMilliseconds(210))
                    .ObserveOn(SynchronizationContext.Current);

                // The subscription is kept so DisposeKeyFrameTimerObserver can stop the ticks.
                _keyFrameTimerObserver = observable.Subscribe(HandleNextKeyFrame);
            }
        }

        private void HandleNextKeyFrame(long count)
        {
            // Ticks that arrive after Dispose return here, before they touch the image dictionary
            // that DisposeImages clears.
            if (_isDisposed)
            {
                return;
            }
            // Each threshold image is shown when its key is at or below _currentLevel; for level
            // 95 that shows 30 and 80 and hides 110.
            _noiseLevelImageViews.Keys.ToList().ForEach(level => {
                _activity.RunOnUiThread(() => {

                    if (level <= _currentLevel)
                    {
                        Utils.Show(_noiseLevelImageViews[level]);
                    }
                    else
                    {
                        Utils.Hide(_noiseLevelImageViews[level]);
                    }
                });
            });
        }

        private void StartRotationAnimation()
        {
            // Cancels any earlier rotation first, so calling this again does not leave an older
            // animation running.
            DisposeRotationAnimation();
            var rotationView = FindViewById<FrameLayout>(Resource.Id.flRotatingLayout);
            // Turns from 0 to -360 degrees about the view's centre (0.5 of its own width and
            // height), one turn every 10 seconds, repeating without end at the constant rate given
            // by the linear interpolator.
            _rotationAnimation = new RotateAnimation(0f, -360f, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f);
            _rotationAnimation.Duration = 10000L;
            _rotationAnimation.RepeatCount = -1;
            _rotationAnimation.Interpolator = new LinearInterpolator();

            rotationView.StartAnimation(_rotationAnimation);
        }

        public void SetNoiseLevelCategory(NoiseLevelCategory category)
        {
            // Repeating the current category skips the update and its fade animations.
            if (_category != category)
            {
                _category = category;
                this.UpdateImageViews(_category);
            }
        }

        /// <summary>
        /// Sets only the label text; the flares follow SetNoiseLevelCategory, not this value.
        /// </summary>
        public void SetNoiseLevel(string currentLevel)
        {
            _currentLevelTextView.Text = currentLevel;
        }

        /// <summary>
        /// Maps a category to a level, for example Between80dBAnd90dB gives 85, which shows the 30 and 80
        /// flares but not 110; any unlisted category keeps the default 75.
        /// </summary>
        private void UpdateImageViews(NoiseLevelCategory category)
        {
            int level = 75;

            // Below70dB and Between70dBAnd80dB both give 75, which shows only the 30 flare; 105
            // still hides 110, and 115 or more shows all three.
            switch (category)
            {
                case NoiseLevelCategory.Below70dB:
                case NoiseLevelCategory.Between70dBAnd80dB:
                    level = 75;
                    break;

                case NoiseLevelCategory.Between80dBAnd90dB:
                    level = 85;
                    break;

                case NoiseLevelCategory.Between90dBAnd100dB:
                    level = 95;
                    break;

                case NoiseLevelCategory.Between100dBAnd110dB:
                    level = 105;
                    break;

                case NoiseLevelCategory.Between110dBAnd120dB:
                    level = 115;
                    break;

                case NoiseLevelCategory.Between120dBAnd130dB:
                    level = 125;
                    break;

                case NoiseLevelCategory.Above130dB:
                    level = 135;
                    break;
            }

            UpdateSolarFlareImagesForLevel(level);
            return;
        }

        private void UpdateSolarFlareImagesForLevel(int level)
        {
            if (_isDisposed)
            {
                return;
            }
            // Storing the level here lets the 210 ms key-frame ticks keep applying the same
            // threshold rule after the fade finishes.
            _currentLevel = level;
            _noiseLevelImageViews.Keys.ToList().ForEach(imageLevel =>
            {
                var target = _noiseLevelImageViews[imageLevel];
                // Alpha is 1 for thresholds at or below the level and 0 above it; for 115 all
                // three fade in, and for 75 the 80 and 110 fade out.
                var alpha = imageLevel > level ? 0 : 1;
                target.Animate().Alpha(alpha);
            });
        }

        public void ShowCurrentLevel()
        {
            FindViewById<LinearLayout>(Resource.Id.llCurrentLayout).Visibility = ViewStates.Visible;
        }

        public void ShowHeader()
        {
            FindViewById<TextView>(Resource.Id.tvCurrentLevelHeader).Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Invisible, unlike Gone, keeps the hidden label's space, so switching between ShowTooLoud
        /// and ShowOk does not shift the layout.
        /// </summary>
        public void ShowTooLoud()
        {
            FindViewById<TextView>(Resource.Id.tvTooLoud).Visibility = ViewStates.Visible;
            FindViewById<TextView>(Resource.Id.tvOk).Visibility = ViewStates.Invisible;
        }

        public void ShowOk()
        {
            FindViewById<TextView>(Resource.Id.tvOk).Visibility = ViewStates.Visible;
            FindViewById<TextView>(Resource.Id.tvTooLoud).Visibility = ViewStates.Invisible;
        }

        public void SetTitle(string title)
        {
            FindViewById<TextView>(Resource.Id.tvSolarFlareTitle).Text = title;
        }

        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns here, so each resource is released only once.
            if (_isDisposed)
            {
                return;
            }

            // Managed cleanup runs only for an explicit Dispose; the flag is set in either case
            // before the base class disposes the native view.
            if (disposing)
            {
                // The animation and timer are stopped before the images are released, so no new
                // tick starts while the image views are being torn down.
                DisposeRotationAnimation();
                DisposeKeyFrameTimerObserver();
                DisposeImages();

                GC.Collect();
            }

            _isDisposed = true;
            base.Dispose(disposing);
        }

        private void DisposeRotationAnimation()
        {

            // This null check, and the one in DisposeKeyFrameTimerObserver, turn repeated calls
            // into no-ops.
            if (_rotationAnimation != null)
            {
                _rotationAnimation.Cancel();
                _rotationAnimation.Dispose();
                _rotationAnimation = null;
            }
        }

        private void DisposeKeyFrameTimerObserver()
        {
            if (_keyFrameTimerObserver != null)
            {
                _keyFrameTimerObserver.Dispose();
                _keyFrameTimerObserver = null;
            }
        }

        private void DisposeImages()
        {
            Log.Debug("SC", "About to dispose NoiseLevelVisualizatonView");
            // The dictionary is set to null at the end, so a second call skips everything.
            if (_noiseLevelImageViews != null)
            {
                // For each of the three thresholds, the bitmap is recycled, the image and
                // background are cleared, the view is disposed, and its dictionary entry is set to
                // null.
                Utils.RecycleBitmap(_noiseLevelImageViews[30]);
                _noiseLevelImageViews[30].SetImageBitmap(null);
                _noiseLevelImageViews[30].SetBackgroundDrawable(null);
                _noiseLevelImageViews[30].Dispose();
                _noiseLevelImageViews[30] = null;

                Utils.RecycleBitmap(_noiseLevelImageViews[80]);
                _noiseLevelImageViews[80].SetImageBitmap(null);
                _noiseLevelImageViews[80].SetBackgroundDrawable(null);
                _noiseLevelImageViews[80].Dispose();
                _noiseLevelImageViews[80] = null;

                Utils.RecycleBitmap(_noiseLevelImageViews[110]);
                _noiseLevelImageViews[110].SetImageBitmap(null);
                _noiseLevelImageViews[110].SetBackgroundDrawable(null);
                _noiseLevelImageViews[110].Dispose();
                _noiseLevelImageViews[110] = null;

                _noiseLevelImageViews = null;
                Log.Debug("SC", "Done Disposing NoiseLevelVisualizatonView");
            }
        }
    }

    public class SquareLayout : LinearLayout
    {
        public SquareLayout(Context context)
            : base(context)
        {
            Initialize();
        }

        public SquareLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public SquareLayout(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {

        }

        /// <summary>
        /// The base measure runs first so MeasuredWidth is available; the height is then replaced
        /// by the width, so a 300 px wide measure becomes 300 × 300 whatever height was offered.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            SetMeasuredDimension(MeasuredWidth, MeasuredWidth);
        }
    }

    public class PeakLevelMeter : LinearLayout
    {
        RelativeLayout _topLayout;
        ImageView _topImage;
        TextView _topText;
        ImageView _bottomImage;
        ImageView _gradientImage;

        /// <summary>
        /// Levels map linearly across the bar, from 40 at the left edge to 110 at the right edge.
        /// </summary>
        private const int PeakMeterMinValue = 40;
        private const int PeakMeterMaxValue = 110;
        private const float PeakMeterValuesWidth = PeakMeterMaxValue - PeakMeterMinValue;//110 - 40 = 70

        public PeakLevelMeter(Context context)
            : base(context)
        {
            Initialize();
        }

        public PeakLevelMeter(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public PeakLevelMeter(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            View.Inflate(Application.Context, Resource.Layout.peak_level_meter, this);
            _topLayout = FindViewById<RelativeLayout>(Resource.Id.topLayout);
            _topImage = FindViewById<ImageView>(Resource.Id.topImage);
            _topText = FindViewById<TextView>(Resource.Id.topText);
            _topText.SetTextColor(Resources.GetColor(Resource.Color.peakMeterText));

            FindViewById<TextView>(Resource.Id.textView1).SetTextColor(Resources.GetColor(Resource.Color.peakMeterText));
            FindViewById<TextView>(Resource.Id.textView3).SetTextColor(Resources.GetColor(Resource.Color.peakMeterText));


            _bottomImage = FindViewById<ImageView>(Resource.Id.bottomImage);
            _gradientImage = FindViewById<ImageView>(Resource.Id.gradientImage);
        }

        public void UpdateTopPeak(int level)
        {
            // The label uses the raw level before clamping: 75 gives "    75dB", 30 gives "
            // 30dB" though its marker sits at 40, and anything above 110 gives ">110dB".
            string padding = "    ";
            var topPeakText = padding + level.ToString();
            if (level > PeakMeterMaxValue)
            {
                topPeakText = ">110";
            }
            _topText.Text = topPeakText + "dB";


            level = CalculateLevelBounds(level);


            // Worked example: a 305 px gradient gives a width of 300, and level 75 maps to (75 -
            // 40) / 70 × 300 = 150 px.
            var width = _gradientImage.Width - 5;
            float topImagePosition = ((float)(level - PeakMeterMinValue) / PeakMeterValuesWidth) * width;
            RelativeLayout.LayoutParams tvLayoutParamsTop = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                                                                                            ViewGroup.LayoutParams.WrapContent);
            RelativeLayout.LayoutParams ivLayoutParamsTop = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                                                                                            ViewGroup.LayoutParams.WrapContent);

            //Bottom anchored to the top text, inside edge to top image
            if (level == PeakMeterMinValue) //Minimum value, anchor left
            {
                // At the clamped ends the label and marker align to the parent's left or right
                // edge; anywhere else they are centred in the top layout.
                tvLayoutParamsTop.AddRule(LayoutRules.AlignParentLeft);
                ivLayoutParamsTop.AddRule(LayoutRules.AlignParentLeft);
            }
            else if (level == PeakMeterMaxValue) //Maximum value, anchor right
            {
                tvLayoutParamsTop.AddRule(LayoutRules.AlignParentRight);
                ivLayoutParamsTop.AddRule(LayoutRules.AlignParentRight);
            }
            else //Center
            {
                tvLayoutParamsTop.AddRule(LayoutRules.CenterHorizontal);
                ivLayoutParamsTop.AddRule(LayoutRules.CenterHorizontal);
            }

            // The label sits at the top, with the marker image directly beneath it.
            tvLayoutParamsTop.AddRule(LayoutRules.AlignParentTop);
            ivLayoutParamsTop.AddRule(LayoutRules.Below, Resource.Id.topText);
            _topText.LayoutParameters = tvLayoutParamsTop;
            _topImage.LayoutParameters = ivLayoutParamsTop;


            //If they choose 110, it will overlay onto the gradient bar edge.  Subtract an additional 8 to account for the bar, therefore the height of the image, therefore the center point of the image in the layout
            topImagePosition -= (_topLayout.Width / 2) + 8;
            // Subtracting half the top layout's width (integer division) plus 8 centres it on the
            // point: with a 60 px layout, 150 becomes 150 - 38 = 112, while level 40 would give
            // -38 and is clamped here to 0.
            topImagePosition = Math.Max(topImagePosition, 0);

            // translationX is an absolute offset, so each call animates over 200 ms from the
            // current offset to the new one rather than adding to it.
            var animator = ObjectAnimator.OfFloat(_topLayout, "translationX", topImagePosition);
            animator.SetDuration(200);
            animator.Start();
        }

        public void UpdateBottomCurrent(int level)
        {
            level = CalculateLevelBounds(level);

            var width = _gradientImage.Width;
            // Unlike the top marker, this uses the full gradient width and no centring offset: on
            // a 300 px bar, 40 maps to 0 and 110 maps to 300.
            float bottomImagePosition = ((float)(level - PeakMeterMinValue) / PeakMeterValuesWidth) * width;

            var animator = ObjectAnimator.OfFloat(_bottomImage, "translationX", bottomImagePosition);
            animator.SetDuration(200);
            animator.Start();
        }

        /// <summary>
        /// For example, 25 becomes 40, 130 becomes 110, and values inside the range pass through
        /// unchanged.
        /// </summary>
        private int CalculateLevelBounds(int level)
        {
            level = Math.Min(Math.Max(PeakMeterMinValue, level), PeakMeterMaxValue); //Never let it be outside of the range (40-110)
            return level;
        }
    }
}
