/*
 * Builds a connection string from PC_MYSQL_CONNECTION plus a unique database name for each call,
 * and throws when that variable is unset.
 */
namespace ProtocolConversion.Persistence.MySql.Tests;

/// <summary>为测试生成指向一个新数据库的连接字符串（数据库由 EnsureCreated 创建）。</summary>
internal static class TestDatabase
{
    public static string NewConnectionString() =>
        (Environment.GetEnvironmentVariable("PC_MYSQL_CONNECTION")
            ?? throw new InvalidOperationException("PC_MYSQL_CONNECTION 未设置。"))
        + $";Database=pc_test_{Guid.NewGuid():N}";
}
