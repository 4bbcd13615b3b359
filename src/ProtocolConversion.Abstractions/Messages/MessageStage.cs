namespace ProtocolConversion.Abstractions.Messages;

/// <summary>消息在转换流程中所处的阶段。</summary>
public enum MessageStage
{
    /// <summary>已接收。</summary>
    Received,

    /// <summary>已转换。</summary>
    Converted,

    /// <summary>已发送。</summary>
    Sent,

    /// <summary>处理失败。</summary>
    Failed,
}
