// Stand-in for Unity UI's UIBehaviour (UnityEngine.EventSystems), the base of the UI components
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}
}
