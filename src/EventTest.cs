/*
 * Exercises the EventManager singleton from the keyboard: A registers a callback for the "test"
 * event, S dispatches it with three arguments, and D unregisters it.
 */
using UnityEngine;

public class EventTest : MonoBehaviour {
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.A))
		{
			EventManager.Instance().Register("test", eventCallback);
		}
		else if(Input.GetKeyDown(KeyCode.S))
		{
			EventManager.Instance().Dispatch("test", "haha", 1, 1.0f);
		}
		else if(Input.GetKeyDown(KeyCode.D))
		{
			EventManager.Instance().Unregister("test", eventCallback);
		}
		
	}
	
	/// <summary>
	/// Prints the runtime type and value of each dispatched argument; S sends a string, an int and
	/// a float.
	/// </summary>
	private void eventCallback(params object[] objs)
	{
		foreach(var item in objs)
		{
			print("eventCallback"+item.GetType() + item.ToString());
		}
	}
}
