	/*
	 * Fits a cubic y = a·t³ + b·t² + c·t + d whose value and slope equal y1 and d1 at t1 and y2
	 * and d2 at t2, so curves chained end to end join with a continuous first derivative. The
	 * coefficients are cached. After the public fields are edited directly, CalculateCoefficients
	 * must run again before GetValAt reflects the change.
	 */
	using UnityEngine;

	// creates a C1 Continuous curve between two points Y1 and Y2
	public class C1CubicCurve
	{
		private float a;

		private float b;

		private float c;

		private float d;

		public float y1;

		public float d1;

		public float t1;

		public float y2;

		public float d2;

		public float t2;

		public float A { get => a; }
		public float B { get => b; }
		public float C { get => c; }
		public float D { get => d; }

		public void CalculateCoefficients()
		{
			float t1Square = t1 * t1;
			float t2Square = t2 * t2;

			float t1Cube = t1 * t1 * t1;
			float t2Cube = t2 * t2 * t2;

			float X1 = t1Cube - t2Cube - (3 * t1Square * (t1 - t2));
			float X2 = t1Square - t2Square - (2 * t1 * (t1 - t2));
			float X3 = 2 * (t1 - t2);
			float X4 = 3 * (t1Square - t2Square);

			// Solves for a by eliminating c and d from the four end conditions. With t1=0, t2=1,
			// y1=0, d1=0, y2=1 and d2=0, the terms are X1=-1, X2=-1, X3=-2 and X4=-3, which gives
			// a=-2, b=3, c=0 and d=0, the curve -2t³+3t². If t1 equals t2 the divisors are zero,
			// and float division then yields infinite or NaN coefficients.
			a = (((y1 - y2 - (d1 * (t1 - t2))) * X3) - (X2 * (d1 - d2))) / ((X1 * X3) - (X2 * X4));
			b = (d1 - d2 - (a * X4)) / X3;
			c = d1 - (3 * a * t1Square) - (2 * b * t1);
			d = y1 - (a * t1Cube) - (b * t1Square) - (c * t1);
		}

		public void CalculateCoefficients(float Y1, float D1, float Y2, float D2)
		{
			y1 = Y1;
			y2 = Y2;
			d1 = D1;
			d2 = D2;

			CalculateCoefficients();
		}

		public C1CubicCurve()
		{
			t1 = 0;
			t2 = 1;
		}

		public C1CubicCurve(float Y1, float D1, float Y2, float D2)
		{
			y1 = Y1;
			y2 = Y2;
			d1 = D1;
			d2 = D2;

			t1 = 0;
			t2 = 1;

			CalculateCoefficients();
		}

		public C1CubicCurve(float Y1, float D1, float Y2, float D2, float T1, float T2)
		{
			y1 = Y1;
			y2 = Y2;
			d1 = D1;
			d2 = D2;

			t1 = T1;
			t2 = T2;

			CalculateCoefficients();
		}

		/// <summary>
		/// Plain polynomial evaluation. A t outside [t1, t2] extrapolates the same cubic.
		/// </summary>
		public float GetValAt(float t)
		{
			return (a * t * t * t) + (b * t * t) + (c * t) + d;
		}
	}
