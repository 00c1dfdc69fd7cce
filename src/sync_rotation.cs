/*
 * Sends the chosen local euler axes of this transform as whole degrees over Photon. Receiving
 * copies apply those values to their own transform.
 */
using UnityEngine;
using Photon.Pun;

public class sync_rotation : MonoBehaviourPunCallbacks, IPunObservable
{
	public bool sync_x;
	public bool sync_y;
	public bool sync_z;

	[HideInInspector]
	public int received_x;
	[HideInInspector]
	public int received_y;
	[HideInInspector]
	public int received_z;

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.IsWriting)
		{
			if (sync_x)
			{
				// The cast truncates, so 45.9 degrees is sent as 45.
				stream.SendNext((int)transform.localEulerAngles.x);
			}
			if (sync_y)
			{
				stream.SendNext((int)transform.localEulerAngles.y);
			}
			if (sync_z)
			{
				stream.SendNext((int)transform.localEulerAngles.z);
			}
		}
		else
		{
			// Values are read back in x, y, z order, so sender and receiver need the same sync
			// flags. Axes that are not synced are set to zero rather than kept.
			Vector3 new_euler = Vector3.zero;
			if (sync_x)
			{
				new_euler.x = (int)stream.ReceiveNext();
			}
			if (sync_y)
			{
				new_euler.y = (int)stream.ReceiveNext();
			}
			if (sync_z)
			{
				new_euler.z = (int)stream.ReceiveNext();
			}
			transform.localEulerAngles = new_euler;
		}
	}

	void Start()
	{

	}

	void Update()
	{

	}
}
