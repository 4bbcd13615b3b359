/*
 * Registers the MySQL message store either on a conversion instance builder or in a DI service
 * collection. Both paths create fresh options and run the caller's configure delegate at once. The
 * builder path also constructs EfMessageStore right away, so a blank connection string throws
 * during setup. The DI path defers construction until the store is first resolved.
 */
using ProtocolConversion.Core.Instances;
using ProtocolConversion.Abstractions.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace ProtocolConversion.Persistence.MySql;

/// <summary>MySQL 缓存的扩展方法。</summary>
public static class MySqlStoreExtensions
{
    /// <summary>为转换实例构建器指定 MySQL 通道缓存。</summary>
    public static ConversionInstanceBuilder UseMySqlStore(
        this ConversionInstanceBuilder builder,
        Action<MySqlStoreOptions> configure)
    {
        ArgumentNullException.ThrowIfNull(builder);
        ArgumentNullException.ThrowIfNull(configure);
        var options = new MySqlStoreOptions();
        configure(options);
        // Each call makes a separate store with its own schema-initialization state.
        return builder.UseMessageStore(new EfMessageStore(options));
    }

    /// <summary>使用连接字符串快速指定 MySQL 通道缓存。</summary>
    public static ConversionInstanceBuilder UseMySqlStore(
        this ConversionInstanceBuilder builder,
        string connectionString)
        => builder.UseMySqlStore(o => o.ConnectionString = connectionString);

    /// <summary>在服务集合中注册 MySQL 消息缓存（单例）。</summary>
    public static IServiceCollection AddMySqlMessageStore(
        this IServiceCollection services,
        Action<MySqlStoreOptions> configure)
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(configure);
        var options = new MySqlStoreOptions();
        configure(options);
        // TryAdd leaves any existing IMessageStore registration in place. The configured options
        // are captured, and one store is built on first resolution.
        services.TryAddSingleton<IMessageStore>(_ => new EfMessageStore(options));
        return services;
    }
}
