using System.Collections.Generic;

namespace SoundCheckMono.Common {
	/// <summary>
	/// A class that defines sets of 2D points to form a curve of a given equation
	/// </summary>
	public class Curve {
		
		public Curve() {
			// Points starts out empty. CalculateYForX needs at least two points to work.
			Points = new List<CurvePoint>();
		}

		public IList<CurvePoint> Points { get; set; }

		/// <summary>
		/// Copies a Curve and then inverts Y and X for all of the Points
		/// (This is useful for flipping Hertz vs. dB SPL curves into something that can be used
		/// for dB SPL to Hertz conversions). 
		/// </summary>
		/// <returns>The inverse of curve.</returns>
		public static Curve InitWithInverseOfCurve(Curve old) {

			// Points that were ordered by X are not reordered here. The new X values keep the
			// order of the old Y values, so a lookup by X only works when Y is monotonic
			// increasing in the source.
			var newPoints = new List<CurvePoint>();
			for (var i=0; i<old.Points.Count; i++) {
				var currentPoint = old.Points[i];
				// Only the values are swapped. The input curve is left unchanged.
				var newPoint = new CurvePoint(currentPoint.Y, currentPoint.X);
				newPoints.Add(newPoint);
			}

			return new Curve { Points = newPoints };
		}

		public void AddCurvePoint(CurvePoint point) {
			Points.Add(point);
		}
	}
}
