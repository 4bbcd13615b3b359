// 示例：把文本作为消息存入 MySQL 通道缓存，再按路由查询并打印（最新的在前）。
using System.Text;
using ProtocolConversion.Abstractions.Messages;
using ProtocolConversion.Abstractions.Storage;
using ProtocolConversion.Core.Instances;
using ProtocolConversion.Persistence.MySql;

// With fewer than a connection string, a route and one text, the program prints usage to stderr
// and exits with code 1.
if (args.Length < 3)
{
    Console.Error.WriteLine("用法: dotnet run --project examples/MySqlStoreExample -- \"<连接字符串>\" <路由> <文本> [<文本> …]");
    return 1;
}

var store = new ConversionInstanceBuilder().UseMySqlStore(args[0]).MessageStore!;
// Every argument after the route becomes its own message with a fresh id, so two texts save two
// rows.
foreach (var text in args[2..])
{
    await store.SaveAsync(new StoredMessage
    {
        RouteName = args[1],
        MessageId = Guid.NewGuid().ToString("N"),
        Stage = MessageStage.Received,
        Direction = MessageDirection.Inbound,
        Payload = Encoding.UTF8.GetBytes(text),
        Timestamp = DateTimeOffset.Now,
    });
}

// Only the route filters the query, so rows saved earlier on that route are printed too.
foreach (var m in await store.QueryAsync(new MessageQuery { RouteName = args[1] }))
{
    Console.WriteLine($"{m.Id}\t{m.MessageId}\t{m.Stage}\t{m.Timestamp:O}\t{Encoding.UTF8.GetString(m.Payload)}");
}
return 0;
