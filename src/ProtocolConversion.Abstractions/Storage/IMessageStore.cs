using ProtocolConversion.Abstractions.Messages;

namespace ProtocolConversion.Abstractions.Storage;

/// <summary>通道缓存：保存并查询经过转换实例的消息。</summary>
public interface IMessageStore
{
    /// <summary>缓存名称。</summary>
    string Name { get; }

    /// <summary>保存一条消息。</summary>
    Task SaveAsync(StoredMessage message, CancellationToken cancellationToken = default);

    /// <summary>按条件查询消息，最新的在前。</summary>
    Task<IReadOnlyList<StoredMessage>> QueryAsync(MessageQuery query, CancellationToken cancellationToken = default);
}
