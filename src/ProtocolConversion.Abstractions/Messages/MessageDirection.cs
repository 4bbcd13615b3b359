namespace ProtocolConversion.Abstractions.Messages;

/// <summary>消息方向。</summary>
public enum MessageDirection
{
    /// <summary>入站。</summary>
    Inbound,

    /// <summary>出站。</summary>
    Outbound,
}
