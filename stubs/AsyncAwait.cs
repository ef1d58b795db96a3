// Stand-in for the async/await helper asset: `await new WaitForSeconds(s)` continues on the frame loop after s
// seconds of game time, and Task.WrapErrors() observes a task and logs its exception.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

public static class AwaitExtensions
{
    public static WaitForSecondsAwaiter GetAwaiter(this WaitForSeconds instruction) => new(instruction);

    public static void WrapErrors(this Task task)
    {
        task.ContinueWith(t => Debug.LogException(t.Exception.InnerException ?? t.Exception),
            TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
    }
}

public readonly struct WaitForSecondsAwaiter : INotifyCompletion
{
    private readonly WaitForSeconds _instruction;

    public WaitForSecondsAwaiter(WaitForSeconds instruction)
    {
        _instruction = instruction;
    }

    public bool IsCompleted => false;

    public void OnCompleted(Action continuation) => PlayerLoop.After(_instruction._seconds, continuation);

    public void GetResult()
    {
    }
}
