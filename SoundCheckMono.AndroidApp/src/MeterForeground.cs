/*
 * Draws a bitmap, scaled to the meter background's size, clipped to its leftmost MeterWidth
 * pixels, and redraws itself continuously so changes to MeterWidth appear.
 */
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content;

namespace SoundCheckMono.AndroidApp
{
	public class MeterForeground : View
	{
		/// <summary>
		/// Visible width in pixels: 0 draws nothing, and 120 shows the first 120 columns.
		/// </summary>
		public int MeterWidth;
		
		Bitmap Bitmap = null;

		public MeterForeground(Context context, Bitmap img, int backgroundHeight, int backWidth): base(context) 
		{
			Bitmap = img;
			Bitmap = Bitmap.CreateScaledBitmap(img, backWidth, backgroundHeight, false);
			
		}

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw (canvas);

			canvas.DrawBitmap (Bitmap,
				new Rect(0,0,MeterWidth,Bitmap.Height),
				new Rect(0,0,MeterWidth,Bitmap.Height),
				null);
				Invalidate();

		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			Bitmap.Dispose();
			Bitmap = null;
		}
	}
}
