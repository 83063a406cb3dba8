using Android.Views.Animations;
using Android.Views;

namespace SoundCheckMono.AndroidApp
{
	/// <summary>
	/// Type 0 expands the view from zero to its starting layout height. Any other type collapses it
	/// to zero and then hides it.
	/// </summary>
	public class ExpandAnimation : Animation
	{
		private View mAnimatedView;
		private int mEndHeight;
		private int mType;

		public ExpandAnimation(View view, int duration, int type)
		{
			Duration = duration;
			mAnimatedView = view;
			mEndHeight = mAnimatedView.LayoutParameters.Height;
			mType = type;
			// The view is set to zero height and shown before the first frame, so the expansion
			// starts from nothing.
			if(mType == 0)
			{
				mAnimatedView.LayoutParameters.Height = 0;
				Utils.Show(mAnimatedView);
			}
		}
		
		protected override void ApplyTransformation (float interpolatedTime, Transformation t)
		{
			base.ApplyTransformation (interpolatedTime, t);

			// For example, with mEndHeight 200 at time 0.25, expanding gives 50 and collapsing
			// gives 150.
			if(interpolatedTime < 1.0f){
				if(mType == 0)
					mAnimatedView.LayoutParameters.Height = (int)(mEndHeight * interpolatedTime);
				else
					mAnimatedView.LayoutParameters.Height = mEndHeight - (int)(mEndHeight * interpolatedTime);

				mAnimatedView.RequestLayout ();
			}
			else{
				// The last frame sets the exact height, because the frames before it truncate
				// toward zero.
				if(mType == 0)
				{
					mAnimatedView.LayoutParameters.Height = mEndHeight;
					mAnimatedView.RequestLayout();
				}else{
					mAnimatedView.LayoutParameters.Height = 0;
					Utils.Hide(mAnimatedView);  
					mAnimatedView.RequestLayout ();  
					// Re-initialize the View parameters height as it was before it was made zero. This will help the 
					// view to resize properly when user changes orientation from landscape to potrait and vice versa.
					// Without this when the view will be opened up next time in a different orientation,
					// it will remain in a collapsed state as it was set to 0  
					mAnimatedView.LayoutParameters.Height = mEndHeight;
				}
			}
		}
	}

}
