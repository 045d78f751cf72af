using UnityEngine;

namespace Rahkshi
{
	internal partial class RahkshiSpecialAltFire
	{
		/// <summary>
		/// How far the laser's line reaches along the aim.
		/// </summary>
		private const float pointerRange = 200f;

		/// <summary>
		/// Keeps the laser effect on the aim: its line runs from the Laser child along the aim, and
		/// its End child sits where the line ends. Without the effect there is nothing to move.
		/// </summary>
		private void UpdatePointer()
		{
			if (!laserEffect)
			{
				return;
			}
			Ray aimRay = base.GetAimRay();
			aimDirection = aimRay.direction;
			laserDirection = aimDirection;
			Vector3 end = laserEffect.transform.position + laserDirection * pointerRange;
			if (laserLineComponent)
			{
				laserLineComponent.SetPosition(0, laserEffect.transform.position);
				laserLineComponent.SetPosition(1, end);
			}
			if (laserPoint)
			{
				laserPoint.position = end;
			}
		}
	}
}
