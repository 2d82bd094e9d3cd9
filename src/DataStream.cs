using System;
using System.Collections;

/// <summary>
/// A byte stream to a game server: connects as a coroutine, sends whole buffers and hands back
/// received chunks one by one.
/// </summary>
public abstract class DataStream
{
    public Action OnClose;
    public Action OnError;

    public abstract string Error { get; }

    public abstract IEnumerator Connect(float time);

    public abstract void Close();

    /// <summary>
    /// One received chunk, or null when nothing is waiting.
    /// </summary>
    public abstract byte[] Receive();

    public abstract void Send(byte[] buffer);
}
