/*
 * Queues events from any thread and delivers them on the thread that calls Update, which
 * GameManager does once per frame. Dispatch appends the name and its arguments under a lock.
 * Update drains the queue under the same lock and calls one callback per name from the table that
 * Register and Unregister edit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventManager
{
	public delegate void EventCallback(object[] objects);
	private static EventManager _instance = null;
	private Dictionary<string, EventCallback> _eventDictionary;
	private ArrayList _eventArr = new ArrayList();

	private EventManager()
	{
		_init();
	}

	public static EventManager Instance()
	{
		if (_instance == null) {
			_instance = new EventManager ();
		}

		return _instance;
	}
		
	private void _init()
	{
		if (_eventDictionary == null) {
			_eventDictionary = new Dictionary<string, EventCallback> ();
		}
	}

	public void Register(string eventName, EventCallback eventCallback)
	{
		if (_eventDictionary.ContainsKey (eventName)) {
			if (_eventDictionary [eventName] != null) {
				DebugUtil.Log ("RPC is already registered!" + eventName);
			}
			// Register replaces rather than combines, so each name holds only the last callback
			// registered.
			_eventDictionary [eventName] = eventCallback;
		} else {
			_eventDictionary.Add (eventName, eventCallback);
		}
	}

	public void Unregister(string eventName, EventCallback eventCallback)
	{
		if (!_eventDictionary.ContainsKey (eventName)) {
			return;
		}

		// The key stays even when this leaves null; a later dispatch then logs and skips it.
		_eventDictionary [eventName] -= eventCallback;
	}

	public void Dispatch(params object[] eventData)
	{
		lock (this) {
			_eventArr.Add (eventData);
		}
	}

	private void _dispatch(object[] packArr)
	{
		string eventName = packArr [0] as string;
		if (!_eventDictionary.ContainsKey (eventName) || _eventDictionary [eventName] == null) {
			DebugUtil.Log ("no callback for eventName: " + eventName);
			return;
		}

		// Slot 0 is the name and the rest are passed on, so Dispatch("score", 5, "x") reaches the
		// callback as [5, "x"].
		object[] args = new object[packArr.Length - 1];
		Array.Copy (packArr, 1, args, 0, args.Length);
		_eventDictionary [eventName] (args);
	}

	public void Update()
	{
		lock(this){
			if (_eventArr.Count > 0) {
				var len = _eventArr.Count;
				for (var i = 0; i < len; i++) {
					var packArr = (object[]) _eventArr[i];
					_dispatch (packArr);
				}
				// Callbacks that Dispatch during this loop add entries past len, so those wait for
				// the next Update.
				_eventArr.RemoveRange (0, len);
			}
		}
	}

	public void Clear()
	{
		_eventDictionary = new Dictionary<string, EventCallback> ();
	}
}
