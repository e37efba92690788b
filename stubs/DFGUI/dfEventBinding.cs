// Stand-in for Daikon Forge GUI (DFGUI): dfEventBinding, an event binding set in the editor. When it
// starts it subscribes DataTarget's method MethodName to DataSource's event EventName, so a copy made
// by Instantiate binds the copies.
using System;
using System.Reflection;
using UnityEngine;

public class dfEventBinding : MonoBehaviour
{
	public Component DataSource;
	public string EventName;
	public Component DataTarget;
	public string MethodName;

	void Start()
	{
		EventInfo e = DataSource.GetType().GetEvent(EventName);
		e.AddEventHandler(DataSource, Delegate.CreateDelegate(e.EventHandlerType, DataTarget, MethodName));
	}
}
