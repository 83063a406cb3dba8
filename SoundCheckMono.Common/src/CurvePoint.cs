namespace SoundCheckMono.Common {
	/// <summary>
	/// Defines a X, Y point on a coordinate grid.
	/// </summary>
	public class CurvePoint {

		/// <summary>
		/// Both properties stay publicly settable, so a point stored in a Curve can still be
		/// changed after it is added.
		/// </summary>
		public CurvePoint(double x, double y) {
			// this object is immutable... but in some cases the creator
			// of this object may end up changing these values later, so
			// they cannot be 'readonly' and cannot be private, but external creators
			// should not change the values for this object normally.
			X = x;
			Y = y;
		}

		/// <summary>
		/// The y value.
		/// </summary>
		public double Y { get; set; }

		/// <summary>
		/// The x value.
		/// </summary>
		public double X { get; set; }
	}
}
