// Stand-in for Photon PUN classic: Photon.MonoBehaviour, Photon.PunBehaviour and PhotonView.
using System.Collections.Generic;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Found with GetComponent on every read in this stub; PUN looks the view up once and
        /// caches it.
        /// </summary>
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>(); }
        }
    }

    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnJoinedLobby()
        {
        }

        public virtual void OnJoinedRoom()
        {
        }
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    // 0 is a scene view (owned by the master client); instantiated views get owner ID * 1000 + n.
    public int viewID;
    public int ownerId;
    public List<Component> ObservedComponents = new List<Component>();

    public PhotonPlayer owner
    {
        get { return ownerId == 0 ? PhotonNetwork.MasterClient : PhotonPlayer.Find(ownerId); }
    }

    public bool isMine
    {
        get { return ownerId == 0 ? PhotonNetwork.isMasterClient : PhotonNetwork.room != null && ownerId == PhotonNetwork.player.ID; }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.SendRpc(this, methodName, target, null, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer == null)
        {
            Debug.LogError("PhotonView " + viewID + ": RPC " + methodName + " to a null player");
            return;
        }
        PhotonNetwork.SendRpc(this, methodName, PhotonTargets.Others, targetPlayer, parameters);
    }
}
