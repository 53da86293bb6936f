using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace NFTStreaming
{
    /// <summary>
    /// Runs web requests on the owner's coroutines, at most maxAtOnce at a time; the rest wait in
    /// order. Each finished request calls its handler with its data, then the next one starts.
    /// </summary>
    public class NFTStreamLoadBalancer<T>
    {
        private readonly MonoBehaviour owner;
        private readonly int maxAtOnce;
        private readonly Action<UnityWebRequestAsyncOperation, T> handler;
        private readonly Queue<(UnityWebRequest request, T data, Action<UnityWebRequestAsyncOperation, T> handler)> queue =
            new Queue<(UnityWebRequest, T, Action<UnityWebRequestAsyncOperation, T>)>();

        public int ActiveRequests { get; private set; }

        public bool IsActiveRequestsOrQueued => ActiveRequests > 0 || queue.Count > 0;

        public NFTStreamLoadBalancer(MonoBehaviour owner, int maxAtOnce, Action<UnityWebRequestAsyncOperation, T> handler)
        {
            this.owner = owner;
            this.maxAtOnce = maxAtOnce;
            this.handler = handler;
        }

        public void AddTask(UnityWebRequest request, T data, Action<UnityWebRequestAsyncOperation, T> taskHandler = null)
        {
            queue.Enqueue((request, data, taskHandler ?? handler));
            StartQueued();
        }

        private void StartQueued()
        {
            while (ActiveRequests < maxAtOnce && queue.Count > 0)
            {
                ActiveRequests++;
                owner.StartCoroutine(Run(queue.Dequeue()));
            }
        }

        private IEnumerator Run((UnityWebRequest request, T data, Action<UnityWebRequestAsyncOperation, T> handler) task)
        {
            var operation = task.request.SendWebRequest();
            yield return operation;

            ActiveRequests--;
            try
            {
                task.handler(operation, task.data);
            }
            finally
            {
                StartQueued();
            }
        }
    }
}
