// Stand-in for UnityEngine.EventSystems (Unity's UI event system): the types the app names.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }

	public class PointerEventData { }

	// the app adds it to interactive objects; it dispatches nothing here
	public class EventTrigger : MonoBehaviour { }
}
