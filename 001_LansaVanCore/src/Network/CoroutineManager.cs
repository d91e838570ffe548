/*
 * Registers enumerators that yield Status values and advances each registered one by a single step
 * per Update call.
 */
using System.Collections;
using System.Collections.Generic;

namespace LansaVan.Core.Network
{
    internal class CoroutineManager
    {
        readonly List<IEnumerator<Status>> Coroutines = new List<IEnumerator<Status>>();
        public void StartCoroutine(IEnumerator<Status> func)
        {
            Coroutines.Add(func);
        }
        
        public void Update()
        {
            // Each coroutine steps once per call, in the order StartCoroutine added it.
            foreach (var coroutine in Coroutines)
            {
                coroutine.MoveNext();
            }
        }
    }
}
