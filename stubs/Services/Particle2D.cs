// Stands in for the 2D particle effect component: prints when it plays.
using UnityEngine;

namespace Alretor
{
	public class Particle2D : MonoBehaviour
	{
		public void Play() => Debug.Log("Particle2D: Play " + gameObject.name);
	}
}
