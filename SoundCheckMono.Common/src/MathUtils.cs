using System;

namespace SoundCheckMono.Common
{
	/// <summary>
	/// Utility class that consolidates static methods for dealing with frequency conversions.
	/// </summary>
	public static class MathUtils
	{
		/// <summary>
        /// Given two points and an x value, return the y value of the line between point 1 and point 2.
		/// </summary>
		public static double InterpolateYForX(double x, double x1, double y1, double x2, double y2) {
			// This is a straight-line extrapolation outside the range from x1 to x2. Equal x1 and
			// x2 divide by zero. Example: x=5 between (0,0) and (10,20) gives 10.
			return ((x - x1) * (y2 - y1) / (x2 - x1) + y1);
		}

		/// <summary>
		/// Points must be sorted by ascending X. An x below the first point or above the last is
		/// extrapolated from the nearest segment.
		/// </summary>
		public static double CalculateYForX(double x, Curve curve) {
			int pointCount = curve.Points.Count;
			CurvePoint point, nextPoint;

			int i = 0;

			point = null;
			nextPoint = null;

			// Find the two points between which our X falls
			for(i=0; i<=pointCount-2; i++) {
				point = curve.Points[i];
				nextPoint = curve.Points[i+1];
				// The scan stops at the first segment whose end lies past x. If there is none, the
				// last segment from the loop is used.
				if(nextPoint.X>x) {
					break;
				}
			}

			// This catches the situation where our X1 is off the chart more than it already is... We're really after Points[count-2] and Points[count-1].
			if(i>pointCount-2) {
				i = pointCount-2;
			}

			// With fewer than two points, point stays null and this line throws.
			return InterpolateYForX(x, point.X, point.Y, nextPoint.X, nextPoint.Y);
		}

		/// <summary>
		/// Utility to convert from degrees to radians.
		/// </summary>
		public static double DegreesToRadians(double x) {
			return (x * (Math.PI / 180.0));
		}


		/// <summary>
		/// Converts dBFS to dB SPL via dB HL (given a curve describing the relation)
		/// </summary>
		public static double DbfsToDbspl(double dbfs, Curve curve) {

			// Since HL is a positive scale (lowest to highest) but HTL is a negative scale ("anything negative means you can hear",) we have to invert the standard Bekesy curve set.
			var curveInverse = Curve.InitWithInverseOfCurve(curve);

			// The inverse curve is rebuilt on every call, so hold onto it when converting many
			// values.
			return CalculateYForX(dbfs, curveInverse);
		}

		/// <summary>
		/// Converts dB SPL to dBFS via db HL (given a curve describing the relation).
		/// </summary>
		public static double DbsplToDbfs(double dbspl,  Curve curve) {
			return CalculateYForX(dbspl, curve);
		}

		/// <summary>
		/// Convert from dBFS to Decimal.
		/// </summary>
		public static double DbfsToDecimal(double dbfs) {
			// dBFS is an amplitude ratio, so 0 dBFS gives 1.0 and -20 dBFS gives 0.1.
			return Math.Pow(10, dbfs / 20);
		}

		/// <summary>
		/// Converts from dB SPL to decimal (relying on an input curve).
		/// </summary>
		public static double DbsplToDecimal(double dbspl, Curve curve) {
			return DbfsToDecimal(DbsplToDbfs(dbspl, curve));
		}

	}
}
