namespace ProtocolConversion.Abstractions.Messages;

/// <summary>通道缓存中保存的一条消息记录。</summary>
public sealed class StoredMessage
{
    /// <summary>记录主键（由数据库在新增时生成）。</summary>
    public long Id { get; set; }

    /// <summary>转换实例名称。</summary>
    public string InstanceName { get; set; } = string.Empty;

    /// <summary>路由名称。</summary>
    public string RouteName { get; set; } = string.Empty;

    /// <summary>消息标识。</summary>
    public string MessageId { get; set; } = string.Empty;

    /// <summary>关联标识。</summary>
    public string? CorrelationId { get; set; }

    /// <summary>消息所处阶段。</summary>
    public MessageStage Stage { get; set; }

    /// <summary>消息方向。</summary>
    public MessageDirection Direction { get; set; }

    /// <summary>失败时的错误信息。</summary>
    public string? Error { get; set; }

    /// <summary>源协议。</summary>
    public string? SourceProtocol { get; set; }

    /// <summary>源端点。</summary>
    public string? SourceEndpoint { get; set; }

    /// <summary>目标协议。</summary>
    public string? TargetProtocol { get; set; }

    /// <summary>负载内容类型。</summary>
    public string? ContentType { get; set; }

    /// <summary>消息头（JSON）。</summary>
    public string? HeadersJson { get; set; }

    /// <summary>消息负载。</summary>
    public byte[] Payload { get; set; } = [];

    /// <summary>消息发生的时间。</summary>
    public DateTimeOffset Timestamp { get; set; }

    /// <summary>消息存入缓存的时间。</summary>
    public DateTimeOffset StoredAt { get; set; } = DateTimeOffset.UtcNow;
}
