/*
 * Lets code await a Unity AsyncOperation: the awaiter completes when the operation's completed
 * callback fires.
 */
using Debug = UnityEngine.Debug;
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Threading.Tasks;

public static class UntilTask
{
    public static TaskAwaiter GetAwaiter(this AsyncOperation asyncOp)
    {
        var tcs = new TaskCompletionSource<object>();
        asyncOp.completed += obj => { tcs.SetResult(null); };
        return ((Task)tcs.Task).GetAwaiter();
    }
}
