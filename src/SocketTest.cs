/*
 * Alternative client built on the Firesplash Socket.IO asset. It registers "crash" and
 * "drop-jackpot" handlers, connects to the same server address as SocketManager and joins the room
 * once connected. Crash payloads are only decrypted, parsed and logged here; jackpots go straight
 * to GameManager.
 */
using Firesplash.GameDevAssets.SocketIO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SocketTest : MonoBehaviour
{
    SocketIOInstance socket;
    int countdownBuffer;
    void Start()
    {
       socket= GetComponent<SocketIOCommunicator>().Instance;
        StartCoroutine(Join());

        socket.On("crash", (data) =>
        {
            if (!string.IsNullOrEmpty(data))
            {
                JObject jO = JObject.Parse(Crypto.Decrypt(data));
                Debug.Log("Decrypted data: "+Crypto.Decrypt(data));

            }
        });

        socket.On("drop-jackpot", (data) =>
        {
            Jackpot jackpot = JsonUtility.FromJson<Jackpot>(data);
            GameManager.Instance.DropJackpot(jackpot);
        });

        socket.Connect(SocketManager.WebSocketApi, true);
    }

    public IEnumerator Join()
    {
        if (!socket.IsConnected())
        {
            // WaitUntil checks each frame, so the join is sent on the first frame the socket
            // reports connected.
            yield return new WaitUntil(() => socket.IsConnected());
        }

        socket.Emit("join", GameManager.Id, true);
    }

}
