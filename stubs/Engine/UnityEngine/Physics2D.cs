// Stand-in for Unity's 2D physics components HingeJoint2D and Collider2D (no simulation)
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
	}

	public class HingeJoint2D : Behaviour
	{
		public bool useLimits;
		public bool useMotor;
	}
}
