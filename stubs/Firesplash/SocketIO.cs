// Stand-in for the Firesplash socket.io asset (Firesplash.GameDevAssets.SocketIO), handed on to the
// SocketIOClient package. Event handlers get the payload as a string (a JSON text unless it is a
// plain string) and run on the main thread, in the communicator's Update.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using SocketIOClient;
using UnityEngine;

namespace Firesplash.GameDevAssets.SocketIO
{
    public class SocketIOCommunicator : MonoBehaviour
    {
        private SocketIOInstance _instance;
        public SocketIOInstance Instance => _instance ??= new SocketIOInstance();

        private void Update() => Instance.DispatchQueued();

        private void OnApplicationQuit() => Instance.Close();

        private void OnDisable() => Instance.Close();
    }

    public class SocketIOInstance
    {
        private readonly Dictionary<string, List<Action<string>>> _handlers = new Dictionary<string, List<Action<string>>>();
        private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();
        private SocketIOClient.SocketIO _client;

        public void On(string eventName, Action<string> callback)
        {
            if (!_handlers.TryGetValue(eventName, out var list))
            {
                _handlers[eventName] = list = new List<Action<string>>();
                if (_client != null) Listen(eventName);
            }
            list.Add(callback);
        }

        public void Connect(string targetAddress, bool enableReconnect)
        {
            _client = new SocketIOClient.SocketIO(targetAddress, new SocketIOOptions { Reconnection = enableReconnect });
            foreach (var eventName in _handlers.Keys)
                Listen(eventName);
            _client.ConnectAsync();
        }

        public bool IsConnected() => _client != null && _client.Connected;

        public void Emit(string eventName, string data, bool dataIsPlainText)
        {
            if (dataIsPlainText) _client.EmitAsync(eventName, data);
            else _client.EmitAsync(eventName, JsonDocument.Parse(data).RootElement);
        }

        internal void Close() => _client?.DisconnectAsync();

        internal void DispatchQueued()
        {
            while (_queue.TryDequeue(out var action)) action();
        }

        private void Listen(string eventName) => _client.On(eventName, response => Enqueue(eventName, response));

        private void Enqueue(string eventName, SocketIOResponse response)
        {
            var value = response.GetValue<JsonElement>(0);
            var data = value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
            _queue.Enqueue(() =>
            {
                foreach (var handler in _handlers[eventName].ToArray()) handler(data);
            });
        }
    }
}
