// Stand-in for Photon PUN classic: the plain types (enums, options, streams, transform view helpers).
using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum CloudRegionCode
{
    eu = 0,
    us = 1,
    asia = 2,
    jp = 3,
    none = 4,
    au = 5,
    usw = 6,
    sa = 7,
    cae = 8,
    kr = 9,
    @in = 10
}

/// <summary>
/// Only two of PUN's many disconnect causes exist here.
/// </summary>
public enum DisconnectCause
{
    ExceptionOnConnect,
    InvalidRegion
}

/// <summary>
/// A subset of PUN's client states; several, such as the game-server and name-server states, are
/// absent.
/// </summary>
public enum ClientState
{
    PeerCreated,
    ConnectingToMasterserver,
    ConnectedToMaster,
    JoinedLobby,
    Joining,
    Joined,
    Disconnecting,
    Disconnected
}

/// <summary>
/// PUN also has OthersBuffered and the ViaServer targets, which are absent here.
/// </summary>
public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class TypedLobby
{
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public bool IsOpen = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
    public bool CleanupCacheOnLeave = true;
}

public class NetworkingPeer
{
    public CloudRegionCode CloudRegion { get; internal set; } = CloudRegionCode.none;
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    internal PhotonMessageInfo(PhotonPlayer sender, PhotonView view)
    {
        this.sender = sender;
        photonView = view;
    }
}

public class PhotonStream
{
    private readonly List<object> data = new List<object>();
    private int readIndex;

    internal PhotonStream(bool write, object[] incoming)
    {
        isWriting = write;
        if (incoming != null) data.AddRange(incoming);
    }

    public bool isWriting { get; private set; }

    /// <summary>
    /// PUN logs an error and drops the value when the stream is being read; this stub appends in
    /// either mode.
    /// </summary>
    public void SendNext(object obj)
    {
        data.Add(obj);
    }

    public object ReceiveNext()
    {
        if (readIndex >= data.Count)
        {
            Debug.LogError("PhotonStream: nothing more to read (" + data.Count + " values)");
            return null;
        }
        return data[readIndex++];
    }
}

[Serializable]
public class PhotonTransformViewPositionModel
{
    public bool SynchronizeEnabled = true;
    public float InterpolateMoveTowardsSpeed = 5f;
}

[Serializable]
public class PhotonTransformViewRotationModel
{
    public bool SynchronizeEnabled = true;
    public float rotSpeed = 10f;
}

public class PhotonTransformViewPositionControl
{
    private readonly PhotonTransformViewPositionModel model;
    private Vector3 target;
    private bool received;

    public Vector3 moveDirection { get; private set; }

    public PhotonTransformViewPositionControl(PhotonTransformViewPositionModel model)
    {
        this.model = model;
    }

    public void OnPhotonSerializeView(Vector3 currentPosition, PhotonStream stream, PhotonMessageInfo info)
    {
        if (!model.SynchronizeEnabled) return;
        if (stream.isWriting)
        {
            stream.SendNext(currentPosition);
            return;
        }
        Vector3 next = (Vector3)stream.ReceiveNext();
        moveDirection = received ? next - target : Vector3.zero;
        target = next;
        received = true;
    }

    public Vector3 UpdatePosition(Vector3 currentPosition)
    {
        if (!received) return currentPosition;
        return Vector3.MoveTowards(currentPosition, target, model.InterpolateMoveTowardsSpeed * Time.deltaTime);
    }
}

public class PhotonTransformViewRotationControl
{
    private readonly PhotonTransformViewRotationModel model;
    private float yRotation;
    private bool received;

    public PhotonTransformViewRotationControl(PhotonTransformViewRotationModel model)
    {
        this.model = model;
    }

    public void OnPhotonSerializeView(float currentYRotation, PhotonStream stream, PhotonMessageInfo info)
    {
        if (!model.SynchronizeEnabled) return;
        if (stream.isWriting)
        {
            stream.SendNext(currentYRotation);
            return;
        }
        yRotation = (float)stream.ReceiveNext();
        received = true;
    }

    public float GetYRotation(float currentYRotation)
    {
        return received ? yRotation : currentYRotation;
    }
}
