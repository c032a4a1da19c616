/*
 * Runs queued coroutines one at a time, advancing the current one by one step per frame from
 * Update. When a step yields another IEnumerator, the running one is pushed onto a stack, and it
 * resumes once the yielded one ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineManager : MonoBehaviour
{
    private Queue coroutineQueue = new Queue();
    private IEnumerator currentWork;
    private Stack<IEnumerator> outerWorks = new Stack<IEnumerator>(); //等待内层协程结束的外层协程

    public void EnqueueWork(IEnumerator work)
    {
        coroutineQueue.Enqueue(work);
    }

    void Update()
    {
        DoWork();
    }

    void DoWork()
    {
        if(currentWork == null && coroutineQueue.Count == 0)
        {
            return;
        }
        //当前协程为空且队列里为0，代表是就绪状态
        if (currentWork == null)
        {
            //让当前协程指向队列最前方的
            currentWork = (IEnumerator)coroutineQueue.Dequeue();
        }

        // Other yield values, such as wait objects, are not interpreted; each step simply takes
        // one frame.
        if (!currentWork.MoveNext())
        {
            currentWork = outerWorks.Count > 0 ? outerWorks.Pop() : null;
            return;
        }


        // The inner work starts on the next frame, and the outer work resumes the frame after the
        // inner ends.
        if (currentWork.Current is IEnumerator)
        {
            outerWorks.Push(currentWork);
            currentWork = currentWork.Current as IEnumerator;
        }
        
    }
}
