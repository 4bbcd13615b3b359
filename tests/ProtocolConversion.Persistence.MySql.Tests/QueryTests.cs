/*
 * Seeds four messages one minute apart. It then checks each MessageQuery filter on its own, the
 * newest-first order, an inclusive time range and paging. Ids joins the returned MessageIds with
 * commas, so one string compare checks both which rows come back and their order.
 */
using ProtocolConversion.Abstractions.Messages;
using ProtocolConversion.Abstractions.Storage;

namespace ProtocolConversion.Persistence.MySql.Tests;

public class QueryTests
{
    /// <summary>
    /// A fixed UTC base time keeps the seeded timestamps deterministic.
    /// </summary>
    private static readonly DateTimeOffset T0 = new(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// xUnit makes a new class instance per test, so each test gets its own empty database and rows
    /// from other tests can't leak in.
    /// </summary>
    private readonly EfMessageStore _store = new(new MySqlStoreOptions { ConnectionString = TestDatabase.NewConnectionString() });

    private async Task<string> Ids(MessageQuery query) =>
        string.Join(",", (await _store.QueryAsync(query)).Select(m => m.MessageId));

    [Fact]
    public async Task EachFilterPicksItsRowsNewestFirstAndPages()
    {
        (string Instance, string Route, string Corr, MessageStage Stage, string Protocol)[] rows =
        [
            ("A", "r1", "c1", MessageStage.Received, "modbus"),
            ("A", "r2", "c2", MessageStage.Sent, "mqtt"),
            ("B", "r1", "c1", MessageStage.Failed, "modbus"),
            ("B", "r2", "c3", MessageStage.Received, "http"),
        ];
        // Message i+1 gets T0 plus i+1 minutes, so m4 is the newest and the unfiltered result is
        // m4,m3,m2,m1.
        for (var i = 0; i < rows.Length; i++)
        {
            await _store.SaveAsync(new StoredMessage
            {
                InstanceName = rows[i].Instance,
                RouteName = rows[i].Route,
                MessageId = $"m{i + 1}",
                CorrelationId = rows[i].Corr,
                Stage = rows[i].Stage,
                SourceProtocol = rows[i].Protocol,
                Timestamp = T0.AddMinutes(i + 1),
            });
        }

        Assert.Equal("m4,m3,m2,m1", await Ids(new MessageQuery()));
        Assert.Equal("m2,m1", await Ids(new MessageQuery { InstanceName = "A" }));
        Assert.Equal("m3,m1", await Ids(new MessageQuery { RouteName = "r1" }));
        Assert.Equal("m3", await Ids(new MessageQuery { MessageId = "m3" }));
        Assert.Equal("m3,m1", await Ids(new MessageQuery { CorrelationId = "c1" }));
        Assert.Equal("m4,m1", await Ids(new MessageQuery { Stage = MessageStage.Received }));
        Assert.Equal("m4", await Ids(new MessageQuery { SourceProtocol = "http" }));
        // From at minute 2 and To at minute 3 each equal a timestamp exactly, and both m2 and m3
        // come back, which shows both bounds are inclusive.
        Assert.Equal("m3,m2", await Ids(new MessageQuery { From = T0.AddMinutes(2), To = T0.AddMinutes(3) }));
        // Skip 1 drops m4 from the newest-first list, then Take 2 keeps m3 and m2, so paging
        // applies after ordering.
        Assert.Equal("m3,m2", await Ids(new MessageQuery { Skip = 1, Take = 2 }));
    }
}
