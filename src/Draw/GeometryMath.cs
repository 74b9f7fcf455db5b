/*
 * Plane geometry helpers on WPF points: distance, interpolation between two points, line angles in
 * radians, offsets by angle and length, and wrapping angles into a single turn.
 */
using System;
using System.Windows;

namespace DependencyViewer.Draw {
	public static class GeometryMath {
		public static double GetDistance(Point start, Point end) {
			return Math.Sqrt(Math.Pow(start.X - end.X, 2) + Math.Pow(start.Y - end.Y, 2));
		}

		/// <summary>
		/// Linear interpolation: middleRate 0 gives start, 1 gives end and 0.5 the midpoint. For
		/// example, (0,0) to (4,2) at 0.5 gives (2,1).
		/// </summary>
		public static Point GetStrechPoint(Point start, Point end, double middleRate = 0.5)
		{
			if(start == end) return start;
			var strechPoint = new Point {X = start.X + (end.X - start.X) * middleRate, Y = start.Y + (end.Y - start.Y) * middleRate };
			return strechPoint;
		}

		public static double GetLineRotation(Point start, Point end)
		{
			return Math.Atan2(end.Y - start.Y, end.X - start.X);
		}

		/// <summary>
		/// Pairs with GetLineRotation: gives the point length away from center in the direction of
		/// the rotation angle.
		/// </summary>
		public static Point RotatePoint(Point center, double rotation, double length)
		{
			var rotatedPoint = new Point{X=center.X+length*Math.Cos(rotation), Y=center.Y+length*Math.Sin(rotation)};
			return rotatedPoint;
		}

		/// <summary>
		/// Wraps value into [0, round) by repeated adding or subtracting. For example, Round(-30,
		/// 360) is 330 and Round(725, 360) is 5. A round near zero returns value unchanged.
		/// </summary>
		public static double Round(double value, double round) {
			round = Math.Abs(round);
			if(Math.Abs(round-0.0) < 0.0001)
				return value;
			while(value < 0) {
				value += round;
			}
			while(value >= round) {
				value -= round;
			}

			return value;
		}
		
		public static double Degree2Radian(double degree) {
			degree = Round(degree, 360);
			return degree * Math.PI / 180;
		}

		public static double Radian2Degree(double radian) {
			radian = Round(radian, 2 * Math.PI);
			return radian * 180 / Math.PI;
		}
	}
}
