/*
 * Saves one fully populated message through the builder's MySQL store on a new database, then
 * reads it back. This checks that the table is created on first use and that names, enums, the
 * UTF-8 payload, the header JSON and the timestamp survive the round trip.
 */
using System.Text;
using ProtocolConversion.Abstractions.Messages;
using ProtocolConversion.Abstractions.Storage;
using ProtocolConversion.Core.Instances;

namespace ProtocolConversion.Persistence.MySql.Tests;

public class SaveTests
{
    [Fact]
    public async Task SaveCreatesTableOnFirstUseAndReadsBack()
    {
        var store = new ConversionInstanceBuilder().UseMySqlStore(TestDatabase.NewConnectionString()).MessageStore!;
        // A +08:00 offset is used here. Equality on DateTimeOffset compares the instant, not the
        // offset, so a value read back in another offset still passes.
        var timestamp = new DateTimeOffset(2026, 3, 4, 5, 6, 7, TimeSpan.FromHours(8));
        await store.SaveAsync(new StoredMessage
        {
            InstanceName = "plant",
            RouteName = "modbus-to-mqtt",
            MessageId = "m1",
            Stage = MessageStage.Converted,
            Direction = MessageDirection.Outbound,
            Payload = Encoding.UTF8.GetBytes("温度=21.5"),
            HeadersJson = "{\"qos\":1}",
            Timestamp = timestamp,
        });

        var saved = Assert.Single(await store.QueryAsync(new MessageQuery()));
        Assert.Equal(("plant", "modbus-to-mqtt", "m1"), (saved.InstanceName, saved.RouteName, saved.MessageId));
        Assert.Equal((MessageStage.Converted, MessageDirection.Outbound), (saved.Stage, saved.Direction));
        // The payload holds non-ASCII text, so this checks that multi-byte UTF-8 bytes come back
        // intact.
        Assert.Equal("温度=21.5", Encoding.UTF8.GetString(saved.Payload));
        Assert.Equal("{\"qos\":1}", saved.HeadersJson);
        Assert.Equal(timestamp, saved.Timestamp);
    }
}
