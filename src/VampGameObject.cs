/*
 * This component receives SDK callback messages by method name and passes each string on to the
 * matching VampPlayer method, while VAMPLoadResult only logs its message.
 */
#pragma warning disable 0219, 0414, CS0168
using UnityEngine;

public class VampGameObject : MonoBehaviour
{
	private VampPlayer player;

	public VampGameObject()
	{
		
	}

	private void Start()
	{
		
	}

	/// <summary>
	/// Must be called before any callback arrives, since each forwarder uses player.
	/// </summary>
	public void Init(VampPlayer player)
	{
		this.player = player;
	}
	
	public void VAMPDidReceive(string msg)
	{
		player.VAMPDidReceive(msg);
	}

	public void VAMPDidFail(string msg)
	{
		player.VAMPDidFail(msg);
	}

	public void VAMPDidComplete(string msg)
	{
		player.VAMPDidComplete(msg);
	}

	public void VAMPDidClose(string msg)
	{
		player.VAMPDidClose(msg);
	}

	public void VAMPDidExpired(string msg)
	{
		player.VAMPDidExpired(msg);
	}
	
	public void VAMPLoadResult(string msg)
	{
		Debug.Log(msg);
	}

}
