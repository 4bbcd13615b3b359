/*
 * Holds the message store a conversion instance will use. UseMessageStore rejects null, replaces
 * any earlier store and returns the builder so calls can chain.
 */
using ProtocolConversion.Abstractions.Storage;

namespace ProtocolConversion.Core.Instances;

/// <summary>转换实例构建器。</summary>
public sealed class ConversionInstanceBuilder
{
    /// <summary>实例使用的通道缓存。</summary>
    public IMessageStore? MessageStore { get; private set; }

    /// <summary>指定实例使用的通道缓存。</summary>
    public ConversionInstanceBuilder UseMessageStore(IMessageStore store)
    {
        ArgumentNullException.ThrowIfNull(store);
        MessageStore = store;
        return this;
    }
}
