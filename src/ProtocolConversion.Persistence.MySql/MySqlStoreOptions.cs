namespace ProtocolConversion.Persistence.MySql;

/// <summary>MySQL 消息缓存配置。</summary>
public sealed class MySqlStoreOptions
{
    /// <summary>数据库连接字符串。</summary>
    public string ConnectionString { get; set; } = string.Empty;

    /// <summary>MySQL 服务器版本（为空时自动探测，建议生产环境显式指定，如 8.0.32）。</summary>
    public string? ServerVersion { get; set; }

    /// <summary>是否在首次使用时自动创建结构。</summary>
    public bool AutoCreateSchema { get; set; } = true;
}
