using UnityEngine;

namespace EvteLio.Helpers
{
	/// <summary>
	/// Brings angles in degrees into a fixed range.
	/// </summary>
	public static class AngleHelper
	{
		/// <summary>
		/// The same angle in [0, 360), e.g. -90 gives 270 and 450 gives 90.
		/// </summary>
		public static float NormalizeDegrees(float degrees)
		{
			degrees %= 360f;
			if (degrees < 0f)
			{
				degrees += 360f;
			}
			return degrees;
		}

		/// <summary>
		/// The same angle in [-180, 180), e.g. 270 gives -90 and 90 stays 90.
		/// </summary>
		public static float CenterDegrees(float degrees)
		{
			degrees = NormalizeDegrees(degrees);
			if (degrees >= 180f)
			{
				degrees -= 360f;
			}
			return degrees;
		}
	}
}
