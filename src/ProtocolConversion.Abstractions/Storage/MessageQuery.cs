using ProtocolConversion.Abstractions.Messages;

namespace ProtocolConversion.Abstractions.Storage;

/// <summary>消息查询条件（为空的条件不参与筛选）。</summary>
public sealed class MessageQuery
{
    /// <summary>转换实例名称。</summary>
    public string? InstanceName { get; set; }

    /// <summary>路由名称。</summary>
    public string? RouteName { get; set; }

    /// <summary>消息标识。</summary>
    public string? MessageId { get; set; }

    /// <summary>关联标识。</summary>
    public string? CorrelationId { get; set; }

    /// <summary>消息阶段。</summary>
    public MessageStage? Stage { get; set; }

    /// <summary>源协议。</summary>
    public string? SourceProtocol { get; set; }

    /// <summary>消息时间下限（含）。</summary>
    public DateTimeOffset? From { get; set; }

    /// <summary>消息时间上限（含）。</summary>
    public DateTimeOffset? To { get; set; }

    /// <summary>跳过的条数。</summary>
    public int Skip { get; set; }

    /// <summary>返回的最大条数（小于等于 0 时取 100）。</summary>
    public int Take { get; set; }
}
