/*
 * This base callback class has empty virtual hooks, so subclasses override only the events they
 * need, and VampPlayer calls them.
 */
#pragma warning disable 0219, 0414, CS0168
using UnityEngine;

public class VampListener
{

	public VampListener()
	{
		
	}
	
	public virtual void DidReceive()
	{
	
	}
	
	public virtual void DidFail()
	{
	
	}
	
	public virtual void DidComplete()
	{
	
	}
	
	public virtual void DidClose()
	{
	
	}
	
	public virtual void DidExpire()
	{
	
	}
}
