// Stand-in for the EVP vehicle physics asset, which can't be had: the camera keeps its target, the
// engine audio is a switch and the damage is what the host's collisions put on the car.
using UnityEngine;

namespace EVP
{
	public class VehicleCameraController : MonoBehaviour
	{
		public Transform target;

		public void SetTarget(Transform target)
		{
			this.target = target;
		}
	}

	public class VehicleAudio : MonoBehaviour
	{
		public bool isActive;
	}

	public class VehicleDamage : MonoBehaviour
	{
		public float damage;

		public void Repair()
		{
			damage = 0;
		}
	}
}
